using UnityEngine;

/// <summary>
/// Holds an unused field and empty update methods.
/// </summary>
public class Level06Event06_TwoOvens : MonoBehaviour 
{
	private GameObject oven1;

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}

}
