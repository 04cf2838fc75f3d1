/*
 * This opens the basement hatch on trigger entry, but only once the parents' room event is
 * completed. It uses the every-entry callback with EventCompleted as a one-shot guard. The hatch
 * ring and hatch sounds play one second apart, followed by the hatch animation and a single light
 * flicker cut off after a second. Humming then fades up after a delay. RevertEvent returns the
 * hatch and light to their first frame, zeroes the child lights and stops the hatch sounds.
 */
using UnityEngine;
using System.Collections;

public class Level01MainEventBasement_OnEnter : EventBase {
    [SerializeField] string basementHatchAnimation = "HatchOpen";
    [SerializeField] string lightAnimation = "Level01_Light_Flicker_Normal";
    [SerializeField] Animation hatch;
    [SerializeField] Animation lightStairHallway;
    [SerializeField] PlayerAudioSource hummingSource;
    [SerializeField] PlayerAudioSource audioOpenHatchRing;
    [SerializeField] PlayerAudioSource audioOpenHatch;
    [SerializeField] float volumeFadeUpTime = 1;
    [SerializeField] float volumeAfterHatchOpen = 1;  // This volume is a percentile of the base volume and not the full volume
    [SerializeField] float timeBeforeVolumeIncrease = 2;
    [SerializeField]
    Level01MainEventParentRoom parentsRoomEvent;

    protected override void PlayerEnteredTrigger() {
        // Entries before the parents' room event completes are ignored and do not use up the
        // event, so a later entry can still open the hatch.
        if (parentsRoomEvent.EventCompleted && !EventCompleted) {
            EventCompleted = true;
            StartCoroutine(OpenHatch());
        }
    }

    private IEnumerator OpenHatch() {

        AudioManager.CheckAndPlay(audioOpenHatchRing);
        yield return new WaitForSeconds(1.0f);
        AudioManager.CheckAndPlay(audioOpenHatch);

        hatch.Play(basementHatchAnimation);
        // The flicker plays once and is cut off after one second, with its state time set to 1.0.
        lightStairHallway[lightAnimation].wrapMode = WrapMode.Once;
        lightStairHallway.Play(lightAnimation);
        DelayedExecution.AddDelayedCallback(1.0f, () => {
            lightStairHallway.Stop(lightAnimation);
            lightStairHallway[lightAnimation].time = 1.0f;
        });
        StartCoroutine(CoroutineVolume());
    }

    private IEnumerator CoroutineVolume() {
        yield return new WaitForSeconds(timeBeforeVolumeIncrease);
        hummingSource.FadeUpAll(volumeFadeUpTime, volumeAfterHatchOpen); // remember the volumeFactor
    }

    protected override void RevertEvent() {
        Debug.Log("Reset Event");
        hatch.Stop();
        // Sampling frame 0 after Stop puts the hatch back in its starting pose.
        hatch[basementHatchAnimation].clip.SampleAnimation(hatch.gameObject, 0.0f);
        lightStairHallway.Stop();
        lightStairHallway[lightAnimation].clip.SampleAnimation(lightStairHallway.gameObject, 0.0f);
        // Each child light's intensity is also zeroed, along with resetting the flicker clip.
        foreach (Light l in lightStairHallway.GetComponentsInChildren<Light>()) {
            l.intensity = 0.0f;
        }
        audioOpenHatch.StopAll();
        audioOpenHatchRing.StopAll();
    }

}
