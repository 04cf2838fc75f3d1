// Stand-in for UnityEngine's IMGUI event loop: builds the frame's events for OnGUI and records the frame's text.
// As in Unity, a key that goes down gives its KeyDown event (with its keyCode) before the KeyDown event (keyCode None)
// that carries the character it typed.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Thrown by GUIUtility.ExitGUI to leave the current OnGUI call; the GUI loop swallows it.
    internal sealed class ExitGUIException : Exception
    {
    }

    internal static class GUIFrame
    {
        // The texts drawn in the last frame's Repaint pass, in order, then those of enabled GUIText, TextMesh and UI Text.
        internal static List<string> LastFrameText = new List<string>();

        // The captions of the buttons over which the last frame drew a texture at the same place afterwards (how the
        // menus highlight their focused entry).
        internal static List<string> LastFrameHighlighted = new List<string>();

        static readonly List<KeyValuePair<Rect, string>> buttonPlaces = new List<KeyValuePair<Rect, string>>();

        // The caption of the button that is pressed in the next frame (then cleared).
        internal static string PendingButtonPress;

        internal static string FocusedControlName;

        internal static string NextControlName;

        // The characters of Input.inputString for the frame being run.
        internal static string TypedThisFrame = string.Empty;

        static bool recording;
        static bool pressPass;
        static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();

        // One frame of OnGUI: the key, typed-character and mouse events, the pending button press (a MouseUp),
        // then one Layout and one Repaint event.
        internal static void Run(Action<Event> invokeOnGUI)
        {
            var events = new List<Event>();
            foreach (KeyCode key in new List<KeyCode>(heldKeys))
            {
                if (!Input.GetKey(key))
                {
                    heldKeys.Remove(key);
                    events.Add(new Event { type = EventType.KeyUp, keyCode = key });
                }
            }
            foreach (KeyCode key in Input.KeysDownThisFrame)
            {
                if ((int)key >= (int)KeyCode.Mouse0 || key == KeyCode.None)
                {
                    continue;
                }
                heldKeys.Add(key);
                events.Add(new Event { type = EventType.KeyDown, keyCode = key, character = CharacterOf(key) });
            }
            TypedThisFrame = Input.inputString ?? string.Empty;
            foreach (char c in TypedThisFrame)
            {
                events.Add(new Event { type = EventType.KeyDown, keyCode = KeyCode.None, character = c });
            }
            Vector3 mouse = Input.mousePosition;
            var mousePosition = new Vector2(mouse.x, Screen.height - mouse.y);
            for (int b = 0; b < 3; b++)
            {
                if (Input.GetMouseButtonDown(b))
                {
                    events.Add(new Event { type = EventType.MouseDown, button = b, mousePosition = mousePosition, clickCount = 1 });
                }
                if (Input.GetMouseButtonUp(b))
                {
                    events.Add(new Event { type = EventType.MouseUp, button = b, mousePosition = mousePosition, clickCount = 1 });
                }
            }
            foreach (Event e in events)
            {
                Dispatch(e, invokeOnGUI);
            }
            if (PendingButtonPress != null)
            {
                pressPass = true;
                Dispatch(new Event { type = EventType.MouseUp, button = 0, mousePosition = mousePosition, clickCount = 1 }, invokeOnGUI);
                pressPass = false;
                PendingButtonPress = null;
            }
            // Unity sends a Layout event before each other event. Here Layout is sent only once,
            // after every input event and just before Repaint, so an OnGUI that builds its layout
            // during Layout handles the input events before that Layout.
            Dispatch(new Event { type = EventType.Layout, mousePosition = mousePosition }, invokeOnGUI);
            LastFrameText.Clear();
            LastFrameHighlighted.Clear();
            buttonPlaces.Clear();
            recording = true;
            Dispatch(new Event { type = EventType.Repaint, mousePosition = mousePosition }, invokeOnGUI);
            recording = false;
            RecordComponentTexts();
            Event.current = null;
            TypedThisFrame = string.Empty;
        }

        // Calls one script's OnGUI as Unity does: GUI state reset first, GUIUtility.ExitGUI swallowed.
        internal static void CallOnGUI(Action onGUI)
        {
            GUI.ResetCallState();
            try
            {
                onGUI();
            }
            catch (Exception ex) when (IsExitGUI(ex))
            {
            }
        }

        internal static bool IsExitGUI(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }
            return ex is ExitGUIException;
        }

        internal static void ResetStatics()
        {
            LastFrameText.Clear();
            LastFrameHighlighted.Clear();
            buttonPlaces.Clear();
            PendingButtonPress = null;
            FocusedControlName = null;
            NextControlName = null;
            TypedThisFrame = string.Empty;
            recording = false;
            pressPass = false;
            heldKeys.Clear();
            Event.current = null;
            GUI.ResetStatics();
            GUIUtility.ResetStatics();
            Screen.ResetStatics();
            Cursor.ResetStatics();
            QualitySettings.ResetStatics();
            Gizmos.ResetStatics();
        }

        static void Dispatch(Event e, Action<Event> invokeOnGUI)
        {
            Event.current = e;
            GUI.ResetCallState();
            try
            {
                invokeOnGUI(e);
            }
            catch (Exception ex) when (IsExitGUI(ex))
            {
            }
        }

        internal static void Record(string text)
        {
            if (recording && !string.IsNullOrEmpty(text))
            {
                LastFrameText.Add(text);
            }
        }

        internal static void RecordButtonPlace(Rect position, string caption)
        {
            if (recording && !string.IsNullOrEmpty(caption))
            {
                buttonPlaces.Add(new KeyValuePair<Rect, string>(position, caption));
            }
        }

        internal static void RecordTexture(Rect position)
        {
            for (int i = recording ? buttonPlaces.Count - 1 : -1; i >= 0; i--)
            {
                if (buttonPlaces[i].Key == position)
                {
                    LastFrameHighlighted.Add(buttonPlaces[i].Value);
                    return;
                }
            }
        }

        // True once, for the first enabled control with this caption in the pass of the pending press.
        internal static bool TakePress(string caption)
        {
            // Unlike Unity's buttons, which fire when the mouse is released inside their rect
            // after a press there, a press here is matched only by caption in the extra MouseUp
            // pass that Run adds for PendingButtonPress. The real mouse events and the button's
            // rect are never checked.
            Event e = Event.current;
            if (!pressPass || e == null || e.type != EventType.MouseUp || !GUI.enabled)
            {
                return false;
            }
            if ((caption ?? string.Empty) != PendingButtonPress)
            {
                return false;
            }
            e.Use();
            GUI.changed = true;
            return true;
        }

        internal static string TakeNextControlName()
        {
            string name = NextControlName;
            NextControlName = null;
            return name;
        }

        // The text a focused text control holds after the current event: typed characters are appended,
        // backspace removes the last one, Return adds a line break in a text area.
        internal static string Edit(string text, string name, int maxLength, bool multiline)
        {
            // Unlike Unity's text fields, this edit has no cursor or selection. Characters are
            // always added at the end, backspace always removes the last one, and arrow keys and
            // Delete change nothing.
            text = text ?? string.Empty;
            Event e = Event.current;
            if (e == null || e.type != EventType.KeyDown || name == null || name != FocusedControlName)
            {
                return text;
            }
            string result = text;
            bool handled = false;
            if (e.keyCode == KeyCode.None)
            {
                char c = e.character;
                if (c == '\b')
                {
                    result = Backspace(result);
                    handled = true;
                }
                else if (c == '\n' || c == '\r')
                {
                    if (multiline)
                    {
                        result += "\n";
                        handled = true;
                    }
                }
                else if (c >= ' ' && c != (char)127)
                {
                    result += c;
                    handled = true;
                }
            }
            else if (e.keyCode == KeyCode.Backspace && TypedThisFrame.IndexOf('\b') < 0)
            {
                result = Backspace(result);
                handled = true;
            }
            else if (multiline && (e.keyCode == KeyCode.Return || e.keyCode == KeyCode.KeypadEnter)
                && TypedThisFrame.IndexOf('\n') < 0 && TypedThisFrame.IndexOf('\r') < 0)
            {
                result += "\n";
                handled = true;
            }
            if (!handled)
            {
                return text;
            }
            if (maxLength > 0 && result.Length > maxLength)
            {
                result = result.Substring(0, maxLength);
            }
            e.Use();
            if (result != text)
            {
                GUI.changed = true;
            }
            return result;
        }

        static string Backspace(string text)
        {
            return text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
        }

        static char CharacterOf(KeyCode key)
        {
            int k = (int)key;
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
            {
                return '\n';
            }
            if (key == KeyCode.Backspace || key == KeyCode.Tab)
            {
                return (char)k;
            }
            if (k >= (int)KeyCode.Keypad0 && k <= (int)KeyCode.Keypad9)
            {
                return (char)('0' + k - (int)KeyCode.Keypad0);
            }
            if (k >= 32 && k < 127)
            {
                char c = (char)k;
                if (c >= 'a' && c <= 'z' && (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)))
                {
                    c = char.ToUpperInvariant(c);
                }
                return c;
            }
            return '\0';
        }

        static void RecordComponentTexts()
        {
            foreach (GUIText guiText in Object.FindObjectsOfType<GUIText>())
            {
                if (guiText.enabled && !string.IsNullOrEmpty(guiText.text))
                {
                    LastFrameText.Add(guiText.text);
                }
            }
            foreach (TextMesh textMesh in Object.FindObjectsOfType<TextMesh>())
            {
                if (string.IsNullOrEmpty(textMesh.text) || textMesh.color.a <= 0f)
                {
                    continue;
                }
                var renderer = textMesh.GetComponent<Renderer>();
                if (renderer == null || renderer.enabled)
                {
                    LastFrameText.Add(textMesh.text);
                }
            }
            foreach (UI.Text uiText in Object.FindObjectsOfType<UI.Text>())
            {
                if (uiText.enabled && !string.IsNullOrEmpty(uiText.text) && CanvasShown(uiText.transform))
                {
                    LastFrameText.Add(uiText.text);
                }
            }
        }

        static bool CanvasShown(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
