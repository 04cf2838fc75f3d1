/*
 * Runs a control-panel puzzle that starts the level's machinery. Each physics tick, FixedUpdate
 * polls a lever and a handle (RotationalLever ratios). The lever locks at 0.9 or more, which
 * resumes the canister animation, belt ambience and a warning-light batch. The handle locks once
 * its row of lights is fully lit, which sets canistersEmpty and runs timed machine audio. When all
 * three flags are set, a raycast click on the panel button calls StartMachinery, which marks the
 * event completed and stops all polling. Outside callers use the public Canisters* methods to
 * pause the canisters and belts, and CanistersArrivedAtPipe also releases the handle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level06Event_Condenser : EventBase
{
	[SerializeField] private Animation crane;
	[SerializeField] private GameObject[] gameObjectsToEnableOnComplete;
	[SerializeField] private GameObject preSolvedLights;
	[SerializeField] private Level06Event08_ElevatorActivationButton elevator;
	[SerializeField] private Rigidbody controlPanelButton;
	[SerializeField] private ControlPanel controlPanel = new ControlPanel();
	[SerializeField] private List<Level06_Piston> pistons = new List<Level06_Piston>();
	[SerializeField] private List<ConveyorBeltController> conveyorBelts = new List<ConveyorBeltController>();
	[SerializeField] private Animation canisters;
	[SerializeField] PlayerAudioSource audioStart;
	[SerializeField] PlayerAudioSource audioMachine;
	[SerializeField] PlayerAudioSource audioStop;
	[SerializeField] AmbiencePlayer audioBelt;
	[SerializeField] PlayerAudioSource audioBeltStop;
	[SerializeField] PlayerAudioSource audioBeltStart;
	[SerializeField] PlayerAudioSource audioCanisterClunk1;
	[SerializeField] PlayerAudioSource audioCanisterClunk2;

	#region Private Variables
	PlayerRaycaster raycaster;
	/// <summary>
	/// Gates the button click. It is set both by ActivateHandle and by the public CanistersEmpty
	/// callback.
	/// </summary>
	bool canistersEmpty;
	/// <summary>
	/// Number of handle lights that were lit on the previous tick, compared against the current
	/// count to detect lights going out.
	/// </summary>
	int prevActiveAmount; 
	#endregion

	/// <summary>
	/// Holds the panel's scene references together with the two progress flags. The flags are
	/// hidden from the inspector because they are only ever set at runtime.
	/// </summary>
	[System.Serializable]
	class ControlPanel
	{
		public Rigidbody button;
		public RotationalLever handle;
		public RotationalLever lever;
		public GameObject leverLight;
		public PlayerAudioSource handleLightAudio;
		[HideInInspector] public bool handleActivated;
		[HideInInspector] public bool leverActivated;
		public List<GameObject> handleLights = new List<GameObject>();
	}

	
	protected override void OnEnable()
	{
		base.OnEnable();
		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();

		// The handle starts rotation-locked and is only released by CanistersArrivedAtPipe, so it
		// can't be worked before the canisters reach the pipe.
		controlPanel.handle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
	}
	
	void FixedUpdate()
	{
		if (EventCompleted)
			return;

		// The button is checked before the lever and handle polls, so the click only counts once
		// both are already locked and canistersEmpty is set.
		if (canistersEmpty && controlPanel.leverActivated && controlPanel.handleActivated && raycaster.TryClickObject(controlPanel.button))
			StartMachinery();


		LeverControl();
		HandleControl();

	}	

	void LeverControl() 
	{
		if (controlPanel.leverActivated)
			return;

		// Below 0.9 the lever light is forced off every tick, so it only stays lit after
		// ActivateLever has latched the lever.
		if (controlPanel.lever.Ratio >= 0.90f)
			ActivateLever();	
		else
			controlPanel.leverLight.SetActive(false);

	}

	void HandleControl()
	{
		if (controlPanel.handleActivated)
			return;
		
		int activeAmount = 0;
		//Immediate cast instead of Lerp for faster enabling
		float activeRatio = controlPanel.handle.Ratio + 1;	//The "+ 1" is because the ratio is [-1 to 1] and we want [0 to 2]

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
		//Freeze the lever
		controlPanel.lever.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
		
		controlPanel.leverLight.SetActive(true);
		controlPanel.leverActivated = true;

		audioBelt.Activate();

		// Sets the clip speed back to 1 so the canister animation resumes from where it was paused
		// rather than restarting.
		StartCanisterAnimaion();

		audioCanisterClunk1.PlayAll();
		audioCanisterClunk2.PlayAll();

		preSolvedLights.SetActive (false);
		Level06Event01_WarningLight.InitiateBatch (2);

	}

	void ActivateHandle()
	{
		controlPanel.handleActivated = true;
		canistersEmpty = true;

		audioMachine.FadeUpAll (3.0f);
		audioStart.PlayAll();
		// Both callbacks fire 6 seconds after activation, independent of FixedUpdate, so the
		// machine sound runs a fixed burst even though it faded up over 3 seconds.
		DelayedExecution.AddDelayedCallback (6.0f, () => { audioStop.PlayAll() ; } );
		DelayedExecution.AddDelayedCallback (6.0f, () => { audioMachine.FadeDownAll (0.5f); } );
	

		//Freeze the handle
		controlPanel.handle.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

	}

	void StartMachinery()
	{
		// Set first so the next FixedUpdate returns immediately and the button can't start the
		// machinery twice.
		EventCompleted = true;
		controlPanel.button.GetComponent<Renderer>().material.color = Color.green;
		StartPistons();
		crane.Play();
		StartConveyorBelts();
		elevator.EnableElevator();

		StartCanisterAnimaion();



		foreach (GameObject go in gameObjectsToEnableOnComplete)
			go.SetActive(true);
	}

	void StartPistons()
	{
		foreach (Level06_Piston p in pistons)
			p.StartPiston();
	}
	
	void StopPistons()
	{
		foreach (Level06_Piston p in pistons)
			p.ResetPiston();
	}

	void StartConveyorBelts()
	{
		foreach (ConveyorBeltController belt in conveyorBelts)
		{
			//set belt speed
			belt.Speed = -1.0f;

			//Tell the belt to move
			belt.IsRunning = true;

			audioBeltStart.PlayAll();
	
		}
	}
	
	void StopConveyorBelts()
	{
		foreach (ConveyorBeltController belt in conveyorBelts)
		{
			//Tell belt to stop
			belt.IsRunning = false;
			// The belt ambience and stop sound are triggered once per belt in the list, not once
			// overall.
			audioBelt.Deactivate();

			audioBeltStop.PlayAll();
		}
	}

	public void CanistersArrivedOnFloor2()
	{
		StopCanisterAnimation();
		StopConveyorBelts();
	}
	
	public void CanistersArrivedAtPipe()
	{
		//Unfreeze the handle
		controlPanel.handle.GetComponent<Rigidbody>().constraints = (RigidbodyConstraints)0;

		StopCanisterAnimation();
		StopConveyorBelts();
	}
	
	public void CanistersEmpty()
	{
		canistersEmpty = true;
	}

	void StartCanisterAnimaion()
	{
		canisters[canisters.clip.name].speed = 1;
	}
	
	void StopCanisterAnimation()
	{
		// Speed 0 freezes the animation state at its current frame, which StartCanisterAnimaion
		// later resumes.
		canisters[canisters.clip.name].speed = 0;
	}
}
