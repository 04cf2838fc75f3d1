/*
 * Hyda variant of the AI controller. Foot events passing "left" or "right" play the matching step
 * sound and move one shared splash particle object to that ankle before playing it. It also plays
 * kill and aggro audio and, when the player is killed, turns off a scene light named HydaLight.
 * Its reset hook does nothing.
 */
using UnityEngine;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using RAIN.Perception.Sensors;
using RAIN.Navigation.Targets;

public class RAINBehaviourHyda : RAINBehaviour
{	
	[SerializeField] private PlayerAudioSource audioStepLeft;
	[SerializeField] private PlayerAudioSource audioStepRight;

	[SerializeField] private PlayerAudioSource audioHydaKill;
	[SerializeField] private PlayerAudioSource audioHydaAggro;

	[SerializeField] private GameObject hydaStepSplashParticles;
	private Transform rightLeg;
	private Transform leftLeg;

	private ParticleSystem splashParticleSystem;
	
	void Start()
	{
		// Transform.Find returns null when a path does not match the rig hierarchy.
		leftLeg = transform.Find("HydaPelvis/HydaLThigh/HydaLCalf/HydaLAnkle");
		rightLeg = transform.Find("HydaPelvis/HydaRLegThigh/HydaRLegCalf/HydaRLegAnkle");

		if(!hydaStepSplashParticles) 
		{
			// When no object is assigned in the inspector, a scene object is looked up by name.
			hydaStepSplashParticles = GameObject.Find("Hyda Step Particles");
		}

		splashParticleSystem = hydaStepSplashParticles.GetComponentInChildren<ParticleSystem>();
	}

	public void MsgPlayerHasBeenKilled()
	{
		// The catch covers a missing HydaLight object or a missing Light component, and the Kill
		// flag is cleared either way.
		try
		{
			GameObject.Find ("HydaLight").GetComponent<Light>().enabled = false;
		}
		catch(System.Exception) 
		{
			Debug.Log("Can not find HydaLight");
		}

		animator.SetBool("Kill", false);
	}

	public void OnFootDown( string foot )
	{
		// Any string other than "right" or "left" is ignored.
		if(foot == "right")
		{
			audioStepRight.PlayAll(false);
			ParticleSplash(rightLeg);
		}
		
		else if(foot == "left")
		{
			audioStepLeft.PlayAll(false);
			ParticleSplash(leftLeg);
		}
	}
	
	public void OnHydaKill()
	{
		audioHydaKill.PlayAll(false);
	}

	public void OnHydaAggro()
	{
		audioHydaAggro.PlayAll (false);
	}
	
	private bool showWarning = true;
	public void ParticleSplash(Transform t)
	{
		// The single particle object is repositioned for each step. The warning is logged only
		// once per instance.
		if (splashParticleSystem != null) {
			hydaStepSplashParticles.transform.position = t.position;
			splashParticleSystem.Play(true);	
		} else if(showWarning) {
			Debug.LogWarning("Could not find the splash particle system on RAINBehaviourHyda.", this.gameObject);
			showWarning = false;
		}
	}

	protected override void CustomVariableResetAndDespawn() { }
}
