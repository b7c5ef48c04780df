using System;
using TeamUtility.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The input-manager replacement (named inputs from its shipped configuration, the device in use)
/// and the menu parts that follow it: swipes and input prompts.
/// </summary>
[Collection("Engine")]
public class InputTests
{
    private static void MenuTestsClick(string name)
    {
        Assert.True(EventSystem.current.Click(MenuCommands.FindActive(name)));
        EngineHost.Step();
    }

    [Fact]
    public void NamedInputsReadKeysAndTheStickThroughTheConfiguration()
    {
        GameRun.Start();
        EngineHost.SetKey(KeyCode.LeftArrow, true);
        EngineHost.SetKey(KeyCode.D, true);
        Assert.Equal(-1f, GamepadAdapter.GetAxis("Horizontal"));
        Assert.Equal(1f, GamepadAdapter.GetAxis("Horizontal_Alt"));
        EngineHost.SetKey(KeyCode.LeftArrow, false);
        EngineHost.SetJoystickAxis(0, 0.1f);
        Assert.Equal(0f, GamepadAdapter.GetAxis("Horizontal"));
        EngineHost.SetJoystickAxis(0, 0.8f);
        Assert.Equal(0.8f, GamepadAdapter.GetAxis("Horizontal"), 3);

        EngineHost.SetKey(KeyCode.JoystickButton0, true);
        Assert.True(GamepadAdapter.GetButtonDown("Jump"));
        EngineHost.Step();
        Assert.False(GamepadAdapter.GetButtonDown("Jump"));
        Assert.Equal(InputDevice.Gamepad, GamepadAdapter.inputDevice);
        Assert.Throws<ArgumentException>(() => GamepadAdapter.GetButtonDown("Fly"));
    }

    [Fact]
    public void LongSwipesPageWorldsShortOnesDoNot()
    {
        GameRun.Start();
        MenuTestsClick("PlayButton");
        Swipe(1500, 1350);
        Assert.Equal("World 1: Red Hills", MenuCommands.FindActive("WorldTitle").GetComponent<Text>().text);
        Swipe(1500, 900);
        Assert.Equal("World 2: Yellow Coast", MenuCommands.FindActive("WorldTitle").GetComponent<Text>().text);
        Swipe(900, 1500);
        Assert.Equal("World 1: Red Hills", MenuCommands.FindActive("WorldTitle").GetComponent<Text>().text);
    }

    private static void Swipe(float fromX, float toX)
    {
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
        EngineHost.SetJoystickAxis(0, 0.9f);
        EngineHost.Step();
        Assert.Null(MenuCommands.FindActive("KeyboardPrompt"));
        Assert.NotNull(MenuCommands.FindActive("GamepadPrompt"));
        Assert.Equal("PlayButton", EventSystem.current.currentSelectedGameObject.name);

        EngineHost.SetJoystickAxis(0, 0f);
        EngineHost.Platform = RuntimePlatform.Android;
        EngineHost.SetKey(KeyCode.Space, true);
        EngineHost.Step();
        Assert.NotNull(MenuCommands.FindActive("TouchPrompt"));
        Assert.Null(MenuCommands.FindActive("KeyboardPrompt"));
        Assert.Null(EventSystem.current.currentSelectedGameObject);
    }

}
