/*
 * Sets an AudioSource's volume to AudioManager.GetVolume's result for the given audio type and
 * desired volume.
 */
using Obvaria;
using UnityEngine;

public static class AudioSourceExtension
{
    public static void Volume(this AudioSource source, AudioType type, float desiredVolume)
    {
        source.volume = AudioManager.GetVolume(type, desiredVolume);
    }
}
