using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;

[RequireComponent(typeof(CapsuleCollider))]
[AddComponentMenu("Character/Character Motor")]
public class CharacterMotor : MonoBehaviour
{
	private float startBeingGrounded;
    /// <summary>
    /// Distance walked since the last meter update.
    /// </summary>
    float metersWalked = 0;
    /// <summary>
    /// Distance crawled since the last meter update.
    /// </summary>
    float metersCrawled = 0;

	// BitField objects are ok to be instantiated before Awake() is called.
	public BitField canControl = new BitField();
		
	[NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;

	public float jumpVelocity = 2.0f;
	[SerializeField]
	private float forceMultiplier = 80f;
	[SerializeField]
	private float maxOffsetConsideredGround = 0.15f;
	[SerializeField]
	private bool reduceIdleVelocity = true;
	public float controlInAirRatio = 0.25f; // How much control will the character have while in air? 0 = no control, 1 = full control
	[SerializeField]
	private float slopeLimitDegrees = 45f;
	[SerializeField]
	public float gravity = -7f;

	private bool isGrounded = true;

	/** These are always non-null. It's simpler to initialize
	 * them inline instead of awake.
	 */
	Dictionary<Collider, Collision> currentCollisions = new Dictionary<Collider, Collision>();
	List<Rigidbody> rigidbodiesMadeKinematic = new List<Rigidbody>();
	private Transform FeetCollider;

	private DateTime startBeingInAir = DateTime.MinValue;

	[SerializeField]
	bool useTripping;
	[SerializeField]
	float maxTripHeight = 0.05f;


	public bool IsCurrentlyJumping { get; private set; }
	
	public bool IsGrounded
	{
		get
		{
			return this.isGrounded;
		}

		private set
		{
			if (IsGrounded && !value)
			{
				isGrounded = false;
				// AirborneDuration uses wall-clock DateTime, not game time, so it keeps counting
				// while Time.timeScale is 0.
				startBeingInAir = DateTime.Now;

				if (CharacterLeftGround != null)
					CharacterLeftGround();
			}
			else if (!IsGrounded && value)
			{
				isGrounded = true;
				if (CharacterLanded != null)
					CharacterLanded(AirborneDuration, VelocityLastFrame);

				IsCurrentlyJumping = false;
				smoothedLeftGroundDispatched = false;
				numFramesStuckInAir = 0;
				startBeingGrounded = Time.time;
			}
		}
	}

	private float AirborneDuration
	{
		get
		{
			return (float)(DateTime.Now - startBeingInAir).TotalSeconds;
		}
	}

	private float GroundedDuration { get
		{
			return Time.time - startBeingGrounded;
		}
	}

	[HideInInspector]
	public float MaxVerticalSpeed
	{
		get;
		set;
	}
		
	public event Action<float, Vector3> CharacterLanded;
	public event Action CharacterLeftGround;
	public event Action CharacterTripped;
	public event Action CharacterIsFlying;

	[Conditional("UNITY_EDITOR")]
	private void ErrorCheckEveryFrame()
	{
	}

	[Conditional("UNITY_EDITOR")]
	private void CheckForDuplicates(Delegate[] delegates, string eventName)
	{
	}

	private bool smoothedLeftGroundDispatched = false;
	public float smoothedLeftGroundThreshold = 0.25f;

	private Rigidbody rb;

	// Use this for initialization
	void Start ()
	{
		this.rb = GetComponent<Rigidbody>();
		MaxVerticalSpeed = 1.0f;
		this.rb.constraints = RigidbodyConstraints.FreezeRotation;
		FeetCollider = transform.Find("FeetCollider");
	}

	bool isPlayerStuckInAir = false;
	int numFramesStuckInAir = 0;

	void FixedUpdate ()
	{
		if (rb.isKinematic)
			return;

		IsGrounded = AreAnyCollidersGround();

		CheckForStuckInAir();
		
		// CharacterIsFlying fires once per airborne period, after smoothedLeftGroundThreshold
		// seconds. Landing resets the flag, so short hops never raise it.
		if (!IsGrounded && !smoothedLeftGroundDispatched && AirborneDuration > smoothedLeftGroundThreshold)
		{
			if (CharacterIsFlying != null)
				CharacterIsFlying();
				
			smoothedLeftGroundDispatched = true;
		}

		Vector3 yAxis = Vector3.up;
		Vector3 zAxis = rb.transform.forward;

		if (IsStableGrounded)
		{
			try
			{
                yAxis = GroundNormal;
			}
			catch (Exception)
			{
			    Dotbert.Text += "Failed to find ground normal.\n";
			}
			// On stable ground the move frame tilts to the ground normal, so input pushes along
			// the slope instead of into it.
			zAxis = -Vector3.Cross(yAxis, rb.transform.right);
		}

		Vector3 finalMove = Quaternion.LookRotation(zAxis, yAxis) * inputMoveDirection;

		if (IsGrounded
			&& currentCollisions.Count > 0)
		{
			// Get the closest position under the player
			Vector3 closestPointUnderPlayer = Vector3.down * 10000;

			foreach(KeyValuePair<Collider, Collision> pair in this.currentCollisions)

			foreach (ContactPoint point in pair.Value.contacts)
			{
                if (point.thisCollider.transform != FeetCollider)
                    continue;
				// Contact point is above our character, therefore we can't hit it by just moving forwards!
				if (point.point.y > closestPointUnderPlayer.y)
					closestPointUnderPlayer = point.point;
			}

			// Check to see if closestPointUnderPlayer is above the player and that the direction we want to go in would normally hit it
			Vector3 closestPointDirection = (closestPointUnderPlayer - transform.position).normalized;

			// If the highest feet contact is above the body and the move points towards it (dot >
			// 0.8), the move gets an upward component to step onto it.
			if (closestPointDirection.y > 0 && Vector3.Dot(closestPointDirection, finalMove) > 0.8f)
				finalMove.y = closestPointDirection.y;
		}

		UnityEngine.Debug.DrawRay(rb.transform.position, finalMove);
		Vector3 force = finalMove * forceMultiplier;

		// Slow down force in air
		if (!IsGrounded && !isPlayerStuckInAir)
		{
			force *= controlInAirRatio;

			// While airborne and touching anything, such as a wall, input force is dropped so the
			// character cannot push along it.
			if (currentCollisions.Count > 0)
				force = Vector3.zero;
		}

		// Input force applies only when no lock bit in canControl is set.
		if (canControl.NoneSet())
			rb.AddForce(force);

		if (canControl.IsFlagSet((uint)CanControlLockMasks.CrawlingSystem))
		{
			CrawlingController.IsAllowedToChangeCrawlMode = false;
		}
		else
		{
			CrawlingController.IsAllowedToChangeCrawlMode = true;
		}
		
		if (this.Ground != null
			&& this.Ground.attachedRigidbody != null)
		{
			Rigidbody groundRigidbody = this.Ground.attachedRigidbody;
			
			// Inspecting a kinematic rigidbody (e.g. a violinist) causes issues.
			if (!groundRigidbody.isKinematic)
			{
				MultiTag tag = groundRigidbody.GetComponent<MultiTag>();
				
				// All props should have tags... but still doesn't hurt to check.
				if (tag != null
				    && ! tag.HasTag(Tag.GravityGunPickup)
				    && ! tag.HasTag(Tag.DynamicWalkable))
				{
					// Dynamic props stood on become kinematic so they don't tip. OnCollisionExit
					// makes them non-kinematic again when contact ends.
					this.rigidbodiesMadeKinematic.Add(groundRigidbody);
					groundRigidbody.isKinematic = true;
				}
			}
		}
		
		// Gravity is applied by hand as a force scaled by mass, so it adds gravity * 1 to vertical
		// velocity each second.
		rb.AddForce(new Vector3(0, gravity * rb.mass, 0));

		if (reduceIdleVelocity && inputMoveDirection.sqrMagnitude == 0)
		{
			// Idle damping runs only on ground with no velocity, so the character keeps moving
			// with a moving platform.
			if (GroundVelocity.sqrMagnitude == 0f)
			{
				Vector3 velocity = rb.velocity;
				velocity.x *= 0.9f;
				velocity.z *= 0.9f;
				rb.velocity = velocity;
			}
		}
        
		ClampMotion();
		PreventSliding();

		if (this.IsGrounded)
		{
			// This is the change in velocity since the last step, not the distance covered, so the
			// counters measure change in speed.
			var velocityChange = this.VelocityLastFrame - this.rb.velocity;
			velocityChange.y = 0;
			var speedChange = velocityChange.magnitude;
            
			if (CrawlingController.IsCrawling)
			{
				this.metersCrawled += speedChange;
				
				if (this.metersCrawled > 10)
				{
					this.metersCrawled = 0;
					UnityEngine.Debug.Log("Crawled 10 meters");
				}
			}
			else
			{
				this.metersWalked += speedChange;
				
				if (this.metersWalked > 10)
				{
					this.metersWalked = 0;
					UnityEngine.Debug.Log("Walked 10 meters");
				}
			}
		}

		this.VelocityLastFrame = this.rb.velocity;
	}

    /// <summary>
    /// Last measured velocity.
    /// </summary>
	public Vector3 VelocityLastFrame
	{
		get;
		private set;
	}

	private void CheckForStuckInAir()
	{
		if (!IsGrounded)
		{
			if (rb.velocity.sqrMagnitude < 0.01f)
			{
				numFramesStuckInAir++;

				// After more than 10 physics steps airborne at below 0.1 m/s, the motor treats the
				// character as grounded. This lands it, and isPlayerStuckInAir keeps full air
				// control.
				if (numFramesStuckInAir > 10)
				{
					IsGrounded = true;
					isPlayerStuckInAir = true;
				}
			}
		}
		else
		{
			numFramesStuckInAir = 0;
			isPlayerStuckInAir = false;
		}
	}

	private void ClampMotion()
	{
		Vector3 currentVelocity = rb.velocity;

		// Resulting velocity needs to be with respect to the ground
		Vector3 groundVelocity = GroundVelocity;
		// The horizontal clamp works relative to the ground. A 2 m/s platform plus 3 m/s own speed
		// with a limit of 1 gives 3 m/s in total. Vertical speed is kept.
		currentVelocity -= groundVelocity;
		currentVelocity.y = 0;

		Vector3 finalClampedVelocity = Vector3.ClampMagnitude(currentVelocity, MaxVerticalSpeed);

		finalClampedVelocity += groundVelocity;
		finalClampedVelocity.y = rb.velocity.y;

		// Unity says to try and always just modify the velocity directly, rather then call SetVelocity (self note)
		rb.velocity = finalClampedVelocity;
	}

	private void OnCollisionEnter(Collision collision)
	{
		// Dictionary doesn't support adding same key twice
		if (!currentCollisions.ContainsKey(collision.collider))
			currentCollisions.Add(collision.collider, collision);

		if (IsGrounded && useTripping)
		{
			// Check to make sure the player is not just at a wall
			Vector3 rbPos = rb.position;
			Vector3 high = rbPos + new Vector3(0, maxTripHeight, 0);
			Vector3 low = rbPos + new Vector3(0, 0.02f, 0);
			Vector3 forward = transform.forward;
			RaycastHit lowInfo, highInfo;

			// Tripping needs a hit within 0.2 m ahead at 2 cm above the body position and no hit
			// at maxTripHeight. A hit at both heights counts as a wall.
			bool lowRaycast = collision.collider.Raycast(new Ray(low, forward), out lowInfo, 0.2f);
			bool highRaycast = collision.collider.Raycast(new Ray(high, forward), out highInfo, 0.2f);

			if (lowRaycast && !highRaycast)
			{
				if (CharacterTripped != null)
					CharacterTripped();
			}
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		currentCollisions.Remove(collision.collider);

		if (collision.rigidbody != null && rigidbodiesMadeKinematic.Contains(collision.rigidbody))
		{
			rigidbodiesMadeKinematic.Remove(collision.rigidbody);
			collision.rigidbody.isKinematic = false;
		}
	}

	// Update collision information about the point we are colliding with
	private void OnCollisionStay(Collision collision)
	{
		// Awkward way to update since C# dictionary doesn't support setter
		currentCollisions[collision.collider] = collision;
	}

	private bool AreAnyCollidersGround()
	{
		Collider c;
		Vector3 n;
		return GetGroundAndGroundNormal(out c, out n);
	}

    /// <summary>
    /// Returns true if one of our collisions is "ground".
    /// If so, the ground and ground normal are output in the out parameters.
    /// </summary>
	private bool GetGroundAndGroundNormal(out Collider ground, out Vector3 groundNormal)
	{
		foreach (KeyValuePair<Collider, Collision> pair in currentCollisions)
		{
			if (IsCollisionGround(pair.Value, out groundNormal))
			{
				ground = pair.Key;
				return true;
			}
		}
		
		ground = null;
		groundNormal = Vector3.zero;
		return false;
	}
	
	public Vector3 GroundVelocity
	{
		get
		{
			var ground = this.Ground;
            var r = ground == null ? null : ground.attachedRigidbody;
            return r == null
                ? Vector3.zero
                : r.GetPointVelocity(this.rb.position);
		}
	}

	public Vector3 GroundAngularVelocity
	{
		get
		{
			var ground = this.Ground;
            var r = ground == null ? null : ground.attachedRigidbody;

            return r == null
                ? Vector3.zero
                : r.angularVelocity;
		}
	}

	// Returns collider she's standing on. Null if she's not on gorund.
	public Collider Ground
	{
		get
		{
			Collider ground;
			Vector3 normal;

			// This returns the first ground-qualifying collider in dictionary enumeration order.
			// It is null when there is none.
			GetGroundAndGroundNormal(out ground, out normal);
			return ground;
		}
	}

	public Vector3 GroundNormal
	{
		get
		{
			Collider ground;
			Vector3 normal;

			if (!GetGroundAndGroundNormal(out ground, out normal))
				throw new Exception("Failed to find ground normal.");

			return normal;
		}
	}

    /// <summary>
    /// True if ground is non-null and it has no Rigidbody or the Rigidbody
    /// is kinematic.
    /// </summary>
	public bool IsStableGrounded
	{
		get
		{
			var ground = this.Ground;
			if (!this.IsGrounded || ground == null)
				return false;

			var rb = ground.attachedRigidbody;
			return rb == null || rb.isKinematic;
        }
    }

	public Vector3 PlayerVelocity
	{
		get
		{
			if (rb == null) rb = gameObject.GetComponent<Rigidbody>();
			Vector3 vel = rb.velocity;
			vel -= GroundVelocity;
			return vel;
		}
	}

    /// <summary>
    /// True if player is grounded and is on top of the given rigidbody.
    /// </summary>
	public bool IsPlayerStandingOnRigidBody(Rigidbody rb)
	{
		return IsGrounded
		&& Ground != null
		&& Ground.attachedRigidbody == rb;
	}
	
	private bool IsCollisionGround(Collision collision, out Vector3 normal)
	{
		Vector3 rbPos = rb.position;

		foreach (ContactPoint contact in collision.contacts)
		{
			// Check the contact points of the incoming collider as opposed to the normal of the surface we hit
			
			// Ensure the collision isn't a wall...
			if (Obvaria.MathUtils.ApproximatelyEqual(rbPos, contact.point, maxOffsetConsideredGround))
			{
				// The normal is flipped to point upward, whichever collider reported the contact.
				normal = Vector3.Dot(Vector3.up, contact.normal) < 0 ? -contact.normal : contact.normal;

				float slope = SlopeDegrees(normal);
				// Contacts steeper than slopeLimitDegrees are skipped. The next contact is still
				// checked.
				if (slope > slopeLimitDegrees)
					continue;
				
				return true;
			}
		}

		normal = Vector3.zero;
		return false;
	}

	float SlopeDegrees(Vector3 surfaceNormal)
	{
		float dot = Vector3.Dot(Vector3.up, surfaceNormal);
		dot = Mathf.Clamp(dot, -1f, 1f);
		// Rad2Deg converts radians to degrees. A normal straight up gives 0°.
		float angle = Mathf.Acos(dot) * Mathf.Rad2Deg;

		return angle;
	}

	private void PreventSliding()
	{
        float  threshold = 0.1f;
		if (IsGrounded && inputMoveDirection.sqrMagnitude < threshold * threshold)
		{
			Vector3 normal = Vector3.zero;

			try
			{
				normal = GroundNormal;
			}
			catch (Exception)
			{
			    Dotbert.Text += "Failed to find ground normal.\n";
			}

			Vector3 up = Vector3.up;
			float dot = Vector3.Dot(normal, up);

			UnityEngine.Debug.DrawRay(rb.position, normal * 0.2f, Color.yellow);

			// A dot below 0.95 is a slope of about 18° or more. If the ground normal is not found,
			// normal is zero, the dot is 0, and the character is stopped.
			if (dot < 0.95f)
				rb.velocity = Vector3.zero;
		}
	}

	/// <summary>
	/// Locking some shit around while the player is doing an animation (handsInFrontOfFace) that shouldn't really be messed with until it's done.
	/// </summary>
	public enum CanControlLockMasks
	{
		/// <summary>
		/// These values are single-bit masks tested against canControl.
		/// </summary>
		KidStairsMergeTrigger = 2,
		ClimbingSystem = 4,
		HandIKInteraction = 8,
		DoorOpener = 16,
		BugReporter = 32,
		CustomAnimation = 64,
		CrawlingSystem = 128
	}
}
