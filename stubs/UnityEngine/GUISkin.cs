// Stand-in for UnityEngine's GUISkin and Font (assets holding styles and a font; nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Font : Object
    {
        public Font()
        {
        }

        Material fontMaterial;

        // A font asset always carries the material its glyphs are drawn with.
        public Material material
        {
            get
            {
                if (fontMaterial == null)
                {
                    fontMaterial = new Material((Shader)null) { name = name };
                }
                return fontMaterial;
            }
            set { fontMaterial = value; }
        }
    }

    public class GUISkin : ScriptableObject
    {
        // Every style of the skin by name, case-insensitive; a name never asked for before gets a new style.
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
        Font skinFont;

        public GUISkin()
        {
        }

        public Font font
        {
            get
            {
                if (skinFont == null)
                {
                    skinFont = new Font { name = "Arial" };
                }
                return skinFont;
            }
            set { skinFont = value; }
        }

        public GUIStyle label
        {
            get { return GetStyle("label"); }
            set { SetStyle("label", value); }
        }

        public GUIStyle button
        {
            get { return GetStyle("button"); }
            set { SetStyle("button", value); }
        }

        public GUIStyle verticalScrollbar
        {
            get { return GetStyle("verticalscrollbar"); }
            set { SetStyle("verticalscrollbar", value); }
        }

        public GUIStyle GetStyle(string styleName)
        {
            styleName = styleName ?? string.Empty;
            GUIStyle style;
            if (!styles.TryGetValue(styleName, out style))
            {
                style = new GUIStyle { name = styleName };
                styles[styleName] = style;
            }
            return style;
        }

        void SetStyle(string styleName, GUIStyle style)
        {
            styles[styleName] = style ?? new GUIStyle { name = styleName };
        }
    }
}
