/*
 * Tracks a hinged physics door's open, closed and locked state and offers ways to move it. Awake
 * caches the start rotation, position and lock flags, sleeps the rigidbody and makes it kinematic
 * while locked, then orders the hinge limits. While the door is enabled it is registered with
 * UpdateOptimizer, whose shared MassUpdate callback runs CacheDoorInfo on each door to refresh
 * isDoorOpen and to play the close sound once per closing. A door can be pushed with an impulse,
 * nudged on unlock or turned by iTween, and Revert restores the cached rotation and lock flags.
 */
using UnityEngine;
using System.Collections;
using Obvaria;

public class DoorBehaviour : MonoBehaviour {

	public DoorType type;

	// Values that require custom calculation.
	[SerializeField]
	private bool isLocked;
	[SerializeField]
	private bool isLockedWithKey;
	[SerializeField]
	private bool playerHasKey;
	public float doorOpenRotation = 0.6f;
	public float pushForceOnUnlock = 0.2f;
	[SerializeField]
	private bool openable = true;
	[SerializeField] private Axis doorHandleRotationAxis = Axis.z;
	[SerializeField] private float doorHandleRotationAmount = 30;

	public bool IsOpen
	{
		get { return isDoorOpen; }
	}

	public bool Openable
	{
		get { return openable; }
		set { openable = value; }
	}

	#region Property Definitions

	/// <summary>
	/// The setter also switches the rigidbody to kinematic while locked, so physics forces cannot
	/// swing a locked door.
	/// </summary>
	public bool IsLocked
	{
		get { return isLocked; }
	    set
	    {
	        isLocked = value;
            GetComponent<Rigidbody>().isKinematic = value;
	    } 
	}

	public bool IsLockedWithKey
	{
		get { return isLockedWithKey; }
		// Assigning through IsLocked rather than the field also updates the rigidbody's kinematic
		// flag.
		set { isLockedWithKey = value; IsLocked = value; }
	}

	public bool PlayerHasKey
	{
		get { return playerHasKey; }
		set { playerHasKey = value; }
	}

	#endregion

	# region BehaviourVariables

	private bool isDoorOpen; // Used to return door state, so app doesn't need to calc angle to check door state

	private Transform myTransform;
	private Rigidbody myRigidBody;
	public Collider doorHandle;

	private Quaternion originalRotation;
	private bool originalIsLocked;
	private bool originalIsLockedWithKey;

	#endregion

	#region Main functionality

	private Vector3 originalPosition;

	private void Awake()
	{
		myTransform = transform;
		myRigidBody = GetComponent<Rigidbody>();

		originalRotation = transform.rotation;
		originalIsLocked = isLocked;
		originalIsLockedWithKey = isLockedWithKey;
		originalPosition = transform.position;

		if (GetComponent<HingeJoint>() == null)
		{
			Debug.LogWarning("Doors should have a HingeJoint.", gameObject);
		}

		if (!GetComponent<Rigidbody>())
		{
			return;
		}

		// myTransform must already be set here, because CacheDoorInfo reads the door's transform
		// through it.
		GetComponent<Rigidbody>().Sleep();
		GetComponent<Rigidbody>().isKinematic = isLocked;
		CacheDoorInfo(this);

		EnsureCorrectJointLimits();

		// Quick fix for HingeJoint1 bug for some versions of Unity
		if (GetComponent<HingeJoint>())
		{
			gameObject.AddComponent<HingeJointFix>();
			GetComponent<HingeJoint>().autoConfigureConnectedAnchor = false;
		}
	}

	/// <summary>
	/// Rotation is unfrozen so the hinge can turn the body, and reversed limits are swapped so that
	/// min is never above max; for example, min 90 and max -10 become min -10 and max 90.
	/// </summary>
	private void EnsureCorrectJointLimits()
	{
		var joint = GetComponent<HingeJoint>();
		if (joint == null)
		{
			return;
		}

		GetComponent<Rigidbody>().freezeRotation = false;

		// Switch min/max limits if switched.
		if (joint.limits.max < joint.limits.min)
		{
			var limits = joint.limits;
			limits.max = joint.limits.min;
			limits.min = joint.limits.max;
			joint.limits = limits;
		}
	}

	private void OnEnable()
	{
		UpdateOptimizer.Register(this);
        UpdateOptimizer.SetUpdateCallback<DoorBehaviour>(MassUpdate);
	}

	private void OnDisable()
	{
		UpdateOptimizer.UnRegister(this);
	}

