/*
 * Opens, closes or flips a list of occlusion portals when the player enters or leaves this
 * trigger. toggleOnce splits the work between the handlers: when true only the Once handlers act,
 * when false only the repeating ones, and onTriggerEnter and onTriggerExit pick which directions
 * count. Null entries in portalsToAffect are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class TriggerOcclusionPortals : EventBase {
	[System.Serializable]
	public enum State
	{
		Toggle,
		Closed,
		Open
	}

	[SerializeField]
	public State			newState;
	
	[SerializeField]
	private bool			onTriggerExit;

	[SerializeField]
	public List<OcclusionPortal> portalsToAffect = new List<OcclusionPortal>();


	[SerializeField]
	private bool			toggleOnce = true;
	
	[SerializeField]
	private bool			onTriggerEnter = true;

	protected override void PlayerEnteredTrigger() {
		if (toggleOnce || !onTriggerEnter)
		{
			return;
		}

		TogglePortals();

		print("Entered trigger " + gameObject.name);
	}
	
	protected override void PlayerEnteredTriggerOnce() {
		if (!toggleOnce || !onTriggerEnter)
		{
			return;
		}
		
		TogglePortals();
	}
	
	protected override void PlayerExitedTrigger()
	{
		if (toggleOnce || !onTriggerExit)
		{
			return;
		}

        TogglePortals();
	}
	
	protected override void PlayerExitedTriggerOnce()
	{
		if (!toggleOnce || !onTriggerExit)
		{
			return;
		}

        TogglePortals();
	}

	void TogglePortals()
	{
		for (int i = 0; i < portalsToAffect.Count; i++)
		{
			OcclusionPortal portal = portalsToAffect[i];
			
			if (portal == null)
				continue;
			
			switch (newState)
			{
			case State.Toggle:
				{
					// Toggle reads each portal's current state, so two calls restore it: open
					// becomes closed, then open again.
					portal.open = !portal.open;
					break;
				}
			case State.Open:
				{
					portal.open = true;
					break;
				}
			case State.Closed:
				{
					portal.open = false;
					break;
				}
			}
		}
	}
}
