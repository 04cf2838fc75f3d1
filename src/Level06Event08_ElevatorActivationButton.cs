/*
 * Runs an elevator cabin between floor transforms. The player drags a lever with the mouse, and
 * once its force point swings below the lever body and lines up with it, the door slides shut and
 * the cabin heads for the next floor. The cabin moves in FixedUpdate through MovePosition until
 * its height equals the target floor's. Then the lights, door, lever colour and audio switch to
 * the stopped state. After a trip the lever stays disabled until EnableElevator runs, and camera
 * movement locked during the drag is released on a later left-mouse release.
 */
using UnityEngine;

public class Level06Event08_ElevatorActivationButton : EventBase
{
	[SerializeField] public bool debugActivateElevator = false;
	[SerializeField] private Animation elevatorAnimation;
	[SerializeField] private Rigidbody door;
	[SerializeField] private Rigidbody lever;
	[SerializeField] private Transform leverForcePos;
	[SerializeField] private HandleAxis leverRotationAxis;
	[SerializeField] private Light elevatorLight;
	[SerializeField] private Renderer lightBulbMaterial;
	[SerializeField] private Transform[] floors;
	/// <summary>
	/// The trip target. A next-floor trip adds one, so floors must have an entry at the new index.
	/// </summary>
	[SerializeField] private int currentFloorIndex = 0;
	[SerializeField] private bool isElevatorWorking = true;
	[SerializeField] private float waitForDoorToClose = 0.4f;
	/// <summary>
	/// Maximum distance moved per physics step. At 50 steps per second, 0.01 gives 0.5 units per
	/// second.
	/// </summary>
	[SerializeField] private float elevatorSpeed = 0.01f;
	[SerializeField] private AmbiencePlayer audioEngineRun;
	[SerializeField] private AmbiencePlayer audioEngineReady;
	[SerializeField] private PlayerAudioSource audioBellReady;
	[SerializeField] private PlayerAudioSource audioPoleActivate;
	[SerializeField] private PlayerAudioSource audioFloorReached;
	[SerializeField] private Rigidbody controlPanelButton;
	[SerializeField] private GameObject elevatorLightOn;
	[SerializeField] private GameObject elevatorLightOff;

	private PlayerRaycaster raycaster;
	public bool isElevatorRunning = false;
	private bool cameraNeedsUnlocking = false;

	void Start()
	{
		// Resets the inspector flag so a value saved in the scene doesn't call EnableElevator on
		// load.
		debugActivateElevator = false;

		raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
	}

	void Update()
	{
		// The unlock waits for the button release, so camera movement isn't restored while the
		// lever is still being dragged.
		if (cameraNeedsUnlocking && InputHandler.IsActionReleased(KeybindingsMapper.Action.LeftMouse))
		{
			CustomAnimation.EnableCameraMovement();
			cameraNeedsUnlocking = false;
		}
	}

	void FixedUpdate()
	{
		if (isElevatorRunning == true)
		{
			// Stops only on an exact y match. MoveTowards returns the target itself once the cabin
			// is within elevatorSpeed of it, and it moves on all three axes toward the floor
			// position.
			if(GetComponent<Rigidbody>().position.y != floors[currentFloorIndex].position.y)
			{
				GetComponent<Rigidbody>().MovePosition(Vector3.MoveTowards(GetComponent<Rigidbody>().position, floors[currentFloorIndex].position, elevatorSpeed));
				AssetManager.CameraBehaviour.CameraShakeAngular(2, 0.1f);
			}
			else
			{
				// On arrival, the Drawer tag removed for the trip goes back on the door and the
				// stop feedback plays. isElevatorWorking stays false, so the lever stays inactive
				// until EnableElevator.
				isElevatorRunning = false;
				elevatorLight.enabled = false;
				lightBulbMaterial.materials[0].color = Color.black;
				door.GetComponent<MultiTag>().AddTag(Tag.Drawer);
				lever.GetComponent<Renderer>().material.color = Color.red;
				door.GetComponent<Rigidbody>().isKinematic = true;
				elevatorAnimation.Play("Stopped");		
				SwitchOffLight();
				AssetManager.CameraBehaviour.CameraShakeAngular(3, 0.5f);
				audioEngineRun.Deactivate();

				AudioManager.CheckAndPlay(audioFloorReached);
			}
		}
		else
		{
			// Inspector hook: setting the flag while idle re-enables the elevator once on the next
			// physics step.
			if(debugActivateElevator == true)
			{
				debugActivateElevator = false;
				EnableElevator();
			}
		}

		// Both early exits request a camera unlock, which Update applies on the next left-mouse
		// release.
		if(door == null)                         { cameraNeedsUnlocking = true; return; }
		if(raycaster.HasHit == false)            { cameraNeedsUnlocking = true; return; }
		
		// TryHoldObject is called only when the elevator is idle and enabled, because && stops at
		// the first false term.
		if(!isElevatorRunning 
		   && isElevatorWorking
		   && raycaster.TryHoldObject(lever))
		{
			RotateLever();
		}
	}

