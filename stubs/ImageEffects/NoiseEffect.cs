// Stand-in for the game's copy of the image effect NoiseEffect (film grain): nothing is drawn. SetNoise moves the
// grain intensity to a new value, over transitionTime seconds while the effect runs, at once otherwise.
using UnityEngine;

public class NoiseEffect : MonoBehaviour
{
    public float grainIntensity;

    private float from;
    private float to;
    private float duration;
    private float elapsed;
    private bool transitioning;

    public void SetNoise(float transitionTime, float value)
    {
        to = value;
        if (transitionTime <= 0f || !isActiveAndEnabled)
        {
            transitioning = false;
            grainIntensity = value;
            return;
        }
        from = grainIntensity;
        duration = transitionTime;
        elapsed = 0f;
        transitioning = true;
    }

    internal override void EngineUpdate(float deltaTime)
    {
        if (!transitioning)
        {
            return;
        }
        elapsed += deltaTime;
        float t = elapsed >= duration ? 1f : elapsed / duration;
        grainIntensity = t < 1f ? from + (to - from) * t : to;
        transitioning = t < 1f;
    }

    private void OnDisable()
    {
        // A transition cut short by disabling ends at its target.
        if (transitioning)
        {
            transitioning = false;
            grainIntensity = to;
        }
    }
}
