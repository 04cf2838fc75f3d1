/*
 * Trigger that, on the player's first entry, becomes the static active checkpoint and runs
 * RunInstant on a BaseEventReset on the same object. PrepareAreas activates one trigger's area, or
 * every area when none is set.
 */
using UnityEngine;

public class Checkpoint : EventBase
{
	public static Checkpoint activeCheckpoint;

	[HideInInspector]
	public BaseEventReset resetComponent;

	public TriggerSetActiveAreas triggerToActivate;

	protected override void PlayerEnteredTriggerOnce()
	{
		this.ActivateTrigger();
	}

	private void ActivateTrigger()
	{
		Debug.Log("Triggered Checkpoint " + base.gameObject.name);
		Checkpoint.activeCheckpoint = this;
		// Looked up only at activation, so the field stays null until the checkpoint fires.
		this.resetComponent = base.gameObject.GetComponent<BaseEventReset>();
		if (this.resetComponent != null)
		{
			this.resetComponent.RunInstant();
		}
		else
		{
			Debug.LogWarning("No Event reset was attached! Checkpoint: " + base.gameObject.name, base.gameObject);
		}
	}

	public void PrepareAreas()
	{
		if (Singleton<AreaObjectsManager>.Instance == null)
		{
			return;
		}
		if (this.triggerToActivate == null)
		{
			Singleton<AreaObjectsManager>.Instance.ActivateAll();
			return;
		}
		this.triggerToActivate.InvokeArea(true);
	}
}
