// Stand-in for UnityEngine's GUIStyle, GUIStyleState, GUIContent and the text enums (FontStyle, TextAnchor,
// TextAlignment, ScaleMode). Styles only hold their settings; CalcSize estimates a text's size.
using System;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
    }

    public enum TextAnchor
    {
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
    }

    public enum TextAlignment
    {
        Center = 1,
    }

    public enum ScaleMode
    {
        StretchToFill = 0,
        ScaleToFit = 2,
    }

    [Serializable]
    public class GUIContent
    {
        public string text;

        public GUIContent()
        {
            text = string.Empty;
        }

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    [Serializable]
    public class GUIStyleState
    {
        public Color textColor = Color.black;
        public Texture2D background;

        internal GUIStyleState Copy()
        {
            return new GUIStyleState { textColor = textColor, background = background };
        }
    }

    [Serializable]
    public class GUIStyle
    {
        // The size CalcSize assumes when fontSize is 0 (the font's own size).
        const int DefaultFontSize = 14;

        static GUIStyle noneStyle;

        internal string name = string.Empty;

        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public TextAnchor alignment;
        public float fixedWidth;
        public bool wordWrap;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null)
            {
                return;
            }
            name = other.name;
            normal = other.normal == null ? new GUIStyleState() : other.normal.Copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            fixedWidth = other.fixedWidth;
            wordWrap = other.wordWrap;
        }

        public static GUIStyle none
        {
            get
            {
                if (noneStyle == null)
                {
                    noneStyle = new GUIStyle { name = "none" };
                }
                return noneStyle;
            }
        }

        public static implicit operator GUIStyle(string str)
        {
            return GUI.skin.GetStyle(str);
        }

        // About half the font size per character and one font size per line; a fixed width is kept, and with
        // word wrap long lines break at it.
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content == null ? null : content.text;
            float size = fontSize > 0 ? fontSize : DefaultFontSize;
            float charWidth = size * 0.5f;
            float width = 0f;
            foreach (string line in (text ?? string.Empty).Split('\n'))
            {
                width = Math.Max(width, line.Length * charWidth);
            }
            if (fixedWidth > 0f)
            {
                width = fixedWidth;
            }
            return new Vector2(width, CalcHeight(content, fixedWidth));
        }

        // The height of the text at the given width, its lines broken there when word wrap is on.
        public float CalcHeight(GUIContent content, float width)
        {
            float size = fontSize > 0 ? fontSize : DefaultFontSize;
            float lines = 0f;
            foreach (string line in (content == null || content.text == null ? string.Empty : content.text).Split('\n'))
            {
                float lineWidth = line.Length * size * 0.5f;
                lines += wordWrap && width > 0f && lineWidth > width ? (float)Math.Ceiling(lineWidth / width) : 1f;
            }
            return lines * size;
        }
    }
}
