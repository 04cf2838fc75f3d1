// Stand-in for UnityEngine's legacy GUIText and GUITexture and for TextMesh (they hold their settings; the texts
// of enabled, active ones are recorded as the frame's on-screen text).
namespace UnityEngine
{
    public class GUIText : Behaviour
    {
        public string text { get; set; } = string.Empty;

        public int fontSize { get; set; }
    }

    public class GUITexture : Behaviour
    {
        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;

        public Color color { get; set; } = Color.white;

        public Font font { get; set; }

        public int fontSize { get; set; }

        public FontStyle fontStyle { get; set; }

        public TextAnchor anchor { get; set; }

        public TextAlignment alignment { get; set; }

        public float characterSize { get; set; } = 1f;

        public bool richText { get; set; } = true;

        public float tabSize { get; set; } = 4f;

        public float lineSpacing { get; set; } = 1f;

        public float offsetZ { get; set; }
    }
}
