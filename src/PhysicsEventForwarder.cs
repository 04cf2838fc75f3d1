/*
 * Re-raises this object's collision and trigger messages as C# events, so other objects can
 * subscribe to them. Each forward is skipped when the event has no subscribers.
 */
using System;
using UnityEngine;

public class PhysicsEventForwarder : MonoBehaviour {
	public event System.Action<Collision> CollisionEnter;
	public event System.Action<Collision> CollisionStay;
	public event System.Action<Collision> CollisionExit;
	public event System.Action<Collider> TriggerEnter;
	public event System.Action<Collider> TriggerExit;

	void OnCollisionEnter(Collision collision) {
		if(CollisionEnter != null) CollisionEnter(collision);
	}

	void OnCollisionStay(Collision collision) {
		if (CollisionStay != null) CollisionStay(collision);
	}

	void OnCollisionExit(Collision collision) {
		if (CollisionExit != null) CollisionExit(collision);
	}

	void OnTriggerEnter(Collider collider) {
		if (TriggerEnter != null) TriggerEnter(collider);
	}

	void OnTriggerExit(Collider collider) {
		if (TriggerExit != null) TriggerExit(collider);
	}
}
