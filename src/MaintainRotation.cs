using UnityEngine;

/// <summary>
/// Keeps the world rotation fixed while the parent rotates.
/// </summary>
public class MaintainRotation : MonoBehaviour 
{
	private Quaternion startRotation;
	
	void Start () 
	{
		//Store the initial rotation
		startRotation = transform.rotation;
	}
	
	void Update () 
	{
		//Apply it in Update() to prevent from being overridden by the parent
		transform.rotation = startRotation;
	}
}
