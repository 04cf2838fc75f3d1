/*
 * Sets break force and torque on this object's Joint delaySeconds after Start, then removes itself
 * so this happens once.
 */
using UnityEngine;

public class DelayedChangeJointBreakForce : MonoBehaviour {
	[SerializeField] float breakForce = Mathf.Infinity;
	[SerializeField] float breakTorque = Mathf.Infinity;
	[SerializeField] float delaySeconds = 5;

	void Start () {
		Invoke("ChangeJointBreakValues", delaySeconds);
	}

	void ChangeJointBreakValues(){
		var joint = GetComponent<Joint>();
		joint.breakForce = breakForce;
		joint.breakTorque = breakTorque;
		Destroy(this);
	}
}
