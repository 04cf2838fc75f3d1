/*
 * Flickers a light, along with listed renderers, extra lights and components, in repeating cycles.
 * Update starts a FlickerLight coroutine whenever Ready is true, and the coroutine clears Ready
 * until it ends, so only one cycle runs at a time. OnEnable sets Ready again because deactivating
 * the object stops a running coroutine, which would otherwise leave Ready false and stop the
 * flicker.
 */
using UnityEngine;
using System.Collections;

public class LightFlicker : MonoBehaviour {
	public bool UseRandom;
	public bool DelayTurnOn;
	public bool Ready = true;
	public Vector2 RandomTimeMaxMin;

	public bool LightOn = true;
	public float FlickerTime = 0.05f; // lights speed to flicker

	public bool UseAudio;
	public PlayerAudioSource audio;

	public MeshRenderer[] RenderersToDisable;
	public Light[] extraLightToDisable;
	public MonoBehaviour[] componentsToDisable;

	private Light light;

	void OnEnable(){
		light = GetComponent<Light>();
		Ready = true;
	}

	// Update is called once per frame
	void Update () {
		if(Ready) StartCoroutine(FlickerLight());
	}

	/// <summary>
	/// Every array must be non-null, since foreach over null throws. Audio plays on each toggle,
	/// which means twice per cycle.
	/// </summary>
	void SetLightEnabled(bool enabled) {
		// disable attached renderers
		foreach(var r in RenderersToDisable) r.enabled = enabled;
		foreach(var l in extraLightToDisable) l.enabled = enabled;
		foreach(var c in componentsToDisable) c.enabled = enabled;

		// disable light
		light.enabled = enabled;

		// play audio
		if(UseAudio) AudioManager.CheckAndPlay(audio);
	}

	IEnumerator FlickerLight(){
		Ready = false;

		// In this branch the light ends the cycle off, and the next frame's cycle turns it back
		// on. With FlickerTime 0.05 it stays on for 0.05 s and off for one frame. DelayTurnOn adds
		// a matching off wait.
		if (LightOn == true && UseRandom == false && DelayTurnOn == false) {
			SetLightEnabled (true);
			yield return new WaitForSeconds (FlickerTime);
			SetLightEnabled (false);
		} else if (LightOn == true && UseRandom == true && DelayTurnOn == false) {
			SetLightEnabled(true);
			yield return new WaitForSeconds (UnityEngine.Random.Range (RandomTimeMaxMin.x, RandomTimeMaxMin.y));
			SetLightEnabled (false);
		} else if (LightOn == true && UseRandom == true && DelayTurnOn == true) {
			SetLightEnabled(true);
			yield return new WaitForSeconds (UnityEngine.Random.Range (RandomTimeMaxMin.x, RandomTimeMaxMin.y));
			SetLightEnabled(false);
			yield return new WaitForSeconds (UnityEngine.Random.Range (RandomTimeMaxMin.x, RandomTimeMaxMin.y));
		} else if (LightOn == true && UseRandom == false && DelayTurnOn == true) {
			SetLightEnabled (true);
			yield return new WaitForSeconds (FlickerTime);
			SetLightEnabled (false);
			yield return new WaitForSeconds (FlickerTime);
		} else {
			SetLightEnabled(false);
			yield return new WaitForSeconds (FlickerTime);
			SetLightEnabled (true);
		}

		Ready = true;
	}
}
