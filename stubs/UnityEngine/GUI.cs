// Stand-in for UnityEngine's GUI (IMGUI controls: they record their text, buttons answer the host's presses,
// text fields take typed characters while focused; drawing is inert).
namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        static GUISkin currentSkin;
        static GUISkin defaultSkin;

        public static GUISkin skin
        {
            get
            {
                if (currentSkin == null)
                {
                    currentSkin = DefaultSkin;
                }
                return currentSkin;
            }
            set { currentSkin = value; }
        }

        public static Color color { get; set; } = Color.white;

        public static bool enabled { get; set; } = true;

        public static bool changed { get; set; }

        internal static GUISkin DefaultSkin
        {
            get
            {
                if (defaultSkin == null)
                {
                    defaultSkin = new GUISkin();
                    defaultSkin.name = "GameSkin";
                }
                return defaultSkin;
            }
        }

        // Unity resets these before each OnGUI call.
        internal static void ResetCallState()
        {
            currentSkin = null;
            color = Color.white;
            enabled = true;
            changed = false;
        }

        internal static void ResetStatics()
        {
            ResetCallState();
            defaultSkin = null;
        }

        public static void Label(Rect position, string text)
        {
            GUIFrame.Record(text);
        }

        public static void Label(Rect position, GUIContent content)
        {
            GUIFrame.Record(content == null ? null : content.text);
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            GUIFrame.Record(text);
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            GUIFrame.Record(content == null ? null : content.text);
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
            GUIFrame.Record(text);
        }

        public static bool Button(Rect position, string text)
        {
            return DoButton(position, text);
        }

        public static bool Button(Rect position, GUIContent content)
        {
            return DoButton(position, content == null ? null : content.text);
        }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            return DoButton(position, text);
        }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            return DoButton(position, content == null ? null : content.text);
        }

        internal static bool DoButton(string caption)
        {
            GUIFrame.Record(caption);
            return GUIFrame.TakePress(caption);
        }

        static bool DoButton(Rect position, string caption)
        {
            GUIFrame.RecordButtonPlace(position, caption);
            return DoButton(caption);
        }

        public static void DrawTexture(Rect position, Texture image)
        {
            GUIFrame.RecordTexture(position);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode)
        {
            GUIFrame.RecordTexture(position);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
        {
            GUIFrame.RecordTexture(position);
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
        }

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
        {
            // Unlike Unity's slider, which follows a mouse drag, this one always returns the value
            // it is given, so the value never changes.
            return value;
        }

        public static string TextField(Rect position, string text, int maxLength)
        {
            return DoTextField(text, maxLength, false);
        }

        public static string TextArea(Rect position, string text, int maxLength)
        {
            return DoTextField(text, maxLength, true);
        }

        internal static string DoTextField(string text, int maxLength, bool multiline)
        {
            string name = GUIFrame.TakeNextControlName();
            text = GUIFrame.Edit(text, name, maxLength, multiline);
            GUIFrame.Record(text);
            return text;
        }

        public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
        {
            if (texts == null)
            {
                return selected;
            }
            int result = selected;
            for (int i = 0; i < texts.Length; i++)
            {
                GUIFrame.Record(texts[i]);
                if (GUIFrame.TakePress(texts[i]))
                {
                    result = i;
                }
            }
            return result;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            GUIFrame.Record(text);
            if (func != null)
            {
                func(id);
            }
            return clientRect;
        }

        /// <summary>
        /// In Unity this brings the window to the front and gives it focus; in this stub the body
        /// is empty and the call has no effect.
        /// </summary>
        public static void FocusWindow(int windowID)
        {
        }

        public static void SetNextControlName(string name)
        {
            GUIFrame.NextControlName = name;
        }

        public static string GetNameOfFocusedControl()
        {
            return GUIFrame.FocusedControlName ?? string.Empty;
        }

        public static void FocusControl(string name)
        {
            GUIFrame.FocusedControlName = string.IsNullOrEmpty(name) ? null : name;
        }
    }
}
