/*
 * Wakes this object's Rigidbody every physics step so it cannot settle into sleep.
 */
using UnityEngine;

public class KeepRigidbodyAwake : MonoBehaviour {
	void FixedUpdate () {
		GetComponent<Rigidbody>().WakeUp();
	}
}
