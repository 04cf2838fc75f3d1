/*
 * Serializable settings for an object sound group: wait, pitch, maximum volume and maximum audio
 * source distance. The parameterised constructor defaults wait to 1.0, while the field initializer
 * gives 0.1.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectSoundsAudioType
{
    public AudioClipManager.ObjectGroup group;
    public float wait = 0.1f;
    public float pitch = 1.0f;
    public float maxVolume = 1.0f;
    public float maxAudioSourceDistance = 20.0f;

    public ObjectSoundsAudioType()
    {
    }

    public ObjectSoundsAudioType(AudioClipManager.ObjectGroup group, float wait = 1.0f, float pitch = 1.0f, float maxVolume = 1.0f, float maxAudioSourceDistance = 20.0f)
    {
        this.group = group;
        this.wait = wait;
        this.pitch = pitch;
        this.maxVolume = maxVolume;
        this.maxAudioSourceDistance = maxAudioSourceDistance;
    }

    /// <summary>
    /// Replaces only group and pitch, leaving wait, maxVolume and maxAudioSourceDistance unchanged.
    /// </summary>
    public void Init(AudioClipManager.ObjectGroup group, float pitch = 1.0f)
    {
        this.group = group;
        this.pitch = pitch;
    }
}
