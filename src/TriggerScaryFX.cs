using System.Collections.Generic;
using UnityEngine;

public class TriggerScaryFX : EventBase
{
	[SerializeField]
	private ScaryFXDistortAndOverlay.DistortionType		distortionType;
	
	[SerializeField]
	private float										newStateSwitchDuration;
	
	[SerializeField]
	private bool										additionalFX;
	
	[SerializeField]
	private float 										desaturationAmount;
	
	[SerializeField]
	private float 										noiseAmount;
	
	[SerializeField]
	private PlayerAudioSource							audioToPlay;


	[SerializeField]
	private bool										onTriggerExit;

	
	[System.Serializable]
	enum State {
		Off = 1,
		On = 2,
	}

	private bool										enteredTrigger; //Have we reached the goal i.e have we already triggered
	private bool										exitedTrigger; //As enteredTrigger, but for the on trigger exit behaviour
	
	[SerializeField]
	private List<Rigidbody>								activationObjects = new List<Rigidbody>();

	[SerializeField]
	private State										newState = State.On;
	

	[SerializeField]
	private bool										toggleOnce = true;
	
	[SerializeField]
	private bool										onTriggerEnter = true;


	//This has to be inside both the player enter and exit triggers, because we may pass the trigger unknowingly, claiming that the player called the trigger when it was just a
	//game object passing by that in turn called the update
	protected override void PlayerEnteredTrigger()
	{
		//We only want this to be called on begining touch if we are not toggling only once
		if (toggleOnce || !onTriggerEnter || activationObjects.Count > 0)
		{
			return;
		}

		ApplyScaryFx();
	}
	
	protected override void PlayerEnteredTriggerOnce()
	{
		//If we're not only toggling once, we want to ignore the ontrigger enter/exit
		if (!toggleOnce || !onTriggerEnter  || activationObjects.Count > 0)
		{
			return;
		}

		ApplyScaryFx();
	}
	
	protected override void PlayerExitedTrigger()
	{
		if (toggleOnce || !onTriggerExit || activationObjects.Count > 0)
		{
			return;
		}

		ApplyScaryFx();
	}
	
	protected override void PlayerExitedTriggerOnce()
	{
		if (!toggleOnce || !onTriggerExit || activationObjects.Count > 0)
		{
			return;
		}

		ApplyScaryFx();
	}
	
	protected override void OtherEnteredTrigger(Collider collider)
	{
		if (!onTriggerEnter || (toggleOnce && enteredTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody)) {
			return;
		}

		enteredTrigger = true;
		ApplyScaryFx();
	}
	
	protected override void OtherExitedTrigger(Collider collider)
	{
		// Exit and entry keep separate once-flags, so with toggleOnce one object may fire once
		// going in and once coming out.
		if (!onTriggerExit || (toggleOnce && exitedTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody)) {
			return;
		}

		exitedTrigger = true;
		ApplyScaryFx();
	}
	
	void ApplyScaryFx()
	{
		if (audioToPlay != null)
		{
			// The sound is moved onto this trigger before it plays, so it is heard from the
			// trigger's position.
			audioToPlay.transform.position = transform.position;
			audioToPlay.PlayAll();
		}

		switch (newState)
		{
			case State.On:
			{
				AssetManager.CameraBehaviour.ScaryFx(distortionType, newStateSwitchDuration, additionalFX, desaturationAmount, noiseAmount);
				break;
			}
			case State.Off:
			{
				AssetManager.CameraBehaviour.DisableScaryFx(newStateSwitchDuration);
				break;
			}
		}
	}
}
