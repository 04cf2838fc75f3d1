/*
 * Starts LevelHub_Part03's event when EventBase reports the player entering the trigger.
 */
using UnityEngine;

//Blood
public class LevelHub_Part03_EventTrigger : EventBase
{
	[SerializeField]
	private LevelHub_Part03 part03Event;
 

	protected override void PlayerEnteredTriggerOnce()
	{
		part03Event.StartEvent ();
	}
}
