/*
 * Helpers that put a legacy AnimationState into a known state: stopped, playing from the start at
 * full weight, or crossfaded in and rewound.
 */
using UnityEngine;

public static class AnimationExtension
{
    public static void Reset(this AnimationState animationState)
    {
        animationState.speed = 1.0f;
        animationState.time = 0.0f;
        animationState.weight = 0.0f;
        animationState.enabled = false;
    }

    /// <summary>
    /// Unlike Reset, this leaves the state enabled at weight 1 from time 0, so it plays at once
    /// with no fade.
    /// </summary>
    public static void GhettoPlay(this AnimationState animationState)
    {
        animationState.speed = 1.0f;
        animationState.time = 0.0f;
        animationState.weight = 1.0f;
        animationState.enabled = true;
    }

    public static void CrossFade2(this Animation anim, AnimationState state, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
    {
        anim.CrossFade(state.name, fadeLength, mode);
        // Enabling and rewinding after CrossFade restarts the state from its beginning even if it
        // was already playing.
        state.enabled = true;
        state.time = 0.0f;
    }
}
