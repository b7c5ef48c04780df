/*
 * Registers the scenes of the level flow with the host and builds each one's objects when asked,
 * and prints what the screen currently shows. RegisterLevelScenes pairs scene names with builder
 * methods and stores the intro cutscene data under a resource path. BuildPlayerSetup creates the
 * GameContext first and hands it every shared object (camera controller, colour mask viewport,
 * world splash, portal) before the player is added, while BuildFirstLevel uses AddLevelSetup and
 * Trigger to lay out a level's bounds, intro pan and trigger zones. PrintLevelStatus finds objects
 * by the names these builders give them, so a renamed object silently drops out of its report.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes of the scene flow: loading screen, player setup (added on top of each level),
/// cutscene, credits and the first level.
/// </summary>
public static partial class Scenes
{
    private static void RegisterLevelScenes()
    {
        // Each scene name is paired with the method that builds that scene's objects.
        EngineHost.RegisterScene(LoadingScreen, BuildLoadingScreen);
        EngineHost.RegisterScene(PlayerSetup, BuildPlayerSetup);
        EngineHost.RegisterScene(Cutscene, BuildCutscene);
        EngineHost.RegisterScene(Credits, BuildCredits);
        // The cutscene data is created here at registration, so it already exists under the
        // IntroCutscene path before any scene asks for it.
        EngineHost.RegisterResource(IntroCutscene, IntroCutsceneData());
        EngineHost.RegisterScene(FirstLevel, BuildFirstLevel);
    }

    /// <summary>
    /// As the editor plays a level scene on its own: a SceneAutoLoaderHook loads it, adds the
    /// player setup and sends the level notifications.
    /// </summary>
    public static void PlayLevelFromEditor(string level)
    {
        // The hook is made in whichever scene is current; setting SceneToLoad is all it is given.
        new GameObject("SceneAutoLoaderHook").AddComponent<SceneAutoLoaderHook>().SceneToLoad = level;
    }

    /// <summary>
    /// The builds: Full (every world) and Demo (world 1, its first level only). The example is the
    /// build that the GAME_BUILD_PROFILE variable names, Full by default.
    /// </summary>
    private static void SetBuildProfiles(SceneNavigator navigator)
    {
        // Both arrays hold one flag per level across all worlds, indexed from 0; firstLevel marks
        // only index 0.
        var all = new bool[SceneNavigator.TOTAL_LEVELS];
        var firstLevel = new bool[SceneNavigator.TOTAL_LEVELS];
        all.Populate(true);
        firstLevel[0] = true;
        // The profiles are built as SceneNavigator's nested BuildProfile type by name; their order
        // matters, because selectedBuildProfile is an index into this array, Full at 0 and Demo at
        // 1.
        EngineHost.SetField(navigator, "buildProfiles", Serialized.ArrayOf(typeof(SceneNavigator), "BuildProfile",
            Serialized.New(typeof(SceneNavigator), "BuildProfile", "name", "Full", "numberOfWorlds", SceneNavigator.NUMBER_OF_WORLDS, "levelsIncludedInBuild", all),
            Serialized.New(typeof(SceneNavigator), "BuildProfile", "name", "Demo", "numberOfWorlds", 1, "levelsIncludedInBuild", firstLevel)));
        // Only the exact, case-sensitive value "Demo" picks index 1; an unset variable or "demo"
        // picks Full.
        EngineHost.SetField(navigator, "selectedBuildProfile", System.Environment.GetEnvironmentVariable("GAME_BUILD_PROFILE") == "Demo" ? 1 : 0);
    }

    private static void BuildLoadingScreen()
    {
        var loader = new GameObject("SceneLoader");
        // The loading screen gets its own AudioListener on the SceneLoader object; the label has
        // no parent, so it sits at the scene root.
        loader.AddComponent<AudioListener>();
        loader.AddComponent<SceneLoader>();
        UIText("LoadingText", null, "Loading...");
    }

    /// <summary>
    /// The credits roll, then LoadMainMenuAction goes back to the main menu.
    /// </summary>
    private static void BuildCredits()
    {
        UIText("CreditsText", null, "Thanks for playing!");
        var action = new GameObject("LoadMainMenu").AddComponent<LoadMainMenuAction>();
        // The main menu is loaded on start after a delay of 3.
        EngineHost.SetField(action, "delay", 3f);
        EngineHost.SetField(action, "loadOnStart", true);
    }

    /// <summary>
    /// The objects every level shares, held by the GameContext. The player, its HUD and input are
    /// added by AddPlayer.
    /// </summary>
    private static void BuildPlayerSetup()
    {
        // The context comes first because every following object is set on it.
        var context = new GameObject("GameContext").AddComponent<GameContext>();
        var renderTextures = new GameObject("RenderTextureManager").AddComponent<RenderTextureManager>();
        EngineHost.SetField(context, "renderTextureManager", renderTextures);

        var mainCamera = new GameObject("MainCamera");
        mainCamera.tag = "MainCamera";
        // At z -10 the orthographic camera sits in front of the 2D content at z 0; the aspect is
        // fixed at 16:9.
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        var camera = mainCamera.AddComponent<Camera>();
        camera.orthographic = true;
        camera.aspect = 16f / 9f;
        var shake = mainCamera.AddComponent<CameraShake>();
        // The default must name one of the profiles below; Damage shakes 0.2 and Block 0.1, both
        // along the same curve.
        EngineHost.SetField(shake, "defaultProfile", "Damage");
        EngineHost.SetField(shake, "profiles", new[] { ShakeProfile("Damage", 0.2f), ShakeProfile("Block", 0.1f) });
        var cameraController = mainCamera.AddComponent<CameraController>();
        EngineHost.SetField(cameraController, "margin", new Vector2(1f, 1f));
        EngineHost.SetField(cameraController, "smoothing", new Vector2(5f, 5f));
        EngineHost.SetField(context, "cameraController", cameraController);

        var viewport = new GameObject("ColorMaskViewport").AddComponent<ColorMaskViewport>();
        // The viewport is handed this main camera as its target.
        EngineHost.SetField(viewport, "target", camera);
        EngineHost.SetField(context, "colorMaskViewport", viewport);

        var splash = new GameObject("WorldInfoSplashScreen").AddComponent<UIWorldInfoSplashScreen>();
        var panel = new GameObject("WorldInfoPanel");
        panel.transform.SetParent(splash.transform);
        // The CanvasGroup on the panel is the splash's root panel; its alpha is what
        // PrintLevelStatus reports next to the label text.
        EngineHost.SetField(splash, "rootPanel", panel.AddComponent<CanvasGroup>());
        EngineHost.SetField(splash, "worldInfoLabel", UIText("WorldInfoLabel", panel.transform, string.Empty));
        EngineHost.SetField(context, "worldInfoSplashScreen", splash);

        var portal = new GameObject("WorldPortal");
        // A 1 by 2 trigger box: as a trigger it reports overlaps without stopping anything
        // physically.
        var portalTrigger = portal.AddComponent<BoxCollider2D>();
        portalTrigger.isTrigger = true;
        portalTrigger.size = new Vector2(1f, 2f);
        EngineHost.SetField(context, "worldPortal", portal.AddComponent<WorldPortal>());

        // The fader and music selector need nothing from the context; AddPlayer and
        // AddPlayerSetupObjects run last, when the context already holds every shared object
        // above.
        BuildScreenFader();
        AddMusicSelector();
        AddPlayer(context);
        AddPlayerSetupObjects(context);
    }

    /// <summary>
    /// The player, HUD, input and level state of the player-setup scene, set on the context.
    /// </summary>
    static partial void AddPlayer(GameContext context);

    private static void BuildScreenFader()
    {
        var fader = new GameObject("ScreenFader").AddComponent<ScreenFader>();
        var texture = new GameObject("FadeTexture");
        texture.transform.SetParent(fader.transform);
        var camera = new GameObject("FadeCamera");
        camera.transform.SetParent(fader.transform);
        // The fader gets a child GUITexture to colour and a child camera; PrintLevelStatus prints
        // that texture's colour.
        EngineHost.SetField(fader, "fadeGUITexture", texture.AddComponent<GUITexture>());
        EngineHost.SetField(fader, "fadeCamera", camera.AddComponent<Camera>());
        EngineHost.SetField(fader, "ignoreTimescale", true);
        // The default must name one of the profiles: Default fades to black over 0.5, Respawn to
        // white over 0.25.
        EngineHost.SetField(fader, "defaultProfile", "Default");
        EngineHost.SetField(fader, "fadeProfiles", new[] { FadeProfile("Default", Color.black, 0.5f), FadeProfile("Respawn", Color.white, 0.25f) });
    }

    /// <summary>
    /// World 1, level 1: x -14 to 60 (the imported map west of the start), the player starting at 0, the portal at the right.
    /// </summary>
    private static void BuildFirstLevel()
    {
        BuildLevelObjects();
        // Bounds run from (-14, -10) to (60, 20), with the portal spawn at (56, 1) facing Left;
        // see AddLevelSetup for the pan these give.
        var setup = AddLevelSetup(new Vector2(-14f, -10f), new Vector2(60f, 20f), new Vector3(56f, 1f, 0f), PortalDirection.Left);
        var parallax = new GameObject("Parallax").AddComponent<ParallaxBackground>();
        var hills = new GameObject("Hills");
        hills.transform.SetParent(parallax.transform);
        // One layer, Hills, with scroll speed 0.5 across and 0 up, moving the empty Hills object.
        EngineHost.SetField(parallax, "layers", new[] { new ParallaxLayer { name = "Hills", scrollSpeed = new Vector2(0.5f, 0f), objects = new[] { hills.transform } } });
        EngineHost.SetField(setup, "parallaxBackground", parallax);

        // A trigger box of 8 by 6 centred at (44, 2), whose CameraZone size is set to 7.
        EngineHost.SetField(Trigger("CameraZone", new Vector2(44f, 2f), new Vector2(8f, 6f)).AddComponent<CameraZone>(), "size", 7f);

        var levelText = Trigger("LevelTextTrigger", new Vector2(8f, 2f), new Vector2(2f, 4f)).AddComponent<LevelText>();
        // The label is made at the scene root, and its own object is the only dependant the
        // LevelText is given.
        levelText.levelText = UIText("LevelTextLabel", null, "Paint the blobs of your colour!");
        levelText.textDependants = new[] { levelText.levelText.gameObject };

        var tutorial = Trigger("TutorialTrigger", new Vector2(14f, 2f), new Vector2(6f, 4f)).AddComponent<TutorialLevelHelpers>();
        var jumpHint = new GameObject("JumpHint");
        jumpHint.transform.SetParent(tutorial.transform);
        // The only helper is the JumpHint's SpriteRenderer, whose alpha PrintLevelStatus reports.
        tutorial.helpers = new[] { jumpHint.AddComponent<SpriteRenderer>() };

        AddLevelObjects();
    }

    /// <summary>
    /// The level's checkpoints, pickups and enemies.
    /// </summary>
    static partial void AddLevelObjects();

    /// <summary>
    /// A level's LevelSetup: its bounds, the portal's spawn point, and the intro pan from the
    /// portal back to the start (3 seconds), at the height of the level's middle.
    /// </summary>
    public static LevelSetup AddLevelSetup(Vector2 bottomLeft, Vector2 topRight, Vector3 portalSpawn, PortalDirection portalDirection)
    {
        var setup = new GameObject("LevelSetup").AddComponent<LevelSetup>();
        EngineHost.SetField(setup, "levelBottomLeft", bottomLeft);
        EngineHost.SetField(setup, "levelTopRight", topRight);
        EngineHost.SetField(setup, "portalDirection", portalDirection);
        // The pan runs at the middle height of the level; for the first level (-10 + 20) / 2 = 5.
        float panY = (bottomLeft.y + topRight.y) / 2f;

        var pan = new GameObject("LevelPan");
        pan.transform.SetParent(setup.transform);
        // The pan camera starts 4 units left of the portal spawn, at z -10 like the main camera;
        // first level: 56 - 4 = 52.
        pan.transform.position = new Vector3(portalSpawn.x - 4f, panY, -10f);
        pan.AddComponent<Camera>().orthographic = true;
        var panListener = pan.AddComponent<AudioListener>();
        // The pan's listener starts disabled and is handed to the CameraPan with the camera
        // object.
        panListener.enabled = false;
        var levelPan = pan.AddComponent<CameraPan>();
        var panEnd = new GameObject("LevelPanEnd");
        panEnd.transform.SetParent(setup.transform);
        // The pan ends 9 units right of the left bound; first level: -14 + 9 = -5.
        panEnd.transform.position = new Vector3(bottomLeft.x + 9f, panY, -10f);
        EngineHost.SetField(levelPan, "audioListener", panListener);
        EngineHost.SetField(levelPan, "end", panEnd.transform);
        // The distance from start to end is (portal x - 4) - (left + 9) = portal x - left - 13,
        // divided by 3 so the pan takes 3 seconds; first level: (56 + 14 - 13) / 3 = 19 units per
        // second over 57 units.
        EngineHost.SetField(levelPan, "panSpeed", (portalSpawn.x - bottomLeft.x - 13f) / 3f);
        EngineHost.SetField(setup, "levelPan", levelPan);

        var portalSpawnPoint = new GameObject("PortalSpawnPoint");
        // Unlike the pan objects, the spawn point is left at the scene root, not under the setup.
        portalSpawnPoint.transform.position = portalSpawn;
        EngineHost.SetField(setup, "portalSpawnPoint", portalSpawnPoint.transform);
        return setup;
    }

    private static GameObject Trigger(string name, Vector2 position, Vector2 size)
    {
        var go = new GameObject(name);
        // The Vector2 gives the trigger a z of 0.
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
        return go;
    }

    private const string IntroCutscene = "Cutscenes/World1Intro";

    /// <summary>
    /// Plays the cutscene whose asset path the scene navigator left in TempState, then loads the
    /// level. The Next button skips the typing, then shows the next line.
    /// </summary>
    private static void BuildCutscene()
    {
        // An EventSystem in the scene is what lets the Buttons below receive clicks.
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        var ui = new GameObject("CutsceneUI").AddComponent<CutsceneUI>();
        var root = new GameObject("CutsceneRoot").AddComponent<RectTransform>();
        root.SetParent(ui.transform);
        EngineHost.SetField(ui, "root", root);
        EngineHost.SetField(ui, "background", UIImage("Background", root));
        EngineHost.SetField(ui, "bustImage", UIImage("Bust", root));
        EngineHost.SetField(ui, "textLine", UIText("DialogueText", root, string.Empty));
        EngineHost.SetField(ui, "actionImageLeft", UIImage("ActionLeft", root));
        EngineHost.SetField(ui, "actionImageCenter", UIImage("ActionCenter", root));
        EngineHost.SetField(ui, "actionImageRight", UIImage("ActionRight", root));
        var next = UIImage("NextButton", root).gameObject.AddComponent<Button>();
        // Runtime listeners run in the order they were added, so each click first finishes any
        // typing and then moves to the next line.
        next.onClick.AddListener(ui.SkipDialogueLine);
        next.onClick.AddListener(ui.ShowNextDialogueLine);
        UIImage("SkipButton", root).gameObject.AddComponent<Button>().onClick.AddListener(ui.SkipCutscene);

        var controllerObject = new GameObject("CutsceneController");
        var controller = controllerObject.AddComponent<CutsceneController>();
        EngineHost.SetField(controller, "cutsceneUI", ui);
        // The controller's AudioListener and AudioSource both sit on its own object;
        // PrintLevelStatus reads that source to show the voice clip playing.
        EngineHost.SetField(controller, "audioListener", controllerObject.AddComponent<AudioListener>());
        EngineHost.SetField(controller, "audioSource", controllerObject.AddComponent<AudioSource>());
    }

    private static CutsceneData IntroCutsceneData()
    {
        var data = ScriptableObject.CreateInstance<CutsceneData>();
        data.name = "World1Intro";
        data.background = new Sprite("GreyTown");
        data.backgroundScale = Vector3.one;
        // The first line has a 2-second voice clip and one action on the right; the second has no
        // voice and two actions, left and centre.
        data.entries = new[]
        {
            Line("The blobs drained every colour from the town.", "Painter", EngineHost.NewAudioClip("Voice1", 2f), Action("Blobs", DialogueAction.Anchor.Right)),
            Line("Grab your brush. Red, yellow, blue!", "Painter", null, Action("Brush", DialogueAction.Anchor.Left), Action("Palette", DialogueAction.Anchor.Center))
        };
        return data;
    }

    private static DialogueEntry Line(string text, string bust, AudioClip voice, params DialogueAction[] actions)
    {
        // Every line plays its voice at 0.8, and its bust sprite is named after the speaker.
        return new DialogueEntry { text = text, bust = new Sprite(bust), audio = voice, audioVolume = 0.8f, actions = actions };
    }

    private static DialogueAction Action(string sprite, DialogueAction.Anchor anchor)
    {
        return new DialogueAction { name = sprite, sprite = new Sprite(sprite), anchor = anchor, offset = Vector2.zero, scale = Vector3.one };
    }

    private static Image UIImage(string name, Transform parent)
    {
        var go = new GameObject(name);
        // A null parent leaves the object at the scene root.
        go.transform.SetParent(parent);
        return go.AddComponent<Image>();
    }

    private static Text UIText(string name, Transform parent, string text)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        var label = go.AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static CameraShake.ShakeProfile ShakeProfile(string name, float distance)
    {
        // The curve starts at 0, peaks at 1 at time 0.1 and is back at 0 by 0.3, so the shake is
        // strongest early and dies out.
        var curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.3f, 0f));
        return new CameraShake.ShakeProfile { name = name, shakeDistance = distance, shakeCurve = curve };
    }

    private static ScreenFader.FadeProfile FadeProfile(string name, Color color, float duration)
    {
        return new ScreenFader.FadeProfile { name = name, color = color, duration = duration };
    }

    /// <summary>
    /// What the screen shows of the level flow: the world splash, a cutscene line, the fade.
    /// </summary>
    public static void PrintLevelStatus()
    {
        // Each section prints only when its object is found; GameObject.Find returns only active
        // objects, so what prints follows the loaded scenes and shown screens.
        GameObject splash = GameObject.Find("WorldInfoPanel");
        if (splash != null)
        {
            // The label is looked up with its panel, as BuildPlayerSetup makes them together.
            System.Console.WriteLine("[Screen] splash: " + GameObject.Find("WorldInfoLabel").GetComponent<Text>().text + " (alpha " + splash.GetComponent<CanvasGroup>().alpha.ToString("0.00") + ")");
        }
        GameObject cutscene = GameObject.Find("CutsceneRoot");
        if (cutscene != null)
        {
            string images = string.Empty;
            foreach (string name in new[] { "ActionLeft", "ActionCenter", "ActionRight" })
            {
                GameObject image = GameObject.Find(name);
                // Action images that are not active are left out of the list.
                images += image != null ? " [" + image.GetComponent<Image>().sprite.name + "]" : string.Empty;
            }
            AudioSource voice = GameObject.Find("CutsceneController").GetComponent<AudioSource>();
            images += voice.isPlaying ? " (voice " + voice.clip.name + ")" : string.Empty;
            System.Console.WriteLine("[Screen] cutscene: " + GameObject.Find("Bust").GetComponent<Image>().sprite.name + ": \"" + GameObject.Find("DialogueText").GetComponent<Text>().text + "\"" + images);
        }
        GameObject camera = GameObject.Find("MainCamera");
        GameObject levelPan = GameObject.Find("LevelPan");
        if (levelPan != null || camera != null)
        {
            // While the level pan exists it is reported instead of the main camera, e.g. "[Screen]
            // level pan at (52, 5)" at the start of the first level's intro.
            Transform view = levelPan != null ? levelPan.transform : camera.transform;
            System.Console.WriteLine("[Screen] " + (levelPan != null ? "level pan" : "camera") + " at (" + view.position.x.ToString("0.#") + ", " + view.position.y.ToString("0.#") + "), size " + view.GetComponent<Camera>().orthographicSize.ToString("0.#"));
        }
        foreach (string name in new[] { "LoadingText", "CreditsText", "LevelTextLabel" })
        {
            GameObject text = GameObject.Find(name);
            if (text != null)
            {
                // The alpha is that of the Text's own colour.
                System.Console.WriteLine("[Screen] text: " + text.GetComponent<Text>().text + " (alpha " + text.GetComponent<Text>().color.a.ToString("0.00") + ")");
            }
        }
        GameObject hint = GameObject.Find("JumpHint");
        if (hint != null)
        {
            System.Console.WriteLine("[Screen] jump hint alpha " + hint.GetComponent<SpriteRenderer>().color.a.ToString("0.0"));
        }
        GameObject fade = GameObject.Find("FadeTexture");
        if (fade != null)
        {
            System.Console.WriteLine("[Screen] fade: " + fade.GetComponent<GUITexture>().color);
        }
    }
}
