/*
 * The first time the player enters, the creature is activated and walks this object's AIPath one
 * node at a time. It waits each frame until it reaches each node, then pauses 2 seconds before
 * heading to the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level03Event50_LibraryHyda : EventBase 
{
	[SerializeField] private AgentLocomotion hyda;
	
	private AIPath path;

	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		// Needs an AIPath component beside this one.
		path = GetComponent<AIPath>();
		
		hyda.gameObject.SetActive(false);
	}

	protected override void PlayerEnteredTriggerOnce ()
	{
		StartCoroutine(Transition());
	}
	
	IEnumerator Transition() 
	{
		hyda.gameObject.SetActive (true);
		
		foreach(GameObject pathNode in path.path) 
		{
			hyda.SetPath(new GameObject[] { pathNode });
			
			while(hyda.IsFinished() == false) 
			{
				yield return new WaitForEndOfFrame();
			}
			
			yield return new WaitForSeconds(2.0f);
		}
	}
}
