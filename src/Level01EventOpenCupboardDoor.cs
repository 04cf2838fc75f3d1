/*
 * On the player's first trigger entry, this gives the door beneath the stairs one torque impulse
 * to swing it open. It plays a creak, which starts fading out over 3 seconds after a 2-second
 * delay.
 */
using UnityEngine;

public class Level01EventOpenCupboardDoor : EventBase {

    [SerializeField] private Rigidbody doorBeneathStairs;
    [SerializeField] private PlayerAudioSource audioCreak;

	[SerializeField]
	Vector3 torque = new Vector3(0,10f,0);

	protected override void OnEnable() {
        base.OnEnable();
    }

    protected override void PlayerEnteredTriggerOnce() {
        // Push the door open
        doorBeneathStairs.AddTorque(torque);
        AudioManager.CheckAndPlay(audioCreak);
        DelayedExecution.AddDelayedCallback(2.0f, () => {
            audioCreak.FadeDownAll(3.0f);           
        });
    }

}
