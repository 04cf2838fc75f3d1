/*
 * The first time the player enters, the creature is activated. After 4 seconds it walks along
 * hydaPath, and it is deactivated once its locomotion reports the path finished.
 */
using UnityEngine;
using System.Collections;

public class Level03Event25_HydaScare2 : EventBase 
{
	[SerializeField] private GameObject hyda;
	[SerializeField] private GameObject hydaPath;
	
	protected override void PlayerEnteredTriggerOnce ()
	{
		hyda.SetActive(true);
		StartCoroutine(moveHydaAway());
	}
	
	protected override void PlayerExitedTriggerOnce ()
	{
	}
	
	IEnumerator moveHydaAway()
	{
		yield return new WaitForSeconds(4.0f);
		
		hyda.GetComponent<AgentLocomotion>().SetPath(new GameObject[]{ hydaPath});
		
		AgentLocomotion hydaLocomotion = hyda.GetComponent<AgentLocomotion>();
		
		while(hydaLocomotion.IsFinished() == false) 
		{
			yield return null;
		}
		
		hyda.SetActive(false);
	}
}
