using System.Collections;
using UnityEngine;
using System;

using Obvaria;

public static class CoroutineUtilities
{
    // Given a Coroutine, run the Action when the coroutine completes
    public static IEnumerator After(Coroutine coroutine, Action action)
    {
        // Yielding a Coroutine handle waits until that coroutine finishes, so the action runs
        // exactly once, afterwards.
        yield return coroutine;
        action();
    }

    // Tween to rotation over a set time
    public static IEnumerator TweenRotation(Transform transform, Vector3 targetEuler, float duration)
    {
        Vector3 startRotation = transform.eulerAngles;
        float startTime = Time.time;

        targetEuler = targetEuler.ClosestRotation(transform.eulerAngles); // make sure we're going the right direction

        // With a zero or negative duration the loop never runs and the rotation snaps straight to
        // the target.
        while (Time.time < startTime + duration)
        {
            float timeSpent = Time.time - startTime;
            float ratio = MathUtils.ConvertRange(0f, duration, 0f, 1f, timeSpent);
            // Vector3.Lerp clamps the ratio to 0..1, so a late frame cannot overshoot the target.
            Vector3 currentRotation = Vector3.Lerp(startRotation, targetEuler, ratio);
            transform.eulerAngles = currentRotation;
            yield return new WaitForEndOfFrame();
        }

        transform.eulerAngles = targetEuler; // Just in case we don't make it to the target
    }
}
