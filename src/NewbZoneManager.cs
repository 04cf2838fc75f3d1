/*
 * Lowers the ambient, effect and music volume modifiers after a period of time and restores them
 * when ResetValue is called. Start arms a deadline, and CoroutineWaitForNewbs polls it every fixed
 * update until it passes. CoroutineActivateNewbMode then fades all three categories toward the
 * stored fractions in parallel. ResetValue pushes the deadline back; if lowering already happened,
 * it stops all coroutines and fades back to full, after which the wait loop starts again. Values
 * are read and written through each category's newbModifier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewbZoneManager : MonoBehaviour
{
    private float timeResetValue = 0;
    public float timeBeforeResetFromStart = 120.0f;
    public float timeUntillBackToNormal = 10.0f;
    private bool isRunning;
    private bool activatedNewbMode;
    private float timeUntillFullyLowered = 120f;
    private float musicVolumePercent = 1.0f;
    private float ambientVolumePercent = 1.0f;
    private float effectsVolumePercent = 1.0f;

    void Start()
    {
        // The deadline is an absolute game time, so the first lowering starts
        // timeBeforeResetFromStart seconds after Start unless ResetValue moves it.
        timeResetValue = Time.time + timeBeforeResetFromStart;
        StartCoroutine("CoroutineWaitForNewbs");
    }

    public void ResetValue(float timeBeforeLowerSound, float timeUntillFullyLowered, float musicVolumePercent, float ambientVolumePercent, float effectsVolumePercent)
    {
        if (activatedNewbMode)
        {
            // Halts any lowering fade still in progress so it cannot work against the fade back
            // up.
            StopAllCoroutines();
            StartCoroutine("CoroutineDeActivateNewbMode");
        }
        // The waiting loop reads this on every step, so a later deadline simply extends the wait;
        // the new fractions apply to the next lowering.
        timeResetValue = Time.time + timeBeforeLowerSound;
        this.timeUntillFullyLowered = timeUntillFullyLowered;
        this.musicVolumePercent = musicVolumePercent;
        this.ambientVolumePercent = ambientVolumePercent;
        this.effectsVolumePercent = effectsVolumePercent;
    }

    IEnumerator CoroutineWaitForNewbs()
    {
        // Prevents a second wait loop from running alongside the first.
        if (isRunning)
            yield break;

        isRunning = true;
        while (Time.time < timeResetValue)
        {
            yield return new WaitForFixedUpdate();
        }
        isRunning = false;
        timeResetValue = 0;
        StartCoroutine("CoroutineActivateNewbMode");
    }

    IEnumerator CoroutineActivateNewbMode()
    {
        if (activatedNewbMode)
            yield break;

        activatedNewbMode = true;

        StartCoroutine(CoroutineFade(false, AudioType.Ambient, timeUntillFullyLowered, ambientVolumePercent));
        StartCoroutine(CoroutineFade(false, AudioType.Effect, timeUntillFullyLowered, effectsVolumePercent));
        // The three fades run side by side, and only the music fade is awaited.
        yield return StartCoroutine(CoroutineFade(false, AudioType.Music, timeUntillFullyLowered, musicVolumePercent));
    }

    IEnumerator CoroutineDeActivateNewbMode()
    {
        StartCoroutine(CoroutineFade(true, AudioType.Ambient, timeUntillBackToNormal, 1.0f));
        StartCoroutine(CoroutineFade(true, AudioType.Effect, timeUntillBackToNormal, 1.0f));
        yield return StartCoroutine(CoroutineFade(true, AudioType.Music, timeUntillBackToNormal, 1.0f));
        activatedNewbMode = false;
        StartCoroutine("CoroutineWaitForNewbs");
    }

    IEnumerator CoroutineFade(bool fadeUp, AudioType type, float duration, float desiredVolumePercent)
    {
        float endTime = Time.time + duration;
        float currentVolume = GetTypeValue(type);
        float diff = Mathf.Abs(currentVolume - desiredVolumePercent);
        // Rate per second. For example, going from 1.0 to 0.5 over 120 seconds gives 0.5 / 120 ≈
        // 0.0042, which is scaled by deltaTime on each step. With a duration of 0, the loop never
        // runs and the value is snapped directly.
        float sec = diff / duration;
        while (Time.time < endTime)
        {
            float i = sec * Time.deltaTime * (fadeUp ? 1 : -1);
            SetTypeValue(type, GetTypeValue(type) + i);

            // Ends early once the value reaches or passes the target in the direction of travel.
            if (fadeUp ? desiredVolumePercent <= GetTypeValue(type) : desiredVolumePercent >= GetTypeValue(type))
                break;

            yield return new WaitForFixedUpdate();
        }

        // Snaps to the exact target so that overshoot, or running out of time, leaves no residue.
        SetTypeValue(type, desiredVolumePercent);
    }

    float GetTypeValue(AudioType type)
    {
        return AudioManager.VolumeManager.Get(type).newbModifier;
    }

    void SetTypeValue(AudioType type, float value)
    {
        AudioManager.VolumeManager.Get(type).SetNewbModifier(value);
    }
}
