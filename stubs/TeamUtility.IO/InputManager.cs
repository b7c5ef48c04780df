// Replacement of the third-party input manager (TeamUtility.IO), written from its callers in src/:
// keys, mouse and touches pass through to the engine's input; named inputs (buttons and axes) map
// to keys and joystick axes through the input configuration shipped as data (InputConfiguration.xml).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

namespace TeamUtility.IO
{
    /// <summary>
    /// Passes key, mouse and touch queries straight to UnityEngine.Input, and serves named inputs
    /// from the embedded InputConfiguration.xml resource, parsed once on first lookup into one
    /// name-to-AxisConfiguration table per InputDevice, with a null name looked up as empty.
    /// Enum.Parse throws unless each Configuration's name is an InputDevice and each Axis type an
    /// AxisType, and a later Axis of the same name replaces an earlier one. Keys give -1, 0 or 1,
    /// with opposite keys held together giving 0; an analog axis reads a joy_0_axis_ input zeroed
    /// under its deadZone; a button goes down only on its positive keys.
    /// </summary>
    public static class InputManager
    {
        private static Dictionary<InputDevice, Dictionary<string, AxisConfiguration>> configurations;

        public static Vector3 mousePosition
        {
            get { return Input.mousePosition; }
        }

        public static int touchCount
        {
            get { return Input.touchCount; }
        }

        public static Touch[] touches
        {
            get { return Input.touches; }
        }

        public static bool touchSupported
        {
            get { return Input.touchSupported; }
        }

        public static bool GetKey(KeyCode key)
        {
            return Input.GetKey(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Input.GetKeyDown(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Input.GetMouseButtonDown(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Input.GetMouseButtonUp(button);
        }

        // ---------------- Named inputs of the configuration ----------------

        /// <summary>The named input of one device's configuration, or null if that device has none.</summary>
        internal static AxisConfiguration GetAxisConfiguration(InputDevice device, string name)
        {
            if (configurations == null)
            {
                configurations = Load();
            }
            AxisConfiguration axis;
            return configurations[device].TryGetValue(name ?? string.Empty, out axis) ? axis : null;
        }

        private static Dictionary<InputDevice, Dictionary<string, AxisConfiguration>> Load()
        {
            Dictionary<InputDevice, Dictionary<string, AxisConfiguration>> result = new Dictionary<InputDevice, Dictionary<string, AxisConfiguration>>();
            foreach (InputDevice device in Enum.GetValues(typeof(InputDevice)))
            {
                result[device] = new Dictionary<string, AxisConfiguration>();
            }
            XmlDocument document = new XmlDocument();
            using (Stream stream = typeof(InputManager).Assembly.GetManifestResourceStream("TeamUtility.IO.InputConfiguration.xml"))
            {
                document.Load(stream);
            }
            foreach (XmlElement configuration in document.DocumentElement.GetElementsByTagName("Configuration"))
            {
                InputDevice device = (InputDevice)Enum.Parse(typeof(InputDevice), configuration.GetAttribute("name"));
                foreach (XmlElement element in configuration.GetElementsByTagName("Axis"))
                {
                    AxisConfiguration axis = new AxisConfiguration(element);
                    result[device][axis.name] = axis;
                }
            }
            return result;
        }
    }

    public enum AxisType
    {
        Button,
        DigitalAxis,
        AnalogAxis
    }

    /// <summary>One named input of a configuration: keys for a button or digital axis, a joystick axis for an analog one.</summary>
    public sealed class AxisConfiguration
    {
        public readonly string name;
        public readonly AxisType type;
        public readonly KeyCode positive;
        public readonly KeyCode altPositive;
        public readonly KeyCode negative;
        public readonly KeyCode altNegative;
        public readonly int axis;
        public readonly float deadZone;

        internal AxisConfiguration(XmlElement element)
        {
            name = element.GetAttribute("name");
            type = (AxisType)Enum.Parse(typeof(AxisType), element.GetAttribute("type"));
            positive = Key(element, "positive");
            altPositive = Key(element, "altPositive");
            negative = Key(element, "negative");
            altNegative = Key(element, "altNegative");
            axis = element.HasAttribute("axis") ? int.Parse(element.GetAttribute("axis"), CultureInfo.InvariantCulture) : 0;
            deadZone = element.HasAttribute("deadZone") ? float.Parse(element.GetAttribute("deadZone"), CultureInfo.InvariantCulture) : 0f;
        }

        private static KeyCode Key(XmlElement element, string attribute)
        {
            return element.HasAttribute(attribute) ? (KeyCode)Enum.Parse(typeof(KeyCode), element.GetAttribute(attribute)) : KeyCode.None;
        }

        /// <summary>-1..1: keys give -1, 0 or 1; a joystick axis inside the dead zone gives 0.</summary>
        public float GetAxis()
        {
            if (type == AxisType.AnalogAxis)
            {
                float value = Input.GetAxisRaw("joy_0_axis_" + axis.ToString(CultureInfo.InvariantCulture));
                return Mathf.Abs(value) < deadZone ? 0f : value;
            }
            float result = 0f;
            if (Held(positive) || Held(altPositive))
            {
                result += 1f;
            }
            if (Held(negative) || Held(altNegative))
            {
                result -= 1f;
            }
            return result;
        }

        public bool GetButtonDown()
        {
            return Down(positive) || Down(altPositive);
        }

        private static bool Held(KeyCode key)
        {
            return key != KeyCode.None && Input.GetKey(key);
        }

        private static bool Down(KeyCode key)
        {
            return key != KeyCode.None && Input.GetKeyDown(key);
        }
    }
}
