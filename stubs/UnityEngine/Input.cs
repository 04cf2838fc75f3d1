// Stand-in for UnityEngine's Input: keys, mouse buttons, named buttons, the pointer and axes, all fed by StandIn.Driver.
// Keys, named buttons and the pointer's screen position (origin at the bottom left) take effect from the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // What the driver asks for; sampled into the frame's state at the start of each frame.
        internal static readonly HashSet<KeyCode> s_WantedKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_PressOnce = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
        internal static string s_PendingText = "";
        internal static readonly HashSet<string> s_WantedButtons = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static Vector3 s_WantedPointer;

        static readonly HashSet<string> s_ButtonsHeld = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        static Vector3 s_Pointer;
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly List<KeyCode> s_Down = new List<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static string s_InputString = "";

        internal static void ResetStatics()
        {
            s_WantedKeys.Clear();
            s_PressOnce.Clear();
            s_Axes.Clear();
            s_PendingText = "";
            s_WantedButtons.Clear();
            s_WantedPointer = Vector3.zero;
            s_ButtonsHeld.Clear();
            s_Pointer = Vector3.zero;
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_InputString = "";
        }

        // Frame step 1.
        internal static void Sample()
        {
            HashSet<KeyCode> now = new HashSet<KeyCode>(s_WantedKeys);
            now.UnionWith(s_PressOnce);
            s_PressOnce.Clear();
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in now)
            {
                if (!s_Held.Contains(k))
                {
                    s_Down.Add(k);
                }
            }
            s_Down.Sort();
            foreach (KeyCode k in s_Held)
            {
                if (!now.Contains(k))
                {
                    s_Up.Add(k);
                }
            }
            s_Held.Clear();
            s_Held.UnionWith(now);
            s_ButtonsHeld.Clear();
            s_ButtonsHeld.UnionWith(s_WantedButtons);
            s_Pointer = s_WantedPointer;

            s_InputString = s_PendingText;
            s_PendingText = "";
        }

        // The keys that went down this frame (mouse buttons included), for the GUI's key events.
        internal static IEnumerable<KeyCode> KeysDownThisFrame
        {
            get { return s_Down; }
        }

        public static bool GetKey(KeyCode key)
        {
            return s_Held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return GetKey(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return GetKeyDown(KeyCode.Mouse0 + button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return GetKeyUp(KeyCode.Mouse0 + button);
        }

        public static bool GetButton(string buttonName)
        {
            // A button name the driver never set just gives false here; Unity throws an
            // ArgumentException for a button that is not set up.
            return s_ButtonsHeld.Contains(buttonName);
        }

        public static float GetAxis(string axisName)
        {
            float v;
            // An unknown axis gives 0 here; Unity throws an ArgumentException for an axis that is
            // not set up.
            if (!s_Axes.TryGetValue(axisName, out v))
            {
                return 0f;
            }
            return v;
        }

        public static bool anyKey
        {
            get { return s_Held.Count > 0; }
        }

        public static bool anyKeyDown
        {
            get { return s_Down.Count > 0; }
        }

        public static string inputString
        {
            get { return s_InputString; }
        }

        public static Vector3 mousePosition
        {
            get { return s_Pointer; }
        }

        public static string[] GetJoystickNames()
        {
            // Always empty in this stub; Unity lists the connected joysticks.
            return new string[0];
        }
    }
}
