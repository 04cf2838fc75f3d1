/*
 * Asks the assigned AI to despawn when the player enters the trigger, a single time through the
 * once-callback, or on every entry when canTriggerMultipleTimes is set.
 */
using UnityEngine;

public class RAINDespawnTrigger : EventBase {
	[SerializeField]
	private bool canTriggerMultipleTimes;
	
	[SerializeField]
	private RAINBehaviour behaviour;
	
	private bool triggered = false;

	protected override void PlayerEnteredTriggerOnce()
	{
		if(!canTriggerMultipleTimes && !triggered)
		{
			Activate ();	
			triggered = true;
		}	
	}
	
	protected override void PlayerEnteredTrigger()
	{
		if(canTriggerMultipleTimes)
		{
			Activate ();	
			triggered = true;
		}
	}

	void Activate()
	{
		if(behaviour != null)
		{
			behaviour.Despawn();
		}
	}
}
