/*
 * On the player's first trigger entry, this activates haraldParent, records the shadow's position
 * and opens the hatch. The ring and hatch sounds play one second apart, followed by the open
 * animation. RevertEvent undoes each of these: it resets the hatch to its first frame, stops both
 * sounds, deactivates the parent and moves the shadow back.
 */
using UnityEngine;
using System.Collections;

public class Level01MainEventBasement_Shadow : EventBase {
    [SerializeField] string basementHatchAnimation = "HatchOpen";
    [SerializeField] GameObject hatch;
    [SerializeField] GameObject haraldParent;
    [SerializeField] GameObject haraldShadow;
    [SerializeField] PlayerAudioSource audioOpenHatchRing;
    [SerializeField] PlayerAudioSource audioOpenHatch;
    Vector3 haraldShadowStartPos;

    protected override void PlayerEnteredTriggerOnce() {
        StartCoroutine(OpenHatch());
        haraldParent.SetActive(true);
        // The position is recorded here, on entry. If RevertEvent runs before any entry, the
        // shadow is moved to Vector3.zero.
        haraldShadowStartPos = haraldShadow.transform.position;
        Debug.Log("Basement Event is running");
    }

    private IEnumerator OpenHatch() {
        AudioManager.CheckAndPlay(audioOpenHatchRing);
	    yield return new WaitForSeconds(1.0f);
        AudioManager.CheckAndPlay(audioOpenHatch);
        hatch.GetComponent<Animation>().Play(basementHatchAnimation);
    }

    protected override void RevertEvent() {
        Debug.Log("Reset Event Level01MainEventBasement_Shadow");
        hatch.GetComponent<Animation>().Stop();
        // Sampling frame 0 after Stop returns the hatch to its closed starting pose.
        hatch.GetComponent<Animation>()[basementHatchAnimation].clip.SampleAnimation(hatch, 0.0f);
        audioOpenHatchRing.StopAll();
        audioOpenHatch.StopAll();
        haraldParent.SetActive(false);
        haraldShadow.transform.position = haraldShadowStartPos;
    }
}
