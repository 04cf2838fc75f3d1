/*
 * On enable, sets the Rigidbody's local center of mass and adds initialAngularVelocity to its spin
 * unless that vector is within 0.0001 of zero.
 */
using UnityEngine;
using Obvaria;

[RequireComponent(typeof(Rigidbody))]
public class ChangeCenterOfMass : MonoBehaviour {

	public Vector3 localCenterOfMass;
	public Vector3 initialAngularVelocity = Vector3.zero;

	void OnEnable () {
		GetComponent<Rigidbody>().centerOfMass = localCenterOfMass;
		if (!MathUtils.ApproximatelyEqual(initialAngularVelocity, Vector3.zero, 0.0001f)) {
			GetComponent<Rigidbody>().angularVelocity += initialAngularVelocity;
		}
	}
}
