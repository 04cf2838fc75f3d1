/*
 * Draws two GUI labels 50 pixels apart, setting GUI.skin.font before each so each label appears in
 * its own assigned font.
 */
using UnityEngine;

public class FontTesting : MonoBehaviour {

    public Font regularFont;
    public Font russianFont;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        GUI.skin.font = regularFont;

        float x = 50f;
        float y = 50f;
        float w = 200f;
        float h = 50f;

        GUI.Label(new Rect(x, y, w, h), "REGULAR");
        y += 50f;

        GUI.skin.font = russianFont;
        GUI.Label(new Rect(x, y, w, h), "Русский");
    }
}
