/*
 * When one of the listed bodies hits this object faster than minVelocityBeforeActive, pushes this
 * object's Rigidbody at the first contact point with the relative velocity times
 * collisionForceMultiplier.
 */
using System;
using System.Linq;
using UnityEngine;

public class CollisionMultiplier : MonoBehaviour {
	[SerializeField] Rigidbody[] objectsThatMultiply;

	[SerializeField]
	float collisionForceMultiplier = 1;

	[SerializeField]
	float minVelocityBeforeActive = 0.1f;

	void OnCollisionEnter(Collision collision){
		if (objectsThatMultiply.Contains (collision.collider.attachedRigidbody)) {
			if (collision.relativeVelocity.magnitude > minVelocityBeforeActive) {
				GetComponent<Rigidbody>().AddForceAtPosition((collision.relativeVelocity) * collisionForceMultiplier, collision.contacts[0].point);
			}
		}
	}
}
