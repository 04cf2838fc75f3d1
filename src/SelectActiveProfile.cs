using UnityEngine;

public class SelectActiveProfile : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Immediately jumps to the intro scene when this object starts.
        Application.LoadLevel("_ObvariaIntroPC");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
