/*
 * When the bottle's rigidbody enters the trigger, shakes the camera and runs a timed sequence.
 * Five sounds play at once, and after delayBeforeDrawersOpen the dust particles appear, the right
 * closet sound plays and the door-force trigger starts sliding. Four seconds after that, the
 * breathing sound plays.
 */
using System.Collections;
using UnityEngine;

public class Level04_EndlessDrawerRubble : EventBase
{
    [SerializeField]
    private Rigidbody bottle;

    [SerializeField]
    private TriggerAddTorqueToDoor doorForceTrigger;

    [SerializeField]
    private Vector3 doorForceTriggerTranslation;

    [SerializeField]
    private PlayerAudioSource audioBreak;

    [SerializeField]
    private PlayerAudioSource audioHeap;

    [SerializeField]
    private PlayerAudioSource audioHeapbass;

    [SerializeField]
    private PlayerAudioSource audioClosetL;

    [SerializeField]
    private PlayerAudioSource audioClosetR;

    [SerializeField]
    private PlayerAudioSource audioHeapbreath;

    [SerializeField]
    private PlayerAudioSource audioBottlefallEvent;

    [SerializeField]
    private CameraShake.CameraShakeData cameraShakeData;

    [SerializeField]
    private GameObject dustParticlesOne;

    [SerializeField]
    private GameObject dustParticlesTwo;

    [SerializeField]
    private float delayBeforeDrawersOpen = 5f;

    [SerializeField]
    private float doorForceTriggerTranslationTime = 5f;

    protected override void OtherEnteredTrigger(Collider collider)
    {
        // The double negative passes only when the collider's attached rigidbody is the bottle.
        if (!(collider.attachedRigidbody != bottle))
        {
            AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeData);
            StartCoroutine(RunEvent());
        }
    }

    private IEnumerator RunEvent()
    {
        Debug.Log("Starting Endless Drawer Rubble event");
        AudioManager.CheckAndPlay(audioBreak);
        AudioManager.CheckAndPlay(audioHeap);
        AudioManager.CheckAndPlay(audioHeapbass);
        AudioManager.CheckAndPlay(audioBottlefallEvent);
        AudioManager.CheckAndPlay(audioClosetL);
        // With the defaults, the dust appears 5 s after the bottle enters and the breathing sound
        // plays at 9 s.
        yield return new WaitForSeconds(delayBeforeDrawersOpen);
        dustParticlesOne.SetActive(value: true);
        dustParticlesTwo.SetActive(value: true);
        AudioManager.CheckAndPlay(audioClosetR);
        // iTween.MoveBy shifts the trigger object by the offset relative to where it is now,
        // spread over doorForceTriggerTranslationTime seconds, without waiting for the move to
        // finish.
        iTween.MoveBy(doorForceTrigger.gameObject, doorForceTriggerTranslation, doorForceTriggerTranslationTime);
        yield return new WaitForSeconds(4f);
        AudioManager.CheckAndPlay(audioHeapbreath);
    }
}
