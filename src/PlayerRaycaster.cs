/*
 * Casts from the main camera each frame, keeps the nearest physics-body hits for other components
 * to query, and drives the crosshair's interaction flags. Update clears the crosshair flags and
 * refills the hit lists in DoRays. Consumers then read HasHit and ClosestHit, or call
 * FoundInteractableObject, FoundUnavailableObject and the TryClick/TryHold methods, which set
 * those flags again. With a VR device active, the rays come from GetVRCameraRays and every cast is
 * repeated for a secondary ray. A separate list collects hits up to CustomDistance while
 * CheckForAnyDistance is on.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class PlayerRaycaster : MonoBehaviour
{
	/// <summary>
	/// Chooses sphere casts, followed by a bounds-distance filter, over thin ray casts in DoRays.
	/// </summary>
	[SerializeField]
	private bool useSphereCast = true;

	/// <summary>
	/// Reach for the interaction hit list. Thin rays stop at this length, while sphere casts sweep
	/// five times as far and then keep only colliders whose bounds lie within it.
	/// </summary>
	public float rayCastDistance = 1f;
	/// <summary>
	/// Hits strictly nearer than this count as close. With 0.6, a hit at 0.59 is clickable, while
	/// one at 0.6 only marks the crosshair as too far away.
	/// </summary>
	public float maxDistanceForInteraction = 0.6f;

	[SerializeField]
	private ColoredCrosshair coloredCrosshair;

	[SerializeField]
	private float sphereCastRadius = 0.075f;

	Transform cameraTransform;
	/// <summary>
	/// Cleared at the start of every Update and set by FoundInteractableObject or
	/// FoundUnavailableObject, so it reflects only the current frame.
	/// </summary>
	[HideInInspector]
	public bool anyConsumerFoundAnything = false;

	/// <summary>
	/// Layer mask passed to every cast in DoRays, built once by Layer.MaskIgnore.
	/// </summary>
	public static readonly int ignorePlayerLayerMask = Layer.MaskIgnore(new int[]
	{
		8,
		2,
		17,
		22,
		23,
		24,
		25,
		12
	});

	/// <summary>
	/// When set, DoRays also fills AllHitsAnyDistance using CustomDistance as the reach. Otherwise
	/// that list is left empty after each frame.
	/// </summary>
	private bool checkForAnyDistance = false;
	private CameraRigReferences cameraRigs;

	public bool CheckForAnyDistance
	{
		get { return this.checkForAnyDistance; }
		set { this.checkForAnyDistance = value; }
	}

	float customDistance = 10f;

	public float CustomDistance
	{
		get { return customDistance; }
		set { this.customDistance = value; }
	}

	/// <summary>
	/// These lists are reused across frames and cleared at the top of DoRays. allHits holds the
	/// result, and candidateHits is scratch space before filtering.
	/// </summary>
	readonly List<RaycastHit> allHits = new List<RaycastHit>();
	readonly List<RaycastHit> candidateHits = new List<RaycastHit>();
	readonly List<RaycastHit> allHitsAnyDistance = new List<RaycastHit>();

	public List<RaycastHit> AllHitsAnyDistance
	{
		get { return allHitsAnyDistance; }
	}

	/// <summary>
	/// Nearest entry, since DoRays sorts by distance. Check HasHitAnyDistance first, because
	/// indexing an empty list throws.
	/// </summary>
	public RaycastHit ClosestHitAnyDistance
	{
		get { return AllHitsAnyDistance[0]; }
	}

	public bool HasHitAnyDistance
	{
		get { return AllHitsAnyDistance.Count > 0; }
	}

	public List<RaycastHit> AllHits
	{
		get { return allHits; }
	}

	/// <summary>
	/// Nearest rigidbody hit. Check HasHit first, because an empty list throws on index 0.
	/// </summary>
	public RaycastHit ClosestHit
	{
		get { return this.AllHits[0]; }
	}

	public bool HasHit
	{
		get { return this.AllHits.Count > 0; }
	}

	public bool HasCloseHit
	{
		get
		{
			return HasHit && this.ClosestHit.distance < this.maxDistanceForInteraction;
		}
	}

	/// <summary>
	/// Rays used by the latest DoRays. The secondary one is whatever GetVRCameraRays returned, or a
	/// default Ray when no VR device is active.
	/// </summary>
	public Ray RaycastRay { get; private set; }
	public Ray SecondaryRaycastRay { get; private set; }

	/// <summary>
	/// Clears the per-frame results that consumers set after the rays are cast.
	/// </summary>
	void ResetRaycastConsumers()
	{
		this.anyConsumerFoundAnything = false;

		this.coloredCrosshair.canInteract = false;
		this.coloredCrosshair.canInteractTooFarAway = false;
		this.coloredCrosshair.isHoldingObject = false;
	}

	/// <summary>
	/// Caches the camera transform and rig references that DoRays reads every frame. Both must
	/// exist before the first Update.
	/// </summary>
	void OnEnable()
	{
		cameraTransform = AssetManager.MainCamera.transform;

		ResetRaycastConsumers();
		ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);

		this.cameraRigs = Singleton<CameraRigReferences>.Instance;
	}

	void Update()
	{
		// Flags are cleared before casting, so last frame's crosshair state never carries over.
		this.ResetRaycastConsumers();
		this.DoRays();
	}

	/// <summary>
	/// Appends each array element without clearing the list, so hits from the primary and secondary
	/// rays accumulate in one list.
	/// </summary>
	static void AddRangeNonAlloc<T>(List<T> list, T[] elements)
	{
		for (int i = 0; i < elements.Length; i++)
		{
			list.Add(elements[i]);
		}
	}

	void DoRays()
	{
		var primaryRay = new Ray(this.cameraTransform.position, this.cameraTransform.forward);
		var secondaryRay = new Ray();

		// With any VR device active, the rays come from GetVRCameraRays and every cast below is
		// repeated for the secondary ray.
		if (cameraRigs.State != CameraRigReferences.EnabledVRDevice.None)
		{
			GetVRCameraRays(out primaryRay, out secondaryRay);
		}

		this.AllHits.Clear();
		this.candidateHits.Clear();
		allHitsAnyDistance.Clear();

		if (this.useSphereCast)
		{
			// The sweep goes five times rayCastDistance, so a reach of 1 sweeps 5 units. Hits that
			// overshoot are dropped by the bounds check at the end.
			AddRangeNonAlloc(this.candidateHits, Physics.SphereCastAll(primaryRay, this.sphereCastRadius, this.rayCastDistance * 5, ignorePlayerLayerMask));
			if (cameraRigs.State != CameraRigReferences.EnabledVRDevice.None)
			{
				AddRangeNonAlloc(this.candidateHits, Physics.SphereCastAll(secondaryRay, this.sphereCastRadius, this.rayCastDistance * 5, ignorePlayerLayerMask));
			}

			if (checkForAnyDistance)
			{
				AddRangeNonAlloc(this.allHitsAnyDistance, Physics.SphereCastAll(primaryRay, this.sphereCastRadius, this.customDistance * 5, ignorePlayerLayerMask));
				if (cameraRigs.State != CameraRigReferences.EnabledVRDevice.None)
				{
					AddRangeNonAlloc(this.allHitsAnyDistance, Physics.SphereCastAll(secondaryRay, this.sphereCastRadius, this.customDistance * 5, ignorePlayerLayerMask));
				}
			}
		}
		else
		{
			AddRangeNonAlloc(this.candidateHits, Physics.RaycastAll(primaryRay, this.rayCastDistance, ignorePlayerLayerMask));
			if (cameraRigs.State != CameraRigReferences.EnabledVRDevice.None)
			{
				AddRangeNonAlloc(this.candidateHits, Physics.RaycastAll(secondaryRay, this.rayCastDistance, ignorePlayerLayerMask));
			}

			if (checkForAnyDistance)
			{
				AddRangeNonAlloc(this.allHitsAnyDistance, Physics.RaycastAll(primaryRay, this.customDistance, ignorePlayerLayerMask));
				if (cameraRigs.State != CameraRigReferences.EnabledVRDevice.None)
				{
					AddRangeNonAlloc(this.allHitsAnyDistance, Physics.RaycastAll(secondaryRay, this.customDistance, ignorePlayerLayerMask));
				}
			}
		}

		RaycastRay = primaryRay;
		SecondaryRaycastRay = secondaryRay;

		// Trigger colliders are dropped and the rest are ordered nearest first, so index 0 is what
		// the player aims at.
		this.candidateHits.RemoveAll(hit => hit.collider.isTrigger);
		this.candidateHits.Sort((lhs, rhs) => lhs.distance.CompareTo(rhs.distance));

		if (checkForAnyDistance)
		{
			allHitsAnyDistance.RemoveAll(hit => hit.collider.isTrigger);
			allHitsAnyDistance.Sort((lhs, rhs) => lhs.distance.CompareTo(rhs.distance));
		}

		// If the nearest solid hit has no rigidbody, DoRays returns with AllHits empty. For
		// example, the hit order wall, crate gives no result, while crate, wall keeps the crate.
		// If no hit has a rigidbody, the loop below adds nothing.
		int rigidBodyIndex = this.candidateHits.FindIndex(rch => rch.rigidbody != null);
		int noRigidBodyIndex = this.candidateHits.FindIndex(rch => rch.rigidbody == null);

		if (noRigidBodyIndex != -1 && noRigidBodyIndex < rigidBodyIndex)
		{
			return;
		}

		// Keeps every rigidbody hit in distance order, including ones behind later hits that have
		// no rigidbody.
		for (int i = 0; i < this.candidateHits.Count; i++)
		{
			RaycastHit candidateHit = this.candidateHits[i];
			if (candidateHit.rigidbody != null)
			{
				this.AllHits.Add(candidateHit);
			}
		}

		if (this.useSphereCast)
		{
			// Each remaining hit is kept only if the closest point of its collider bounds is
			// within rayCastDistance of the primary ray's origin. With a reach of 1, a crate whose
			// bounds start 1.5 away is dropped even though the 5-unit sweep reached it.
			float rayCastDistanceSquared = this.rayCastDistance * this.rayCastDistance;
			Vector3 cameraPosition = primaryRay.origin;
			this.AllHits.RemoveAll(hit =>
			{
				var closest = hit.collider.ClosestPointOnBounds(cameraPosition);
				return closest.DistanceSquared(cameraPosition) > rayCastDistanceSquared;
			});
		}
	}

	/// <summary>
	/// Precondition: HasHit, since ClosestHit is read. The crosshair shows interactable when the
	/// closest hit is within maxDistanceForInteraction, and too far away otherwise.
	/// </summary>
	public void FoundInteractableObject()
	{
		this.anyConsumerFoundAnything = true;

		if (this.ClosestHit.distance < this.maxDistanceForInteraction)
		{
			this.coloredCrosshair.canInteract = true;
		}
		else
		{
			this.coloredCrosshair.canInteractTooFarAway = true;
		}
	}

	/// <summary>
	/// Marks the crosshair as too far away regardless of distance.
	/// </summary>
	public void FoundUnavailableObject()
	{
		this.anyConsumerFoundAnything = true;
		this.coloredCrosshair.canInteractTooFarAway = true;
	}

	[Conditional("UNITY_EDITOR")]
	private void ErrorCheck()
	{
	}

	/// <summary>
	/// Succeeds only when the closest hit is this collider, the left-mouse action reports pressed,
	/// and the hit is close. A matching but distant target still updates the crosshair.
	/// </summary>
	public bool TryClickObject(Collider objectToClick)
	{
		if (!this.HasHit)
		{
			return false;
		}

		if (this.ClosestHit.collider != objectToClick)
		{
			return false;
		}

		this.FoundInteractableObject();

		return this.TryClickCloseObject();
	}

	public bool TryClickObject(Rigidbody objectToClick)
	{
		if (!this.HasHit)
		{
			return false;
		}

		if (this.ClosestHit.rigidbody != objectToClick)
		{
			return false;
		}

		this.FoundInteractableObject();

		return this.TryClickCloseObject();
	}

	/// <summary>
	/// Matches when the closest hit's collider is any of the given colliders.
	/// </summary>
	public bool TryClickObjects(params Collider[] objectsToClick)
	{
		if (!this.HasHit)
		{
			return false;
		}

		if (!objectsToClick.Contains(this.ClosestHit.collider))
		{
			return false;
		}

		this.FoundInteractableObject();

		return this.TryClickCloseObject();
	}

	/// <summary>
	/// Works like TryClickObject, but checks whether the left-mouse action is held and, on success,
	/// flags the crosshair as holding.
	/// </summary>
	public bool TryHoldObject(Collider objectToClick)
	{
		if (!this.HasHit)
		{
			return false;
		}

		if (this.ClosestHit.collider != objectToClick)
		{
			return false;
		}

		this.FoundInteractableObject();

		return this.TryHoldCloseObject();
	}

	public bool TryHoldObject(Rigidbody objectToClick)
	{
		if (!this.HasHit)
		{
			return false;
		}

		if (this.ClosestHit.rigidbody != objectToClick)
		{
			return false;
		}

		this.FoundInteractableObject();

		return this.TryHoldCloseObject();
	}

	public bool TryHoldObjects(params Collider[] objectsToClick)
	{
		if (!this.HasHit)
		{
			return false;
		}

		if (!objectsToClick.Contains(this.ClosestHit.collider))
		{
			return false;
		}

		this.FoundInteractableObject();

		return this.TryHoldCloseObject();
	}

	private bool TryClickCloseObject()
	{
		if (InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse))
		{
			if (this.HasCloseHit)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Sets isHoldingObject only on success; ResetRaycastConsumers clears it again next frame.
	/// </summary>
	private bool TryHoldCloseObject()
	{
		if (InputHandler.IsActionHeld(KeybindingsMapper.Action.LeftMouse))
		{
			if (this.HasCloseHit)
			{
				this.coloredCrosshair.isHoldingObject = true;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Compares the closest hit's attached rigidbody with r. Only the existence of a hit is
	/// checked, not its distance.
	/// </summary>
	public bool HasCloseHitOn(Rigidbody r)
	{
		if (this.HasHit)
		{
			var closestHitRigidBody = ClosestHit.collider.attachedRigidbody;
			return closestHitRigidBody == r;
		}
		return false;
	}

	public bool HasCloseHitOn(Collider c)
	{
		if (this.HasHit)
		{
			return this.ClosestHit.collider == c;
		}
		return false;
	}

	// The VR rigs aim from the main camera; no rig tracks a second pointer, so the secondary ray
	// is left empty.
	void GetVRCameraRays(out Ray primary, out Ray secondary)
	{
		primary = new Ray(this.cameraTransform.position, this.cameraTransform.forward);
		secondary = new Ray();
	}
}
