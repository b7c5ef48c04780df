/*
 * Checks input-driven menu behaviour: swipe paging on the world selection page, and which prompt
 * objects are shown for keyboard, gamepad or touch. EngineHost fakes touches, joystick axes, keys
 * and the runtime platform, and each input is followed by a Step so the menu reacts before it is
 * checked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu parts that follow the input in use: swipes and input prompts per device.
/// </summary>
[Collection("Engine")]
public class InputTests
{
    private static void Click(string name)
    {
        // Fails the test if the active object isn't clicked, then steps a frame so the click's
        // effects apply.
        Assert.True(EventSystem.current.Click(MenuCommands.FindActive(name)));
        EngineHost.Step();
    }

    [Fact]
    public void LongSwipesPageWorldsShortOnesDoNot()
    {
        GameRun.Start();
        SaveSystem.Session.Set("Game.LevelProgress", 1);
        Click("PlayButton");
        // A 150 px swipe is too short and stays on world 1. A 600 px swipe to the left pages to
        // world 2, and a 600 px swipe back returns to world 1.
        Swipe(1500, 1350);
        Assert.Equal("World 1: Red Hills", MenuCommands.FindActive("WorldTitle").GetComponent<Text>().text);
        Swipe(1500, 900);
        Assert.Equal("World 2: Yellow Coast", MenuCommands.FindActive("WorldTitle").GetComponent<Text>().text);
        Swipe(900, 1500);
        Assert.Equal("World 1: Red Hills", MenuCommands.FindActive("WorldTitle").GetComponent<Text>().text);
    }

    private static void Swipe(float fromX, float toX)
    {
        // Touch 0 begins and ends one frame apart at the same y, so only the horizontal distance
        // matters.
        EngineHost.SetTouch(0, new Vector2(fromX, 500), TouchPhase.Began);
        EngineHost.Step();
        EngineHost.SetTouch(0, new Vector2(toX, 500), TouchPhase.Ended);
        EngineHost.Step();
    }

    [Fact]
    public void PromptsFollowTheDeviceInUse()
    {
        GameRun.Start();
        Assert.NotNull(MenuCommands.FindActive("KeyboardPrompt"));
        Assert.Null(MenuCommands.FindActive("GamepadPrompt"));
        // Joystick movement switches to the gamepad prompt and selects PlayButton for navigation.
        EngineHost.SetJoystickAxis(0, 0.9f);
        EngineHost.Step();
        Assert.Null(MenuCommands.FindActive("KeyboardPrompt"));
        Assert.NotNull(MenuCommands.FindActive("GamepadPrompt"));
        Assert.Equal("PlayButton", EventSystem.current.currentSelectedGameObject.name);

        EngineHost.SetJoystickAxis(0, 0f);
        // On Android, a key press brings up the touch prompt and clears the selection.
        EngineHost.Platform = RuntimePlatform.Android;
        EngineHost.SetKey(KeyCode.Space, true);
        EngineHost.Step();
        Assert.NotNull(MenuCommands.FindActive("TouchPrompt"));
        Assert.Null(MenuCommands.FindActive("KeyboardPrompt"));
        Assert.Null(EventSystem.current.currentSelectedGameObject);
    }

}
