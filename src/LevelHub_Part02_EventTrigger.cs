/*
 * Starts LevelHub_Part02's event sequence from EventBase's player-entered-trigger hook.
 */
using UnityEngine;

//boiling pot
public class LevelHub_Part02_EventTrigger : EventBase
{
	[SerializeField]
	private LevelHub_Part02 part02Event;
 

	protected override void PlayerEnteredTriggerOnce()
	{
		part02Event.StartEvent ();
	}
}
