/*
 * Starts, stops or fades a list of PlayerAudioSource components when the player, or one of the
 * listed triggerObjects, enters or leaves this trigger. Player events go through
 * PlayerActivateSounds, which ignores the player when triggerObjects is set but lacks the player's
 * body; other colliders go through Exists. Both end in ActivateSounds, which resolves state per
 * source and then plays, stops or fades it. repeatTrigger decides whether the repeating or the
 * Once handlers respond, and triggeredEnter and triggeredExit stop a non-repeating trigger from
 * firing twice.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Obvaria/Triggers/PlayerAudioSource Trigger")]
public class TriggerPlayerAudioSource : EventBase {
	[SerializeField]
	private bool				repeatTrigger;
	
	public bool fade;
	public float fadeTime;
	public float fadeToVolume;

	[SerializeField]
	private bool				onTriggerExit;
	

	private bool				triggeredEnter;
	private bool				triggeredExit;

	[SerializeField]
	private State				state = State.On;
	
	[SerializeField]
	private List<Rigidbody>		triggerObjects = new List<Rigidbody>();
	
	[SerializeField]
	private List<PlayerAudioSource> sources = new List<PlayerAudioSource>();
		
	private List<AmbiencePlayer> ambienceSources = new List<AmbiencePlayer>();
	
	enum State {
		Toggle,
		Off,
		On
	}
	
	[SerializeField]
	private bool			test;
	
	[SerializeField]
	private bool			onTriggerEnter = true;

	public void Awake()
	{
		//We only want the break to happen when no other object is on this event, and there aren't any other behaviours active
		if (GetComponent<TriggerGameObjects>() == null && GetComponent<BetterTrigger>() == null)
		{
			gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
		}
	}

	public void Start()
	{
		// With both directions switched off the trigger would never respond, so entry is turned
		// back on.
		if (!onTriggerEnter && !onTriggerExit)
		{
			onTriggerEnter = true;
		}
	}

	protected override void PlayerEnteredTriggerOnce(){
		if (repeatTrigger || triggeredEnter || !onTriggerEnter) {
			return;
		}

		if (test) print("Entered once");

		triggeredEnter = true;
		
		PlayerActivateSounds ();
	}
	
	protected override void PlayerEnteredTrigger(){
		if (!repeatTrigger || !onTriggerEnter) {
			return;
		}	

		if (test) print("Entered repeat trigger is it the player " + IsPlayerInTrigger);

		triggeredEnter = true;

		PlayerActivateSounds ();
	}

	protected override void OtherEnteredTrigger(Collider collider)
	{
		if (triggerObjects.Count == 0 || (!repeatTrigger && triggeredEnter) || !onTriggerEnter)
		{
			return;
		}

		if (!Exists(collider))
			return;

		triggeredEnter = true;
		
		ActivateSounds ();
	}

	protected override void PlayerExitedTriggerOnce() {
		if (repeatTrigger || triggeredExit || !onTriggerExit) {
			return;
		}

		triggeredExit = true;
		
		PlayerActivateSounds ();
	}
	
	protected override void PlayerExitedTrigger(){
		if (!repeatTrigger || !onTriggerExit) {
			return;
		}

		triggeredExit = true;

		PlayerActivateSounds ();
	}

	protected override void OtherExitedTrigger(Collider collider)
	{
		if (triggerObjects.Count == 0 || (!repeatTrigger && triggeredExit) || !onTriggerExit)
		{
			return;
		}

		if (!Exists(collider))
			return;

		triggeredExit = true;
		
		ActivateSounds ();
	}

	bool Exists(Collider collider)
	{
		if (collider == null)
			return false;

		foreach (Rigidbody o in triggerObjects)
		{
			// A null entry is treated as a match, so it accepts any collider; otherwise only a
			// collider whose attached Rigidbody is listed matches.
			if (o != null && o != collider.attachedRigidbody)
				continue;

			return true;
		}

		return false;
	}

	void ActivateAmbience()
	{
		if (ambienceSources == null || ambienceSources.Count <= 0)
			return;

		if (fadeToVolume > 1)
			fadeToVolume = 1;
		else if (fadeToVolume < 0)
			fadeToVolume = 0;
		
		foreach (AmbiencePlayer ambience in ambienceSources)
		{
			ambience.volume = fadeToVolume;
		}
	}

	void PlayerActivateSounds()
	{
		if (triggerObjects.Count > 0 && !triggerObjects.Contains(this.player))
		{
			return;
		}

		ActivateSounds ();
	}

	void ActivateSounds()
	{
		if (sources == null || sources.Count <= 0)
			return;

		// Clamps the target into 0 to 1 and stores it back in the field, e.g. 1.4 becomes 1.
		if (fadeToVolume > 1)
			fadeToVolume = 1;
		else if (fadeToVolume < 0)
			fadeToVolume = 0;

		foreach (PlayerAudioSource source in sources)
		{
			if (source == null)
			{
				Debug.LogError("Tried to play a null PlayerAudioSource in " + gameObject.name);
				continue;
			}

			// A source already in the requested state is skipped: On while something plays, Off
			// while silent. Toggle never matches that check and is instead resolved to the
			// opposite of the source's current state, e.g. a playing source becomes Off.
			State newState = state;

			//Skip past the state if we want to activate it, but it is already activated e.g the sound is already playing
			if (newState == (source.AreAnyonePlaying() ? State.On : State.Off))
			{
				continue;
			}

			//If the state is toggles
			if (newState == State.Toggle)
				newState = source.AreAnyonePlaying() ? State.Off : State.On;

			if (!fade)
			{
				if (newState == State.On)
				{
					//Play all the sources
					source.NewRandomizedClipAndPlay(false);
				}
				else
				{
					source.StopAll(false);
				}
			}
			else
			{
				if (newState == State.On)
				{
					if (!source.AreAnyonePlaying())
					{
						// From silence, fades every clip up to fadeToVolume over fadeTime.
						source.FadeUpAll(fadeTime, fadeToVolume);
					}
					else if (source.GetAverageVolume() > fadeToVolume)
					{
						source.FadeDownAll(fadeTime, fadeToVolume, fadeToVolume <= 0);
					}
					else if (source.GetAverageVolume() < fadeToVolume)
					{
						source.FadeUpAll(fadeTime, fadeToVolume);
					}
					else
					{
						source.PlayAll();
					}
				}
				else
				{
					// Turning off with fade: audible sources fade to 0 over fadeTime; sources with
					// an average volume of 0 are stopped outright.
					if (source.GetAverageVolume() > 0)
					{
						source.FadeDownAll(fadeTime, 0, true);
					}
					else
					{
						source.StopAll();
					}
				}
			}
		}
	}
}
