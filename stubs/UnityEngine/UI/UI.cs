// Stand-in for UnityEngine.UI (uGUI components: they hold their values; Button.onClick calls its listeners; the
// texts of enabled Text components under enabled canvases are recorded as the frame's on-screen text).
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
    }

    public class CanvasScaler : MonoBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }

    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Sprite sprite { get; set; }
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }

    public class Slider : MonoBehaviour
    {
        float sliderValue;

        public float minValue { get; set; }

        public float maxValue { get; set; } = 1f;

        // Kept between minValue and maxValue.
        public float value
        {
            get { return Mathf.Clamp(sliderValue, minValue, maxValue); }
            set { sliderValue = Mathf.Clamp(value, minValue, maxValue); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = string.Empty;
    }
}
