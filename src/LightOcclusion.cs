/*
 * Turns the Target light on while this object's renderer is visible to any camera and off once no
 * camera sees it.
 */
using UnityEngine;

public class LightOcclusion : MonoBehaviour {
	public Light Target;

	void OnBecameVisible() {
		Target.enabled = true;
	}

	void OnBecameInvisible() {
		Target.enabled = false;
	}

}
