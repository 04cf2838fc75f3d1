/*
 * Adds the iTween fade overlay and instantly makes it fully opaque.
 */
using UnityEngine;

public class CameraIntro_Itween : MonoBehaviour 
{
	public GameObject 	introCamera;

	// Use this for initialization
	void Start () 
	{
		iTween.CameraFadeAdd ();
		iTween.CameraFadeTo (1.0f, 0.0f);

	}
	

}
