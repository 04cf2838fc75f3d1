/*
 * Lets the player grab and push a rigidbody tagged Pushable that PlayerRaycaster reports as the
 * closest hit. Update re-evaluates the aimed target every frame and sets CanStart. OnMousePressed
 * enters the pushing action state and starts AttachToTarget, which tweens the player next to the
 * object and then creates an anchor parented to the player. While the anchor exists, Update steers
 * the object's velocity and rotation toward it. Releasing the mouse, staying airborne, or letting
 * the object drift too far calls DetatchFromTarget, which restores the object's constraints and
 * the camera settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pushing : MonoBehaviour
{
	[SerializeField]
	private float maxRotationAnglesPerSecondWhileHolding = 100f;

	[SerializeField]
	private float playerDistanceFromObject = 0.3f;

	[SerializeField]
	private float tweenDuration = 0.3f;

	private Rigidbody target;
	private FixedJoint joint;
	private JointBreakReporter jointBreakReporter;
	/// <summary>
	/// True only when this frame's Update found a close, pushable target; it is reset at the start
	/// of every Update.
	/// </summary>
	private bool readyToAttach;

	/// <summary>
	/// AbortAttaching is set when the button is released during the approach tween, and
	/// AttachToTarget turns it back into NotAttached after its wait.
	/// </summary>
	enum AttachStatus
	{
		NotAttached,
		Attaching,
		AbortAttaching,
		Attached
	}

	private List<RaycastHit> hits = new List<RaycastHit>();

	private AttachStatus attachStatus = AttachStatus.NotAttached;

	private Rigidbody playerRB;
	private PlayerRaycaster raycaster;
	private CameraBehaviour cameraBehaviour;
	private CharacterMotor motor;

	/// <summary>
	/// Camera turn speeds saved in AttachToTarget and restored in DetatchFromTarget.
	/// </summary>
	private float originalHorizontalRotationPerSecond;
	private float originalVerticalRotationPerSecond;
	private float originalMass;

	[SerializeField]
	private float dofEndDistanceOn = 10f;
	[SerializeField]
	private float dofStartDistanceOn = 5f;
	[SerializeField]
	private float dofFadeInDuration = 0.5f;

	/// <summary>
	/// Flag added to both camera control masks while the approach tween runs.
	/// </summary>
	private const uint CameraLockMask = 2048;

	public bool CanStart
	{
		get { return readyToAttach; }
	}

	public event Action<Rigidbody> AttachedToTarget;
	public event Action DetatchedFromTarget;

	private GameObject anchor;
	private GameObject targetGO;
	private Rigidbody targetRB;
	private RigidbodyConstraints originalRBConstraints;

	private void OnEnable()
	{
		this.raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();

		this.playerRB = raycaster.GetComponent<Rigidbody>();

		this.cameraBehaviour = AssetManager.CameraBehaviour;

		motor = raycaster.GetComponent<CharacterMotor>();

		// Removing the handler before adding it keeps repeated OnEnable calls from subscribing it
		// twice.
		motor.CharacterLeftGround -= CharacterLeftGround;
		motor.CharacterLeftGround += CharacterLeftGround;
	}

	void CharacterLeftGround()
	{
		// Releases the object only if the player is still off the ground one second after leaving
		// it, so short hops keep the grip.
		DelayedExecution.AddDelayedCallback(1f, () =>
		{
			if (!motor.IsGrounded)
				OnMouseReleaseed();
		});
	}

	private void Update()
	{
		if (anchor != null)
		{
			// Positional constraint

			Debug.DrawRay(anchor.transform.position, anchor.transform.up * 1f);

			Vector3 anchorPosition = anchor.transform.position;
			// Detaches once the object is more than 0.5 units from the anchor. Otherwise its
			// velocity is ten times the offset with the vertical part zeroed, so an offset of 0.2
			// gives 2 units per second.
			Vector3 relPos = anchorPosition - targetGO.transform.position;

			if (relPos.magnitude > 0.5f)
			{
				DetatchFromTarget();
			}
			else
			{
				Vector3 vel = relPos * 10f;

				vel.y = 0;
				targetRB.velocity = vel;
				targetRB.angularVelocity = Vector3.zero;

				// Each frame the object turns a fraction of the way toward the anchor's rotation
				// (deltaTime × 10), and any axis frozen in its original constraints is put back.
				Quaternion rot = Quaternion.Slerp(targetGO.transform.rotation, anchor.transform.rotation, Time.deltaTime * 10f);

				Vector3 euler = rot.eulerAngles;
				if ((originalRBConstraints & RigidbodyConstraints.FreezeRotationX) != 0)
					euler.x = targetGO.transform.rotation.eulerAngles.x;
				if ((originalRBConstraints & RigidbodyConstraints.FreezeRotationY) != 0)
					euler.y = targetGO.transform.rotation.eulerAngles.y;
				if ((originalRBConstraints & RigidbodyConstraints.FreezeRotationZ) != 0)
					euler.z = targetGO.transform.rotation.eulerAngles.z;

				targetRB.MoveRotation(Quaternion.Euler(euler));
				targetGO.transform.rotation = Quaternion.Euler(euler);

				// Leaves rotation frozen on the object while it is attached; DetatchFromTarget
				// restores originalRBConstraints.
				targetRB.freezeRotation = false;
				targetRB.freezeRotation = true;
			}
		}

		// Target detection below runs every frame, even while an object is attached.
		this.readyToAttach = false;
		this.target = null;

		if (!this.raycaster.HasHit)
		{
			return;
		}

		var hit = this.raycaster.ClosestHit;
		Rigidbody hitRigidbody = hit.collider.attachedRigidbody;

		if (hitRigidbody == null)
		{
			// Doesn't have a rigidbody
			return;
		}

		if (!hitRigidbody.HasTag(Tag.Pushable))
		{
			// Doesn't have the Pushable tag
			return;
		}

		Collider ground = motor.Ground;
		if (ground != null && ground.attachedRigidbody == hitRigidbody)
		{
			// Doesn't work for objects we are standing on
			return;
		}


		// The standing state decides whether the crosshair shows interactable or unavailable. Only
		// a close hit makes the object a target.
		if (AnimationStateMachine.IsStanding)
		{
			this.raycaster.FoundInteractableObject();
		}
		else
		{
			this.raycaster.FoundUnavailableObject();
		}

		if (this.raycaster.HasCloseHit)
		{
			this.target = hitRigidbody;
			this.readyToAttach = true;
		}
	}

	public bool OnMousePressed()
	{
		// Requires a ready target, no attachment in progress, and a successful entry into the
		// pushing action state.
		if (this.readyToAttach && this.attachStatus == AttachStatus.NotAttached)
		{
			if (AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Pushing))
			{
				StartCoroutine(this.AttachToTarget());
				cameraBehaviour.DoF(this.dofFadeInDuration, this.dofStartDistanceOn, this.dofEndDistanceOn);
				return true;
			}
		}
		return false;
	}

	public bool OnMouseReleaseed()
	{
		// During the approach tween, releasing stops the tween and marks the attach as aborted.
		// The coroutine finishes the cleanup after its wait.
		if (this.attachStatus == AttachStatus.Attaching)
		{
			this.cameraBehaviour.ResetDoF(this.dofFadeInDuration);
			this.attachStatus = AttachStatus.AbortAttaching;

			iTween.Stop(this.gameObject, "MoveTo");
		}

		// Returns true only when an attached object was let go.
		if (anchor != null)
		{
			if (this.attachStatus == AttachStatus.Attached)
			{
				this.cameraBehaviour.ResetDoF(this.dofFadeInDuration);
				DetatchFromTarget();

				return true;
			}
		}

		return false;
	}

	private Vector3 FindWantedPlayerPosition(Vector3 raycastPoint)
	{
		// Sweeps the player's rigidbody up to 2 units toward the aimed point, keeps only hits on
		// target, and uses the nearest. With no such hit, it falls back to the midpoint between
		// player and point.
		var playerPos = playerRB.position;

		var dir = raycastPoint - playerPos;

		dir.Normalize();

		hits.Clear();

		hits.AddRange(playerRB.SweepTestAll(dir, 2));

		hits.RemoveAll(hit => hit.rigidbody != target);

		hits.Sort((lhs, rhs) => lhs.distance.CompareTo(rhs.distance));

		Vector3 intersection;

		if (hits.Count == 0)
		{
			intersection = Vector3.Lerp(raycastPoint, playerPos, 0.5f);
		}
		else
		{
			intersection = hits[0].point;
		}

		// Backs off along the sweep direction and keeps the player's height. A contact at (0, 0,
		// 2) with direction (0, 0, 1) and a distance of 0.3 gives (0, playerY, 1.7).
		var desiredPlayerPosition = intersection + -dir * playerDistanceFromObject;
		desiredPlayerPosition.y = playerPos.y;

		Debug.DrawRay(desiredPlayerPosition, Vector3.up, Color.green, 2);

		return desiredPlayerPosition;
	}

	/// <summary>
	/// Runs synchronously until its first yield, so target is still the one Update chose this
	/// frame.
	/// </summary>
	private IEnumerator AttachToTarget()
	{
		this.attachStatus = AttachStatus.Attaching;

		targetGO = target.gameObject;
		targetRB = target.GetComponent<Rigidbody>();

		originalRBConstraints = targetRB.constraints;

		// Without a hit there is no tween or camera lock, and the attach happens at once.
		if (raycaster.HasHit)
		{
			Vector3 desiredPlayerPosition = FindWantedPlayerPosition(raycaster.ClosestHit.point);
			Debug.DrawRay(desiredPlayerPosition, Vector3.up, Color.yellow, 2);

			iTween.MoveTo(this.gameObject, desiredPlayerPosition, this.tweenDuration);


			// Camera control is locked for the tween duration and unlocked before the abort check,
			// so an abort never leaves it locked.
			cameraBehaviour.canControlCameraHorizontal.AddFlag(CameraLockMask);
			cameraBehaviour.canControlCameraVertical.AddFlag(CameraLockMask);
			yield return new WaitForSeconds(this.tweenDuration);
			cameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraLockMask);
			cameraBehaviour.canControlCameraVertical.RemoveFlag(CameraLockMask);

			if (this.attachStatus == AttachStatus.AbortAttaching)
			{
				this.attachStatus = AttachStatus.NotAttached;
				AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Pushing);
				yield break;
			}
		}

		this.attachStatus = AttachStatus.Attached;

		// The anchor starts at the object's pose and, as a child of the player, follows their
		// movement and turning. Update pulls the object toward it.
		anchor = new GameObject("Push anchor");
		anchor.transform.position = targetGO.transform.position;
		anchor.transform.rotation = targetGO.transform.rotation;

		anchor.transform.parent = AssetManager.Player.transform;

		this.originalHorizontalRotationPerSecond = this.cameraBehaviour.maxHorizontalRotationDegreesPerSecond;
		this.originalVerticalRotationPerSecond = this.cameraBehaviour.maxVerticalRotationDegreesPerSecond;
		// Caps both camera turn speeds while pushing.
		this.cameraBehaviour.maxHorizontalRotationDegreesPerSecond = this.maxRotationAnglesPerSecondWhileHolding;
		this.cameraBehaviour.maxVerticalRotationDegreesPerSecond = this.maxRotationAnglesPerSecondWhileHolding;

		if (this.attachStatus == AttachStatus.Attached)
		{
			if (AttachedToTarget != null)
			{
				// Update clears target each frame and sets it again only while the object is still
				// aimed at, so it can be null here. In that case only an error is logged.
				if (target != null)
					AttachedToTarget(target);
				else
					Debug.LogError(string.Format("Could not call the AttachedToTarget functions because rigidbody was not found on {0}.", this.gameObject.name));
			}
		}
	}

	/// <summary>
	/// Reads targetRB, so it is called only while an anchor exists. Destroying the anchor stops
	/// Update's steering branch.
	/// </summary>
	private void DetatchFromTarget()
	{
		this.attachStatus = AttachStatus.NotAttached;
		AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Pushing);

		cameraBehaviour.ResetDoF(dofFadeInDuration);

		Destroy(anchor);
		anchor = null;

		targetGO = null;
		targetRB.constraints = originalRBConstraints;
		targetRB = null;

		this.cameraBehaviour.maxHorizontalRotationDegreesPerSecond = this.originalHorizontalRotationPerSecond;
		this.cameraBehaviour.maxVerticalRotationDegreesPerSecond = this.originalVerticalRotationPerSecond;

		if (this.attachStatus == AttachStatus.NotAttached)
		{
			if (DetatchedFromTarget != null)
			{
				DetatchedFromTarget();
			}
		}
	}
}
