/*
 * One serializable entry pairing an AudioType key with its AudioManager.Volume, handed directly to
 * DictionaryContent's constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class AudioDictionaryContent : DictionaryContent<AudioType, AudioManager.Volume>
{
    public AudioDictionaryContent( AudioType key, AudioManager.Volume value )
        : base( key, value )
    { }
}
