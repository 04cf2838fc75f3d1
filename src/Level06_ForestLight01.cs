/*
 * Declares a component with empty Start and Update methods.
 */
using UnityEngine;

public class Level06_ForestLight01 : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
