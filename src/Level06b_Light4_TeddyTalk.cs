/*
 * On the trigger event, plays the teddy speech and fades the ambient master volume down. After the
 * speech and a short pause, it fades the volume back up.
 */
using System.Collections;
using UnityEngine;

public class Level06b_Light4_TeddyTalk : EventBase {

    [SerializeField] PlayerAudioSource teddySpeech;
    [SerializeField] float delayAfterSpeech = 2.0f;


    protected override void PlayerEnteredTriggerOnce() {
        StartCoroutine(RunEvent());
    }


    IEnumerator RunEvent() {

        teddySpeech.PlayAll();
        StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeDown, 3, 0.2f));
        // The wait is the speech's average length plus delayAfterSpeech. A 4 second average with
        // the default 2 waits 6 seconds.
        yield return new WaitForSeconds(teddySpeech.GetAverageLength() + delayAfterSpeech);

        StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeUp, 3, 0.9f));

    }
}
