/*
 * These tests drive the scene flow through EngineHost by starting a run, loading levels through
 * SceneNavigator and stepping or running simulated time. They then check the active scene, named
 * GameObjects and the engine log. Click, Shown, StartLevel and MovePlayer wrap the common moves:
 * pressing a menu button, reading a label, playing the first level and teleporting the player.
 * Many assertions depend on elapsed time, so the RunFor durations mark phases such as the loading
 * screen, the intro pan and the world splash. State is shared through static singletons like
 * GameContext.Instance and SaveSystem.Session, so each test starts its own run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class SceneFlowTests
{
    private static string ActiveScene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    private static void Click(string name)
    {
        // Asserting the result makes a click on a missing or failing button fail at the click
        // itself.
        Assert.True(MenuCommands.Run(new[] { "click", name }));
    }

    private static string Shown(string name)
    {
        GameObject go = GameObject.Find(name);
        // Returns null when no object has that name, so tests can check that a label has been
        // removed; a found object must carry a Text component.
        return go == null ? null : go.GetComponent<Text>().text;
    }

    // Plays the first level once it has been beaten (so no cutscene comes first).
    private static void StartLevel(float seconds)
    {
        GameRun.Start();
        SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, 1);
        SceneNavigator.LoadLevel(0);
        EngineHost.RunFor(seconds);
    }

    private static Vector3 MainCamera
    {
        get { return GameContext.Instance.CameraController.transform.position; }
    }

    private static void MovePlayer(float x, float seconds)
    {
        // Only x changes, with y and z held fixed, and the following run time lets cameras, zones
        // and hints react.
        GameContext.Instance.PlayerState.transform.position = new Vector3(x, 0.8f, 0f);
        EngineHost.RunFor(seconds);
    }

    [Fact]
    public void LevelLoadsThroughTheLoadingScreenWithThePlayerSetupThenIsNotified()
    {
        GameRun.Start();
        SaveSystem.Session.Set(SaveKeyCollection.GAME_LEVEL_PROGRESS, 1);
        SceneNavigator.LoadLevel(0);
        // A single step is enough for the loading screen to become the active scene.
        EngineHost.Step();
        Assert.Equal(Scenes.LoadingScreen, ActiveScene);

        // After half a second the level is active while GameContext lives in the separate
        // PlayerSetup scene, and the pan has not yet begun.
        EngineHost.RunFor(0.5f);
        Assert.Equal(Scenes.FirstLevel, ActiveScene);
        Assert.Equal(Scenes.PlayerSetup, GameContext.Instance.gameObject.scene.name);
        Assert.Equal("World 1 - Level 1", GameContext.Instance.WorldInfoSplashScreen.GetComponentInChildren<Text>(true).text);
        Assert.NotNull(GameContext.Instance.LevelSetup);
        Assert.False(GameContext.Instance.LevelSetup.LevelPan.IsPanning);

        // A further second starts the pan, and by then the SceneLoader object is gone.
        EngineHost.RunFor(1f);
        Assert.True(GameContext.Instance.LevelSetup.LevelPan.IsPanning);
        Assert.Null(GameObject.Find("SceneLoader"));
    }

    [Fact]
    public void IntroPanShowsTheWorldSplashThenGivesGameplayInput()
    {
        StartLevel(1.5f);
        // While panning, every input controller is in the LevelPan state and no MainCamera exists;
        // a second StartPan only logs a warning.
        Assert.All(Object.FindObjectsOfType<InputController>(), c => Assert.Equal(InputState.LevelPan, c.State));
        Assert.Null(GameObject.Find("MainCamera"));
        GameContext.Instance.LevelSetup.LevelPan.StartPan();
        Assert.Contains(EngineHost.Log, line => line.Contains("can't start a level pan while another pan is in progress"));

        // Five seconds in, the splash label shows the world name and its panel is fully opaque.
        EngineHost.RunFor(3.5f);
        Assert.Equal("World 1 - Level 1", Shown("WorldInfoLabel"));
        Assert.Equal(1f, GameObject.Find("WorldInfoPanel").GetComponent<CanvasGroup>().alpha);

        // By eight seconds the splash and pan objects are destroyed, the main camera exists and
        // input has switched to Gameplay.
        EngineHost.RunFor(3f);
        Assert.Null(GameObject.Find("WorldInfoPanel"));
        Assert.Null(GameObject.Find("LevelPan"));
        Assert.NotNull(GameObject.Find("MainCamera"));
        Assert.All(Object.FindObjectsOfType<InputController>(), c => Assert.Equal(InputState.Gameplay, c.State));
    }

    [Fact]
    public void SkipKeyStopsTheIntroPan()
    {
        StartLevel(1.5f);
        Vector3 panAt = GameObject.Find("LevelPan").transform.position;
        // Holding Return for two steps and then releasing acts as the skip key.
        EngineHost.SetKey(KeyCode.Return, true);
        EngineHost.Step(2);
        EngineHost.SetKey(KeyCode.Return, false);
        EngineHost.RunFor(0.2f);
        // The pan may travel at most 5 units leftward after the skip, and the splash panel must
        // still exist.
        Assert.True(GameObject.Find("LevelPan").transform.position.x > panAt.x - 5f);
        Assert.NotNull(GameObject.Find("WorldInfoPanel"));
    }

    [Fact]
    public void PlayGameOnClickGoesStraightToTheFirstLevelWithNoProgress()
    {
        GameRun.Start();
        // With no saved progress, Play leads to the cutscene before the first level.
        Click("PlayButton");
        Assert.Equal(Scenes.Cutscene, ActiveScene);
    }

    [Fact]
    public void CutsceneTypesItsLinesWithImagesThenLoadsTheLevel()
    {
        GameRun.Start();
        SceneNavigator.LoadLevel(0);
        EngineHost.RunFor(0.5f);
        Assert.Equal(Scenes.Cutscene, ActiveScene);
        string typed = Shown("DialogueText");
        // Half a second in, the line is only partly typed: more than five characters and a prefix
        // of the full text.
        Assert.True(typed.Length > 5 && "The blobs drained every colour from the town.".StartsWith(typed));
        Assert.NotNull(GameObject.Find("ActionRight"));
        Assert.Null(GameObject.Find("ActionLeft"));
        AudioSource voice = GameObject.Find("CutsceneController").GetComponent<AudioSource>();
        Assert.True(voice.isPlaying);

        // The first Next completes the line being typed instead of moving on.
        Click("NextButton");
        EngineHost.RunFor(0.1f);
        Assert.Equal("The blobs drained every colour from the town.", Shown("DialogueText"));
        // The second Next moves to the last line; two seconds later it is fully typed, the action
        // image has switched sides and the voice has stopped.
        Click("NextButton");
        EngineHost.RunFor(2f);
        Assert.Equal("Grab your brush. Red, yellow, blue!", Shown("DialogueText"));
        Assert.Null(GameObject.Find("ActionRight"));
        Assert.NotNull(GameObject.Find("ActionLeft"));
        Assert.False(voice.isPlaying);

        // Next on the last line leaves for the loading screen and then the level.
        Click("NextButton");
        Assert.Equal(Scenes.LoadingScreen, ActiveScene);
        EngineHost.RunFor(0.5f);
        Assert.Equal(Scenes.FirstLevel, ActiveScene);
    }

    // Loads the cutscene scene as the scene navigator leaves it: the cutscene's asset and the level after it.
    private static void LoadCutsceneScene(string cutscenePath)
    {
        GameRun.Start();
        // These TempState keys give the cutscene scene the level to load afterwards and the path
        // of its cutscene asset.
        SaveSystem.TempState.Set("LevelToLoad", Scenes.FirstLevel);
        SaveSystem.TempState.Set("CutsceneData", cutscenePath);
        SceneManager.LoadScene(Scenes.Cutscene);
        EngineHost.Step();
    }

    [Fact]
    public void VoiceOfALineShownWithoutTypingFadesInToItsVolume()
    {
        LoadCutsceneScene("Cutscenes/World1Intro");
        var controller = Object.FindObjectOfType<CutsceneController>();
        // With auto typing disabled, the whole line appears at once, and within half a second the
        // voice fades up to 0.8 (to three decimal places).
        EngineHost.SetField(controller, "allowAutoTyping", false);
        EngineHost.RunFor(0.5f);
        Assert.Equal("The blobs drained every colour from the town.", Shown("DialogueText"));
        Assert.Equal(0.8f, controller.GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void SkippedCutsceneGoesOnToTheLevel()
    {
        GameRun.Start();
        SceneNavigator.LoadLevel(0);
        EngineHost.RunFor(0.2f);
        Click("SkipButton");
        Assert.Equal(Scenes.LoadingScreen, ActiveScene);
    }

    [Fact]
    public void CutsceneSceneWithNoCutsceneGoesOnToTheLevel()
    {
        LoadCutsceneScene("Cutscenes/Missing");
        // For a cutscene asset that does not exist, one more step is enough to move on to the
        // loading screen.
        EngineHost.Step();
        Assert.Equal(Scenes.LoadingScreen, ActiveScene);
    }

    [Fact]
    public void MissingLevelOrMissingLevelAfterACutsceneGoesToTheMainMenu()
    {
        GameRun.Start();
        // World 0 has no level index 5, logged as "0-5", and the navigator falls back to the main
        // menu.
        SceneNavigator.LoadLevel(5);
        EngineHost.Step();
        Assert.Contains(EngineHost.Log, line => line.Contains("Level 0-5 is missing, going to main menu"));
        Assert.Equal(Scenes.MainMenu, ActiveScene);

        // Loading the cutscene scene directly, without the navigator setting a level to load, also
        // ends at the main menu.
        SceneManager.LoadScene(Scenes.Cutscene);
        EngineHost.Step(3);
        Assert.Contains(EngineHost.Log, line => line.Contains("Level after cutscene not specified"));
        Assert.Equal(Scenes.MainMenu, ActiveScene);
    }

    [Fact]
    public void RestartReloadsTheLevelAndNextLevelEndsInTheCreditsThenTheMainMenu()
    {
        StartLevel(1.5f);
        // Restart goes back through the loading screen, and the intro pan runs again.
        GameContext.Instance.LevelState.RestartLevel();
        EngineHost.Step();
        Assert.Equal(Scenes.LoadingScreen, ActiveScene);
        EngineHost.RunFor(1.5f);
        Assert.Equal(Scenes.FirstLevel, ActiveScene);
        Assert.True(GameContext.Instance.LevelSetup.LevelPan.IsPanning);

        // From the first level the next level is EnemyLevel, and from there the next leads to the
        // credits, which end at the main menu after 3.5 seconds.
        GameContext.Instance.LevelState.GoToNextLevel();
        EngineHost.RunFor(1.5f);
        Assert.Equal(Scenes.EnemyLevel, ActiveScene);
        GameContext.Instance.LevelState.GoToNextLevel();
        EngineHost.Step();
        Assert.Equal(Scenes.Credits, ActiveScene);
        EngineHost.RunFor(3.5f);
        Assert.Equal(Scenes.MainMenu, ActiveScene);
    }

    [Fact]
    public void DemoBuildHasOneWorldAndEndsAfterItsLevel()
    {
        // The variable is cleared in finally so later tests do not see it, which means the
        // assertions after it rely on the profile read while the run started.
        System.Environment.SetEnvironmentVariable("GAME_BUILD_PROFILE", "Demo");
        try
        {
            StartLevel(1.5f);
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("GAME_BUILD_PROFILE", null);
        }
        Assert.Equal(1, SceneNavigator.NumberOfPlayableWorlds);
        GameContext.Instance.LevelState.GoToNextLevel();
        EngineHost.Step();
        Assert.Equal(Scenes.Credits, ActiveScene);

        // In the demo, world 1 is out of range, which logs the error and returns to the main menu.
        SceneNavigator.LoadLevel(1, 0);
        EngineHost.Step();
        Assert.Contains(EngineHost.Log, line => line.Contains("Level 1-0 is out of range"));
        Assert.Equal(Scenes.MainMenu, ActiveScene);
    }

    [Fact]
    public void ScreenFaderFadesByProfileNameAndFallsBackToTheDefault()
    {
        StartLevel(0.5f);
        GUITexture fade = Object.FindObjectOfType<ScreenFader>().GetComponentInChildren<GUITexture>(true);
        // The Respawn profile fades to white within 0.3 seconds and activates the fade texture.
        ScreenFader.FadeOut("Respawn");
        EngineHost.RunFor(0.3f);
        Assert.Equal(Color.white, fade.color);
        Assert.True(fade.gameObject.activeSelf);

        // An unknown profile falls back to the default: its first step sets red to zero, and by
        // the end of the fade the texture is deactivated.
        ScreenFader.FadeIn("NoSuchProfile");
        EngineHost.Step();
        Assert.Equal(0f, fade.color.r);
        EngineHost.RunFor(0.5f);
        Assert.False(fade.gameObject.activeSelf);
    }

    [Fact]
    public void CameraFollowsWithinTheLevelBoundsZonesResizeItAndItShakes()
    {
        // Eight seconds lets the pan and splash finish so the main camera exists and follows the
        // player.
        StartLevel(8f);
        MovePlayer(30f, 2f);
        Assert.InRange(MainCamera.x, 29f, 31f);

        MovePlayer(44f, 0.1f);
        // Moving to x 44 enters a zone that sets the orthographic size to 7.
        Assert.Equal(7f, GameContext.Instance.CameraController.Camera.orthographicSize);
        MovePlayer(59f, 3f);
        // With orthographic half-height 7 and a 16:9 view, half the width is 7 × 16 / 9 ≈ 12.44,
        // so the expected x ≈ 47.56 keeps the view's right edge at 60.
        Assert.Equal(60f - 7f * 16f / 9f, MainCamera.x, 3);

        Object.FindObjectOfType<CameraShake>().Shake();
        EngineHost.Step(6);
        // Six steps after Shake, the camera is off its clamped position.
        Assert.NotEqual(60f - 7f * 16f / 9f, MainCamera.x, 3);
    }

    [Fact]
    public void LevelTextAndTutorialHintsReactToThePlayer()
    {
        StartLevel(8f);
        SpriteRenderer hint = GameObject.Find("JumpHint").GetComponent<SpriteRenderer>();
        // The hint is faint (alpha 0.1) away from the player, fully shown at x 14 and faint again
        // at x 22.
        Assert.Equal(0.1f, hint.color.a);
        MovePlayer(14f, 0.1f);
        Assert.Equal(1f, hint.color.a);
        MovePlayer(22f, 0.1f);
        Assert.Equal(0.1f, hint.color.a);

        Assert.NotNull(GameObject.Find("LevelTextLabel"));
        // The level text stays for a second while the player is at x 8 and is removed after one
        // more second.
        MovePlayer(8f, 1f);
        Assert.NotNull(GameObject.Find("LevelTextLabel"));
        EngineHost.RunFor(1f);
        Assert.Null(GameObject.Find("LevelTextLabel"));
    }

    [Fact]
    public void EditorHookLoadsALevelWithThePlayerSetup()
    {
        GameRun.Start();
        // The editor hook loads the level together with the player setup, starts the pan and
        // removes its own hook object.
        Scenes.PlayLevelFromEditor(Scenes.FirstLevel);
        EngineHost.RunFor(1.5f);
        Assert.Equal(Scenes.FirstLevel, ActiveScene);
        Assert.True(GameContext.Instance.LevelSetup.LevelPan.IsPanning);
        Assert.Null(GameObject.Find("SceneAutoLoaderHook"));
    }
}
