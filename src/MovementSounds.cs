using System;
using System.Collections.Generic;
using UnityEngine;
using Obvaria;
using System.Collections;

/// <summary>
/// Plays looping sounds whose volume and pitch follow a rigidbody's linear or angular speed.
/// </summary>
[AddComponentMenu("Obvaria/Audio/Movement Sound")]
public class MovementSounds : MonoBehaviour
{
    public float minMagnitude = 0.1f;
    public float audioMultiplier = 1;
    private Rigidbody rb;
    public PlayerAudioSource audioSource;
    bool isPlaying = false;
    float desiredVolume = 0;
    public bool usePitch = true;
    private float fastVolumeChange = 0.12f;
    private float slowVolumeChange = 0.04f;

    static Action<IEnumerable<MonoBehaviour>> aht;

    private void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
        if (audioSource)
        {
            audioSource.LoopAll(true);
        }
        StartCoroutine("CoroutineFadeControl");

        UpdateOptimizer.Register<MovementSounds>(this);
        // All instances share one static callback that UpdateOptimizer runs over the registered
        // list.
        UpdateOptimizer.SetUpdateCallback<MovementSounds>(MassUpdate);
    }

    private void OnDisable()
    {
        UpdateOptimizer.UnRegister<MovementSounds>(this);
    }

    private static void MassUpdate(IEnumerable<MonoBehaviour> movementSounds)
    {
        foreach (MovementSounds ms in movementSounds)
        {
            // Everything is skipped during the first second of play.
            if (ms.audioSource == null || ms.rb == null || Time.time < 1)
                continue;

            //update code
            float vMag = ms.rb.velocity.sqrMagnitude;
            float aMag = ms.rb.angularVelocity.sqrMagnitude;
            // Speeds are compared as squares to skip a square root per object, e.g. minMagnitude
            // 0.1 compares against 0.01.
            float mag = ms.minMagnitude * ms.minMagnitude;
            if (vMag > mag)
            {
                // Linear speed wins over spin; volume is speed times audioMultiplier capped at 1,
                // e.g. 4 m/s with 0.2 gives 0.8.
                ms.desiredVolume = Mathf.Sqrt(vMag) * ms.audioMultiplier;
                if (ms.desiredVolume > 1.0f)
                {
                    ms.desiredVolume = 1.0f;
                }
                // A new clip starts only if some source in the group is not playing.
                if (!ms.audioSource.AreAllPlaying())
                {
                    ms.audioSource.NewRandomizedClipAndPlay(false);
                    ms.isPlaying = true;
                }
            }
            else if (aMag > mag)
            {
                ms.desiredVolume = Mathf.Sqrt(aMag) * ms.audioMultiplier;
                if (ms.desiredVolume > 1.0f)
                {
                    ms.desiredVolume = 1.0f;
                }
                if (!ms.audioSource.AreAllPlaying())
                {
                    ms.audioSource.NewRandomizedClipAndPlay(false);
                    ms.isPlaying = true;
                }
            }
            else
            {
                // Below both thresholds the target becomes zero; the fade coroutine stops playback
                // once the volume gets there.
                ms.desiredVolume = 0;
            }
        }
    }

    IEnumerator CoroutineFadeControl()
    {
        float timeChange = 0.01f;
        bool enteredACheck = false;
        while (true)
        {
            // isPlaying is set by MassUpdate when a clip starts and cleared here after fading to
            // silence.
            if (!isPlaying || Time.time < 1)
            {
                yield return new WaitForEndOfFrame();
                continue;
            }

            foreach (AudioSourceGroup group in audioSource.groups)
            {
                if (group == null || MathUtils.ApproximatelyEqual(desiredVolume, group.ActiveVolume, 0.01f))
                    continue;

                enteredACheck = true;

                //we want to lower the volume of this audio source, set the timeChange to that of a fast change
                //we also check to see if we want to change the volume with a small amount because we are close to reaching our desired
                //volume
                if (group.ActiveVolume > desiredVolume)
                {
                    // Same two-rate stepping as ObjectAudioSource: 0.04 per frame once within 0.2
                    // of the target.
                    timeChange = group.ActiveVolume - 0.2f > desiredVolume ? fastVolumeChange : slowVolumeChange;

                    //Set the volume of  the audio source to the new desiredvolume
                    group.ActiveVolume -= timeChange;
                    // The stepped value is written back to the actual source for that group's
                    // audio type.
                    group.source.Volume(group.audioType, group.ActiveVolume);
                }
                //we want to raise the volume of this audio source, set the timeChange to that of a fast change
                //we also check to see if we want to change the volume with a small amount because we are close to reaching our desired
                //volume
                else if (group.ActiveVolume < desiredVolume)
                {
                    timeChange = group.ActiveVolume + 0.2f < desiredVolume ? fastVolumeChange : slowVolumeChange;

                    group.ActiveVolume += timeChange;
                    group.source.Volume(group.audioType, group.ActiveVolume);
                }
            }
            float avgVolume = audioSource.GetAverageVolume();
            // Playback stops only once the target is zero and the average group volume has reached
            // about zero, so sounds fade out instead of cutting off.
            if (desiredVolume <= 0)
            {
                if (avgVolume <= 0 || MathUtils.ApproximatelyEqual(avgVolume, 0.0f, 0.01f))
                {
                    enteredACheck = false;
                    isPlaying = false;
                    audioSource.StopAll(false);
                }
            }

            if (usePitch && enteredACheck)
            {
                // Pitch follows the target volume but never goes below 0.2; it is only set on
                // frames where some group still had volume to change.
                audioSource.SetPitchAll(desiredVolume > 0.2f ? desiredVolume : 0.2f);
                yield return null;
            }
            else
                yield return new WaitForEndOfFrame();
        }
    }
}
