/*
 * Builds the game's scenes in code by registering one builder per scene name with the engine host,
 * and assembles the main menu's objects the way a scene file would hold them. Component fields are
 * set by name through EngineHost.SetField, and values of the navigator's nested serialized types
 * are created through Serialized.New and Serialized.ArrayOf from boxed objects. The save system
 * and scene navigator are persistent, so they are built only while no instance exists, whereas
 * menus and audio are built on every load of the main menu.
 */
using UnityEngine;

/// <summary>
/// The scenes of the game, built in code as the scene files would hold them: GameObjects with the
/// game's components and their serialized fields.
/// </summary>
public static partial class Scenes
{
    public const string MainMenu = "MainMenu";
    public const string LoadingScreen = "LoadingScreen";
    public const string PlayerSetup = "PlayerSetup";
    public const string Cutscene = "Cutscene";
    public const string Credits = "Credits";
    public const string Intro = "Intro";
    public const string FirstLevel = "World_1_Level_1";

    /// <summary>
    /// Main calls this before LoadFirstScene, so the builders are in place when scenes are looked
    /// up by name.
    /// </summary>
    public static void Register()
    {
        // The project's layer settings name the ground's layer.
        EngineHost.NameLayer(GroundLayer, "Ground");
        EngineHost.RegisterScene(MainMenu, BuildMainMenu);
        RegisterLevelScenes();
        RegisterEnemyLevel();
    }

    /// <summary>
    /// The first scene: the persistent objects (save system, scene navigator) and the menus.
    /// </summary>
    private static void BuildMainMenu()
    {
        // The Exists checks keep a return to the main menu from creating second copies of the
        // persistent objects.
        if (!SaveSystem.Exists)
        {
            var save = new GameObject("SaveSystem").AddComponent<SaveSystem>();
            EngineHost.SetField(save, "saveLocation", SaveLocation.GameFolder);
            EngineHost.SetField(save, "globalSavePath", "Global.json");
            EngineHost.SetField(save, "sessionSavePath", "Session.json");
        }
        if (!SceneNavigator.Exists)
        {
            BuildSceneNavigator();
        }
        BuildMenus();
        BuildAudio();
    }

    private static void BuildSceneNavigator()
    {
        var navigator = new GameObject("SceneNavigator").AddComponent<SceneNavigator>();
        EngineHost.SetField(navigator, "intro", SceneRef(Intro));
        EngineHost.SetField(navigator, "mainMenu", SceneRef(MainMenu));
        EngineHost.SetField(navigator, "playerSetup", SceneRef(PlayerSetup));
        EngineHost.SetField(navigator, "loadingScreen", SceneRef(LoadingScreen));
        EngineHost.SetField(navigator, "cutsceneScreen", SceneRef(Cutscene));
        EngineHost.SetField(navigator, "creditsScreen", SceneRef(Credits));
        // The array has TOTAL_LEVELS slots, and only the first two are filled here, so the
        // remaining slots stay null.
        var levels = new object[SceneNavigator.TOTAL_LEVELS];
        levels[0] = SceneRef(FirstLevel);
        levels[1] = SceneRef(EnemyLevel);
        // ArrayOf turns the boxed values into an array of the navigator's nested SceneRef type,
        // which is what the field holds.
        EngineHost.SetField(navigator, "levels", Serialized.ArrayOf(typeof(SceneNavigator), "SceneRef", levels));
        SetBuildProfiles(navigator);
        // A single cutscene entry pairs IntroCutscene with level index 0, the first level.
        EngineHost.SetField(navigator, "cutscenes", Serialized.ArrayOf(typeof(SceneNavigator), "Cutscene", Serialized.New(typeof(SceneNavigator), "Cutscene", "cutsceneData", IntroCutscene, "levelIndex", 0)));
    }

    private static object SceneRef(string name)
    {
        // The path follows a fixed pattern, so "MainMenu" gives "Assets/Scenes/MainMenu.unity".
        return Serialized.New(typeof(SceneNavigator), "SceneRef", "sceneName", name, "scenePath", "Assets/Scenes/" + name + ".unity");
    }
}
