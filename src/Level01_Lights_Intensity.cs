/*
 * Sets the intensities of three fixed child lights found by name. The nullable overload changes
 * any subset of them, skipping null arguments, and the single-float overload changes only the
 * fakeBounce light.
 */
using UnityEngine;

public class Level01_Lights_Intensity : MonoBehaviour {
	public float fakeBounceON;
	public float genericSpotON;
	public float insideLampON;

	// Use this for initialization
	void Start () {
	
	}

	public void lightIntensity(float? fakeBounce = null, float? genericSpot = null, float? insideLamp = null) {
		if (fakeBounce != null) {
			GameObjectUtils.FindChild(this.gameObject, "RT_T_fakeBounce").GetComponent<Light>().intensity = (float)fakeBounce;
		}
		if (genericSpot != null) {
			GameObjectUtils.FindChild(this.gameObject, "RT_T_genericSpotDown").GetComponent<Light>().intensity = (float)genericSpot;
		}
		if (insideLamp != null) {
			GameObjectUtils.FindChild(this.gameObject, "RT_T_insideLamp").GetComponent<Light>().intensity = (float)insideLamp;
		}
	}
	/// <summary>
	/// A call with one float argument resolves to this overload rather than the nullable one,
	/// because float matches exactly and needs no conversion.
	/// </summary>
	public void lightIntensity(float fakeBounce) {
		GameObjectUtils.FindChild(this.gameObject, "RT_T_fakeBounce").GetComponent<Light>().intensity = fakeBounce;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
