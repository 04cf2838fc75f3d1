/*
 * Runs the earlier canister-filling stage of the level on a control panel. OnEnable sends the
 * elevator to its next floor and locks the handle. Each FixedUpdate polls the lever, whose
 * activation plays the canisters, starts the belts and swaps ambience, and the handle, whose full
 * light row turns on steam audio and resumes the canisters. Once CanistersFilledWithGas sets
 * canistersFilled and both controls are latched, a button click enables the elevator and restarts
 * the belts. The event completes when canistersFilled is set and the elevator reports it is
 * running. Progress flags live on this class rather than on ControlPanel.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level06Event_ConveyorCanister : EventBase
{
	[SerializeField] private Level06Event08_ElevatorActivationButton elevator;  
	[SerializeField] private ControlPanel controlPanel = new ControlPanel();
	[SerializeField] private ConveyorBeltController[] conveyerBelts;
	[SerializeField] private GameObject lightPreActivate;
	[SerializeField] private AmbiencePlayer ambPre;
	[SerializeField] private AmbiencePlayer ambPre2;
	[SerializeField] private AmbiencePlayer ambPost;
	[SerializeField] private AmbiencePlayer ambPost2;
	[SerializeField] private AmbiencePlayer ambPost3;
	[SerializeField] private GameObject audioSteam;
	[SerializeField] private PlayerAudioSource audioBeltStop;
	[SerializeField] private PlayerAudioSource audioBeltStart;
	[SerializeField] private Animation canisters;

	#region Private Variables
	PlayerRaycaster raycaster;
	/// <summary>
	/// Latched by ActivateHandle; FixedUpdate skips HandleControl once it is true.
	/// </summary>
	bool handleActivated;
	bool leverActivated;
	/// <summary>
	/// Set only by the public CanistersFilledWithGas callback, and required both for the button and
	/// for completion.
	/// </summary>
	bool canistersFilled;
	int prevActiveAmount;
	#endregion
	
	[System.Serializable]
	class ControlPanel
	{
		public Rigidbody button;
		public RotationalLever handle;
		public RotationalLever lever;
		public GameObject leverLight;
		public PlayerAudioSource handleLightAudio;
		public List<GameObject> handleLights = new List<GameObject>();
	}
	
	
	protected override void OnEnable()
	{
		base.OnEnable();
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
		elevator.GotoNextFloor();
		controlPanel.handle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
	}
	
	void FixedUpdate()
	{
		if (EventCompleted)
			return;

		// The click is polled every physics tick but only counts when canistersFilled,
		// leverActivated and handleActivated are all true.
		if (canistersFilled && leverActivated && handleActivated && raycaster.TryClickObject(controlPanel.button))
			ActivateButton();
					
		
		LeverControl();
		HandleControl();

		// This check runs every tick until completion, independently of the button branch above.
		if (canistersFilled && elevator.isElevatorRunning)
			SendCanistersToFloor2 ();

	}	
	
	void LeverControl() 
	{
		if (leverActivated)
			return;

		if (controlPanel.lever.Ratio >= 0.90f)
			ActivateLever();	
		else
			controlPanel.leverLight.SetActive(false);
	
	}
	
	void HandleControl()
	{
		if (handleActivated)
			return;
		
		int activeAmount = 0;
		//Immediate cast instead of Lerp for faster enabling
		float activeRatio = controlPanel.handle.Ratio + 1;	//The "+ 1" is because the ratio is [-1 to 1] and we want [0 to 2]
		
		// Example with 5 lights: each covers 2/5 = 0.4, giving thresholds 0.3, 0.7, 1.1, 1.5 and
		// 1.9. A handle Ratio of 0.2 gives 1.2, which lights three lights.
		float lightRatio = 2.0f / controlPanel.handleLights.Count;
		//Loop over all lights and determine how many should be active
		for (int n = 0; n < controlPanel.handleLights.Count; n++)
		{
			//If the active ratio has reached the light ratio then it should be activated
			if((lightRatio * (n + 1)) - 0.1f <= activeRatio)
			{
				controlPanel.handleLights[n].SetActive(true);
				activeAmount++;
			}	
			else
				controlPanel.handleLights[n].SetActive(false);
		}
		
		//The following line is used when the handle has to be pushed to a certain point
		if (activeAmount == controlPanel.handleLights.Count)
			ActivateHandle();	
		
		//If a light has been deactivated then we play the lightAudio
		if (prevActiveAmount < activeAmount)
		{
		}
		else if (prevActiveAmount > activeAmount)
		{
			AudioManager.CheckAndPlay(controlPanel.handleLightAudio);
		}
		
		prevActiveAmount = activeAmount;
		activeAmount = 0;
	} 
	
	void ActivateLever()
	{
		leverActivated = true;
		
		//Freeze the lever
		controlPanel.lever.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		
		// Play starts the canister clip, and the later speed changes only pause and resume that
		// playing state.
		canisters.Play();

		controlPanel.leverLight.SetActive(true);

		ActivateMachineryAudio();
		StartConveyorBelts();
		lightPreActivate.SetActive (false);
		Level06Event01_WarningLight.InitiateBatch (1);
	}
	
	void ActivateHandle()
	{
		handleActivated = true;
		controlPanel.handle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

		audioSteam.SetActive (true);
		StartCanisterAnimaion();
	}
	
	void ActivateButton()
	{
		controlPanel.button.GetComponent<Renderer>().material.color = Color.green;

		PlayerAudioSource audioSource = controlPanel.button.GetComponent<PlayerAudioSource>();

		// CheckAndPlay reports failure through its return value, which is what triggers the
		// missing-source error.
		if (!AudioManager.CheckAndPlay(audioSource))
			Debug.LogError("Button is missing PlayerAudioSource", gameObject);

		elevator.EnableElevator();
		StartConveyorBelts();
		
		StartCanisterAnimaion();
	}

	void SendCanistersToFloor2()
	{
		EventCompleted = true;
		StartCanisterAnimaion();
	}
	
	void StartConveyorBelts()
	{
		// The ambience swaps and start sound are inside the loop, so they run once per belt.
		foreach (ConveyorBeltController belt in conveyerBelts)
		{
			//Tell belt to move
			belt.IsRunning = true;
			ambPost.Activate ();
			ambPost2.Activate ();
			Debug.Log ("Conveyerbelts is running");
			ambPre2.Deactivate();

			audioBeltStart.PlayAll();
		}
	}

	void StopConveyorBelts()
	{
		foreach (ConveyorBeltController belt in conveyerBelts)
		{
			//Tell belt to stop
			belt.IsRunning = false;
		
			ambPost.Deactivate ();
			ambPre2.Activate ();
			Debug.Log ("Conveyerbelts is stopping");
			ambPost2.Deactivate ();
			audioBeltStop.PlayAll();
		}
	}

	void ActivateMachineryAudio()
	{
		ambPre.Deactivate ();
		ambPost3.Activate ();
	}
	
	void ElevatorStarted()
	{
		StartCanisterAnimaion();
	}
	
	public void CanistersArrivedAtPipes()
	{	
		StopConveyorBelts();
		StopCanisterAnimation();
		Debug.Log ("CanistersArrivedAtPipes");
		ambPost2.Deactivate ();
		// Clearing every constraint releases the handle that OnEnable locked, allowing it to be
		// worked after the canisters reach the pipes.
		controlPanel.handle.GetComponent<Rigidbody>().constraints = (RigidbodyConstraints)0;
	}	
	
	public void CanistersFilledWithGas()
	{
		StopCanisterAnimation();
		Debug.Log ("CanistersFilledWithGas");
		// Stopping the animation before setting the flag leaves the canisters paused until the
		// button or the handle resumes them.
		canistersFilled = true;
	}	
	
	public void CanistersArrivedAtElevator()
	{
		StopCanisterAnimation();
		StopConveyorBelts();
	}
	
	void StartCanisterAnimaion()
	{
		Debug.Log ("StartCanisterAnimaion");
		canisters[canisters.clip.name].speed = 1;
	}
	
	void StopCanisterAnimation()
	{
		Debug.Log ("StopCanisterAnimation");
		canisters[canisters.clip.name].speed = 0;
	}
}
