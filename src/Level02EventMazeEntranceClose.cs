/*
 * On the player's first entry, the gate sound plays and, after gatesCloseDelay, iTween swings both
 * gates to their end local z angles and the gamepad vibrates. The door behaviours can optionally
 * be removed so the gates stay unusable. CompleteEventImmediately snaps the gates to their end
 * angles with no tween, sound or vibration.
 */
using UnityEngine;

public class Level02EventMazeEntranceClose : EventBase
{
	[SerializeField] private Transform leftGate, rightGate;
	private DoorBehaviour leftDoor, rightDoor;
	[SerializeField] private float gatesCloseDelay;
	[SerializeField] private float leftGateEndRotation, rightGateEndRotation;
	[SerializeField] private PlayerAudioSource audioGate;
	[SerializeField] private GamepadVibration.VibrationSettings closeDoorControllerVibration = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false);

	[SerializeField] private float leftGateRotationDuration = 1f;
	[SerializeField] private float rightGateRotationDuration = 1f;

	[SerializeField] private bool makeDoorUninteractable;

	protected override void OnEnable()
	{
		base.OnEnable();

		// The doors are fetched from the gate transforms before the reference check, so the check
		// runs with them filled.
		leftDoor = leftGate.GetComponent<DoorBehaviour>();
		rightDoor = rightGate.GetComponent<DoorBehaviour>();

		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		AudioManager.CheckAndPlay(audioGate);
		DelayedExecution.AddDelayedCallback(gatesCloseDelay, () =>
		{
			// "islocal" makes the z angle a local rotation in degrees.
			iTween.RotateTo(leftGate.gameObject, iTween.Hash("z", leftGateEndRotation, "time", leftGateRotationDuration, "islocal", true));
			iTween.RotateTo(rightGate.gameObject, iTween.Hash("z", rightGateEndRotation, "time", rightGateRotationDuration, "islocal", true));
			GamepadVibration.SetVibration(closeDoorControllerVibration);
		});
		// This runs at once, not after the delay, so the doors stop being interactive while the
		// gates are still open.
		if (makeDoorUninteractable)
		{
			MakeDoorNonInteractable();
		}
	}

	private void MakeDoorNonInteractable()
	{
		// The rigidbodies are made kinematic so physics no longer moves the gates.
		leftDoor.GetComponent<Rigidbody>().isKinematic = true;
		rightDoor.GetComponent<Rigidbody>().isKinematic = true;
		// Destroy removes only the DoorBehaviour components; the gate objects stay.
		Destroy(leftDoor);
		Destroy(rightDoor);
	}

	public void CompleteEventImmediately()
	{
		// localEulerAngles returns a copy, so z is changed on the copy and written back.
		Vector3 leftRot = leftGate.localEulerAngles;
		leftRot.z = leftGateEndRotation;
		leftGate.localEulerAngles = leftRot;

		Vector3 rightRot = rightGate.localEulerAngles;
		rightRot.z = rightGateEndRotation;
		rightGate.localEulerAngles = rightRot;

		if (makeDoorUninteractable)
		{
			MakeDoorNonInteractable();
		}
	}
}
