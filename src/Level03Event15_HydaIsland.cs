/*
 * Keeps the creature lying in water until the player first enters. It then plays the rise
 * animation and sends the creature to hydaGoto through its locomotion component. It moves at half
 * speed for 14 seconds, then at normal speed.
 */
using UnityEngine;
using System.Collections;

public class Level03Event15_HydaIsland : EventBase 
{
	[SerializeField] private AgentMecanimHyda hyda;
	
	[SerializeField] private Transform hydaGoto;

	protected override void OnEnable ()
	{
		base.OnEnable ();
		
		hyda.GetComponent<Animator>().SetBool("PlayLyingInWater", true);
	}
	
	protected override void PlayerEnteredTriggerOnce ()
	{
		StartCoroutine(TriggerHyda());
	}
	
	IEnumerator TriggerHyda() 
	{
		hyda.GetComponent<Animator>().SetBool("PlayUpFromWater", true);
		hyda.GetComponent<Animator>().SetBool("PlayLyingInWater", false);
		
		// Halved while it rises. The coroutine restores 1.0 after 14 seconds.
		hyda.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 0.5f;
		
		hyda.GetComponent<AgentLocomotion>().SetPath(new GameObject[]{ hydaGoto.gameObject});
		
		yield return new WaitForSeconds(14.0f);
		
		hyda.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = 1.0f;
	}
}
