/*
 * Plays the first level through keyboard, touch, gamepad and menu input, and checks movement,
 * attacks on the level's blob, paint, health, checkpoints, pickups, pause and victory. StartLevel
 * starts the game, runs any setup while the main menu is up, loads level 0, then hands over to
 * EnterLevel. EnterLevel waits out the cutscene and intro pan until input reaches the Gameplay
 * state. Press taps a key over two frames, and Hold and Touch keep a key or finger down for engine
 * seconds. The asserted positions and counts depend on the first level's layout, such as the blob
 * stopping the player near x 7.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("Engine")]
public class PlayerTests
{
    // The first level from the start, past its cutscene and intro pan; setup runs before the load.
    private static PlayerState StartLevel(System.Action setup = null)
    {
        GameRun.Start();
        if (setup != null)
        {
            setup();
        }
        SceneNavigator.LoadLevel(0);
        return EnterLevel();
    }

    private static PlayerState EnterLevel()
    {
        EngineHost.RunFor(0.5f);
        // The cutscene skip button is clicked only when the cutscene scene is active.
        if (SceneManager.GetActiveScene().name == Scenes.Cutscene)
        {
            Click("SkipButton");
        }
        // The intro pan takes the input; the skip key ends it.
        StandaloneInputController input = Object.FindObjectOfType<StandaloneInputController>();
        // Polls for up to 300 frames for the input controller to exist and enter LevelPan, looking
        // it up again each frame because it may not exist yet.
        for (int i = 0; i < 300 && (input == null || input.State != InputState.LevelPan); i++)
        {
            EngineHost.Step();
            input = Object.FindObjectOfType<StandaloneInputController>();
        }
        Press(KeyCode.Return);
        // After Return, up to 600 frames are allowed for the switch to Gameplay; the assert below
        // fails the test if the switch never happens.
        for (int i = 0; i < 600 && input.State != InputState.Gameplay; i++)
        {
            EngineHost.Step();
        }
        Assert.Equal(InputState.Gameplay, input.State);
        return GameContext.Instance.PlayerState;
    }

    private static void Press(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Step();
        EngineHost.SetKey(key, false);
        EngineHost.Step();
    }

    private static void Hold(KeyCode key, float seconds)
    {
        EngineHost.SetKey(key, true);
        EngineHost.RunFor(seconds);
        EngineHost.SetKey(key, false);
        EngineHost.Step();
    }

    private static void Click(string name)
    {
        Assert.True(EventSystem.current.Click(MenuCommands.FindActive(name)), name);
        EngineHost.Step();
    }

    private static BlobState Blob
    {
        // Looked up by name on every access rather than cached, so after a restart it finds the
        // blob in the current scene.
        get { return GameObject.Find("Blob").GetComponent<BlobState>(); }
    }

    // Walks right until the blob stops the player, just in reach of the brush.
    private static void WalkToBlob()
    {
        Hold(KeyCode.RightArrow, 2f);
        // The blob blocks the player between x 7 and 7.2; tests that attack it start from here.
        Assert.InRange(GameContext.Instance.PlayerState.transform.position.x, 7f, 7.2f);
    }

    [Fact]
    public void WalksBothWaysAndJumpsFromTheGround()
    {
        PlayerState player = StartLevel();
        // Half a second of walking right covers about 2.5 units.
        Hold(KeyCode.RightArrow, 0.5f);
        Assert.InRange(player.transform.position.x, 2.3f, 2.7f);
        // A walks left back to about 0 and sets localScale.x to -1, which faces the player left.
        Hold(KeyCode.A, 0.5f);
        Assert.InRange(player.transform.position.x, -0.2f, 0.2f);
        Assert.Equal(-1f, player.transform.localScale.x);

        // A jump rises above 2 within 0.3 seconds; after another second the player is back at the
        // ground height of 0.8.
        Press(KeyCode.Space);
        EngineHost.RunFor(0.3f);
        Assert.True(player.transform.position.y > 2f);
        EngineHost.RunFor(1f);
        Assert.Equal(0.8f, player.transform.position.y, 2);
    }

    [Fact]
    public void TouchArrowWalksTheMovedJumpArrowJumpsAndThePauseButtonPausesOnMobile()
    {
        // The layout editor moves the jump arrow 100 left and 50 up from its default (-150, 150)
        // off the bottom right corner; the in-game arrow is where the editor showed it.
        PlayerState player = StartLevel(() =>
        {
            // Android is set before the level loads, so the level uses the touch controls.
            EngineHost.Platform = RuntimePlatform.Android;
            Click("OptionsButton");
            Click("LayoutButton");
            Assert.True(EventSystem.current.Drag(MenuCommands.FindActive("JumpArrowHandle"), new Vector2(-100f, 50f)));
            Click("SaveLayoutButton");
        });
        // Touch positions are screen pixels: (400,150) is on the walk arrow, and a 1-second hold
        // there moves the player to between x 4 and 6.
        Touch(400f, 150f, 1f);
        Assert.InRange(player.transform.position.x, 4f, 6f);
        // The jump arrow's default (-150,150) from the bottom-right corner of a 1920x1080 screen
        // is (1770,150); the saved drag of (-100,50) puts it at (1670,200).
        Touch(1670f, 200f, 0f);
        EngineHost.RunFor(0.2f);
        Assert.True(player.transform.position.y > 1.5f);
        // (1870,1030) is near the top-right corner, where the pause button is; pausing sets
        // timeScale to 0.
        Touch(1870f, 1030f, 0f);
        Assert.Equal(0f, Time.timeScale);
    }

    // A finger held on the screen point for the given seconds, then lifted.
    private static void Touch(float x, float y, float seconds)
    {
        EngineHost.SetTouch(0, new Vector2(x, y), TouchPhase.Began);
        EngineHost.Step();
        EngineHost.RunFor(seconds);
        EngineHost.SetTouch(0, new Vector2(x, y), TouchPhase.Ended);
        EngineHost.Step();
    }

    [Fact]
    public void ColourChangesByCycleDirectAndTouchButtons()
    {
        PlayerState player = StartLevel();
        // E cycles forward from red to yellow to blue, and Q steps back.
        Press(KeyCode.E);
        Assert.Equal(AttackColor.YELLOW, player.AttackColor);
        Press(KeyCode.E);
        Assert.Equal(AttackColor.BLUE, player.AttackColor);
        Press(KeyCode.Q);
        Assert.Equal(AttackColor.YELLOW, player.AttackColor);
        // The number keys pick a colour directly: 1 red, 2 yellow, 3 blue.
        Press(KeyCode.Alpha1);
        Assert.Equal(AttackColor.RED, player.AttackColor);
        Click("ColorBlueButton");
        Assert.Equal(AttackColor.BLUE, player.AttackColor);
    }

    [Fact]
    public void MeleeHurtsOnlyABlobOfThePlayersColour()
    {
        StartLevel();
        WalkToBlob();
        // With blue selected, the brush leaves the blob at 3 health.
        Press(KeyCode.Alpha3);
        Press(KeyCode.J);
        EngineHost.RunFor(0.5f);
        Assert.Equal(3, Blob.CurrentHealth);

        // Red is the blob's colour, so the same brush hit takes it from 3 to 2.
        Press(KeyCode.Alpha1);
        Press(KeyCode.J);
        EngineHost.RunFor(0.5f);
        Assert.Equal(2, Blob.CurrentHealth);

        // An attack with no sound of its own (none set in the scene) hits as well.
        EngineHost.SetField(GameContext.Instance.PlayerController.MeleeAttack, "attackSound", string.Empty);
        Press(KeyCode.J);
        EngineHost.RunFor(0.5f);
        Assert.Equal(1, Blob.CurrentHealth);
        Assert.DoesNotContain(EngineHost.Log, line => line.Contains("NullReferenceException"));
    }

    [Fact]
    public void RangedShotCostsPaintAndKillsTheBlob()
    {
        PlayerState player = StartLevel();
        // A shot fired from the start point does not reach the blob, which stays at 3.
        Press(KeyCode.K);
        EngineHost.RunFor(1f);
        Assert.Equal(3, Blob.CurrentHealth);

        Hold(KeyCode.RightArrow, 0.7f);
        Assert.Equal(3, player.PaintMeter.CurrentPaint);
        // Each shot costs 2 paint, taking the meter from 3 to 1.
        Press(KeyCode.K);
        Assert.Equal(1, player.PaintMeter.CurrentPaint);
        EngineHost.RunFor(0.3f);
        // The ball's flight sound follows it.
        Transform ball = Object.FindObjectOfType<PaintBall>().transform;
        // Single fails if no effect, or more than one, is playing this track; its x must match the
        // ball's to one decimal place.
        AudioMaster.SoundEffect flight = Object.FindObjectsOfType<AudioMaster.SoundEffect>().Single(e => e.IsPlaying && e.AudioTrack.name == "PaintBallFlight");
        Assert.Equal(ball.position.x, flight.transform.position.x, 1);
        EngineHost.RunFor(0.7f);
        // One ball takes the blob from 3 to 0, and the HUD counter then reads 1x.
        Assert.Equal(0, Blob.CurrentHealth);
        Assert.Equal("1x", GameObject.Find("EnemyCount").GetComponent<Text>().text);
    }

    [Fact]
    public void RainbowNeedsAFullMeterAndHurtsAnyColourFromKeyOrSlide()
    {
        PlayerState player = StartLevel();
        // With yellow selected and the meter not full, L fires no rainbow and the blob keeps 3
        // health.
        Press(KeyCode.Alpha2);
        Hold(KeyCode.RightArrow, 0.7f);
        Press(KeyCode.L);
        EngineHost.RunFor(1f);
        Assert.Equal(3, Blob.CurrentHealth);

        // Adding 10 fills the meter. Dragging the red colour button 280 pixels right is the slide
        // that fires the rainbow: it empties the meter and kills the red blob even though yellow
        // is selected.
        player.PaintMeter.Add(10);
        Assert.True(EventSystem.current.Drag(MenuCommands.FindActive("ColorRedButton"), new Vector2(280f, 0f)));
        EngineHost.RunFor(1f);
        Assert.Equal(0, player.PaintMeter.CurrentPaint);
        Assert.Equal(0, Blob.CurrentHealth);
    }

    [Fact]
    public void BumpLowersHealthOnTheHudAndKnockDownPushesBack()
    {
        PlayerState player = StartLevel();
        WalkToBlob();
        // Touching the blob costs one of the player's 3 hearts.
        Assert.Equal(2, player.CurrentHealth);
        EngineHost.RunFor(1f);
        // The hearts are checked after a further second: Heart2 is empty and Heart1 is full.
        Assert.Equal(0f, GameObject.Find("Heart2").GetComponent<Image>().fillAmount);
        Assert.Equal(1f, GameObject.Find("Heart1").GetComponent<Image>().fillAmount);

        // After KnockDown(-1f, 0.5f), the player ends left of x 6 despite holding right for 0.4
        // seconds, having started at about 7 by the blob.
        GameContext.Instance.PlayerController.KnockDown(-1f, 0.5f);
        Hold(KeyCode.RightArrow, 0.4f);
        Assert.True(player.transform.position.x < 6f);
    }

    [Fact]
    public void DeathRespawnsAtTheFurthestCheckpointWithFullHealth()
    {
        PlayerState player = StartLevel();
        // Placed at x 15, the player dies while walking right for 3 seconds.
        player.transform.position = new Vector3(15f, 0.8f, 0f);
        Hold(KeyCode.RightArrow, 3f);
        Assert.False(player.IsAlive);
        // Two seconds later the player is alive again, at full health of 3, at the checkpoint near
        // x 16.
        EngineHost.RunFor(2f);
        Assert.True(player.IsAlive);
        Assert.Equal(3, player.CurrentHealth);
        Assert.InRange(player.transform.position.x, 15.9f, 16.1f);
    }

    [Fact]
    public void PickupsFillThePaintMeterAndHeal()
    {
        PlayerState player = StartLevel();
        WalkToBlob();
        Assert.Equal(3, player.PaintMeter.CurrentPaint);
        Assert.Equal(2, player.CurrentHealth);
        Press(KeyCode.Alpha1);
        // Three red brush hits take the blob from 3 to 0, clearing the way.
        for (int i = 0; i < 3; i++)
        {
            Press(KeyCode.J);
            EngineHost.RunFor(0.5f);
        }
        // Walking on past the blob collects pickups that heal to 3 and fill the meter to its
        // maximum of 10.
        Hold(KeyCode.RightArrow, 1.4f);
        Assert.Equal(3, player.CurrentHealth);
        Assert.Equal(10, player.PaintMeter.CurrentPaint);
        EngineHost.RunFor(1f);
        // The HUD fill bar is only read as full after a further second.
        Assert.Equal(1f, GameObject.Find("PaintFill").GetComponent<Image>().fillAmount, 2);
    }

    [Fact]
    public void CollectiblesUnlockWhenProgressIsSavedAndTheFullSetGivesItsHeart()
    {
        PlayerState player = StartLevel();
        // A painting is shown until it is picked up.
        Assert.NotNull(GameObject.Find("CollectibleBody"));
        // Standing for 0.2 seconds at x 23 and then at x 32 picks up the level's paintings.
        foreach (float x in new[] { 23f, 32f })
        {
            player.transform.position = new Vector3(x, 0.8f, 0f);
            EngineHost.RunFor(0.2f);
        }
        Assert.Null(GameObject.Find("CollectibleBody"));
        // Picked-up paintings are not unlocked until SaveProgress runs.
        Assert.False(CollectibleSystem.IsCollectibleUnlocked("RedSet", "Red1"));
        GameContext.Instance.LevelState.SaveProgress();
        Assert.True(CollectibleSystem.IsCollectibleUnlocked("RedSet", "Red1"));
        Assert.True(CollectibleSystem.IsCollectibleUnlocked("RedSet", "Red2"));
        // timeScale is forced back to 1 before the restart, so the reloaded level runs.
        Time.timeScale = 1f;
        GameContext.Instance.LevelState.RestartLevel();
        // With the red set complete, max health rises from 3 to 4.
        Assert.Equal(4, EnterLevel().MaxHealth);

        // The blue set's perk: one brush hit now takes the blob from 3 to 1 (before the set, to 2).
        foreach (string id in new[] { "Blue1", "Blue2", "Blue3" })
        {
            CollectibleSystem.UnlockCollectible("BlueSet", id);
        }
        GameContext.Instance.LevelState.RestartLevel();
        EnterLevel();
        WalkToBlob();
        Press(KeyCode.J);
        EngineHost.RunFor(0.5f);
        Assert.Equal(1, Blob.CurrentHealth);
    }

    [Fact]
    public void PauseResumeRestartAndQuitToMenu()
    {
        StartLevel();
        // By gamepad: its pause button, then confirm on the first button, Resume.
        Press(KeyCode.JoystickButton7);
        Assert.Equal(0f, Time.timeScale);
        // Submit acts on the selected Resume button, which puts timeScale back to 1.
        EventSystem.current.Submit();
        Assert.Equal(1f, Time.timeScale);

        // Options from the pause screen, and back to it.
        Press(KeyCode.Escape);
        Click("PauseOptionsButton");
        // While its options screen is up, the pause screen is hidden, so ResumeButton is not found
        // as active.
        Assert.Null(MenuCommands.FindActive("ResumeButton"));
        Click("OptionsBack");
        // Restart unpauses and reloads the level, so EnterLevel has to get past the intro again.
        Click("RestartButton");
        Assert.Equal(1f, Time.timeScale);
        EnterLevel();
        Assert.Equal(Scenes.FirstLevel, SceneManager.GetActiveScene().name);

        Press(KeyCode.Escape);
        Click("QuitLevelButton");
        // Under the popup the pause screen's buttons are not live.
        Click("ResumeButton");
        Click("ConfirmQuitButton");
        EngineHost.RunFor(1.5f);
        // 1.5 seconds after the confirm, the main menu is active and the level's GameContext no
        // longer exists.
        Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
        Assert.False(GameContext.Exists);
    }

    [Fact]
    public void PortalSavesStarsAndTimeAndShowsVictory()
    {
        PlayerState player = StartLevel();
        player.transform.position = GameContext.Instance.WorldPortal.transform.position;
        EngineHost.RunFor(1.5f);
        Assert.Equal(0f, Time.timeScale);
        LevelStats stats = SaveSystem.Session.Get<LevelStats[]>("Game.LevelStats", null)[0];
        // Reaching the portal within 1.5 seconds earns silver stars two and three but not star
        // one, records a time between 1 and 5 seconds, and raises progress to 1.
        Assert.Equal(LevelStats.SILVER_STAR_TWO | LevelStats.SILVER_STAR_THREE, stats.UnlockedStars);
        Assert.InRange(stats.FastestTime, 1f, 5f);
        Assert.Equal(1, SaveSystem.Session.Get(SaveKeyCollection.GAME_LEVEL_PROGRESS, 0));
        // The shown time is the recorded one, not one that ran on through the popup's delay.
        Assert.Equal(string.Format("{0}\nSeconds\n\nFastest: {0}", stats.FastestTime.ToString("0.0")), GameObject.Find("ElapsedTime").GetComponent<Text>().text);

        // The first button, Next Level, is selected for a gamepad's confirm.
        EventSystem.current.Submit();
        EngineHost.RunFor(1.5f);
        Assert.Equal("World_1_Level_2", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DebugScreenTogglesGodModeFillsHealsAndKills()
    {
        PlayerState player = StartLevel();
        WalkToBlob();
        // Shift is held across the F10 tap so both keys are down in the same frame, which opens
        // the debug screen.
        EngineHost.SetKey(KeyCode.LeftShift, true);
        Press(KeyCode.F10);
        EngineHost.SetKey(KeyCode.LeftShift, false);
        Click("GodModeButton");
        Assert.True(PlayerState.GodMode);
        Assert.Equal("God Mode: On", GameObject.Find("GodModeButton").GetComponent<Text>().text);
        // God mode is switched off again before the other buttons are used.
        Click("GodModeButton");
        Click("FillPaintMeterButton");
        Click("RestoreHealthButton");
        Click("KillAllEnemiesButton");
        Assert.Equal(10, player.PaintMeter.CurrentPaint);
        Assert.Equal(3, player.CurrentHealth);
        Assert.Equal(0, Blob.CurrentHealth);

        Click("UnlockLevelsButton");
        // Unlocking sets progress to 80, which is every level.
        Assert.Equal(80, SaveSystem.Session.Get<int>("Game.LevelProgress", 0));
        Click("DeleteSaveDataButton");
        // Deleting save data resets progress to 0 and stores the current game version in the new
        // session instead of Version.Zero.
        Assert.Equal(0, SaveSystem.Session.Get<int>("Game.LevelProgress", 0));
        Assert.Equal(Luminosity.ProjectSettings.GameVersion, SaveSystem.Session.Get(SaveKeyCollection.GAME_VERSION, Luminosity.Version.Zero));
        Click("CloseDebugButton");
        Assert.Equal(1f, Time.timeScale);
    }
}
