/*
 * Keyboard test harness for character set-ups: F1 toggles an on-screen list naming each
 * character's Animator avatar, F2 deactivates the current characterStyles entry and activates the
 * next, and 1 activates the second entry.
 */
using UnityEngine;
using System.Collections;

public class MecanimAvatarTester : MonoBehaviour {
	public GameObject[] characterStyles;
	public GameObject[] characters;
	
	private bool menu;
	
	private int styleNumber;
	
	// Use this for initialization
	private void Start () {
	}
	
	// Update is called once per frame
	private void Update () {
		if (Input.GetKeyDown(KeyCode.F1)) {
			menu = !menu;
		}

		if (Input.GetKeyDown (KeyCode.F2)) {
			ChangeAnimation ();
		}
		
		if (Input.GetKeyDown (KeyCode.Alpha1)) {
			ActivateHarald ();
		}
	}
	
	private void OnGUI () {
		if (menu && characters.Length > 0) {
			for (int i = 0; i < characters.Length; i++) {
				// Buttons serve only as labels; clicks are ignored, and every character needs an
				// Animator with an avatar.
				GUI.Button (new Rect (10, 70 * i, 200, 50), characters [i].gameObject.name + " is using " + characters [i].gameObject.GetComponent<Animator> ().avatar.name);
			}
		}
	}
	
	private void ChangeAnimation () {
		Debug.Log ("Atleast this is drivingh");
		if (characterStyles.Length > 0) {
			// Stepping stops at the last entry instead of wrapping: with three styles, presses go
			// 0→1→2, then do nothing.
			if (styleNumber < characterStyles.Length - 1) {
				
				Debug.Log (characterStyles [styleNumber].name);
				
				characterStyles [styleNumber].SetActive (false);
				
				styleNumber++;

				characterStyles [styleNumber].SetActive (true);
				StartCoroutine (EnableNavMeshAgent (characterStyles [styleNumber]));
			}
		} else {
			styleNumber = 0;
		}
	}

	IEnumerator EnableNavMeshAgent (GameObject go) {
		yield return new WaitForSeconds (3);
	}

	private void ActivateHarald () {
		characterStyles [1].SetActive (true);
	}
}
