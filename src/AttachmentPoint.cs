/*
 * Holds at most one body carrying AttachableRigidBody in place with a FixedJoint. A body entering
 * the trigger is attached at once, and the gravity gun is made to stop holding its object if it
 * has one. When the gun picks up any attachable body, the joint is removed. When the gun releases
 * and nothing is attached, the first attachable collider already overlapping is attached. OnAttach
 * and OnDetach fire after each change.
 */
using System.Linq;
using UnityEngine;

public class AttachmentPoint : EventBase {
	/// <summary>
	/// False for a null body, so colliders without a Rigidbody are ignored.
	/// </summary>
	static bool IsAttachable(Rigidbody rb) {
		if (rb == null) return false;
		return rb.GetComponent<AttachableRigidBody>() != null;
	}
	GravityGunSingular gravityGun;
	[SerializeField] Transform attachmentPoint;

	FixedJoint attachmentJoint;

	protected override void OnEnable(){
		base.OnEnable();
		gravityGun = AssetManager.CameraBehaviour.GetComponent<GravityGunSingular>();
		gravityGun.PickedUpObject += GravityGunPickedUpObject;
		gravityGun.ReleasedObject += GravityGunReleasedObject;
	}

	protected override void OnDisable(){
		base.OnDisable();
		if (gravityGun == null) return;
		gravityGun.PickedUpObject -= GravityGunPickedUpObject;
		gravityGun.ReleasedObject -= GravityGunReleasedObject;
	}

	void GravityGunReleasedObject() {
		if (IsCurrentlyAttached) return;
		var rbCollider = overlappingColliders.FirstOrDefault(col => IsAttachable(col.attachedRigidbody));
		if (rbCollider == null) return;
		Attach(rbCollider.attachedRigidbody);
	}

	void GravityGunPickedUpObject(Rigidbody rb){
		if (!IsAttachable (rb)) return;
		if (attachmentJoint != null) {
			Detach();
		}
	}

	protected override void OtherEnteredTrigger(Collider col){
		if (IsAttachable (col.attachedRigidbody) && attachmentJoint == null) {
			Attach(col.attachedRigidbody);
			if(gravityGun.CurrentObject != null){
				gravityGun.StopHoldingObject();
			}
		}
	}

	void Detach(){
		Destroy(attachmentJoint);
		attachmentJoint = null;
		if (OnDetach != null) OnDetach();
	}

	void Attach(Rigidbody rb){
		if (attachmentJoint) {
			Debug.Log("red alert");
			return;
		}
		
		// The joint is added while the body is posed exactly at the attachment point, so that pose
		// is the one the joint holds. The old pose is then restored, leaving the physics engine to
		// pull the body into place.
		var oldPos = rb.transform.position;
		var oldRot = rb.transform.rotation;
		rb.transform.position = attachmentPoint.position;
		rb.transform.rotation = attachmentPoint.rotation;
		attachmentJoint = rb.gameObject.AddComponent<FixedJoint>();
		rb.transform.position = oldPos;
		rb.transform.rotation = oldRot;
		// Cleared so the body does not reach the joint with leftover motion.
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		if (OnAttach != null) OnAttach();
	}

	public event System.Action OnAttach;
	public event System.Action OnDetach;
	public bool IsCurrentlyAttached {
		get { return attachmentJoint != null; }
	}
}
