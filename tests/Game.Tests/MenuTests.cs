/*
 * Drives the main menu with clicks, drags and keys sent through the event system, then checks
 * screen visibility, focus, texts and saved settings. Every test calls GameRun.Start first. The
 * Click, Drag and Key helpers each advance the engine afterwards, so the effect of the input is in
 * place before the asserts. Screens are MenuState objects looked up by ID. MenuStateMachine keeps
 * the stack: popups push onto it, and Back buttons, Escape and ChangeState pop or clear it. Tests
 * that read Session.json or Global.json use their own directory from GameRun.NewDataDir.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu as the example builds it (Scenes.BuildMenus), driven by clicks, drags, keys and
/// touches through the event system and the input stand-in.
/// </summary>
[Collection("Engine")]
public class MenuTests
{
    /// <summary>
    /// nth counts from 1 and picks among active objects with the same name; the assert message
    /// names the object when the click does not register.
    /// </summary>
    private static void Click(string name, int nth = 1)
    {
        Assert.True(EventSystem.current.Click(MenuCommands.FindActive(name, nth)), name + " cannot be clicked");
        EngineHost.Step();
    }

    private static void Drag(string name, float dx, float dy)
    {
        Assert.True(EventSystem.current.Drag(MenuCommands.FindActive(name), new Vector2(dx, dy)));
        EngineHost.Step();
    }

    private static void Key(KeyCode key)
    {
        EngineHost.SetKey(key, true);
        EngineHost.Step();
        EngineHost.SetKey(key, false);
        EngineHost.Step();
    }

    // With progress saved, Play shows level select; on a fresh profile it loads the first level.
    private static void ShowLevelSelect()
    {
        SaveSystem.Session.Set("Game.LevelProgress", 1);
        Click("PlayButton");
    }

    private static MenuState State(string id)
    {
        // Single throws when no screen, or more than one, has this ID, so a missing or duplicate
        // ID fails the test here.
        return Object.FindObjectsOfType<MenuState>().Single(s => s.ID == id);
    }

    private static string Text(string name)
    {
        return MenuCommands.FindActive(name).GetComponent<Text>().text;
    }

    private static bool Interactable(string name)
    {
        // IsInteractable also reads the interactable flags of parent CanvasGroups, so it reports
        // both locks set on the button itself and locks set on its parents.
        return MenuCommands.FindActive(name).GetComponent<Selectable>().IsInteractable();
    }

    [Fact]
    public void HomeButtonsChangeToTheirScreens()
    {
        GameRun.Start();
        Click("OptionsButton");
        Assert.False(State("UIOptionsScreen").IsHidden);
        Assert.True(State("UIHomeScreen").IsHidden);
        Click("OptionsBack");
        Click("ExtrasButton");
        Assert.False(State("UIExtrasScreen").IsHidden);
        Click("DebugButton");
        // One click turns showVersion from its default of on to off, and the button label and the
        // saved key change together.
        Click("VersionButton");
        Assert.Equal("Show Version: No", Text("VersionButton"));
        Assert.False(SaveKeyCollection.GlobalKeys.showVersion.Value);
        Click("CloseDebugButton");
        Click("ExtrasBack");
        ShowLevelSelect();
        Assert.Equal("World 1: Red Hills", Text("WorldTitle"));
    }

    [Fact]
    public void DrawOnlyPopupTakesFocusAndPopGivesItBack()
    {
        GameRun.Start();
        // The quit popup draws over the home screen: home stays visible, but it loses focus and
        // its buttons stop responding.
        Click("QuitButton");
        Assert.False(State("UIHomeScreen").IsHidden);
        Assert.False(State("UIHomeScreen").HasFocus);
        Assert.False(Interactable("PlayButton"));
        // Clicked without the Click helper because that helper's assert would fail: the blocked
        // button ignores the click, so the options screen stays hidden.
        EventSystem.current.Click(MenuCommands.FindActive("OptionsButton"));
        EngineHost.Step();
        Assert.True(State("UIOptionsScreen").IsHidden);

        Click("QuitCancel");
        Assert.True(State("UIQuitGamePopup").IsHidden);
        Assert.True(State("UIHomeScreen").HasFocus);
        Assert.True(Interactable("PlayButton"));

        // The stack cleared under the popup: the home screen has its focus when entered again.
        Click("QuitButton");
        var machine = Object.FindObjectOfType<MenuStateMachine>();
        // Leaving home while the popup is still open and then coming back must give home full
        // focus and live buttons again.
        machine.ChangeState("UIOptionsScreen");
        machine.ChangeState("UIHomeScreen");
        Assert.True(State("UIHomeScreen").HasFocus);
        Assert.True(Interactable("PlayButton"));
    }

    [Fact]
    public void HideAndDontUpdateHidesTheStackUntilPopped()
    {
        GameRun.Start();
        Click("ExtrasButton");
        // Opening credits hides the extras screen under it, rather than leaving it drawn behind.
        Click("CreditsButton");
        Assert.True(State("UIExtrasScreen").IsHidden);
        Assert.Equal("Design, code, art and music: the team. Thanks for playing!", Text("CreditsText"));
        Assert.Equal(1f, MenuCommands.FindActive("CreditsScrollbar").GetComponent<Scrollbar>().value);
        Click("CreditsBack");
        // Popping credits shows extras again and hands its focus back.
        Assert.False(State("UIExtrasScreen").IsHidden);
        Assert.True(State("UIExtrasScreen").HasFocus);
        Assert.True(State("UICreditsScreen").IsHidden);
    }

    [Fact]
    public void AnUnknownStateClearsTheStackWithAnError()
    {
        GameRun.Start();
        // An unknown ID logs an error and leaves no screen shown, not even the one that was active
        // before.
        Object.FindObjectOfType<MenuStateMachine>().ChangeState("Nowhere");
        Assert.True(State("UIHomeScreen").IsHidden);
        Assert.Contains(EngineHost.Log, line => line.StartsWith("[Error]") && line.Contains("Could not find menu state with ID Nowhere"));
    }

    [Fact]
    public void FreshAndNewSessionsHoldTheLevelDefaults()
    {
        GameRun.Start();
        LevelStats[] stats = SaveSystem.Session.Get<LevelStats[]>("Game.LevelStats", null);
        // One entry per level: 8 worlds of 10 levels give 80. Each starts with an infinite fastest
        // time and no stars.
        Assert.Equal(80, stats.Length);
        Assert.All(stats, s => Assert.True(float.IsPositiveInfinity(s.FastestTime) && s.UnlockedStars == 0));
        SaveSystem.Session.Set("Game.LevelProgress", 5);
        // A new session resets progress to 0 yet still holds a full 80-entry stats array; the -1
        // default would show that the key is missing.
        SaveSystem.CreateNewSession();
        Assert.Equal(0, SaveSystem.Session.Get("Game.LevelProgress", -1));
        Assert.Equal(80, SaveSystem.Session.Get<LevelStats[]>("Game.LevelStats", null).Length);
        ShowLevelSelect();
        Assert.Equal("1 - 1", Text("Level1Label"));
    }

    [Fact]
    public void LevelButtonsShowLockAndStars()
    {
        GameRun.Start();
        // Writing into the returned array changes the session's stats. UnlockedStars is a bit
        // mask: 0b101 sets bits 0 and 2, so SilverStar1 and SilverStar3 turn silver while
        // SilverStar2 stays white.
        SaveSystem.Session.Get<LevelStats[]>("Game.LevelStats", null)[0].UnlockedStars = 0b101;
        ShowLevelSelect();
        Assert.True(Interactable("Level1"));
        Assert.Equal("Unlocked1", MenuCommands.FindActive("Level1").GetComponent<Image>().sprite.name);
        Assert.False(Interactable("Level3"));
        Assert.Equal("Locked1", MenuCommands.FindActive("Level3").GetComponent<Image>().sprite.name);
        Color silver = new Color(0.75f, 0.75f, 0.75f);
        Assert.Equal(silver, MenuCommands.FindActive("SilverStar1").GetComponent<Image>().color);
        Assert.Equal(Color.white, MenuCommands.FindActive("SilverStar2").GetComponent<Image>().color);
        Assert.Equal(silver, MenuCommands.FindActive("SilverStar3").GetComponent<Image>().color);
    }

    [Fact]
    public void PagingToTheLastWorldAndReopeningShowsNextAgain()
    {
        GameRun.Start();
        ShowLevelSelect();
        Assert.Null(MenuCommands.FindActive("PreviousButton"));
        // Clicking Next one time fewer than NumberOfPlayableWorlds, starting from world 1, lands
        // on the last world.
        for (int world = 1; world < SceneNavigator.NumberOfPlayableWorlds; world++)
        {
            Click("NextButton");
        }
        Assert.Equal("World 8: Rainbow Tower", Text("WorldTitle"));
        Assert.Equal("8 - 10", Text("Level10Label"));
        // The last world has no Next button, just as world 1 has no Previous.
        Assert.Null(MenuCommands.FindActive("NextButton"));
        Click("PreviousButton");
        Assert.Equal("World 7: Grey City", Text("WorldTitle"));
        Click("NextButton");

        // Leaving level select and opening it again starts back at world 1 with Next live, rather
        // than keeping the last page shown.
        Click("LevelSelectBack");
        Click("PlayButton");
        Assert.Equal("World 1: Red Hills", Text("WorldTitle"));
        Click("NextButton");
        Assert.Equal("World 2: Yellow Coast", Text("WorldTitle"));
    }

    [Fact]
    public void PopupShowsTheLevelAndPlaySavesAndLoadsIt()
    {
        string dir = GameRun.NewDataDir();
        GameRun.Start(dir);
        // Bit 3 (0b1000) is the gold star that the level popup shows.
        SaveSystem.Session.Get<LevelStats[]>("Game.LevelStats", null)[0].UnlockedStars = 0b1000;
        ShowLevelSelect();
        Click("Level1");
        Assert.Equal("Level 1 - 1", Text("LevelTitle"));
        Assert.Equal("Beat in 60 seconds", Text("CompletionTime"));
        Assert.Equal(new Color(1f, 0.84f, 0f), MenuCommands.FindActive("PopupGoldStar").GetComponent<Image>().color);
        // While the popup is open, the level buttons under it stop responding.
        Assert.False(Interactable("Level1"));

        Click("PopupPlay");
        // PopupPlay stores the level's scene name under LevelToLoad in TempState, and by then the
        // session stats have been written to Profile/Session.json.
        Assert.Equal("World_1_Level_1", SaveSystem.TempState.Get<string>("LevelToLoad", null));
        Assert.Contains("Game.LevelStats", File.ReadAllText(Path.Combine(dir, "Profile", "Session.json")));
    }

    [Fact]
    public void EscapeGoesBackOnlyFromTheFocusedScreen()
    {
        GameRun.Start();
        ShowLevelSelect();
        Click("Level1");
        // Escape does nothing while the level popup has focus, so level select stays shown.
        Key(KeyCode.Escape);
        Assert.False(State("UILevelSelectScreen").IsHidden);
        Click("PopupBack");
        // Once the popup is closed, Escape goes back from level select to home.
        Key(KeyCode.Escape);
        Assert.False(State("UIHomeScreen").IsHidden);
        Assert.True(State("UILevelSelectScreen").IsHidden);
    }

    [Fact]
    public void OptionsSaveVolumesLiveAndApplyScreenSettings()
    {
        string dir = GameRun.NewDataDir();
        GameRun.Start(dir);
        Click("OptionsButton");
        Assert.Equal("1920x1080 @ 60Hz", Text("ResolutionValue"));
        // The slider drag changes sfxVolume at once, with no Apply needed.
        Drag("SoundSlider", -100, 0);
        Assert.Equal(0.25f, SaveKeyCollection.GlobalKeys.sfxVolume.Value, 3);
        // Each arrow steps its list by one entry: fullscreen to Windowed, vsync off, and the
        // resolution down to a 1280-wide mode.
        Click("FullscreenRight");
        Click("VSyncLeft");
        Click("ResolutionLeft");
        Assert.Equal("Windowed", Text("FullscreenValue"));
        Click("ApplyButton");
        Assert.False(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.False(SaveSystem.GlobalState.Get("Options.VSync", true));
        Click("OptionsBack");
        // By the time the options screen is closed, the fullscreen choice has been written to
        // Global.json on disk.
        Assert.Contains("\"Options.Fullscreen\": false", File.ReadAllText(Path.Combine(dir, "Profile", "Global.json")));
    }

    [Fact]
    public void GamepadMovesChangeListsAndSliders()
    {
        GameRun.Start();
        Click("OptionsButton");
        // Gamepad button 0 selects the first option, the resolution list, for navigation.
        EngineHost.SetKey(KeyCode.JoystickButton0, true);
        EngineHost.Step();
        Assert.Equal("ResolutionList", EventSystem.current.currentSelectedGameObject.name);
        EventSystem.current.Move(MoveDirection.Down);
        EventSystem.current.Move(MoveDirection.Right);
        Assert.Equal("Windowed", Text("FullscreenValue"));
        // A second Right on the last entry leaves Windowed in place, so the list stops at its end
        // instead of wrapping.
        EventSystem.current.Move(MoveDirection.Right);
        Assert.Equal("Windowed", Text("FullscreenValue"));
    }

    [Fact]
    public void LayoutEditorDragsSnapsSavesAndResets()
    {
        GameRun.Start();
        Click("OptionsButton");
        Click("LayoutButton");
        Drag("LeftArrowHandle", 33, 12);
        // The left arrow starts at (150,150); with snapping still off, a drag of (33,12) lands it
        // exactly at (183,162).
        Assert.Equal(new Vector2(183, 162), MenuCommands.FindActive("LeftArrowHandle").GetComponent<UIDragImage>().AnchoredPosition);
        Click("SnapButton");
        Drag("RightArrowHandle", 33, 12);
        Click("SaveLayoutButton");
        // The Snap button's grid of 10: (433, 162) snaps to (430, 160).
        Assert.Equal(new Vector2(430, 160), SaveSystem.GlobalState.Get("UI.RightArrowPosition", Vector2.zero));
        var controls = Object.FindObjectOfType<UIControls>();
        // Saving also moves the in-game control: the private leftArrow of UIControls takes the
        // unsnapped (183,162).
        Assert.Equal(new Vector2(183, 162), ((RectTransform)PrivateField(controls, "leftArrow")).anchoredPosition);

        Drag("JumpArrowHandle", -100, 0);
        // Reset undoes the unsaved drag and returns the jump arrow to (-150,150). Default then
        // moves even the saved left arrow from (183,162) back to (150,150).
        Click("ResetLayoutButton");
        Assert.Equal(new Vector2(-150, 150), MenuCommands.FindActive("JumpArrowHandle").GetComponent<UIDragImage>().AnchoredPosition);
        Click("DefaultLayoutButton");
        Assert.Equal(new Vector2(150, 150), MenuCommands.FindActive("LeftArrowHandle").GetComponent<UIDragImage>().AnchoredPosition);
    }

    [Fact]
    public void UIScaleSliderRescalesTheCanvasLive()
    {
        GameRun.Start();
        Canvas canvas = Object.FindObjectOfType<Canvas>();
        Assert.Equal(1f, canvas.scaleFactor, 3);
        Click("OptionsButton");
        Click("LayoutButton");
        // Setting Slider.value fires onValueChanged, so the canvas rescales without any engine
        // step: a slider value of 1 gives a scale factor of 2, up from 1, and 1 is saved as
        // UI.Scale.
        MenuCommands.FindActive("UIScaleSlider").GetComponent<Slider>().value = 1f;
        Assert.Equal(2f, canvas.scaleFactor, 3);
        Assert.Equal(1f, SaveSystem.GlobalState.Get("UI.Scale", 0f));
    }

    [Fact]
    public void EncyclopediaCountsPaintingsAndOpensCompletedSets()
    {
        GameRun.Start();
        CollectibleSystem.UnlockCollectible("RedSet", "Red1");
        CollectibleSystem.UnlockCollectible("RedSet", "Red2");
        // The main menu is reloaded and stepped twice after the unlocks, so the encyclopedia
        // counts them when it is built.
        SceneNavigator.LoadMainMenu();
        EngineHost.Step(2);
        Click("ExtrasButton");
        Click("EncyclopediaButton");
        Assert.Equal("2/2 Paintings Collected", Text("ProgressInfo"));
        // The second ProgressInfo belongs to a set of 3 paintings with none collected, so its
        // painter button is locked.
        Assert.Equal("0/3 Paintings Collected", MenuCommands.FindActive("ProgressInfo", 2).GetComponent<Text>().text);
        Assert.False(MenuCommands.FindActive("PainterName", 2).GetComponent<Button>().IsInteractable());
        // The click goes to the first PainterName, which opens the completed red set's entry.
        Click("PainterName");
        Assert.Equal("The Red Painter", Text("EntryTitle"));
        Assert.Equal("Painted the hills red.", Text("EntryContent"));
        Click("EntryBack");
        Assert.True(State("UIEncyclopediaScreen").HasFocus);
    }

    [Fact]
    public void QuitPopupConfirmQuits()
    {
        GameRun.Start();
        Click("QuitButton");
        Click("QuitConfirm");
        Assert.True(EngineHost.IsQuitRequested);
    }

    private static object PrivateField(object target, string name)
    {
        // GetField returns null for a missing or static field, and GetValue on null then throws.
        return target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
    }
}
