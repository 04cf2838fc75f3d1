/*
 * Maps each AudioType to an AudioManager.Volume. The parameterless constructor gives every enum
 * value a Volume of (1, 1, 1), and the other constructor builds the map from the given entries.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class AudioDictionary : SerializableDictionary<AudioType, AudioManager.Volume>
{
    public AudioDictionary()
    {
        foreach( AudioType audioType in Enum.GetValues( typeof( AudioType ) ).Cast<AudioType>() )
        {
            Add( audioType, new AudioManager.Volume( 1f, 1f, 1f ) );
        }
    }

    public AudioDictionary( params AudioDictionaryContent[] contents )
        : base( contents )
    { }
}
