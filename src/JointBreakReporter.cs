/*
 * Passes Unity's OnJointBreak message, with the break force, to OnJointBreakCallback when one is
 * set.
 */
using System;
using UnityEngine;

public class JointBreakReporter : MonoBehaviour {
	public System.Action<float> OnJointBreakCallback;

	void OnJointBreak (float breakForce) {
		if (OnJointBreakCallback != null) OnJointBreakCallback(breakForce);
	}
}
