/*
 * Shows the parent Rigidbody's mass on this TextMesh at Start: prefix "Box", mass 2 gives "Box 2
 * Kg".
 */
using UnityEngine;
using UnityEngineExtension;

public class KilogramText : MonoBehaviour {
	public string prefix = string.Empty;
	private void Start () {
		Rigidbody rb = gameObject.transform.parent.GetComponent<Rigidbody>();
		GetComponent<TextMesh>().text = prefix + " " + rb.mass.ToString() + " Kg";
	}
}
