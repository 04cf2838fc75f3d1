// Stand-in for UnityEngine's Event and EventType (the IMGUI event that OnGUI sees in Event.current).
using System;

namespace UnityEngine
{
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8,
        Used = 12,
        // The old lower-case name of Layout.
        layout = 8,
    }

    public sealed class Event
    {
        public EventType type { get; set; }

        public KeyCode keyCode { get; set; }

        public char character { get; set; }

        public int button { get; set; }

        public Vector2 mousePosition { get; set; }

        public int clickCount { get; set; }

        public bool isKey
        {
            get { return type == EventType.KeyDown || type == EventType.KeyUp; }
        }

        public static Event current { get; set; }

        public void Use()
        {
            type = EventType.Used;
        }

        // A key event from a name such as "return", "a" or "escape"; leading modifier marks (&^%#) are skipped.
        public static Event KeyboardEvent(string key)
        {
            var e = new Event { type = EventType.KeyDown };
            // The marks are dropped, not applied. Unity's KeyboardEvent turns them into the
            // event's modifiers (& Alt, ^ Control, % Command, # Shift), and this stub Event has no
            // modifiers at all.
            string name = (key ?? string.Empty).TrimStart('&', '^', '%', '#');
            KeyCode code;
            if (Enum.TryParse(name, true, out code))
            {
                e.keyCode = code;
            }
            else if (name.Length == 1)
            {
                e.keyCode = (KeyCode)char.ToLowerInvariant(name[0]);
            }
            return e;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Event;
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (type != other.type)
            {
                return false;
            }
            if (isKey)
            {
                return keyCode == other.keyCode;
            }
            if (type == EventType.MouseDown || type == EventType.MouseUp)
            {
                return mousePosition == other.mousePosition;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return ((int)type * 397) ^ (int)keyCode;
        }
    }
}
