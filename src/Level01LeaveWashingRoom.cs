/*
 * On the player's first trigger entry, this clears both lock flags on the stair gate and plays a
 * scary sound. It then pushes the gate open by applying torque every physics step for
 * angularPushForceDuration seconds, with the creak audio looping during the push.
 */
using UnityEngine;
using System.Collections;

public class Level01LeaveWashingRoom : EventBase {
    [SerializeField] private DoorBehaviour stairGate;
    [SerializeField] private Vector3 angularPushForce;
    [SerializeField] private float angularPushForceDuration;
    [SerializeField] private PlayerAudioSource scaryAudio;
    [SerializeField] private PlayerAudioSource gateCreekAudio;


    protected override void PlayerEnteredTriggerOnce() {
        stairGate.IsLocked = false;
        stairGate.IsLockedWithKey = false;
        AudioManager.CheckAndPlay(scaryAudio);


        StartCoroutine(OpenGate());
    }

    private IEnumerator OpenGate() {
        // This is an absolute end time. If the duration is 0 or negative, the loop never runs and
        // the creak is started and un-looped immediately.
        float time = Time.time + angularPushForceDuration;

        // Play the gate creek sound
        if (gateCreekAudio != null) {
            gateCreekAudio.LoopAll(true);
            gateCreekAudio.PlayAll();
        }

        // Amp gate open
        while (time > Time.time) {
            // Waiting for each fixed update applies the torque once per physics step rather than
            // once per rendered frame.
            yield return new WaitForFixedUpdate();
            stairGate.GetComponent<Rigidbody>().AddTorque(angularPushForce);
        }

        // Stop the sound after the swing is applied
        if (gateCreekAudio != null) {
            // Looping is turned off rather than the sound being stopped, so the current creak
            // plays to its end.
            gateCreekAudio.LoopAll(false);
        }
    }
}
