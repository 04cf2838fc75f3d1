/*
 * Turns the first Rigidbody under this object into a sliding drawer. A ConfigurableJoint lets it
 * move only along direction, within a limit of distance scaled by the largest axis of this
 * object's world scale. Revert puts the body back at its recorded starting position, and
 * DestroyDrawer removes the joint and the Drawer tag.
 */
using UnityEngine;

public class Drawer : MonoBehaviour {
	public Vector3 direction;
	public float distance = 1;
	Vector3 originalPosition;

	ConfigurableJoint joint;

	void Awake () {
		var rb = GetComponentInChildren<Rigidbody>();

		originalPosition = rb.position;
		rb.transform.localPosition = Vector3.zero;

		joint = rb.gameObject.AddComponent<ConfigurableJoint>();
		joint.axis = direction;
		joint.secondaryAxis = Vector3.up;

		joint.xMotion = ConfigurableJointMotion.Limited;
		joint.yMotion = joint.zMotion = joint.angularXMotion = joint.angularYMotion = joint.angularZMotion = ConfigurableJointMotion.Locked;
		var lLimit = joint.linearLimit;
		var size = transform.lossyScale;
		var highestAxis = Mathf.Max(size.x, size.y, size.z);
		// Example: distance 1 with lossy scale (0.5, 2, 1) gives a limit of 2.
		lLimit.limit = distance * highestAxis;
		joint.linearLimit = lLimit;

		joint.anchor = Vector3.zero;
		joint.connectedBody = AssetManager.Player.GetComponent<Rigidbody>();
		joint.connectedBody = null;
		rb.position = originalPosition;
		joint.autoConfigureConnectedAnchor = false;
	}

	public void Revert(){
		var rb = GetComponentInChildren<Rigidbody>();
		rb.position = originalPosition;
	}

	public void DestroyDrawer() {
		// The tag is looked up under the jointed body, so it must sit on that body or its
		// children.
		var tag = joint.GetComponentInChildren<MultiTag>();
		if (tag != null && tag.HasTag(Tag.Drawer)) tag.RemoveTag(Tag.Drawer);
		Destroy(joint);
	}
}
