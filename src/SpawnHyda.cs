/*
 * On each right click, raycasts from the main camera through the cursor and places a copy of hyda,
 * if set, at the hit point.
 */
using UnityEngine;

public class SpawnHyda : MonoBehaviour {
	public GameObject hyda;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetMouseButtonDown (1)) {
			SpawnHydaAtPoint ();
		}
	}

	private void SpawnHydaAtPoint() {
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit raycastHit = new RaycastHit ();

		if (Physics.Raycast (ray, out raycastHit)) {
			if (hyda != null) {
				Instantiate (hyda, raycastHit.point, Quaternion.identity);
			}
		}
	}
}
