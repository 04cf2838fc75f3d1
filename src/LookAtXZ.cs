/*
 * Turns this object every frame to face the main camera, skipping frames where the camera sits
 * exactly at the world origin.
 */
using UnityEngine;

public class LookAtXZ : MonoBehaviour {
	
	private void Update () 
	{
		Vector3 targetPos = AssetManager.MainCamera.transform.position;
		
		if(targetPos != Vector3.zero)
		{
			transform.LookAt(targetPos);
		}
	}
}
