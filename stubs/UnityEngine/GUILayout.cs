// Stand-in for UnityEngine's GUILayout, GUILayoutOption, GUILayoutUtility and GUIUtility (layout is inert;
// controls behave as in GUI).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            // Carries no width in this stub, unlike Unity, where the option fixes the control's
            // width in the layout.
            return new GUILayoutOption();
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void BeginArea(Rect screenRect, string text, GUIStyle style)
        {
            GUIFrame.Record(text);
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // Returns the position it was given, so this stub never scrolls; Unity returns the
            // position after the user's scrolling.
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            return scrollPosition;
        }

        public static void EndScrollView()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUIFrame.Record(text);
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            GUIFrame.Record(text);
        }

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.DoButton(text);
        }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.DoButton(content == null ? null : content.text);
        }

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            return GUI.DoTextField(text, -1, false);
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            GUIFrame.Record(text);
            return GUIFrame.TakePress(text) ? !value : value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            // Returns the value unchanged; Unity returns the value the user dragged the slider to.
            return value;
        }
    }

    public static class GUILayoutUtility
    {
        public static Rect GetRect(float width, float height, GUIStyle style)
        {
            // Always placed at the origin in this stub; Unity returns the space the layout
            // reserves for the control.
            return new Rect(0f, 0f, width, height);
        }

        public static Rect GetLastRect()
        {
            return new Rect(0f, 0f, 1f, 1f);
        }
    }

    public static class GUIUtility
    {
        static readonly Dictionary<KeyValuePair<Type, int>, object> stateObjects = new Dictionary<KeyValuePair<Type, int>, object>();

        public static string systemCopyBuffer { get; set; } = string.Empty;

        // The focused control: non-zero while a named control has the keyboard focus; 0 clears it.
        public static int keyboardControl
        {
            get
            {
                string name = GUIFrame.FocusedControlName;
                return name == null ? 0 : (name.GetHashCode() & 0x7fffffff) | 1;
            }
            set
            {
                // Only 0 has an effect here; Unity gives the focus to the control with any other
                // id that is set.
                if (value == 0)
                {
                    GUIFrame.FocusedControlName = null;
                }
            }
        }

        // Leaves the current OnGUI call at once.
        public static void ExitGUI()
        {
            throw new ExitGUIException();
        }

        public static object GetStateObject(Type t, int controlID)
        {
            var key = new KeyValuePair<Type, int>(t, controlID);
            object state;
            if (!stateObjects.TryGetValue(key, out state))
            {
                state = Activator.CreateInstance(t);
                stateObjects[key] = state;
            }
            return state;
        }

        internal static void ResetStatics()
        {
            stateObjects.Clear();
            systemCopyBuffer = string.Empty;
        }
    }
}
