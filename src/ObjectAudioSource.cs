using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an AudioSource with a target volume and steps the source toward it each frame.
/// </summary>
[Serializable]
public class ObjectAudioSource
{
    public AudioSource source;
    public float value;
    public float desiredVolume;
    [HideInInspector]
    public int lastID = -1;

    public bool desiredStop;

    public static float fastVolumeChange = 0.12f;
    public static float slowVolumeChange = 0.02f;

    public ObjectAudioSource()
    {
    }

    public ObjectAudioSource(AudioSource s, float v, int id = -1)
    {
        source = s;
        value = v;
        lastID = id;
    }

    /// <summary>
    /// The target goes through the effect volume setting first, so the comparison is against the
    /// volume the player hears.
    /// </summary>
    public bool EqualsDesiredVolume(float within = 0.01f)
    {
        return Obvaria.MathUtils.ApproximatelyEqual(
            AudioManager.GetVolume(AudioType.Effect, desiredVolume), source.volume,
            within);
    }

    /// <summary>
    /// Runs until the owner stops it; while the source is silent it only waits a frame.
    /// </summary>
    public IEnumerator CoroutineFadeControl()
    {
        // Each step is a fixed amount per frame, not scaled by time, so fade speed follows the
        // frame rate.
        float timeChange = 0.01f;
        float modDesiredVolume = 0;
        float volume = 0;
        while (true)
        {
            if (!source.isPlaying)
            {
                yield return new WaitForEndOfFrame();
                continue;
            }
            else
            {
                // Recomputed every frame so changes to desiredVolume or to the effect volume
                // setting are picked up while fading.
                modDesiredVolume = AudioManager.GetVolume(AudioType.Effect, desiredVolume);
                volume = source.volume;

                if (source != null && !Obvaria.MathUtils.ApproximatelyEqual(modDesiredVolume, volume, 0.01f))
                {
                    //we want to lower the volume of this audio source, set the timeChange to that of a fast change
                    //we also check to see if we want to change the volume with a small amount because we are close to reaching our desired
                    //volume
                    if (volume > modDesiredVolume)
                    {
                        // More than 0.2 away moves 0.12 per frame; within 0.2 it slows to 0.02 to
                        // approach gently, e.g. 0.9 toward 0.5 takes 0.78 after one step.
                        if (volume - 0.2f > modDesiredVolume)
                            timeChange = fastVolumeChange;
                        else
                            timeChange = slowVolumeChange;

                        //Set the volume of  the audio source to the new desiredvolume
                        source.volume = volume - timeChange;
                    }
                    //we want to raise the volume of this audio source, set the timeChange to that of a fast change
                    //we also check to see if we want to change the volume with a small amount because we are close to reaching our desired
                    //volume
                    else if (volume < modDesiredVolume)
                    {
                        if (volume + 0.2f < modDesiredVolume)
                            timeChange = fastVolumeChange;
                        else
                            timeChange = slowVolumeChange;

                        source.volume = volume + timeChange;
                    }
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Single-step version of CoroutineFadeControl for callers that drive it from their own update;
    /// one call is one step.
    /// </summary>
    public void UpdateFadeControl()
    {
        // A missing or silent source is left alone, so its volume holds until playback starts.
        if (source == null || !source.isPlaying)
        {
            return;
        }
        float timeChange = 0.01f;
        //desiredVolume is changed outside this class, set it
        float modDesiredVolume = AudioManager.GetVolume(AudioType.Effect, desiredVolume);
        float volume = source.volume;

        // The 0.01 tolerance keeps the volume from stepping back and forth around the target.
        if (source != null && !Obvaria.MathUtils.ApproximatelyEqual(modDesiredVolume, volume, 0.01f))
        {
            //we want to lower the volume of this audio source, set the timeChange to that of a fast change
            //we also check to see if we want to change the volume with a small amount because we are close to reaching our desired
            //volume
            if (volume > modDesiredVolume)
            {
                if (volume - 0.2f > modDesiredVolume)
                    timeChange = fastVolumeChange;
                else
                    timeChange = slowVolumeChange;

                //Set the volume of  the audio source to the new desiredvolume
                source.volume = volume - timeChange;
            }
            //we want to raise the volume of this audio source, set the timeChange to that of a fast change
            //we also check to see if we want to change the volume with a small amount because we are close to reaching our desired
            //volume
            else if (volume < modDesiredVolume)
            {
                if (volume + 0.2f < modDesiredVolume)
                    timeChange = fastVolumeChange;
                else
                    timeChange = slowVolumeChange;

                source.volume = volume + timeChange;
            }
        }
    }
}
