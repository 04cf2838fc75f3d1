using System.Collections.Generic;
using UnityEngine;

public class TriggerGameObjects : EventBase {
	[System.Serializable]
	private enum State {
		Toggle,
		Off,
		On,
		On_Off,
		Off_On
	}

	private enum TriggerState {
		Entered,
		Exited
	}

	[SerializeField]
	private State			newState;

	[SerializeField]
	private bool			onTriggerExit;

	[SerializeField]
	private bool			invertBehaviourOnExit;
	
	[SerializeField]
	private bool			startDisabled;


	private bool			enteredTrigger; //Have we reached the goal i.e have we already triggered
	private bool			exitedTrigger; //As enteredTrigger, but for the on trigger exit behaviour
	private TriggerState	triggerState;

	[SerializeField]
	private List<GameObject> objectsToAffect = new List<GameObject>();

	[SerializeField]
	private List<MonoBehaviour> monoBehavioursToAffect = new List<MonoBehaviour>();

	[SerializeField]
	private List<Rigidbody> activationObjects = new List<Rigidbody>();


	[SerializeField]
	private bool toggleOnce = true;
	
	[SerializeField]
	private bool onTriggerEnter = true;

	void Awake()
	{
		//If there are no attached objects, then only the player can trigger the event
		if ((activationObjects.Count == 0) && (objectsToAffect.Count == 0) && GetComponent<TriggerPlayerAudioSource>() == null)
		{
			gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
		}
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		int count = objectsToAffect.Count + monoBehavioursToAffect.Count;

		if (count == 0)
		{
			if (Debug.isDebugBuild)
				Debug.LogError("TriggerGameObjects affecting zero objects: " + gameObject.name, gameObject);
		}

		// Nulls are stripped here, so the startDisabled callback below can call SetActive without
		// checking each entry.
		int removedObjects = objectsToAffect.RemoveAll(x => x == null);

		if (removedObjects > 0)
		{
			if (Debug.isDebugBuild)
				Debug.LogWarning("Removed " + removedObjects + " null referenced objects in TriggerGameObjects on object: " + gameObject.name);
		}

		for (int i = 0; i < objectsToAffect.Count; i++)
		{
			GameObject obj = objectsToAffect[i];

			if (obj == null)
				continue;

			// An object that is active itself but inactive in the hierarchy has a disabled parent,
			// so toggling it has no visible effect.
			if (obj.activeSelf && !obj.activeInHierarchy)
			{
				if (Debug.isDebugBuild) Debug.LogError("Parent object to " + obj.name + " is disabled. Toggle is impossible.", gameObject);
			}
		}

		// The objects are disabled half a second after enabling, so they exist and run briefly on
		// load before being switched off.
		DelayedExecution.AddDelayedCallback(0.5f, () => 
		{
			if (startDisabled)
			{
				foreach (GameObject go in objectsToAffect)
				{
					go.SetActive(false);
				}

				foreach (MonoBehaviour mono in monoBehavioursToAffect)
				{
					mono.enabled = false;
				}
			}
		});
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

		//Say which behaviour we are in, this is only used in certain cases, such as On_Off
		triggerState = TriggerState.Entered;

		ToggleObjects(false);
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		//If we're not only toggling once, we want to ignore the ontrigger enter/exit
		if (!toggleOnce || !onTriggerEnter || activationObjects.Count > 0)
		{
			return;
		}

		//Say which behaviour we are in, this is only used in certain cases, such as On_Off
		triggerState = TriggerState.Entered;
		
		ToggleObjects(false);
	}
	
	protected override void PlayerExitedTrigger()
	{
		if (toggleOnce || !onTriggerExit || activationObjects.Count > 0)
		{
			return;
		}

		//Say which behaviour we are in, this is only used in certain cases, such as On_Off
		triggerState = TriggerState.Exited;

		// With invertBehaviourOnExit, On and Off apply their opposite state on exit; for example
		// On turns the objects off.
		ToggleObjects(invertBehaviourOnExit);
	}
	
	protected override void PlayerExitedTriggerOnce()
	{
		if (!toggleOnce || !onTriggerExit || activationObjects.Count > 0)
		{
			return;
		}

		//Say which behaviour we are in, this is only used in certain cases, such as On_Off
		triggerState = TriggerState.Exited;

		ToggleObjects(invertBehaviourOnExit);
	}

	protected override void OtherEnteredTrigger(Collider collider)
	{
		if (!onTriggerEnter || (toggleOnce && enteredTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody)) {
			return;
		}

		enteredTrigger = true;
		triggerState = TriggerState.Entered;
		ToggleObjects();
	}
	
	protected override void OtherExitedTrigger(Collider collider)
	{
		if (!onTriggerExit || (toggleOnce && exitedTrigger) || activationObjects.Count == 0 || !activationObjects.Contains(collider.attachedRigidbody)) {
			return;
		}

		exitedTrigger = true;
		triggerState = TriggerState.Exited;
		ToggleObjects(invertBehaviourOnExit);
	}

	void ToggleObjects(bool invert = false)
	{
		bool activeState = !invert;

		for (int i = 0; i < objectsToAffect.Count; i++)
		{
			GameObject go = objectsToAffect[i];
			
			if (go == null)
				continue;

			switch (newState)
			{
				case State.Toggle:
				{
					// Toggle reads activeInHierarchy, so an object under a disabled parent is set
					// active rather than flipped.
					objectsToAffect[i].SetActive(!objectsToAffect[i].activeInHierarchy);
					break;
				}
				case State.On:
				{
					go.SetActive(activeState);
					break;
				}
				case State.Off:
				{
					go.SetActive(!activeState);
					break;
				}
				case State.On_Off:
				{
					// On_Off and Off_On for GameObjects follow triggerState, which the player and
					// activation-object handlers set.
					if (triggerState == TriggerState.Entered)
					{
						go.SetActive(true);
					}
					else if (triggerState == TriggerState.Exited)
					{
						go.SetActive(false);
					}
					break;
				}
				case State.Off_On:
				{
					if (triggerState == TriggerState.Entered)
					{
						go.SetActive(false);
					}
					else if (triggerState == TriggerState.Exited)
					{
						go.SetActive(true);
					}
					break;
				}
			}
		}

		for (int i = 0; i < monoBehavioursToAffect.Count; i++)
		{
			MonoBehaviour mb = monoBehavioursToAffect[i];

			switch (newState)
			{
				case State.Toggle:
				{
					mb.enabled = !mb.enabled;
					break;
				}
				case State.On:
				{
					mb.enabled = activeState;
					break;
				}
				case State.Off:
				{
					mb.enabled = !activeState;
					break;
				}
				case State.On_Off:
				{
					// MonoBehaviours follow the enteredTrigger and exitedTrigger flags together
					// with triggerState; the flags are set only by activation objects.
					if (enteredTrigger && triggerState == TriggerState.Entered)
					{
						mb.enabled = true;
					}
					else if (exitedTrigger && triggerState == TriggerState.Exited)
					{
						mb.enabled = false;
					}
					break;
				}
				case State.Off_On:
				{
					if (enteredTrigger && triggerState == TriggerState.Entered)
					{
						mb.enabled = false;
					}
					else if (exitedTrigger && triggerState == TriggerState.Exited)
					{
						mb.enabled = true;
					}
					break;
				}
			}
		}
	}
}
