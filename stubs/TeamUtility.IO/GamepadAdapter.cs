// Replacement of the third-party input manager (TeamUtility.IO): the gamepad adapter. It follows
// which kind of device the player last used and reads the named inputs of both configurations.
using System;
using UnityEngine;

namespace TeamUtility.IO
{
    public enum InputDevice
    {
        KeyboardAndMouse,
        Gamepad
    }

    /// <summary>
    /// Tracks, as static state shared through one adapter that persists across scenes, which device
    /// the player last used, and answers named inputs by asking InputManager for both devices'
    /// configurations. A name missing from both throws ArgumentException, and a device without it
    /// counts as 0 or false. Each Update counts joystick button presses (key codes from
    /// JoystickButton0 up) or any of eight joy_0_axis_ axes past axisDeadZone as gamepad use, and
    /// other keys or mouse movement as keyboard use. The gamepad wins a tie, and InputDeviceChanged
    /// fires only on a real switch.
    /// </summary>
    public class GamepadAdapter : MonoBehaviour
    {
        private static GamepadAdapter instance;
        private static InputDevice currentDevice = InputDevice.KeyboardAndMouse;

        [SerializeField] private float axisDeadZone = 0.5f;

        private Vector3 lastMousePosition;

        /// <summary>Raised when the player switches between keyboard/mouse and gamepad.</summary>
        public event Action<InputDevice> InputDeviceChanged;

        public static GamepadAdapter Instance
        {
            get { return instance; }
        }

        public static bool Exists
        {
            get { return instance != null; }
        }

        public static InputDevice inputDevice
        {
            get { return currentDevice; }
        }

        /// <summary>The named axis: the stronger of the keyboard's and the gamepad's values.</summary>
        public static float GetAxis(string name)
        {
            float keyboard = Read(InputDevice.KeyboardAndMouse, name, a => a.GetAxis());
            float gamepad = Read(InputDevice.Gamepad, name, a => a.GetAxis());
            return Mathf.Abs(gamepad) > Mathf.Abs(keyboard) ? gamepad : keyboard;
        }

        /// <summary>True in the frame the named button goes down on either device.</summary>
        public static bool GetButtonDown(string name)
        {
            return Read(InputDevice.KeyboardAndMouse, name, a => a.GetButtonDown()) || Read(InputDevice.Gamepad, name, a => a.GetButtonDown());
        }

        private static T Read<T>(InputDevice device, string name, Func<AxisConfiguration, T> read)
        {
            AxisConfiguration axis = InputManager.GetAxisConfiguration(device, name);
            if (axis == null && InputManager.GetAxisConfiguration(device == InputDevice.Gamepad ? InputDevice.KeyboardAndMouse : InputDevice.Gamepad, name) == null)
            {
                throw new ArgumentException("An input named '" + name + "' does not exist in the input configuration.");
            }
            return axis == null ? default(T) : read(axis);
        }

        // One adapter lives across scenes; a later copy removes itself.
        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            currentDevice = InputDevice.KeyboardAndMouse;
            lastMousePosition = Input.mousePosition;
            DontDestroyOnLoad(gameObject);
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        private void Update()
        {
            bool gamepadUsed = false;
            bool keyboardUsed = Input.mousePosition != lastMousePosition;
            lastMousePosition = Input.mousePosition;
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
            {
                if (key != KeyCode.None && Input.GetKeyDown(key))
                {
                    if (key >= KeyCode.JoystickButton0)
                    {
                        gamepadUsed = true;
                    }
                    else
                    {
                        keyboardUsed = true;
                    }
                }
            }
            for (int axis = 0; axis < 8 && !gamepadUsed; axis++)
            {
                gamepadUsed = Mathf.Abs(Input.GetAxisRaw("joy_0_axis_" + axis)) > axisDeadZone;
            }
            if (gamepadUsed && currentDevice != InputDevice.Gamepad)
            {
                SetDevice(InputDevice.Gamepad);
            }
            else if (keyboardUsed && !gamepadUsed && currentDevice != InputDevice.KeyboardAndMouse)
            {
                SetDevice(InputDevice.KeyboardAndMouse);
            }
        }

        private void SetDevice(InputDevice device)
        {
            currentDevice = device;
            if (InputDeviceChanged != null)
            {
                InputDeviceChanged(device);
            }
        }
    }
}
