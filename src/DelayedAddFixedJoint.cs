/*
 * Each time the component is enabled, waits delaySeconds and then adds a FixedJoint with the
 * configured break limits. It can also make the Rigidbody non-kinematic so the joint can move it.
 */
using UnityEngine;

public class DelayedAddFixedJoint : MonoBehaviour {
	[SerializeField] float delaySeconds = 1;
	[SerializeField] float breakForce = Mathf.Infinity;
	[SerializeField] float breakTorque = Mathf.Infinity;
	[SerializeField] bool makeRigidbodyNonKinematic = true;

	void OnEnable(){
		Invoke("AddJoint", delaySeconds);
	}

	void AddJoint(){
		var newJoint = gameObject.AddComponent<FixedJoint>();
		newJoint.breakForce = breakForce;
		newJoint.breakTorque = breakTorque;
		if (makeRigidbodyNonKinematic && GetComponent<Rigidbody>() != null){
			GetComponent<Rigidbody>().isKinematic = false;
		}
	}
}
