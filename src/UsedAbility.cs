/*
 * Once the teddy light has been seen with intensity above zero, and at least 20 seconds have
 * passed since Start, activates the mother, swaps the teddy for a ragdoll, and disables itself.
 */
using UnityEngine;

public class UsedAbility : MonoBehaviour {

	public Light teddyLight;
	public GameObject mother, teddy, player;
	bool lightActivated = false;
	float startTime;
	

	void Start () {
        player.GetComponent<TeddyLight>().HackyFunctionForLevel1Event();
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		// Latched: the light only has to be on during one frame.
		if (teddyLight.intensity > 0) { 
			lightActivated = true;
		}
		// Time is counted from Start, not from when the light came on. For example, light at 5 s
		// triggers at 20 s, and light at 25 s triggers at once.
		if (lightActivated && Time.time - startTime  > 20) {
			mother.SetActive(true);
			Instantiate(Resources.Load("TeddyRagdoll"), teddy.transform.position, teddy.transform.rotation);
            teddy.SetActive(false);
            // Disabling the component stops Update, so the swap happens only once.
            enabled = false;
		}
	}
}
