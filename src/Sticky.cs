/*
 * Welds to the first body it hits with a breakable FixedJoint, then removes itself.
 */
using UnityEngine;

public class Sticky : MonoBehaviour {
	private void OnCollisionEnter (Collision col) {
		var joint = gameObject.AddComponent<FixedJoint>();
		joint.connectedBody = col.rigidbody;

		joint.breakForce = 25;

		Destroy(this);
	}
}
