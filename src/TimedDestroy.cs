/*
 * Destroys its game object once timeToLiveSeconds have passed since the component was last
 * enabled.
 */
using UnityEngine;

public class TimedDestroy : MonoBehaviour {
	public float timeToLiveSeconds = 1.0f;

	private float start;

	public void OnEnable() {
		// Disabling and re-enabling the component restarts the countdown.
		start = Time.time;
	}
	
	void Update () {
		if (start + timeToLiveSeconds < Time.time) {
			Destroy (gameObject);
		}
	}

}
