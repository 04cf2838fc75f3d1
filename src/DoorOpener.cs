/*
 * Lets the player grab a door with the mouse and swing it with physics. While idle, Update checks
 * the raycaster's closest hit for an openable door. A mouse press then enters the DoorOpen action
 * state, handles locked doors, turns off the door's gravity and locks the camera. While active,
 * FixedUpdate turns mouse movement into force or torque on the door until release or until the
 * player walks too far away. Ending restores the door's gravity at once, but frees the camera only
 * after the left mouse button is no longer held.
 */
using UnityEngine;
using System.Collections;
using System;

public class DoorOpener : MonoBehaviour
{
	/// <summary>
	/// Flag this component adds to and removes from both camera control flags while a door is held.
	/// </summary>
	const uint CameraLockMask = 0x40;

	private CameraBehaviour cameraBehaviour;
	private PlayerRaycaster playerRaycaster;
	[SerializeField] OpeningMode openingMode;
	private Transform playerTransform;
	private CharacterMotor motor;
	private HingeJoint currentDoorJoint;

	public bool CanStart { get; private set; }
	public bool IsActive { get; private set; }
	public bool IsLookingAtDoorHandle { get; private set; }

	public Rigidbody CurrentDoor { get; private set; }
	public DoorBehaviour CurrentDoorBehaviour { get; private set; }

	private bool originalUseGravity;

	[SerializeField] private float forceMultiplier = 2.5f;

	[SerializeField] private PlayerAudioSource unlockAudio;
	[SerializeField] private PlayerAudioSource unlockCloth;
	[SerializeField] private PlayerAudioSourceSettings unlockAudioSettings;

	[SerializeField] private PlayerAudioSource audioLocked;
	private bool isPlayingLockedDoorSound;

	/// <summary>
	/// Set when a drag ends; Update releases the camera lock once the left mouse action is no
	/// longer held.
	/// </summary>
	private bool cameraNeedsUnlocking;


	[Flags]
	private enum OpeningMode
	{
		AmnesiaStyle,
		MouseUpDownOnly
	}

	[SerializeField] private float heightFromGroundToUnlockDoors = 0.3f;

	public event Action<Rigidbody> StartedOpeningDoor;

	void Start()
	{
		CanStart = false;
		IsActive = false;
		playerTransform = transform;
		cameraBehaviour = AssetManager.CameraBehaviour;
		playerRaycaster = GetComponent<PlayerRaycaster>();
		motor = GetComponent<CharacterMotor>();
	}

	/// <summary>
	/// Succeeds only when the last CheckForDoor found an openable door close enough.
	/// </summary>
	public bool OnMousePressed()
	{
		if (!CanStart)
			return false;

		// A locked door clicked away from its handle just plays the locked sound; clicking the
		// handle goes on to the unlock attempt below.
		if (CurrentDoorBehaviour.IsLocked && !IsLookingAtDoorHandle)
		{
			StartCoroutine(PlayLockedDoorSound());
			return false;
		}

		if (!AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.DoorOpen))
			return false;


		// Gravity is saved and turned off before the lock checks, which is why a failed attempt
		// goes through EndDoorOpening to restore it and leave the action state.
		originalUseGravity = CurrentDoor.useGravity;
		CurrentDoor.useGravity = false;


		// A key lock always refuses here; a plain lock opens only if the player stands high enough
		// above the door's origin.
		if (CurrentDoorBehaviour.IsLockedWithKey)
		{
			TriedToOpenClosedDoor();
			return false;
		}

		if (CurrentDoorBehaviour.IsLocked)
		{
			if (!TryUnlockDoor())
			{
				TriedToOpenClosedDoor();
				return false;
			}
		}

		cameraBehaviour.canControlCameraVertical.AddFlag(CameraLockMask);
		cameraBehaviour.canControlCameraHorizontal.AddFlag(CameraLockMask);

