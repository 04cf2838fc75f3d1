/*
 * Serializable volume and pitch pair, both defaulting to 1, that PlayerAudioSource.ApplySettings
 * writes into every group's core volume and pitch.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerAudioSourceSettings
{
    public float volume = 1f;
    public float pitch = 1f;

    public PlayerAudioSourceSettings() { }
    /// <summary>
    /// When pitch is omitted it keeps the default of 1.
    /// </summary>
    public PlayerAudioSourceSettings( float volume, float pitch = 1f )
    {
        this.volume = volume;
        this.pitch = pitch;
    }
}
