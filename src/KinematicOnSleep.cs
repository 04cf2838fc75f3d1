/*
 * Each frame, once an awake Rigidbody's linear and angular speeds both drop below
 * minVelocityBeforeSleep, puts it to sleep and makes it kinematic, freezing it in place.
 */
using UnityEngine;

public class KinematicOnSleep : MonoBehaviour {
	[SerializeField]
	float minVelocityBeforeSleep = 0.1f;

	void Update () {
		if (!GetComponent<Rigidbody>().IsSleeping()){
			if (GetComponent<Rigidbody>().velocity.magnitude < minVelocityBeforeSleep){
				if (GetComponent<Rigidbody>().angularVelocity.magnitude < minVelocityBeforeSleep) {
					GetComponent<Rigidbody>().Sleep();
					GetComponent<Rigidbody>().isKinematic = true;
				}
			}
		}
	}
}
