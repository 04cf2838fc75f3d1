using System;
using System.Collections.Generic;
using UnityEngine;

public class TriggerParticleSystem : EventBase {
	[Serializable]
	private class ParticleEmitEvent
	{
		public ParticleSystem particleSystem;
		public int particlesToEmit;
	}
	
	[SerializeField]
	private bool			onTriggerExit;

	private bool			enteredTrigger; //Have we reached the goal i.e have we already triggered
	private bool			exitedTrigger; //As enteredTrigger, but for the on trigger exit behaviour

	[SerializeField]
	private List<Rigidbody> activationObjects = new List<Rigidbody>();

	[SerializeField]
	private List<ParticleEmitEvent> particleSystems = new List<ParticleEmitEvent>();
	

	[SerializeField]
	private bool			toggleOnce = true;
	
	[SerializeField]
	private bool			onTriggerEnter = true;


	protected override void OnEnable()
	{
		base.OnEnable();
		
		int count = particleSystems.Count;
		
		if (count == 0)
		{
			Debug.LogError("TriggerGameObjects affecting zero objects: " + gameObject.name, gameObject);
		}
		
		for (int i = 0; i < particleSystems.Count; i++)
		{
			ParticleEmitEvent e = particleSystems[i];

			if (e == null)
				continue;

			// Only this check skips null entries; EmitParticles reads every entry and its
			// particleSystem directly.
			if (e.particleSystem.gameObject.activeSelf && !e.particleSystem.gameObject.activeInHierarchy)
			{
				Debug.LogError("Parent object to " + e.particleSystem.name + " is disabled. Toggle is impossible.");
			}
		}
	}
	
	//This has to be inside both the player enter and exit triggers, because we may pass the trigger unknowingly, claiming that the player called the trigger when it was just a
	//game object passing by that in turn called the update
	protected override void PlayerEnteredTrigger()
	{
		//We only want this to be called on begining touch if we are not toggling only once
		if (toggleOnce || !onTriggerEnter || activationObjects.Count > 0)
		{
			return;
		}

		EmitParticles();
	}
	
	protected override void PlayerEnteredTriggerOnce()
	{
		//If we're not only toggling once, we want to ignore the ontrigger enter/exit
		if (!toggleOnce || !onTriggerEnter  || activationObjects.Count > 0)
		{
			return;
		}

		EmitParticles();
	}
	
	protected override void PlayerExitedTrigger()
	{
		if (toggleOnce || !onTriggerExit || activationObjects.Count > 0)
		{
			return;
		}

		EmitParticles();
	}
	
	protected override void PlayerExitedTriggerOnce()
	{
		if (!toggleOnce || !onTriggerExit || activationObjects.Count > 0)
		{
			return;
		}
		
		EmitParticles();
	}
	
	protected override void OtherEnteredTrigger(Collider collider)
	{
		if (!onTriggerEnter || (toggleOnce && enteredTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody)) {
			return;
		}

		enteredTrigger = true;

		EmitParticles();
	}
	
	protected override void OtherExitedTrigger(Collider collider)
	{
		if (!onTriggerExit || (toggleOnce && exitedTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody)) {
			return;
		}

		exitedTrigger = true;
		
		EmitParticles();
	}
	
	
	void EmitParticles()
	{
		for (int i = 0; i < particleSystems.Count; i++)
		{
			ParticleEmitEvent p = particleSystems[i];
			// Emits the set count immediately, whether or not the particle system is playing.
			p.particleSystem.Emit(p.particlesToEmit);
		}
	}
}
