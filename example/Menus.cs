/*
 * Builds the main menu scene's object tree by hand and provides text commands that drive the menus
 * with simulated input, plus a status listing. BuildMenus creates the shared input adapter, world
 * data and collectible system only when missing, then a canvas whose MenuStateMachine gets, at the
 * very end, every MenuState found under it. State makes each screen, Label, Button, List, Slider
 * and the like fill it, and Call wraps machine calls in UnityEvents so screens change, push and
 * pop one another by string ID; those IDs must equal the names given to ChangeState, PushState and
 * startState. MenuCommands turns words into clicks, drags, keys, axes, navigation and touches,
 * stepping one engine frame after each.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The main menu's objects as the scene holds them: the persistent input adapter and world data,
/// the event system, a collectible system, and the menu canvas with its MenuStateMachine and
/// screens (home, level select and popup, options, extras, credits, encyclopedia and entry, quit
/// popup). Each screen is a MenuState object whose root panel holds its texts and buttons; the
/// buttons' onClick and the screens' transition events call what the scene's persistent calls do.
/// </summary>
public static partial class Scenes
{
    private static void BuildMenus()
    {
        // Each shared object is made only when the scene does not already have one, so building
        // the menu again keeps the first.
        if (!GamepadAdapter.Exists)
        {
            new GameObject("InputManager").AddComponent<GamepadAdapter>();
        }
        if (WorldData.Instance == null)
        {
            BuildWorldData();
        }
        if (!CollectibleSystem.Exists)
        {
            BuildCollectibleSystem();
        }
        // A new EventSystem is made every time the menu is built.
        new GameObject("EventSystem").AddComponent<EventSystem>();

        var canvasObject = new GameObject("MenuCanvas");
        var canvas = canvasObject.AddComponent<Canvas>();
        var scalar = canvasObject.AddComponent<UIScalar>();
        EngineHost.SetField(scalar, "supportedPlatforms", new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.Android, RuntimePlatform.IPhonePlayer });
        var machine = canvasObject.AddComponent<MenuStateMachine>();
        // The start state is the ID given to the home screen below.
        EngineHost.SetField(machine, "startState", "UIHomeScreen");
        Transform root = canvasObject.transform;

        var home = State<UIHomeScreen>(root, "HomeScreen", "UIHomeScreen", MenuStackFlags.None, out Transform homePanel);
        Label(homePanel, "Title", 0, 300, "Main Menu");
        // The Play button is kept: it becomes the home screen's first selection and also carries
        // PlayGameOnClick.
        Button play = Button(homePanel, "PlayButton", 0, 100, "Play", home.ShowLevelSelectScreen);
        Button(homePanel, "OptionsButton", 0, 0, "Options", home.ShowOptionsScreen);
        Button(homePanel, "ExtrasButton", 0, -100, "Extras", home.ShowExtrasScreen);
        Button(homePanel, "QuitButton", 0, -200, "Quit", home.QuitGame);
        Prompt(homePanel, "KeyboardPrompt", "Enter: select", InputPrompt.InputType.KeyboardAndMouse);
        Prompt(homePanel, "GamepadPrompt", "A: select", InputPrompt.InputType.Gamepad);
        Prompt(homePanel, "TouchPrompt", "Tap to select", InputPrompt.InputType.Touch);
        Set(home, "firstSelected", play.gameObject);
        // Home's methods raise these events; screens of equal rank are changed to, while the quit
        // popup is pushed on top, and its onGoBack pops it again.
        Set(home, "onShowLevelSelectScreen", Call(() => machine.ChangeState("UILevelSelectScreen")));
        Set(home, "onShowOptionsScreen", Call(() => machine.ChangeState("UIOptionsScreen")));
        Set(home, "onShowExtrasScreen", Call(() => machine.ChangeState("UIExtrasScreen")));
        Set(home, "onQuitGame", Call(() => machine.PushState("UIQuitGamePopup")));

        // The popup is built before the level select because the level select's load event calls
        // popup.SetLevelIndex.
        var popup = State<UILevelSelectPopup>(root, "LevelPopup", "UILevelSelectPopup", MenuStackFlags.DrawOnly, out Transform popupPanel);
        var levelSelect = BuildLevelSelect(root, machine, popup);
        var playGame = play.gameObject.AddComponent<PlayGameOnClick>();
        Set(playGame, "mainScreen", homePanel.gameObject);
        // GetChild(0) is the level select's root panel, since State adds that panel as the state
        // object's only child.
        Set(playGame, "levelSelectScreen", levelSelect.transform.GetChild(0).gameObject);
        Set(popup, "goldStarColor", new Color(1f, 0.84f, 0f));
        Set(popup, "silverStarColor", new Color(0.75f, 0.75f, 0.75f));
        Set(popup, "levelTitle", Label(popupPanel, "LevelTitle", 0, 150, ""));
        Set(popup, "completionTime", Label(popupPanel, "CompletionTime", 0, 80, ""));
        // Three silver stars in a row at y 0 and one gold star at y 100; [0] takes that single
        // image.
        Set(popup, "silverStars", Stars(popupPanel, "PopupSilverStar", 3, 0));
        Set(popup, "goldStar", Stars(popupPanel, "PopupGoldStar", 1, 100)[0]);
        Button popupPlay = Button(popupPanel, "PopupPlay", -100, -150, "Play", popup.Play);
        Button(popupPanel, "PopupBack", 100, -150, "Back", popup.GoBack);
        Set(popup, "firstSelected", popupPlay.gameObject);
        Set(popup, "onGoBack", Call(machine.PopState));

        // The main menu's options screen uses no stack flags, goes back by changing to the home
        // screen, and gets touch controls built on this same canvas for its layout editor.
        BuildOptions(root, machine, MenuStackFlags.None, () => machine.ChangeState("UIHomeScreen"), TouchControls(root));
        BuildExtras(root, machine);

        var quit = State<UIQuitGamePopup>(root, "QuitPopup", "UIQuitGamePopup", MenuStackFlags.DrawOnly, out Transform quitPanel);
        Label(quitPanel, "QuitQuestion", 0, 50, "Quit the game?");
        Button(quitPanel, "QuitConfirm", -100, -50, "Yes", quit.Confirm);
        Button quitCancel = Button(quitPanel, "QuitCancel", 100, -50, "No", quit.Cancel);
        Set(quit, "firstSelected", quitCancel.gameObject);
        Set(quit, "onGoBack", Call(machine.PopState));

        // This must stay last: it collects every MenuState under the canvas, inactive ones
        // included, so a state built after it would be unknown to the machine.
        Set(machine, "states", root.GetComponentsInChildren<MenuState>(true));
    }

    private static UILevelSelectScreen BuildLevelSelect(Transform root, MenuStateMachine machine, UILevelSelectPopup popup)
    {
        var screen = State<UILevelSelectScreen>(root, "LevelSelectScreen", "UILevelSelectScreen", MenuStackFlags.None, out Transform panel);
        Set(screen, "worldTitle", Label(panel, "WorldTitle", 0, 400, ""));
        Set(screen, "worldYear", Label(panel, "WorldYear", 0, 350, ""));
        Set(screen, "worldDescription", Label(panel, "WorldDescription", 0, 300, ""));
        // One button per level of a world, at indexes 0 up to LEVELS_PER_WORLD - 1.
        var buttons = new LevelSelectButton[SceneNavigator.LEVELS_PER_WORLD];
        for (int i = 0; i < buttons.Length; i++)
        {
            // Five columns at x -600, -300, 0, 300 and 600, the first five buttons at y 100 and
            // the rest at -100; index 7 gives "Level8" at (0, -100). No click action is added
            // here.
            Button button = Button(panel, "Level" + (i + 1), -600 + (i % 5) * 300, i < 5 ? 100 : -100, "", null);
            var levelButton = button.gameObject.AddComponent<LevelSelectButton>();
            Set(levelButton, "goldStarColor", new Color(1f, 0.84f, 0f));
            Set(levelButton, "silverStarColor", new Color(0.75f, 0.75f, 0.75f));
            // This finds the label Text that Button made as the button's child.
            Set(levelButton, "label", button.GetComponentInChildren<Text>());
            Set(levelButton, "button", button);
            Set(levelButton, "silverStars", Stars(button.transform, "SilverStar", 3, -40));
            // Only index 9, the tenth button, gets a gold star; the others get null.
            Set(levelButton, "goldStar", i == 9 ? Stars(button.transform, "GoldStar", 1, 40)[0] : null);
            buttons[i] = levelButton;
        }
        Set(screen, "levelButtons", buttons);
        Set(screen, "firstSelected", buttons[0].gameObject);
        Set(screen, "nextButton", Button(panel, "NextButton", 800, 0, ">", screen.ShowNextWorld).gameObject);
        Set(screen, "previousButton", Button(panel, "PreviousButton", -800, 0, "<", screen.ShowPreviousWorld).gameObject);
        Button(panel, "LevelSelectBack", 0, -400, "Back", screen.ShowHomeScreen);
        Set(screen, "onShowHomeScreen", Call(() => machine.ChangeState("UIHomeScreen")));
        // The listeners run in the order added: the popup first receives the chosen level's index,
        // then it is pushed, so it shows that level when it opens.
        var onLoadLevel = new UILevelSelectScreen.LoadLevelEvent();
        onLoadLevel.AddListener(popup.SetLevelIndex);
        onLoadLevel.AddListener(index => machine.PushState("UILevelSelectPopup"));
        Set(screen, "onLoadLevel", onLoadLevel);
        BackOnEscape(panel, screen.ShowHomeScreen);

        // A swipe across the panel pages the worlds on touch screens.
        var swipe = panel.gameObject.AddComponent<SwipeArea>();
        Set(swipe, "canvas", root.GetComponent<Canvas>());
        Set(swipe, "horizontal", true);
        // A swipe must cover at least 200; swiping left shows the next world and swiping right the
        // previous one.
        Set(swipe, "minSwipeDistance", 200f);
        Set(swipe, "swipeLeft", Call(screen.ShowNextWorld));
        Set(swipe, "swipeRight", Call(screen.ShowPreviousWorld));
        return screen;
    }

    // The options screen and its layout editor, which lays out the given touch controls; the main
    // menu changes to it, the pause screen pushes it.
    private static void BuildOptions(Transform root, MenuStateMachine machine, MenuStackFlags flags, UnityAction goBack, UIControls userInterface)
    {
        var options = State<UIOptionsScreen>(root, "OptionsScreen", "UIOptionsScreen", flags, out Transform panel);
        // The overlay covers the whole 1920 by 1080 canvas in half-transparent black, is no
        // raycast target so it never catches clicks, and starts hidden.
        var overlay = Rect(root, "OptionsOverlay", 0, 0, 1920, 1080).gameObject.AddComponent<Image>();
        overlay.color = new Color(0f, 0f, 0f, 0.5f);
        overlay.raycastTarget = false;
        overlay.gameObject.SetActive(false);
        Set(options, "overlay", overlay);
        // Lists sit at y 200, 100 and 0, the sliders at -100 and -200; the resolution list is also
        // the first selection.
        UIList resolution = List(panel, "Resolution", 200);
        Set(options, "resolution", resolution);
        Set(options, "fullscreen", List(panel, "Fullscreen", 100));
        Set(options, "vSync", List(panel, "VSync", 0));
        Set(options, "soundSlider", Slider(panel, "SoundSlider", -100, "Sound volume"));
        Set(options, "musicSlider", Slider(panel, "MusicSlider", -200, "Music volume"));
        Button(panel, "ApplyButton", -300, -350, "Apply", options.ApplyChanges);
        Button(panel, "LayoutButton", 0, -350, "Touch layout", () => machine.PushState("UILayoutEditor"));
        Button(panel, "OptionsBack", 300, -350, "Back", options.GoBack);
        Set(options, "firstSelected", resolution.gameObject);
        // Going back runs whatever the caller passed, here changing to the home screen.
        Set(options, "onGoBack", Call(goBack));
        BackOnEscape(panel, options.GoBack);

        var editor = State<UILayoutEditor>(root, "LayoutEditorScreen", "UILayoutEditor", MenuStackFlags.HideAndDontUpdate, out Transform editorPanel);
        Set(editor, "userInterface", userInterface);
        Set(editor, "leftArrow", DragImage(editorPanel, "LeftArrowHandle", 0));
        Set(editor, "rightArrow", DragImage(editorPanel, "RightArrowHandle", 1));
        Set(editor, "jumpArrow", DragImage(editorPanel, "JumpArrowHandle", 2));
        Set(editor, "uiScale", Slider(editorPanel, "UIScaleSlider", 300, "UI scale"));
        // The Snap button sets a snap size of 10; the button labelled "Undo" calls ResetLayout.
        Button(editorPanel, "SnapButton", -300, 0, "Snap", () => editor.SetSnapSize(10f));
        Button(editorPanel, "SaveLayoutButton", -100, 0, "Save", editor.SaveLayout);
        Button(editorPanel, "ResetLayoutButton", 100, 0, "Undo", editor.ResetLayout);
        Button(editorPanel, "DefaultLayoutButton", 300, 0, "Default", editor.DefaultLayout);
        Button(editorPanel, "LayoutBack", 0, -150, "Back", editor.GoBack);
        Set(editor, "onGoBack", Call(machine.PopState));
    }

    // The in-game touch controls (shown in levels): the layout editor lays out their arrows.
    private static UIControls TouchControls(Transform canvas)
    {
        // The controls fill the canvas, and their panel starts inactive, so the arrows show only
        // once something activates it.
        RectTransform controlsObject = Rect(canvas, "TouchControls", 0, 0, 1920, 1080);
        var controls = controlsObject.gameObject.AddComponent<UIControls>();
        RectTransform panel = Rect(controlsObject, "TouchControlsPanel", 0, 0, 1920, 1080);
        panel.gameObject.SetActive(false);
        Set(controls, "rootPanel", panel.gameObject);
        Set(controls, "leftArrow", ArrowRect(panel, "LeftArrow", 0));
        Set(controls, "rightArrow", ArrowRect(panel, "RightArrow", 1));
        Set(controls, "jumpArrow", ArrowRect(panel, "JumpArrow", 2));
        return controls;
    }

    private static UIDragImage DragImage(Transform parent, string name, int arrow)
    {
        RectTransform rect = ArrowRect(parent, name, arrow);
        rect.gameObject.AddComponent<Image>();
        var drag = rect.gameObject.AddComponent<UIDragImage>();
        // The handle's default position is the same entry of ArrowPlaces that the in-game arrow
        // starts at.
        Set(drag, "defaultPosition", ArrowPlaces[arrow]);
        return drag;
    }

    // The touch arrows (0 left, 1 right, 2 jump): the in-game controls and the layout editor's
    // handles share their anchors and default places, so a saved layout means the same in both.
    private static readonly Vector2[] ArrowAnchors = { new Vector2(0f, 0f), new Vector2(0f, 0f), new Vector2(1f, 0f) };
    /// <summary>
    /// Left and right are anchored bottom-left at x 150 and 400; jump is anchored bottom-right, so
    /// its x of -150 puts it 150 left of the right edge; all three are 150 up.
    /// </summary>
    private static readonly Vector2[] ArrowPlaces = { new Vector2(150f, 150f), new Vector2(400f, 150f), new Vector2(-150f, 150f) };

    private static RectTransform ArrowRect(Transform parent, string name, int arrow)
    {
        // Every arrow and handle is a 160 by 160 square.
        RectTransform rect = Rect(parent, name, 0, 0, 160, 160);
        rect.anchorMin = ArrowAnchors[arrow];
        rect.anchorMax = ArrowAnchors[arrow];
        rect.anchoredPosition = ArrowPlaces[arrow];
        return rect;
    }

    private static void BuildExtras(Transform root, MenuStateMachine machine)
    {
        var extras = State<UIExtrasScreen>(root, "ExtrasScreen", "UIExtrasScreen", MenuStackFlags.None, out Transform panel);
        // Credits and encyclopedia are pushed over the extras screen, while going back changes to
        // the home screen.
        Button credits = Button(panel, "CreditsButton", 0, 100, "Credits", () => machine.PushState("UICreditsScreen"));
        Button(panel, "EncyclopediaButton", 0, 0, "Encyclopedia", () => machine.PushState("UIEncyclopediaScreen"));
        Button(panel, "DebugButton", 0, -100, "Debug", extras.ShowDebugScreen);
        Button(panel, "ExtrasBack", 0, -200, "Back", extras.ShowMainMenuScreen);
        Set(extras, "firstSelected", credits.gameObject);
        Set(extras, "onShowDebugScreen", Call(() => machine.PushState("UIDebugScreen")));
        Set(extras, "onShowMainMenuScreen", Call(() => machine.ChangeState("UIHomeScreen")));
        BackOnEscape(panel, extras.ShowMainMenuScreen);

        // The debug screen of the main menu: no level, so no level or player buttons. A toggle's
        // own Text shows its setting.
        var debug = State<UIDebugScreen>(root, "DebugScreen", "UIDebugScreen", MenuStackFlags.HideAndDontUpdate, out Transform debugPanel);
        Button godMode = Button(debugPanel, "GodModeButton", 0, 200, "", debug.ToggleGodMode);
        Set(debug, "godModeButton", godMode);
        godMode.gameObject.AddComponent<Text>();
        Button version = Button(debugPanel, "VersionButton", 0, 100, "", debug.ToggleVersionString);
        Set(debug, "versionButton", version);
        version.gameObject.AddComponent<Text>();
        Button(debugPanel, "UnlockLevelsButton", 0, 0, "Unlock All Levels", debug.UnlockAllLevels);
        Button(debugPanel, "DeleteSaveDataButton", 0, -100, "Delete Save Data", debug.DeleteSaveData);
        Button(debugPanel, "CloseDebugButton", 0, -200, "Close", debug.Close);
        Set(debug, "firstSelected", godMode.gameObject);
        Set(debug, "onClose", Call(machine.PopState));

        var creditsScreen = State<UICreditsScreen>(root, "CreditsScreen", "UICreditsScreen", MenuStackFlags.HideAndDontUpdate, out Transform creditsPanel);
        // The credits text comes from a TextAsset made from this string.
        Set(creditsScreen, "creditsFile", new TextAsset("Design, code, art and music: the team. Thanks for playing!"));
        Set(creditsScreen, "text", Label(creditsPanel, "CreditsText", 0, 100, ""));
        // A 20 by 600 scrollbar at x 800 beside the credits text.
        Set(creditsScreen, "scrollbar", Rect(creditsPanel, "CreditsScrollbar", 800, 0, 20, 600).gameObject.AddComponent<Scrollbar>());
        Button(creditsPanel, "CreditsBack", 0, -400, "Back", creditsScreen.GoBack);
        Set(creditsScreen, "onGoBack", Call(machine.PopState));

        // The entry screen is built before the list because the list's open event calls
        // entryScreen.SetEntry.
        var entryScreen = State<UIEncyclopediaEntryScreen>(root, "EncyclopediaEntryScreen", "UIEncyclopediaEntryScreen", MenuStackFlags.DrawOnly, out Transform entryPanel);
        Set(entryScreen, "title", Label(entryPanel, "EntryTitle", 0, 200, ""));
        Set(entryScreen, "content", Label(entryPanel, "EntryContent", 0, 0, ""));
        Button(entryPanel, "EntryBack", 0, -300, "Back", entryScreen.GoBack);
        Set(entryScreen, "onGoBack", Call(machine.PopState));

        var encyclopediaScreen = State<UIEncyclopediaScreen>(root, "EncyclopediaScreen", "UIEncyclopediaScreen", MenuStackFlags.HideAndDontUpdate, out Transform listPanel);
        var encyclopedia = ScriptableObject.CreateInstance<Encyclopedia>();
        // Each entry names a collectible set by ID, the same "RedSet" and "BlueSet" IDs that
        // BuildCollectibleSystem gives its sets.
        Set(encyclopedia, "entries", new List<EncyclopediaEntry>
        {
            Entry("The Red Painter", "RedSet", "Painted the hills red."),
            Entry("The Blue Painter", "BlueSet", "Painted the sea blue.")
        });
        Set(encyclopediaScreen, "encyclopedia", encyclopedia);
        RectTransform entryList = Rect(listPanel, "EntryList", 0, 0, 1200, 600);
        Set(encyclopediaScreen, "entryRoot", entryList);
        // The template row is made inside the list panel at y 200, separate from the EntryList
        // rect.
        Set(encyclopediaScreen, "entryTemplate", EntryTemplate(listPanel));
        Button(listPanel, "EncyclopediaBack", 0, -400, "Back", encyclopediaScreen.GoBack);
        var onOpenEntry = new UIEncyclopediaScreen.OpenEntryEvent();
        onOpenEntry.AddListener(entryScreen.SetEntry);
        // The entry is set first and its screen pushed second, so the screen opens already showing
        // that entry.
        onOpenEntry.AddListener(entry => machine.PushState("UIEncyclopediaEntryScreen"));
        Set(encyclopediaScreen, "onOpenEntry", onOpenEntry);
        Set(encyclopediaScreen, "onGoBack", Call(machine.PopState));
    }

    // One row of the encyclopedia list: the painter's name (its button opens the entry), perk,
    // progress and icon.
    private static GameObject EntryTemplate(Transform parent)
    {
        RectTransform template = Rect(parent, "EntryRow", 0, 200, 1200, 100);
        var row = template.gameObject.AddComponent<UIEncyclopediaEntry>();
        Text name = Label(template, "PainterName", -400, 0, "");
        // The name label gets a Button, but no listener is added here.
        name.gameObject.AddComponent<Button>();
        Set(row, "painterName", name);
        Set(row, "perkInfo", Label(template, "PerkInfo", 0, 0, ""));
        Set(row, "progressInfo", Label(template, "ProgressInfo", 400, 0, ""));
        Set(row, "icon", Rect(template, "Icon", -560, 0, 80, 80).gameObject.AddComponent<Image>());
        Set(row, "unlockedColor", Color.green);
        Set(row, "lockedColor", Color.red);
        return template.gameObject;
    }

    private static EncyclopediaEntry Entry(string name, string setID, string content)
    {
        var entry = new EncyclopediaEntry();
        Set(entry, "name", name);
        // The icon sprite is named after the entry, e.g. "The Red Painter Icon".
        Set(entry, "icon", new Sprite(name + " Icon"));
        Set(entry, "content", new TextAsset(content));
        Set(entry, "collectibleSetID", setID);
        return entry;
    }

    // Two painters' sets of paintings; completing a set awards its perk.
    private static void BuildCollectibleSystem()
    {
        var library = ScriptableObject.CreateInstance<CollectibleLibrary>();
        var heart = ScriptableObject.CreateInstance<HealthPerk>();
        // The heart perk gives 1 extra health and the melee perk a damage bonus of 100.
        Set(heart, "extraHealth", 1);
        var melee = ScriptableObject.CreateInstance<MeleeDamagePerk>();
        Set(melee, "damageBonus", 100);
        Set(library, "collectibleSets", new List<CollectibleSet>
        {
            CollectibleSet("Red Painter", "RedSet", heart, "Red1", "Red2"),
            CollectibleSet("Blue Painter", "BlueSet", melee, "Blue1", "Blue2", "Blue3")
        });
        var system = new GameObject("CollectibleSystem").AddComponent<CollectibleSystem>();
        Set(system, "collectibleLibrary", library);
        Set(system, "dontDestroyOnLoad", true);
    }

    private static CollectibleSet CollectibleSet(string name, string id, Perk perk, params string[] ids)
    {
        var set = new CollectibleSet();
        Set(set, "name", name);
        Set(set, "id", id);
        Set(set, "perk", perk);
        var collectibles = new List<Collectible>();
        foreach (string collectibleID in ids)
        {
            var collectible = new Collectible();
            // Each collectible keeps the given ID, and its name adds "Painting ", e.g. id "Red1"
            // gives "Painting Red1".
            Set(collectible, "name", "Painting " + collectibleID);
            Set(collectible, "id", collectibleID);
            collectibles.Add(collectible);
        }
        Set(set, "collectibles", collectibles);
        return set;
    }

    // Eight worlds with their texts, level-select icons and each level's target time (in seconds).
    private static void BuildWorldData()
    {
        string[] titles = { "Red Hills", "Yellow Coast", "Blue Lakes", "Green Woods", "Orange Desert", "Purple Peaks", "Grey City", "Rainbow Tower" };
        var worlds = new object[titles.Length];
        for (int w = 0; w < titles.Length; w++)
        {
            // Target time is 60 + 10 per world + 5 per level, both counted from 0: world 3 (w =
            // 2), level 4 (l = 3) gives 60 + 20 + 15 = 95. ToArray runs the query at once, while w
            // still holds this world's value.
            int[] times = Enumerable.Range(0, SceneNavigator.LEVELS_PER_WORLD).Select(l => 60 + 10 * w + 5 * l).ToArray();
            // For w = 2 the title is "World 3: Blue Lakes", the description "The blue lakes wait
            // for colour." and the year 1500 + 120 = "1620".
            worlds[w] = Serialized.New(typeof(WorldData), "World", "title", "World " + (w + 1) + ": " + titles[w],
                "description", "The " + titles[w].ToLowerInvariant() + " wait for colour.", "year", (1500 + 60 * w).ToString(CultureInfo.InvariantCulture),
                "lockedIcon", new Sprite("Locked" + (w + 1)), "unlockedIcon", new Sprite("Unlocked" + (w + 1)), "levelCompletionTimes", times);
        }
        var data = new GameObject("WorldData").AddComponent<WorldData>();
        // The plain object array is turned into an array of WorldData's nested World type before
        // it is set.
        Set(data, "worlds", Serialized.ArrayOf(typeof(WorldData), "World", worlds));
    }

    // ---------------- Building blocks ----------------

    // A menu state object with its root panel (a CanvasGroup), as every screen of the menu has.
    private static T State<T>(Transform canvas, string name, string id, MenuStackFlags flags, out Transform panel) where T : MenuState
    {
        // The state object and its panel both fill 1920 by 1080; the panel's name drops every
        // "Screen", so "HomeScreen" gives "HomePanel" and "LevelPopup" gives "LevelPopupPanel".
        RectTransform stateObject = Rect(canvas, name, 0, 0, 1920, 1080);
        var state = stateObject.gameObject.AddComponent<T>();
        panel = Rect(stateObject, name.Replace("Screen", "") + "Panel", 0, 0, 1920, 1080);
        Set(state, "id", id);
        Set(state, "stackFlags", flags);
        Set(state, "rootPanel", panel.gameObject);
        // The CanvasGroup goes on the panel, not on the state object.
        Set(state, "canvasGroup", panel.gameObject.AddComponent<CanvasGroup>());
        return state;
    }

    // Escape (the "PauseMenu" input) goes back while the screen has focus.
    private static void BackOnEscape(Transform panel, UnityAction back)
    {
        var group = panel.gameObject.AddComponent<InputEventGroup>();
        // A single input event: the "PauseMenu" button going down calls the back action.
        Set(group, "inputEvents", Serialized.ArrayOf(typeof(InputEventGroup), "InputEvent",
            Serialized.New(typeof(InputEventGroup), "InputEvent", "inputName", "PauseMenu", "onButtonDown", Call(back))));
        // panel.parent must be the state object, which holds only for a panel that State returned.
        Set(panel.parent.GetComponent<MenuState>(), "inputEventGroup", group);
    }

    private static RectTransform Rect(Transform parent, string name, float x, float y, float width, float height)
    {
        var rect = new GameObject(name).AddComponent<RectTransform>();
        // With worldPositionStays false the rect keeps its own local values, so size and position
        // below are relative to the parent.
        rect.SetParent(parent, false);
        rect.sizeDelta = new Vector2(width, height);
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    private static Text Label(Transform parent, string name, float x, float y, string text)
    {
        // Every label is 600 by 60.
        var label = Rect(parent, name, x, y, 600, 60).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    // A button: an Image and a Button, with its label as a child Text.
    private static Button Button(Transform parent, string name, float x, float y, string label, UnityAction onClick)
    {
        // Every button is 240 by 80, with an Image beside the Button.
        RectTransform rect = Rect(parent, name, x, y, 240, 80);
        rect.gameObject.AddComponent<Image>();
        var button = rect.gameObject.AddComponent<Button>();
        Text text = Label(rect, name + "Label", 0, 0, label);
        // The label is no raycast target, so pointer hits land on the button's Image instead of
        // being caught by the text.
        text.raycastTarget = false;
        // A null action is allowed: level buttons and list arrows get their behaviour from the
        // components added to them.
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    private static Image[] Stars(Transform parent, string name, int count, float y)
    {
        var stars = new Image[count];
        for (int i = 0; i < count; i++)
        {
            // Stars are 40 apart around x 0: three give -40, 0 and 40 named "SilverStar1" to
            // "SilverStar3"; a single star sits at 0 and keeps the name without a number.
            stars[i] = Rect(parent, count > 1 ? name + (i + 1) : name, (i - (count - 1) / 2f) * 40, y, 32, 32).gameObject.AddComponent<Image>();
            stars[i].raycastTarget = false;
        }
        return stars;
    }

    // An option list: arrow buttons either side of its text; the arrows are left out of navigation.
    private static UIList List(Transform parent, string name, float y)
    {
        // The list rect holds the arrows and value label, while its caption is placed in the
        // parent at x -500.
        RectTransform rect = Rect(parent, name + "List", 0, y, 600, 80);
        Label(parent, name + "Caption", -500, y, name);
        var list = rect.gameObject.AddComponent<UIList>();
        Button left = Button(rect, name + "Left", -250, 0, "<", null);
        Button right = Button(rect, name + "Right", 250, 0, ">", null);
        left.navigation = new Navigation { mode = Navigation.Mode.None };
        right.navigation = new Navigation { mode = Navigation.Mode.None };
        Set(list, "leftArrow", left);
        Set(list, "rightArrow", right);
        // The value label sits in the middle of the list, between the arrows.
        Set(list, "content", Label(rect, name + "Value", 0, 0, ""));
        return list;
    }

    private static Slider Slider(Transform parent, string name, float y, string caption)
    {
        // The caption's name drops "Slider", so "SoundSlider" gives "SoundCaption".
        Label(parent, name.Replace("Slider", "") + "Caption", -500, y, caption);
        RectTransform rect = Rect(parent, name, 0, y, 400, 40);
        rect.gameObject.AddComponent<Image>();
        return rect.gameObject.AddComponent<Slider>();
    }

    private static void Prompt(Transform parent, string name, string text, InputPrompt.InputType type)
    {
        // Every prompt sits at y -400, marked with the input type it belongs to.
        Text label = Label(parent, name, 0, -400, text);
        Set(label.gameObject.AddComponent<InputPrompt>(), "inputType", type);
    }

    private static UnityEvent Call(UnityAction action)
    {
        // Each call is one runtime listener wrapped in a new UnityEvent, which Set then stores in
        // a serialized event field.
        var call = new UnityEvent();
        call.AddListener(action);
        return call;
    }

    private static void Set(object target, string field, object value)
    {
        // Fields are set by name, so a misspelt name fails only at run time.
        EngineHost.SetField(target, field, value);
    }
}

/// <summary>
/// The player's devices on the menus: clicks and drags by object name, keys and joystick buttons
/// (KeyCode names, e.g. Escape, JoystickButton0), joystick axes, navigation moves and touches.
/// </summary>
public static class MenuCommands
{
    public static bool Run(string[] words)
    {
        EventSystem events = EventSystem.current;
        switch (words[0])
        {
            // "click PlayButton" clicks the first active PlayButton; "click Level1 2" clicks the
            // second active one.
            case "click" when words.Length >= 2:
                return Pointer(words, target => events.Click(target));
            case "drag" when words.Length == 4:
                // With four words Pointer reads no index and uses the first object; "drag
                // LeftArrowHandle 50 -20" drags by (50, -20).
                Vector2 offset = new Vector2(Number(words[2]), Number(words[3]));
                return Pointer(words, target => events.Drag(target, offset));
            // The key name is matched case-insensitively; "key down Escape" presses the key and
            // any word other than "down" releases it.
            case "key" when words.Length == 3 && Enum.TryParse(words[2], true, out KeyCode key):
                EngineHost.SetKey(key, words[1] == "down");
                EngineHost.Step();
                return true;
            case "axis" when words.Length == 3:
                // The axis index is an integer and the value a float, e.g. "axis 1 -0.5".
                EngineHost.SetJoystickAxis(int.Parse(words[1], CultureInfo.InvariantCulture), Number(words[2]));
                EngineHost.Step();
                return true;
            case "nav" when words.Length == 2:
                // "nav submit" submits, "nav up" or another MoveDirection name moves; an unknown
                // word returns false without stepping a frame.
                if (words[1] == "submit")
                {
                    events.Submit();
                }
                else if (Enum.TryParse(words[1], true, out MoveDirection direction))
                {
                    events.Move(direction);
                }
                else
                {
                    return false;
                }
                EngineHost.Step();
                return true;
            case "touch" when words.Length >= 2:
                // The touch is made nullable so that no current touch gives null instead of a
                // default Touch.
                Touch? current = Input.touches.Select(t => (Touch?)t).FirstOrDefault();
                // Without coordinates the touch keeps the current touch's position, or (0, 0) when
                // none exists.
                Vector2 position = words.Length == 4 ? new Vector2(Number(words[2]), Number(words[3])) : current.HasValue ? current.Value.position : Vector2.zero;
                // Any word other than "down" or "move" ends the touch.
                TouchPhase phase = words[1] == "down" ? TouchPhase.Began : words[1] == "move" ? TouchPhase.Moved : TouchPhase.Ended;
                EngineHost.SetTouch(0, position, phase);
                EngineHost.Step();
                return true;
        }
        // Unknown words, and known words with the wrong word count, return false.
        return false;
    }

    // Runs the pointer action on the Nth (default first) active object of that name, then a frame.
    private static bool Pointer(string[] words, Func<GameObject, bool> action)
    {
        // With three words the third is a 1-based index among active objects of that name.
        int nth = words.Length == 3 ? int.Parse(words[2], CultureInfo.InvariantCulture) : 1;
        GameObject target = FindActive(words[1], nth);
        // A missing object or a false from the action is reported, but the command still counts as
        // handled and no frame is stepped.
        if (target == null || !action(target))
        {
            Console.WriteLine("Nothing named " + words[1] + " can be clicked now.");
            return true;
        }
        EngineHost.Step();
        return true;
    }

    public static GameObject FindActive(string name, int nth = 1)
    {
        // Only objects active in the hierarchy count, in the order FindObjectsOfType returns them;
        // nth 1 takes the first, and 0 does the same since Skip ignores a negative count.
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(go => go.name == name && go.activeInHierarchy).Skip(nth - 1).FirstOrDefault();
    }

    /// <summary>The shown menu screens (* has focus) with their texts; [x] marks a disabled button.</summary>
    public static string Status()
    {
        var text = new StringBuilder();
        // Only states that are not hidden are listed, one line each, with * on the one that has
        // focus.
        foreach (MenuState state in UnityEngine.Object.FindObjectsOfType<MenuState>().Where(s => !s.IsHidden))
        {
            text.Append("[Menu] ").Append(state.ID).Append(state.HasFocus ? "*" : "").Append(':');
            foreach (Component part in state.GetComponentsInChildren<Component>())
            {
                // Labels whose grandparent is a UIList are the list's arrow labels "<" and ">", so
                // they are skipped; the list's value label, whose grandparent is the panel, is
                // shown.
                if (part is Text label && label.text.Length > 0 && label.transform.parent.parent.GetComponent<UIList>() == null)
                {
                    // The button is either on the label's own object (the debug toggles) or its
                    // parent (labels made by Button).
                    Button button = label.GetComponent<Button>() ?? label.transform.parent.GetComponent<Button>();
                    // Newlines become spaces so each state stays on one line.
                    text.Append(" \"").Append(label.text.Replace("\n", " ")).Append('"').Append(button != null && !button.IsInteractable() ? "[x]" : "");
                }
                else if (part is Slider slider)
                {
                    text.Append(' ').Append(slider.name).Append('=').Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
                }
                else if (part is UIDragImage handle)
                {
                    text.Append(' ').Append(handle.name).Append("=(").Append(handle.AnchoredPosition.x).Append(',').Append(handle.AnchoredPosition.y).Append(')');
                }
            }
            text.AppendLine();
        }
        GameObject selected = EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;
        // The selected object's name ends the text, and TrimEnd drops the trailing line break when
        // nothing is selected.
        return text.Append(selected != null ? "[Menu] selected: " + selected.name : "").ToString().TrimEnd();
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
