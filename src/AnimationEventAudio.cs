/*
 * Keeps named lists of PlayerAudioSource; when PlayAudio receives an id it gives each source of
 * the matching event a new randomized clip and plays it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

public class AnimationEventAudio : MonoBehaviour
{
    [SerializeField]
    private List<AudioEvent> audioEvents = new List<AudioEvent>();


    [Serializable]
    public class AudioEvent
    {
        [SerializeField]
        public string name = string.Empty;
        [SerializeField]
        public List<PlayerAudioSource> playerAudioSources = new List<PlayerAudioSource>();
    }


    private void PlayAudio(string audioEventId)
    {
         // Find returns the first event whose name equals the id exactly, so later events with the
         // same name are never reached.
         AudioEvent audioEvent = audioEvents.Find(evt => evt.name == audioEventId);

        foreach (var audioSource in audioEvent.playerAudioSources)
            audioSource.NewRandomizedClipAndPlay(false);
    }


}