    /// <summary>
    /// Open means the absolute clamped local y angle exceeds doorOpenRotation, and this is only
    /// refreshed while Openable is true.
    /// </summary>
    private static void CacheDoorInfo(DoorBehaviour door)
	{
		// Cache y rotation
		var yRotation = door.myTransform.localEulerAngles.y;

		// Update cached door state.
		if (door.Openable)
		{
			door.isDoorOpen = Mathf.Abs(MathUtils.ClampDegrees180(yRotation)) > door.doorOpenRotation;
	    }

		// Angles of 180 or more are folded as |y - 360|, so 359 becomes 1 and counts as closed
		// with the 1.5 tolerance, while 200 becomes 160 and does not.
		bool doorClosed = MathUtils.ApproximatelyEqual(yRotation < 180 ? yRotation : Mathf.Abs(yRotation - 360), 0.0f, 1.5f);
		// doorHasBeenClosed makes the close sound play once when the door reaches closed, and it
		// is cleared again only after the door leaves that range.
		if (doorClosed && !door.doorHasBeenClosed)
		{
			if (door.closeDoorAudio)
			{
				AudioManager.CheckAndPlayRandom(door.closeDoorAudio, false);
			}
			door.doorHasBeenClosed = true;
		}

		else if (!doorClosed && door.doorHasBeenClosed)
		{
			door.doorHasBeenClosed = false;
		}
	}

	private void Update()
	{
		// A squared distance above 1 means the door has moved more than 1 m from where it was in
		// Awake, and it is then deactivated.
		if (originalPosition.DistanceSquared(transform.position) > 1.0f)
		{
			Debug.LogError("Killed door: " + name + ", moved more than 1m from start pos (" + originalPosition + " : " + transform.position + ")", this);
			gameObject.SetActive(false);
		}
	}

    private static void MassUpdate(System.Collections.Generic.IEnumerable<MonoBehaviour> monoBehaviours)
    {
        // The list holds only DoorBehaviour instances because the callback is registered for that
        // type. Doors whose Awake found no rigidbody are skipped.
        foreach (DoorBehaviour door in monoBehaviours)
        {
            if (door.myRigidBody == null)
            {
                continue;
            }

            CacheDoorInfo(door);
        }
    }

    public void OpenDoorWithPhysics(float force)
	{
		if (Openable)
		{
			// The impulse points halfway between the door's backward and right directions and is
			// normalised, so force alone sets its size.
			var dirVector = (-myTransform.forward + myTransform.right).normalized;
			Debug.DrawLine(myTransform.up, dirVector, Color.red, 0.8f);
			myRigidBody.AddForce(dirVector*force, ForceMode.Impulse);
		}
	}
	
    public enum DoorType
    {
        Default,
        Lid,
        NonHingeJoint
    }

	public void OnDoorUnlocked()
	{
		if (doorHandle != null)
		{
			iTween.PunchRotation(doorHandle.gameObject, iTween.Hash(doorHandleRotationAxis.ToString(), doorHandleRotationAmount,
				"time", 1,
				"easetype", iTween.EaseType.easeInExpo));
		}
		// VelocityChange ignores mass, so every door gets the same speed along the player's
		// facing.
		myRigidBody.AddForce(AssetManager.Player.transform.forward.normalized*pushForceOnUnlock, ForceMode.VelocityChange);
	}

	public void OpenDoorAuto()
	{
		DoorRotation(openDoorRotation, string.Empty);
	}

	public void CloseDoorAuto()
	{
		DoorRotation(closeDoorRotation, string.Empty);
	}

	[SerializeField] private ITweenRotateTo openDoorRotation;
	[SerializeField] private ITweenRotateTo closeDoorRotation;

	public void Revert()
	{
		// Revert to cached
		transform.rotation = originalRotation;
		isLocked = originalIsLocked;
		isLockedWithKey = originalIsLockedWithKey;
		if (myRigidBody != null)
		{
			myRigidBody.isKinematic = isLocked;
		}
	}

	[SerializeField] private PlayerAudioSource closeDoorAudio;

	/// <summary>
	/// The ITweenRotateTo's axis string is used as the iTween key, and the rotation is local, so it
	/// is relative to the door's parent.
	/// </summary>
	private void DoorRotation(ITweenRotateTo rotateTo, string onCompleteFunction)
	{
		iTween.RotateTo(gameObject, iTween.Hash(
			rotateTo.axis, rotateTo.angle,
			"islocal", true,
			"easetype", rotateTo.easeType,
			"time", rotateTo.rotateTime,
			"oncompletetarget", gameObject,
			"oncomplete", onCompleteFunction));
	}

    #endregion

    /// <summary>
    /// The last closed state seen by CacheDoorInfo; it gates the close sound.
    /// </summary>
    private bool doorHasBeenClosed;
	public bool invertMouseInput;
}
