/*
 * Turns soft shadows on or off for a list of lights as the player enters or leaves this trigger,
 * or keeps them on only while the player is inside. The enter and exit handlers check triggerOnce,
 * triggerOnEnter and triggerOnExit, and every path that acts ends in ToggleShadows, which applies
 * newShadowState to each light. OnEnable first adds any Light on this object to the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerEnableShadows : EventBase {
	enum ShadowState {
		Disabled,
		Enabled,
		Toggle,
		EnabledWhenPlayerIsInsideTrigger
	}

	[SerializeField]
	private ShadowState newShadowState;

	[SerializeField]
	private bool triggerOnExit;

	/// <summary>
	/// Set by the first ToggleShadows call, so Update applies the inside-trigger mode once, on the
	/// first frame unless an enter or exit came first, and then leaves it to those handlers.
	/// </summary>
	bool triggered;

	[SerializeField]
	private List<Light> lightsToAffect = new List<Light>();
	[SerializeField]
	private bool triggerOnce = true;
	[SerializeField]
	private bool triggerOnEnter = true;

	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();

		// Checked before InitializeLights, so a Light on this object alone does not silence the
		// warning.
		if (lightsToAffect.Count == 0)
		{
			Debug.LogWarning("TriggerEnableLights is affecting 0 lights!", gameObject);
		}

		InitializeLights();
	}

	void Update()
	{
		if (newShadowState == ShadowState.EnabledWhenPlayerIsInsideTrigger && !triggered)
		{
			ToggleShadows();
		}
	}

	protected override void PlayerEnteredTrigger()
	{
		if (newShadowState == ShadowState.EnabledWhenPlayerIsInsideTrigger)
		{
			ToggleShadows();
			return;
		}

		if (triggerOnce || !triggerOnEnter)
		{
			return;
		}

		ToggleShadows();
	}
	
	protected override void PlayerExitedTrigger()
	{
		if (newShadowState == ShadowState.EnabledWhenPlayerIsInsideTrigger)
		{
			ToggleShadows();
			return;
		}

		if (triggerOnce || !triggerOnExit)
		{
			return;
		}

		ToggleShadows();
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		if (!triggerOnce || !triggerOnEnter)
		{
			return;
		}

		ToggleShadows();
	}

	protected override void PlayerExitedTriggerOnce()
	{
		if (!triggerOnce || !triggerOnExit)
		{
			return;
		}
		
		ToggleShadows();
	}

	void ToggleShadows()
	{
		triggered = true;

		for (int i = 0; i < lightsToAffect.Count; i++)
		{
			if (lightsToAffect[i] == null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.LogWarning("Missing reference to light!", gameObject);
				}
				continue;
			}

			switch (newShadowState)
			{
				case ShadowState.EnabledWhenPlayerIsInsideTrigger:
				{
					// Reads IsPlayerInTrigger at call time: inside gives Soft, outside gives None.
					lightsToAffect[i].shadows = IsPlayerInTrigger ? LightShadows.Soft : LightShadows.None;
					break;
				}
				case ShadowState.Toggle:
				{
					// Only Soft and None swap; a light with Hard shadows keeps them.
					switch (lightsToAffect[i].shadows)
					{
						case LightShadows.Soft:
						{
							lightsToAffect[i].shadows = LightShadows.None;
							break;
						}
						case LightShadows.None:
						{
							lightsToAffect[i].shadows = LightShadows.Soft;
							break;
						}
					}
					break;
				}
				case ShadowState.Enabled:
				{
					lightsToAffect[i].shadows = LightShadows.Soft;
					break;
				}
				case ShadowState.Disabled:
				{
					lightsToAffect[i].shadows = LightShadows.None;
					break;
				}
			}
		}
	}

	void InitializeLights()
	{
		if (GetComponent<Light>() && !lightsToAffect.Contains(GetComponent<Light>()))
		{
			lightsToAffect.Add(GetComponent<Light>());
		}
	}
}
