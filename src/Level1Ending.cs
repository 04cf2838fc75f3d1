using UnityEngine;
using System.Collections;

public class Level1Ending : MonoBehaviour 
{

	// Use this for initialization
	IEnumerator Start () 
	{

		stepI ();

		yield return new WaitForSeconds (5.0f);

		stepII ();
	
	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	void stepI ()
	{
        iTween.CameraFadeAdd();

		// Fades in from an amount of 0 over 1 second; the end screen loads 5 seconds after start.
		iTween.CameraFadeFrom (iTween.Hash ("amount", 0, "time", 1, "delay", 0.0f));
	}

	void stepII ()
	{
		Application.LoadLevel ("EndScreen");
	}
}
