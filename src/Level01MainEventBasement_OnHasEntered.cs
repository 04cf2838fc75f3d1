/*
 * This starts a basement sequence when the player clicks the baby caller or 3 seconds after
 * entering the trigger, whichever comes first. hitOnce makes it run only once. PickupCaller stops
 * the humming and plays static. Three seconds later, CoroutineBuildUp turns off the light, closes
 * the hatch after 2 more seconds, and CoroutineShake plays the close sound, fades out the static
 * and starts the ambient audio.
 */
using System.Collections;
using UnityEngine;

public class Level01MainEventBasement_OnHasEntered : EventBase {
    [SerializeField] string basementHatchAnimation = "HatchClose";
    [SerializeField] GameObject hatch;
    [SerializeField] private float timeBeforeHumStartFadeout = 2;
    [SerializeField] private float timeBeforeHumFadedout = 1;
    [SerializeField] private float timeBeforelightsOut = 4;
    [SerializeField] PlayerAudioSource hummingSource;
    [SerializeField] GameObject lightSource;
    [SerializeField] Rigidbody babyCaller;
    [SerializeField] GameObject audioAmbient;
    [SerializeField] PlayerAudioSource audioBabyCallerStatic;
    [SerializeField] PlayerAudioSource audioHatchetClose;
    PlayerRaycaster raycaster;
    bool hitOnce = false;
    
    protected override void OnEnable() {
        // The raycaster is fetched here because FixedUpdate reads it every physics step.
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        base.OnEnable();
    }

    protected override void PlayerEnteredTriggerOnce() {
        DelayedExecution.AddDelayedCallback(3f, () => {
            if(!hitOnce)
            {
                StartCoroutine(PickupCaller());
                hitOnce = true;
            }            
        });
    }

    void FixedUpdate() {

        // Nothing here checks whether the trigger was entered, so a click on the caller can start
        // the sequence before entry.
        if (!raycaster.HasHit || hitOnce) {
            return;
        }

        RaycastHit closestHit = raycaster.ClosestHit;
        Rigidbody encounteredRigidBody = closestHit.collider.attachedRigidbody;

        // A hit only counts when the closest raycast collider belongs to the baby caller rigidbody
        // and the left mouse button went down.
        if (encounteredRigidBody == babyCaller && Input.GetMouseButtonDown(0)) {
            StartCoroutine("PickupCaller");
            hitOnce = true;
        }
    }

    IEnumerator PickupCaller() {
        hummingSource.StopAll(false);
        AudioManager.CheckAndPlay(audioBabyCallerStatic);
        yield return new WaitForSeconds(3);
        StartCoroutine("CoroutineBuildUp");
    }

    IEnumerator CoroutineBuildUp() {


        StartCoroutine("CoroutineLight");

        yield return new WaitForSeconds(2);
        hatch.GetComponent<Animation>().Play(basementHatchAnimation);

        StartCoroutine("CoroutineShake");

    }

    IEnumerator CoroutineVolume() {
        yield return new WaitForSeconds(timeBeforeHumStartFadeout);
        hummingSource.FadeDownAll(timeBeforeHumFadedout, 0);
    }

    IEnumerator CoroutineLight() {
        // Turn off the lights below stairs
        lightSource.SetActive(false);
        // The light goes off at once, and nothing depends on this wait.
        yield return new WaitForSeconds(timeBeforelightsOut);
    }

    IEnumerator CoroutineShake() {
        AudioManager.CheckAndPlay(audioHatchetClose);
        audioBabyCallerStatic.FadeDownAll(2f, 0, true);
        // The wait is the close animation state's playback time, read when this line runs, plus
        // one second.
        yield return new WaitForSeconds(hatch.GetComponent<Animation>()[basementHatchAnimation].time + 1);
        audioAmbient.GetComponent<AudioSource>().Play();
        
    }
}
