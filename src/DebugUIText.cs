/*
 * Creates a GUIText object and replaces its text with a formatted string. The position uses
 * viewport coordinates from 0 to 1, so (0.01, 0.99) is near the top left.
 */
using UnityEngine;

public class DebugUIText
{
    public GUIText GuiText { get; private set; }

    public DebugUIText()
    {
        GuiText = new GameObject("zzDebugUIText", new []{ typeof(GUIText)}).GetComponent<GUIText>();
        GuiText.transform.position = new Vector3(0.01f, 0.99f); // Top left
    }

    public void SetText(string format, params object[] args)
    {
        GuiText.text = string.Format(format, args);
    }
}
