/*
 * The first time the player enters, the creature is activated and a per-frame distance check
 * begins. When the player is more than 1.93 units from this trigger's position, the check switches
 * off. One second later the creature walks along hydaPath, and it is hidden once the locomotion
 * reports it has finished.
 */
using UnityEngine;
using System.Collections;

public class Level03Event15_HydaScare1 : EventBase 
{
	[SerializeField] private GameObject hyda;
	[SerializeField] private GameObject hydaPath;
	
	/// <summary>
	/// Serialized, so if it is set in the inspector the distance check runs even before the player
	/// enters.
	/// </summary>
	[SerializeField] private bool distanceCheckFromTrigger = false;

	protected override void PlayerEnteredTriggerOnce ()
	{
		hyda.SetActive(true);
		distanceCheckFromTrigger = true;
	}
	
	protected override void PlayerExitedTriggerOnce ()
	{
	}

	void Update() 
	{
		if(distanceCheckFromTrigger) 
		{
			print(Vector3.Distance(AssetManager.Player.transform.position, gameObject.transform.position));
			
			if(Vector3.Distance(AssetManager.Player.transform.position, gameObject.transform.position) > 1.93f) 
			{
				// Cleared before starting the coroutine so it starts only once.
				distanceCheckFromTrigger = false;
				StartCoroutine(moveHydaAway());
			}
		}
		
	}
	
	IEnumerator moveHydaAway()
	{
		yield return new WaitForSeconds(1.0f);
		
		hyda.GetComponent<AgentLocomotion>().SetPath(new GameObject[]{ hydaPath});
		
		AgentLocomotion hydaLocomotion = hyda.GetComponent<AgentLocomotion>();
		
		// Polls once per frame until the path is done.
		while(hydaLocomotion.IsFinished() == false) 
		{
			yield return null;
		}
		
		hyda.SetActive(false);
	}
}
