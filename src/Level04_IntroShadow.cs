/*
 * When the player first enters the trigger, plays the shadow animation and event audio. The shadow
 * object is hidden once the clip length has passed, and the delayed audio plays five seconds after
 * entry.
 */
using UnityEngine;

public class Level04_IntroShadow : EventBase
{
    [SerializeField] private GameObject shadowCaster = null;
    [SerializeField] private PlayerAudioSource eventAudio = null;
    [SerializeField] private PlayerAudioSource delayedEventAudio = null;

    protected override void PlayerEnteredTriggerOnce()
    {
        shadowCaster.GetComponent<Animation>().Play();
        eventAudio.PlayAll();

        DelayedExecution.AddDelayedCallback(shadowCaster.GetComponent<Animation>().clip.length + 0.0f, () => shadowCaster.SetActive(false));
        DelayedExecution.AddDelayedCallback(5.0f, () => delayedEventAudio.PlayAll());
    }
}
