/*
 * When an object whose material uses the chosen shader enters this trigger, tweens that material's
 * _SliceAmount float from its current value to 1 over lerpDuration seconds with iTween.
 */
using UnityEngine;

public class LerpShader : MonoBehaviour {

    [SerializeField]
    private Shader shaderToLerp;
    [SerializeField]
    private float lerpDuration = 1.0f;

	void OnTriggerEnter(Collider collider) {
		// The component is added to the entering object so that iTween's "UpdateLerp" message,
		// sent to that object, has a receiver that writes each value into its material.
		if (collider.GetComponent<Renderer>().material.shader == shaderToLerp) {
			collider.gameObject.AddComponent<LerpShader>();
			iTween.ValueTo(collider.gameObject, iTween.Hash("from", collider.GetComponent<Renderer>().material.GetFloat("_SliceAmount"), "to", 1.0f, "time", lerpDuration, "onupdatetarget", collider.gameObject, "onupdate", "UpdateLerp"));
		}
	}

	/// <summary>
	/// Called by iTween with each tweened value.
	/// </summary>
	void UpdateLerp(float value) {
		GetComponent<Renderer>().material.SetFloat ("_SliceAmount", value);
	}
}
