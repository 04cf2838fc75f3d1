/*
 * Turns this object every frame so its forward axis points at lookAtTarget.
 */
using UnityEngine;

public class LookAtTransform : MonoBehaviour 
{
	[SerializeField]
	public Transform lookAtTarget;
	
	void Update () 
	{
		transform.LookAt(lookAtTarget);
	}
}