		currentDoorJoint = CurrentDoor.GetComponent<HingeJoint>();
		// A missing hinge is logged but the drag still starts; the hinged branch of FixedUpdate
		// reads this joint.
		if (currentDoorJoint == null)
		{
			Debug.LogError("[DoorOpener] Doors should have a HingeJoint.", CurrentDoor.gameObject);
		}

		IsActive = true;

		if (StartedOpeningDoor != null)
			StartedOpeningDoor(CurrentDoor);

		return true;
	}

	public bool OnMouseReleased()
	{
		if (IsActive)
		{
			EndDoorOpening();

			return true;
		}

		return false;
	}

	public void StopInteractingWithDoor()
	{
		if( IsActive )
		    EndDoorOpening();
	}

	void EndDoorOpening()
	{
		IsActive = false;
		
		// Sometimes happens when dropping the door while opening it.
		if( CurrentDoor != null )
		    CurrentDoor.useGravity = originalUseGravity;

		cameraNeedsUnlocking = true;
		AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.DoorOpen);
	}

	void UnlockCamera()
	{
		cameraBehaviour.canControlCameraVertical.RemoveFlag(CameraLockMask);
		cameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraLockMask);
		cameraNeedsUnlocking = false;
	}

	/// <summary>
	/// Compares the player's height with the door rigidbody's: with the door at y 0 and the player
	/// at 0.5, the difference of 0.5 beats the default 0.3, while a player at 0.2 cannot unlock.
	/// </summary>
	public bool CanUnlockCurrentDoor()
	{
		if (!CurrentDoorBehaviour.IsLocked)
			return false;

		float doorHeight = CurrentDoor.position.y;
		float playerHeight = playerTransform.position.y;
		float distance = playerHeight - doorHeight;

		var canUnlock = distance > heightFromGroundToUnlockDoors;

		return canUnlock;
	}

	// Returns true if succeeded in unlocking the door;
	bool TryUnlockDoor()
	{

		if (CanUnlockCurrentDoor())
		{
			if (unlockAudio != null)
			{
				unlockAudio.ApplySettings(unlockAudioSettings);
				unlockAudio.PlayAll();
				unlockCloth.PlayAll();
			}

			// The door is marked unlocked, pushed open through DoorBehaviour with an argument of
			// 1, and then told it was unlocked.
			CurrentDoorBehaviour.IsLocked = false;
			CurrentDoorBehaviour.OpenDoorWithPhysics(1);
			CurrentDoorBehaviour.OnDoorUnlocked();
			return true;
		}

		return false;
	}

	IEnumerator PlayLockedDoorSound()
	{
		// Waits for two end-of-frame points before checking, then plays only if no locked sound is
		// running and the door is still locked; the flag clears after the sound's average length,
		// so rapid clicks do not stack.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		if (!isPlayingLockedDoorSound)
		{
			if (CurrentDoorBehaviour.IsLocked || CurrentDoorBehaviour.IsLockedWithKey)
			{
				audioLocked.PlayAll();
				isPlayingLockedDoorSound = true;
				DelayedExecution.AddDelayedCallback(audioLocked.GetAverageLength(), () =>
				{
					isPlayingLockedDoorSound = false;
				});
			}
		}
	}

	void TriedToOpenClosedDoor()
	{
		StartCoroutine(PlayLockedDoorSound());
		EndDoorOpening();
	}

	void CheckForDoor()
	{
		// Resets the handle flag and the door on every pass, so a frame with no suitable hit
		// leaves CanStart false.
		IsLookingAtDoorHandle = false;
		CurrentDoor = null;

		if (playerRaycaster.HasHit)
		{
			RaycastHit hit = playerRaycaster.ClosestHit;

			Rigidbody hitRigidBody = hit.rigidbody;
			if (hitRigidBody != null)
			{
				CurrentDoorBehaviour = hitRigidBody.GetComponent<DoorBehaviour>();
				if (CurrentDoorBehaviour != null && CurrentDoorBehaviour.Openable)
				{
					CurrentDoor = hit.transform.GetComponent<Rigidbody>();

					playerRaycaster.FoundInteractableObject();

					Ray raycastRay = playerRaycaster.RaycastRay;
					// Without a handle object the whole door counts as the handle; with one, a
					// 2-unit ray cast against the handle collider decides.
					if (CurrentDoorBehaviour.doorHandle != null)
					{
						RaycastHit stupidDirtyHit;
						IsLookingAtDoorHandle = (CurrentDoorBehaviour.doorHandle.Raycast(raycastRay,
							out stupidDirtyHit, 2));
					}
					else
					{
						IsLookingAtDoorHandle = true;
					}

					CanStart = playerRaycaster.HasCloseHit;

					return;
				}
			}
		}
		
		CanStart = false;
	}


	void Update()
	{
		if (cameraNeedsUnlocking && !InputHandler.IsActionHeld(KeybindingsMapper.Action.LeftMouse))
		{
			UnlockCamera();
		}

		if (!IsActive)
		{
			CheckForDoor();
		}
	}


	void FixedUpdate()
	{
		if (!IsActive)
			return;

		// Mouse delta is clamped to length 1, so a fast flick pushes no harder than a delta of
		// that length.
		Vector2 clampDelta = Vector2.ClampMagnitude(InputHandler.CurrentMouseDelta, 1f);

		if (CurrentDoorBehaviour.type == DoorBehaviour.DoorType.NonHingeJoint)
		{
			switch (openingMode)
			{
				// This mode pushes in the player's horizontal plane, with mouse x sideways and y
				// forward, plus the player's velocity, both times forceMultiplier; the other mode
				// only twists the door around its local up axis by raw vertical mouse movement.
				case OpeningMode.AmnesiaStyle:
					Vector3 inputVector = new Vector3(clampDelta.x, 0, clampDelta.y);
					inputVector = playerTransform.rotation * inputVector;
					CurrentDoor.AddForce(inputVector * forceMultiplier);

					Vector3 playerVel = motor.PlayerVelocity;
					CurrentDoor.AddForce(playerVel * forceMultiplier);
					break;
				case OpeningMode.MouseUpDownOnly:
					float verticalMouseInput = InputHandler.CurrentMouseDelta.y;
					CurrentDoor.AddRelativeTorque(Vector3.up * (verticalMouseInput * forceMultiplier));
					break;
			}
		}
		else
		{
			float verticalMouseInput = clampDelta.y;

			// Torque is along the hinge axis in world space: a vertical delta of 0.4 at multiplier
			// 2.5 gives a magnitude of 1. It flips for doors marked invertMouseInput, and again
			// when the player's right vector points away from the axis, so the push direction
			// depends on which side the player faces.
			Vector3 jointAxis = CurrentDoor.rotation * currentDoorJoint.axis;

			Vector3 torqueAmount = jointAxis * forceMultiplier * verticalMouseInput;

			if (CurrentDoorBehaviour.invertMouseInput)
				torqueAmount = -torqueAmount;

			float playerDoorAngle = Vector3.Dot(playerTransform.right, jointAxis);

			bool isAngleLeft = playerDoorAngle > 0;

			if( !isAngleLeft )
				torqueAmount = -torqueAmount;

			CurrentDoor.AddTorque(torqueAmount);
		}


		/* Stop opening door if we step too far away from it */

		Vector3 doorsClosestPoint = CurrentDoor.ClosestPointOnBounds(playerTransform.position);

		// Squared distances avoid a square root: with a 2-unit interaction range the drag stops
		// once the door's bounds are more than 3 units away, compared as 9.
		float playerToBoundsDistanceFromDoorSquared =
			Vector3Extension.DistanceSquared(doorsClosestPoint, playerTransform.position);
		float stopDistance = playerRaycaster.maxDistanceForInteraction * 1.5f;

		if (playerToBoundsDistanceFromDoorSquared > (stopDistance * stopDistance))
		{
			EndDoorOpening();
		}
	}
}
