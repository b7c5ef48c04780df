/*
 * Shows or hides its own GameObject depending on whether the input type in use (touch, gamepad, or
 * keyboard and mouse) is among the flags set in inputType. It subscribes to the GamepadAdapter
 * device-change event once, in Start if the adapter already exists or else when level loading
 * completes, and unsubscribes on destroy.
 */
using TeamUtility.IO;
using UnityEngine;

/// <summary>
/// A script for activating a GameObjec when a certain input device is used.
/// </summary>
public class InputPrompt : PRINEFEN_MonoBehaviour
{
	[EnumMask]
	[SerializeField] private InputType inputType;

	private bool hasBeenInitialized;

	private void Start()
	{
		hasBeenInitialized = false;
		if( GamepadAdapter.Exists )
		{
			Initialize();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if( GamepadAdapter.Exists )
		{
			GamepadAdapter.Instance.InputDeviceChanged -= HandleStandaloneInputChanged;
		}
	}

	protected override void OnLevelLoadComplete()
	{
		if( !hasBeenInitialized )
		{
			Initialize();
		}
	}

	private void Initialize()
	{
		OnInputTypeChanged();
		GamepadAdapter.Instance.InputDeviceChanged += HandleStandaloneInputChanged;
		hasBeenInitialized = true;
	}

	private void HandleStandaloneInputChanged( InputDevice inputDevice )
	{
		OnInputTypeChanged();
	}

	private void OnInputTypeChanged()
	{
		InputType currentInputType = GetCurrentInputType();
		// The handler stays subscribed while the object is inactive, so a later device change can
		// switch it back on.
		gameObject.SetActive( inputType.Has( currentInputType ) );
	}

	private InputType GetCurrentInputType()
	{
		// Outside the editor a touch-capable platform reports Touch whatever device GamepadAdapter
		// reports.
		if( InputManager.touchSupported && !Application.isEditor )
		{
			return InputType.Touch;
		}

		if( GamepadAdapter.inputDevice == InputDevice.Gamepad )
		{
			return InputType.Gamepad;
		}

		return InputType.KeyboardAndMouse;
	}

	/// <summary>
	/// Each value is a separate bit so inputType can hold several; a mask of 3 covers
	/// KeyboardAndMouse and Gamepad.
	/// </summary>
	public enum InputType
	{
		KeyboardAndMouse = 1,
		Gamepad = 2,
		Touch = 4
	}
}