	private void SwitchOnLight()
	{
		elevatorLightOn.GetComponentInChildren<Light>().enabled = true;
		elevatorLightOn.GetComponentInChildren<Renderer>().materials[0].SetFloat("_Multiplier", 2.0f);

		elevatorLightOff.GetComponentInChildren<Light>().enabled = false;
		elevatorLightOff.GetComponentInChildren<Renderer>().materials[0].SetFloat("_Multiplier", 0.0f);
	}

	private void SwitchOffLight()
	{
		elevatorLightOn.GetComponentInChildren<Light>().enabled = false;
		elevatorLightOn.GetComponentInChildren<Renderer>().materials[0].SetFloat("_Multiplier", 0.0f);

		elevatorLightOff.GetComponentInChildren<Light>().enabled = true;
		elevatorLightOff.GetComponentInChildren<Renderer>().materials[0].SetFloat("_Multiplier", 2.0f);
	}

	private void RotateLever()
	{
		CustomAnimation.DisableCameraMovement();
		AssetManager.CameraBehaviour.LookAtTarget( leverForcePos, 0.1f, 0.8f);
		Vector2 v = InputHandler.AverageMouseDelta;

		if(leverRotationAxis == HandleAxis.X)
		{
			// Turns the averaged mouse delta into a force at the handle point. Horizontal motion
			// pushes along -x, and vertical motion along y.
			lever.AddForceAtPosition(new Vector3(-v.x, v.y, 0), leverForcePos.position);

			// Fires when the handle point is below the lever's origin and within 0.05 units of it
			// on x. Clearing isElevatorWorking first stops later steps from dragging or triggering
			// again.
			if(leverForcePos.position.y < lever.transform.position.y)
			{		
				if(Obvaria.MathUtils.ApproximatelyEqual(leverForcePos.position.x, lever.position.x, 0.05f))
				{
					isElevatorWorking = false;
					GotoNextFloor();
				}
			}
		}
		else if(leverRotationAxis == HandleAxis.Z)
		{
			// Same drag and trigger test for a lever set up on the Z axis, with z taking the place
			// of x.
			lever.AddForceAtPosition(new Vector3(0, v.y, -v.x), leverForcePos.position);

			if(leverForcePos.position.y < lever.transform.position.y)
			{		
				if(Obvaria.MathUtils.ApproximatelyEqual(leverForcePos.position.z, lever.position.z, 0.05f))
				{
					isElevatorWorking = false;
					GotoNextFloor();
				}
			}
		}
	}

	enum HandleAxis { X, Z }

	/// <summary>
	/// GotoTopFloor targets index 0 and GotoBottomFloor the last index of floors. All four Goto
	/// methods then run the same door-closing sequence.
	/// </summary>
	public void GotoTopFloor()
	{
		currentFloorIndex = 0;
		StartCoroutine( CoroutineCloseElevatorDoor() );
	}

	public void GotoBottomFloor()
	{
		currentFloorIndex = floors.Length - 1;
		StartCoroutine( CoroutineCloseElevatorDoor() );
	}

	public void GotoNextFloor()
	{
		currentFloorIndex++;
		StartCoroutine( CoroutineCloseElevatorDoor() );
	}

	public void GotoFloor( int floorIndex )
	{
		currentFloorIndex = floorIndex;
		StartCoroutine( CoroutineCloseElevatorDoor() );
	}

	/// <summary>
	/// Closes the door over waitForDoorToClose seconds and waits one second more. It then starts
	/// the trip: the door turns kinematic and loses its Drawer tag, engine audio switches, and the
	/// lights come on. Setting isElevatorRunning hands movement to FixedUpdate.
	/// </summary>
	System.Collections.IEnumerator CoroutineCloseElevatorDoor()
	{
		lever.GetComponent<Renderer>().material.color = Color.red;
		// Moves the door to local x = 0 relative to its parent.
		iTween.MoveTo(door.gameObject, iTween.Hash("islocal", true, "x", 0f, "time", waitForDoorToClose ) );

		yield return new WaitForSeconds( waitForDoorToClose + 1f );

		// Set here as well, so trips started through the public Goto methods also disable the
		// lever.
		isElevatorWorking = false;
		cameraNeedsUnlocking = true;

		//audio
		AudioManager.CheckAndPlay(audioPoleActivate);

		elevatorAnimation.Play("Active");
		door.GetComponent<Rigidbody>().isKinematic = true;
		door.GetComponent<MultiTag>().RemoveTag(Tag.Drawer);
		isElevatorRunning = true;
		audioEngineReady.Deactivate();
		audioEngineRun.Activate();

		SwitchOnLight();
	}

	/// <summary>
	/// Returns the lever to service with a bell, the ready hum, a green lever and lights on. The
	/// next qualifying drag starts another trip.
	/// </summary>
	public void EnableElevator()
	{
		Debug.Log( "Elevator working again!" );
			
		//audio
		AudioManager.CheckAndPlay(audioBellReady);
		audioEngineReady.Activate();

		lever.GetComponent<Renderer>().material.color = Color.green;
		elevatorLight.enabled = true;
		lightBulbMaterial.materials[0].color = Color.white;

		isElevatorWorking = true;
		SwitchOnLight();
	}
}
