/*
 * Enables every listed Behaviour the first time the player enters the trigger, and logs an error
 * on enable for each empty slot in the list.
 */
using UnityEngine;

public class EventEnableComponents : EventBase
{
	[SerializeField]
	private Behaviour[] componentsToEnable;

	protected override void OnEnable()
	{
		base.OnEnable();

		for (var i = 0; i < componentsToEnable.Length; i++)
		{
			if (componentsToEnable[i] == null)
			{
				Debug.LogError("Missing reference to component.", this.gameObject);
			}
		}
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		foreach (var component in componentsToEnable)
		{
            component.enabled = true;
		}
	}
}
