// Stand-in for the game's copy of the image effect DepthOfFieldScatter: nothing is drawn. SetDoF moves the focus
// distances to new values, over transitionTime seconds while the effect runs, at once otherwise.
using UnityEngine;

public class DepthOfFieldScatter : MonoBehaviour
{
    public float maxBlurSize = 2f;
    public float startDistance = 5f;
    public float endDistance = 20f;

    private float fromStart;
    private float fromEnd;
    private float toStart;
    private float toEnd;
    private float duration;
    private float elapsed;
    private bool transitioning;

    public void SetDoF(float transitionTime, float start, float end)
    {
        toStart = start;
        toEnd = end;
        if (transitionTime <= 0f || !isActiveAndEnabled)
        {
            transitioning = false;
            startDistance = start;
            endDistance = end;
            return;
        }
        fromStart = startDistance;
        fromEnd = endDistance;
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
        startDistance = t < 1f ? fromStart + (toStart - fromStart) * t : toStart;
        endDistance = t < 1f ? fromEnd + (toEnd - fromEnd) * t : toEnd;
        transitioning = t < 1f;
    }

    private void OnDisable()
    {
        // A transition cut short by disabling ends at its target.
        if (transitioning)
        {
            transitioning = false;
            startDistance = toStart;
            endDistance = toEnd;
        }
    }
}
