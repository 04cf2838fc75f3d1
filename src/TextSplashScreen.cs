/*
 * Shows centered, word-wrapped text over an optional full-screen background, then loads
 * levelToLoad either after a delay or on a key press. OnEnable builds the GUI content and starts
 * the timed load unless a key press is required. OnGUI both polls for that key and draws every GUI
 * event. The shared label style is changed only while measuring and drawing, then restored.
 */
using UnityEngine;
using System.Collections;

public class TextSplashScreen : MonoBehaviour {
    [SerializeField]
    private Texture backgroundTexture;
    [SerializeField]
    private bool pressKeyToContinue = false;
    private GUIContent text;
    [SerializeField]
    private string textToDisplay = string.Empty;
    [SerializeField]
    private float textWidth = 512f;
    [SerializeField]
    private float timeBeforeLoadingStarts = 5f;
    [SerializeField]
    private string levelToLoad = "Level02";
    
    void OnEnable()
    {
        text = new GUIContent(textToDisplay);
        if (!pressKeyToContinue)
            StartCoroutine(Load());
    }

    IEnumerator Load() {
        // When pressKeyToContinue is set, the key has already been pressed, so the level loads
        // without waiting.
        if (!pressKeyToContinue)
            yield return new WaitForSeconds(timeBeforeLoadingStarts);
        Application.LoadLevel(levelToLoad);
    }

    void OnGUI()
    {
        if (pressKeyToContinue && Input.anyKeyDown)
            StartCoroutine(Load());
        // Saves the shared label style so these changes don't carry over to other GUI drawn with
        // the same skin.
        bool originalWordWrap = GUI.skin.label.wordWrap;
        float originalWidth = GUI.skin.label.fixedWidth;
        GUI.skin.label.wordWrap = true;
        // CalcSize ignores word wrap, so the wrapped height comes from CalcHeight at the fixed width.
        GUI.skin.label.fixedWidth = textWidth;
        Vector2 size = new Vector2(textWidth, GUI.skin.label.CalcHeight(text, textWidth));
        Vector2 halfSize = size * 0.5f;
        // Centers the box on screen: with a 1024-wide screen and textWidth 512, x is 512 - 256 =
        // 256.
        Rect position = new Rect(Screen.width * 0.5f - halfSize.x, Screen.height * 0.5f - halfSize.y, size.x, size.y);
        if (backgroundTexture != null)
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundTexture, ScaleMode.StretchToFill);
        GUI.Label(position, textToDisplay);
        GUI.skin.label.wordWrap = originalWordWrap;
        GUI.skin.label.fixedWidth = originalWidth;
    }
}
