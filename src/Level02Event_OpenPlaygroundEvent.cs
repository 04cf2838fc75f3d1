/*
 * On the player's first entry, a locked playground gate is unlocked, the gate sound plays, and
 * torque pushes the gate open on each physics step for torqueDuration seconds.
 * CompleteEventImmediately unlocks and pushes the gate without the lock check or sound.
 */
using UnityEngine;

public class Level02Event_OpenPlaygroundEvent : EventBase
{
	[SerializeField] private DoorBehaviour playgroundGate;
	[SerializeField] private float torqueDuration = 1f;
	[SerializeField] private Vector3 torque;
	[SerializeField] private PlayerAudioSource playgroundGateAudio;

	private bool running;

	protected override void PlayerEnteredTriggerOnce()
	{
		// If the gate is already unlocked, nothing happens.
		if (playgroundGate.IsLocked)
		{
			RunEvent();
		}
	}

	void FixedUpdate()
	{
		if(running)
		{
			playgroundGate.GetComponent<Rigidbody>().AddTorque(torque);
		}
	}

    void RunEvent()
    {
        OpenDoor();
		AudioManager.CheckAndPlay(playgroundGateAudio);
    }

	private void OpenDoor()
	{
		playgroundGate.IsLockedWithKey = false;
		playgroundGate.IsLocked = false;
		running = true;
		// Torque stops when the delayed callback clears running, for example after 1 s with the
		// default.
		DelayedExecution.AddDelayedCallback(torqueDuration, () => { running = false; });
	}

	public void CompleteEventImmediately()
	{
		OpenDoor();
	}
}
