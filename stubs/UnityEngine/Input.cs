// Stand-in of the Unity engine: Input (keys, joystick buttons and axes, mouse, touches) as state
// that the host sets through EngineHost; "down" and "up" last for the frame after they are set.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        private static readonly Dictionary<int, float> joystickAxes = new Dictionary<int, float>();
        private static readonly List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool touchSupported
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        public static int touchCount
        {
            get { return touchList.Count; }
        }

        public static Touch[] touches
        {
            get { return touchList.ToArray(); }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return pressed.Contains(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return released.Contains(KeyCode.Mouse0 + button);
        }

        /// <summary>Axes of the stand-in's input settings: "joy_0_axis_N", the first joystick's axis N (-1..1).</summary>
        public static float GetAxisRaw(string axisName)
        {
            // Only names of this form are known; unlike Unity, the axes of the project's input
            // settings, such as Horizontal, are not read, and every other name throws.
            const string prefix = "joy_0_axis_";
            int axis;
            if (axisName == null || !axisName.StartsWith(prefix) || !int.TryParse(axisName.Substring(prefix.Length), out axis))
            {
                throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
            float value;
            return joystickAxes.TryGetValue(axis, out value) ? value : 0f;
        }

        // ---------------- Set by the host ----------------

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key))
            {
                pressed.Add(key);
            }
            else if (!down && held.Remove(key))
            {
                released.Add(key);
            }
        }

        internal static void SetJoystickAxis(int axis, float value)
        {
            joystickAxes[axis] = Mathf.Clamp(value, -1f, 1f);
        }

        // A finger touches, moves or lifts; the phase is seen by the next frame.
        internal static void SetTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            int index = touchList.FindIndex(t => t.fingerId == fingerId);
            Touch touch = index >= 0 ? touchList[index] : new Touch { fingerId = fingerId, position = position };
            touch.position = position;
            touch.phase = index >= 0 && touch.phase == TouchPhase.Began && phase == TouchPhase.Moved ? TouchPhase.Began : phase;
            if (index >= 0)
            {
                touchList[index] = touch;
            }
            else
            {
                touchList.Add(touch);
            }
        }

        // At the end of each frame: downs and ups are over, lifted fingers are gone.
        internal static void EndFrame()
        {
            pressed.Clear();
            released.Clear();
            touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < touchList.Count; i++)
            {
                Touch touch = touchList[i];
                touch.phase = TouchPhase.Stationary;
                touchList[i] = touch;
            }
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            released.Clear();
            joystickAxes.Clear();
            touchList.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
