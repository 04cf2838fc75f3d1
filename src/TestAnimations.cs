using UnityEngine;

/// <summary>
/// Start and Update are both empty, so this component does nothing at runtime.
/// </summary>
public class TestAnimations : MonoBehaviour {
    
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
