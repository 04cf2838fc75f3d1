/*
 * Shows a timed sequence of on-screen credit lines. A coroutine waits initialDelay, starts the
 * intro audio, then points currentText at each entry in turn for its duration plus
 * delayBeforeNext. OnGUI draws whichever entry is current, fading its alpha in and out and sliding
 * it right, and draws nothing once the list ends.
 */
using UnityEngine;

public class IntroCredits : MonoBehaviour
{
    [System.Serializable()]
    public class Text
    {
        public GUIContent label;
        public float duration = 2.0f;
        public float delayBeforeNext = 2.0f;
        public float alphaFadeDuration = 0.3f;
        public float motionXPixels = 30.0f;
        [Range(0.0f, 1.0f)]
        public float positionX = 0.5f;
        [Range(0.0f, 1.0f)]
        public float positionY = 0.8f;
    }

    // The time in seconds to wait when start
    [SerializeField]
    private float initialDelay = 1.0f;

    // All texts to display
    [SerializeField]
    private Text[] texts = new Text[0]; 
    // Do not set this one
    private Text currentText;

    [SerializeField]
    private GUIStyle style;

    // The time since started to display the current text
    private float timeStamp;

    public PlayerAudioSource audioIntro;

    void Start()
    {
        // With no entries, currentText stays null, so nothing is drawn and the intro audio is
        // never played.
        if (this.texts.Length == 0)
        {
            return;
        }
        StartCoroutine(DisplayTexts());
    }

    private System.Collections.IEnumerator DisplayTexts()
    {
        yield return new WaitForSeconds(this.initialDelay);

        AudioManager.CheckAndPlay(audioIntro);

        foreach (Text text in this.texts)
        {
            this.currentText = text;
            // timeStamp marks when this entry became current; CalculateRect and CalculateColor
            // both measure elapsed time from it.
            this.timeStamp = Time.time;
            yield return new WaitForSeconds(text.duration + text.delayBeforeNext);
        }
        this.currentText = null;
    }

    private Rect CalculateRect(Text text)
    {
        Vector2 size = GUIStyle.none.CalcSize(text.label);
        float time = Time.time - timeStamp;

		// Mathf.Repeat wraps elapsed time into 0..duration, so motionXPixels acts as pixels per
		// second: with duration 2 and 30 px, time 1.5 gives a 45 px offset.
		float motionOffset = Mathf.Repeat(time, text.duration) * text.motionXPixels;

        return new Rect
        {
            x = text.positionX * Screen.width - size.x * 0.5f + motionOffset,
            y = text.positionY * Screen.height - size.y * 0.5f,
            width = size.x,
            height = size.y * 2.0f
        };
    }

    private Color CalculateColor()
    {
        float alpha;

        float time = Time.time - timeStamp;
        float antiTime = currentText.duration - time;

        if (currentText.alphaFadeDuration <= 0.0f)
        {
            alpha = 1.0f;
        }
        else if (time < currentText.alphaFadeDuration)
        {
            // Fading in: with a 0.3 s fade, 0.15 s in gives alpha 0.5.
            alpha = time / currentText.alphaFadeDuration;
        }
        else if (antiTime < currentText.alphaFadeDuration)
        {
            // Fading out over the last alphaFadeDuration before duration; antiTime reaches 0 at
            // duration and goes below 0 during delayBeforeNext.
            alpha = antiTime / currentText.alphaFadeDuration;
        }
        else
        {
            alpha = 1.0f;
        }

        return new Color(1.0f, 1.0f, 1.0f, alpha);
    }

    void OnGUI()
    {
        if (this.currentText == null)
        {
            return;
        }

        GUI.color = this.CalculateColor();

        GUI.Label(this.CalculateRect(this.currentText),
                this.currentText.label, this.style == null ? GUIStyle.none : this.style);
    }
}
