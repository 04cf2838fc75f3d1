/*
 * Runs the hub input machine as a chain of coroutines. Once enabled, it waits for the player to
 * select the key item from the last level and click the deposit collider. It then walks the player
 * over, plays the kid's hand-over clip and glides the item into the machine, where it floats. Next
 * it waits for the player to close the pipe door and turn the crank, destroys the item, and
 * schedules timed clunks, steam, hub activation and door-button readiness. ActivateExitVoid,
 * called separately, shakes the camera, vibrates the pad, opens the exit door and ramps its light,
 * then lets the player through the blocker. The key object and its final offsets are shared
 * between InitiateKey, the lerp and the per-frame hover in Update.
 */
using System.Collections;
using UnityEngine;
using System;

public class LevelHub_InputMachine : EventBase
{

	#region MachineAudio

	/// <summary>
	/// Each of these events is null-checked before it is raised, so having no subscribers is
	/// allowed. They fire in stage order: StartPuttingItemIntoMachine and ItemPutIntoMachine during
	/// the hand-over, MachineDoorClosed and ItemStored in the pipe stage, and ExitActivation and
	/// ExitActivated in the exit stage.
	/// </summary>
	public event Action StartPuttingItemIntoMachine;
	public event Action ItemPutIntoMachine;
	public event Action MachineDoorClosed;
	public event Action ExitActivation;
	public event Action ExitActivated;
	public event Action ItemStored;

	[System.Serializable]
	private class MachineAudio
	{
		public PlayerAudioSource audioObjectInPipe;
		public PlayerAudioSource audioHubMachine;
		public PlayerAudioSource audioDoor;
		/// <summary>
		/// ExitClunks plays Klunk 01 to 11 in order, between 2.5 and 4.8 seconds after the crank
		/// finishes.
		/// </summary>
		public PlayerAudioSource audioKlunk01;
		public PlayerAudioSource audioKlunk02;
		public PlayerAudioSource audioKlunk03;
		public PlayerAudioSource audioKlunk04;
		public PlayerAudioSource audioKlunk05;
		public PlayerAudioSource audioKlunk06;
		public PlayerAudioSource audioKlunk07;
		public PlayerAudioSource audioKlunk08;
		public PlayerAudioSource audioKlunk09;
		public PlayerAudioSource audioKlunk10;
		public PlayerAudioSource audioKlunk11;
		public PlayerAudioSource audioInput;
	}
	#endregion

	#region MachineDoorPipe

	[SerializeField]
	private LevelHub_DoorButtons _doorButtons;
	[SerializeField]
	private MachineInputObject[] inputObjects;

	#endregion

	#region EffectWhenItemIsPlaced

	[Tooltip("This the effect prefab from the project, NOT the scene.")]
	[SerializeField]
	private GameObject _itemStoredEffect;
	[SerializeField]
	private Transform _itemStoredEffectPosition;
	[SerializeField]
	private LevelHub_Load hubLoad;
	[SerializeField]
	private Transform objectInMachinePosition;
	[SerializeField]
	private GameObject kidHandPosition;

	[SerializeField]
	private Material machineInteracableMaterial;
	/// <summary>
	/// Start reads this from the door renderer, and it is written back to the door and the crank
	/// after each one is highlighted.
	/// </summary>
	private Material machineStaticMaterial;

	[System.Serializable]
	private class MachineInputObject
	{
		public GameObject obj;
		/// <summary>
		/// The hand offsets are local to kidHandPosition. The final offsets are added to
		/// objectInMachinePosition's world position and Euler angles.
		/// </summary>
		public Vector3 handOffsetPosition = Vector3.zero;
		public Vector3 handOffsetRotation = Vector3.zero;
		public Vector3 objectFinalPosition = Vector3.zero;
		public Vector3 objectFinalRotation = Vector3.zero;
	}
	#endregion

	#region PipesAnimationAndAudio

	[SerializeField]
	private DoorBehaviour pipeMachineDoor;
	[SerializeField]
	private HingeJoint pipeMachineDoorJoint;
	[SerializeField]
	private RotatableCrank pipeMachineCrank;
	[SerializeField]
	private HingeJointExtendedLimits pipeMachineCrankLimits;
	[SerializeField]
	private AgentMecanimTeddy teddy;
	#endregion

	#region MachineDoorOpening

	[SerializeField]
	private CameraShake.CameraShakeData cameraShakeData = new CameraShake.CameraShakeData(0f, 0f, 0f);
	[SerializeField]
	private CameraShake.CameraShakeData objectPlacedInMachineCameraShake = new CameraShake.CameraShakeData(0f, 0f, 0f);
	[SerializeField]
	private LevelHub_Load.ImaginationEvent imaginationObject = new LevelHub_Load.ImaginationEvent();
	/// <summary>
	/// It is compared by absolute value against the hinge angle, with a 5 degree tolerance. With
	/// -120, any joint angle whose magnitude lies between 115 and 125 counts as closed.
	/// </summary>
	[SerializeField]
	private float pipeMachineDoorClosedAngle = -120f;
	/// <summary>
	/// The crank counts as turned once the magnitude of its current angle reaches the magnitude of
	/// this value.
	/// </summary>
	[SerializeField]
	private float pipeMachineCrankTargetAngle = 360f;

	[SerializeField]
	private ExitObjects exitObjects = new ExitObjects();

	[System.Serializable]
	private class ExitObjects
	{
		public Animation doorAnimation;
		public GameObject blocker;
		public ParticleSystem exitParticles;
		public Light exitLight;

		/// <summary>
		/// It is sampled with normalized time from 0 to 1 across the door animation's length.
		/// </summary>
		public AnimationCurve exitLightIntensityCurve = new AnimationCurve();
	}
	#endregion

	#region Haptic

	[SerializeField]
	private GamepadVibration.VibrationSettings vibrationBeforeDoorOpoens = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false, null);

	#endregion

	#region Serialized

	[SerializeField]
	private MachineAudio audio = new MachineAudio();
	[SerializeField]
	private SteamParticles steamParticles;
	[SerializeField]
	private float waitBeforeDoorOpens = 4f;

	#endregion

	#region Private

	// Vectors to keep track of key objet's position when inside machine.
	private Vector3 keyFinalPosition;
	/// <summary>
	/// These are Euler angles added to objectInMachinePosition's rotation when the lerp builds its
	/// target rotation.
	/// </summary>
	private Vector3 keyFinalRotation;

	private PlayerRaycaster raycaster;

	/// <summary>
	/// This stays null until InitiateKey runs. While it is set and the door is unlocked, Update
	/// makes it hover. RunPipeMachine destroys it, and Unity's null check then reports it as null,
	/// so the hover stops.
	/// </summary>
	private GameObject key;

	private GameObject inputMachineGameobject;

	#endregion
	
	[System.Serializable]
	private class SteamParticles
	{
		public GameObject steamParticleDoorClosed;
		public GameObject steamParticlePipe1;
		public GameObject steamParticlePipe2;
		public GameObject steamParticlePipe3;
		public GameObject steamParticlePipe4;
	}

	/// <summary>
	/// The particles are stopped here so they only start when ActivateExit plays them.
	/// </summary>
	private void Awake()
	{
		// make sure particles are off
		if (exitObjects.exitParticles != null)
			exitObjects.exitParticles.Stop();
	}

	void Start()
	{
		// The light stays dark until AdjustLightIntensityDuringAnimation drives it from the curve.
		exitObjects.exitLight.intensity = 0;
		raycaster = player.GetComponent<PlayerRaycaster>();
		machineStaticMaterial = pipeMachineDoor.gameObject.GetComponent<Renderer>().sharedMaterial;

		// Steam particles to indicate item is stored
		_itemStoredEffect = Instantiate(_itemStoredEffect);
		_itemStoredEffect.transform.position = _itemStoredEffectPosition.position;

		// Initiate machine first
		pipeMachineCrank.IsUsable = false;

		// It is looked up by name, and PlayPutItemInPipeAnimation toggles its MeshCollider.
		inputMachineGameobject = GameObject.Find("InputMachine");
		Debug.Log(inputMachineGameobject, inputMachineGameobject);

		if (Application.loadedLevelName == "Level06_pre")
			teddy.gameObject.SetActive(false);
	}

	#region Input

	/// <summary>
	/// This starts the whole deposit-and-crank chain from its first stage.
	/// </summary>
	public void EnableInputMachine()
	{
		StartCoroutine(InputtingItem());
	}

	public void DisableInputMachine()
	{
		// This stops every coroutine started on this component, including the exit sequence and
		// the light ramp, not only the input chain.
		StopAllCoroutines();
	}

	IEnumerator InputtingItem()
	{
		// The item is read once, so a later change to the hub's current key item does not affect
		// this wait.
		InventoryItem itemPickedUpInLastLevel = hubLoad.CurrentKeyObjectInventoryItem;

		// While there's item in inventory, click on drop it on machine
		while (!(Inventory.IsItemCurrentlySelected(itemPickedUpInLastLevel) && raycaster.TryClickObject(imaginationObject.depositItemCollider)))
		{
			Singleton<Inventory>.Instance.canUseObject = raycaster.HasCloseHitOn(imaginationObject.depositItemCollider);
			yield return null;
		}
		
		// The stages run strictly in sequence: the pipe stage only begins after the hand-over
		// coroutine returns.
		yield return StartCoroutine(PlayPutItemInPipeAnimation());

		yield return StartCoroutine(RunPipeMachine());
	}

	IEnumerator PlayPutItemInPipeAnimation()
	{
		// Both colliders are switched off for the hand-over and switched back on at its end.
		inputMachineGameobject.GetComponent<MeshCollider>().enabled = false;
		GameObject.Find("Anti Player Collider").GetComponent<CapsuleCollider>().enabled = false;

		// Start animation, start "put item in machine" and camera started at same time
		if (StartPuttingItemIntoMachine != null)
			StartPuttingItemIntoMachine();

		// null - won't play
		if (!imaginationObject.kidClip)
			yield break;

		// The clip is added under its own name only if it is missing. The second check stops here
		// if adding it did not work.
		if(!player.GetComponent<Animation>().GetClip(imaginationObject.kidClip.name))
			player.GetComponent<Animation>().AddClip(imaginationObject.kidClip, imaginationObject.kidClip.name);
		
		if (!player.GetComponent<Animation>().GetClip(imaginationObject.kidClip.name))
			yield break;

		CharacterMotor motor = player.GetComponent<CharacterMotor>();
		// This flag locks player control until it is removed after the item is stored.
		motor.canControl.AddFlag(CharacterController_v2.LockType.HubMachineInput);
		CameraBehaviour cameraBehaviour = player.GetComponentInChildren<CameraBehaviour>();

		GameObject depositPosition = imaginationObject.playerDepositPosition;
		if (depositPosition != null)
		{
			float moveTime = 1.6f;
			// Keeping the player's own height means iTween moves the player only in the horizontal
			// plane.
			Vector3 depositPos = new Vector3(depositPosition.transform.position.x, player.transform.position.y, depositPosition.transform.position.z);

			// Calc distance move time based on current distance to position
			float distanceSquared = player.transform.position.DistanceSquared(depositPos);
			// The base time is scaled by squared distance over the interaction range. For example,
			// a squared distance of 1 with a range of 2 gives 1.6 × 0.5 = 0.8 s, and the result
			// never drops below 0.1 s.
			moveTime *= distanceSquared / raycaster.maxDistanceForInteraction;
			if (moveTime < 0.1f) moveTime = 0.1f;

			iTween.MoveTo(AssetManager.Player, depositPos, moveTime);
			cameraBehaviour.LookAtTarget(imaginationObject.depositItemCollider.transform, moveTime, 0.1f);

			AudioManager.CheckAndPlay(audio.audioInput);

			yield return new WaitForSeconds(moveTime);
		}
		else
		{
			Debug.Log("No \"PlayerDepositPosition\" was found in children.", this.gameObject);
		}

		// The camera stays on the deposit point for the full clip length.
		cameraBehaviour.LookAtTarget(imaginationObject.depositItemCollider.transform, player.GetComponent<Animation>()[imaginationObject.kidClip.name].length, 0.1f);

		InitiateKey(out key);

		// Layer 5 lets this clip take precedence over clips on lower layers during the crossfade.
		player.GetComponent<Animation>()[imaginationObject.kidClip.name].layer = 5;
		player.GetComponent<Animation>().CrossFade(imaginationObject.kidClip.name);
		// This waits until 0.8 s before the clip ends, which is when the hand releases the item.
		yield return new WaitForSeconds(player.GetComponent<Animation>()[imaginationObject.kidClip.name].length - 0.8f);

		yield return new WaitForEndOfFrame();
		// Clearing the parent keeps the key's current world pose, and that pose becomes the start
		// of the lerp.
		key.transform.parent = null;
		yield return new WaitForEndOfFrame();

		float transitionTime = 1f;
		// The lerp runs in parallel while this coroutine waits the same length of time.
		StartCoroutine(LerpTransformOverTime(key.transform, objectInMachinePosition, transitionTime));

		yield return new WaitForSeconds(transitionTime);

		foreach(var particles in _itemStoredEffect.GetComponentsInChildren<ParticleSystem>())
		{
			particles.Play();
		}

		// This pause of 0.8 s lets the stored effect play before control returns and
		// ItemPutIntoMachine fires.
		yield return new WaitForSeconds(0.8f);
		motor.canControl.RemoveFlag(CharacterController_v2.LockType.HubMachineInput);
		if (ItemPutIntoMachine != null)
			ItemPutIntoMachine();

		inputMachineGameobject.GetComponent<MeshCollider>().enabled = true;
		GameObject.Find("Anti Player Collider").GetComponent<CapsuleCollider>().enabled = true;
	}

	void Update()
	{
		KeyObjectHoveringInsideMachine();
	}

	#endregion

	#region PipeMachine

	/// <summary>
	/// The key only hovers while the machine door is unlocked, and RunPipeMachine unlocks it. The
	/// sine gives a 0.015 bob with a period of about 6.28 s around the final position.
	/// </summary>
	void KeyObjectHoveringInsideMachine()
	{
		if (pipeMachineDoor.IsLocked || key == null)
			return;

		float frequency = 1f;
		float height = 0.015f;
		key.transform.position = objectInMachinePosition.position + keyFinalPosition + Vector3.up * (Mathf.Sin(Time.time * frequency) * height);
	}

	/// <summary>
	/// Each frame, t grows by deltaTime / transitionTime, about 0.016 at 60 fps over 1 s. Both
	/// Slerps clamp t at 1, and the loop ends on elapsed time rather than on t.
	/// </summary>
	IEnumerator LerpTransformOverTime(Transform transform, Transform toTransform, float transitionTime)
	{
		float startTime = Time.time;
		float endTime = startTime + transitionTime;
		float t = 0;

		Vector3 fromPosition = transform.position;
		Quaternion fromRotation = transform.rotation;

		Vector3 toPosition = toTransform.position + keyFinalPosition;
		Quaternion toRotation = Quaternion.Euler(toTransform.rotation.eulerAngles + keyFinalRotation);

		while (Time.time < endTime)
		{
			t += 1f / (transitionTime / Time.deltaTime);
			transform.position = Vector3.Slerp(fromPosition, toPosition, t);
			transform.rotation = Quaternion.Slerp(fromRotation, toRotation, t);
			yield return null;
		}
	}

	void InitiateKey(out GameObject key)
	{
		// key stays null if there is no hand anchor, and then nothing is parented or removed.
		key = null;
		MachineInputObject inputObject;
		int slot = 0;
		
		if (kidHandPosition == null)
			return;

		// Level1 to Level3 fragments map to slots 0 to 2, and Level4 items map to slot 3. Any
		// other item keeps slot 0.
		if (hubLoad.CurrentKeyObjectInventoryItem == InventoryItem.Level1Fragment)
			slot = 0;
		if (hubLoad.CurrentKeyObjectInventoryItem == InventoryItem.Level2Fragment)
			slot = 1;
		if (hubLoad.CurrentKeyObjectInventoryItem == InventoryItem.Level3Fragment)
			slot = 2;
		if (hubLoad.CurrentKeyObjectInventoryItem == InventoryItem.Level4ToyElephant || hubLoad.CurrentKeyObjectInventoryItem == InventoryItem.Level4Fragment)
			slot = 3;

		inputObject = inputObjects[slot];
		
		// Store item to machine, not to Inventory
		key = inputObject.obj;

		// Every copy of the item is removed, not just one, so the inventory no longer holds it.
		while (Inventory.HasItem(hubLoad.CurrentKeyObjectInventoryItem))
		{
			Inventory.RemoveItem(hubLoad.CurrentKeyObjectInventoryItem);
		}

		// This is needed for dropped save boxes.
		Collider[] colliders = key.GetComponentsInChildren<Collider>();
		foreach (var c in colliders)
		{
			c.enabled = false;
		}

		// The key now follows the hand bone until it is unparented after the clip.
		key.transform.parent = kidHandPosition.transform;

		key.transform.localPosition = inputObject.handOffsetPosition;
		key.transform.localRotation = Quaternion.Euler(inputObject.handOffsetRotation);

		// Calc final key position once in machine
		keyFinalPosition = inputObject.objectFinalPosition;
		keyFinalRotation = inputObject.objectFinalRotation;
	}

	IEnumerator RunPipeMachine()
	{
		// Unlocking the door also switches on the hover in Update.
		pipeMachineDoor.IsLocked = false;

		// Wait while door is open
		bool changeMaterial = true;
		while (true)
		{
			float currentAngle = Mathf.Abs(pipeMachineDoorJoint.angle);
			float closedAngle = Mathf.Abs(pipeMachineDoorClosedAngle);
			float difference = Mathf.Abs(currentAngle - closedAngle);

			// For example, a joint angle of -118 gives |118 - 120| = 2, which is under 5, so the
			// door counts as closed.
			if (difference < 5)
				break;

			// The highlight material is set once, on the first frame the door is still open, not
			// every frame.
			if (changeMaterial)
			{
				changeMaterial = false;
				pipeMachineDoor.gameObject.GetComponent<Renderer>().sharedMaterial = machineInteracableMaterial;
			}

			yield return null;
		}
		pipeMachineDoor.gameObject.GetComponent<Renderer>().sharedMaterial = machineStaticMaterial;

		// The flag is reset so the crank gets its own one-time highlight.
		changeMaterial = true;
		// Locking the door stops the hover, and destroying the key removes it before the crank
		// stage.
		pipeMachineDoor.IsLocked = true;
		pipeMachineCrank.IsUsable = true;
		Destroy(key);

		if (MachineDoorClosed != null)
			MachineDoorClosed();

		// Wait until the crank has been turned
		while (true)
		{
			float currentAngle = Mathf.Abs(pipeMachineCrankLimits.CurrentAngle);
			float targetAngle = Mathf.Abs(pipeMachineCrankTargetAngle);
			if (currentAngle >= targetAngle)
				break;

			if (changeMaterial)
			{
				changeMaterial = false;
				pipeMachineCrankLimits.GetComponent<Renderer>().sharedMaterial = machineInteracableMaterial;
			}

			yield return null;
		}

		// Turn on steam particle
		steamParticles.steamParticleDoorClosed.SetActive(true);

		pipeMachineCrankLimits.GetComponent<Renderer>().sharedMaterial = machineStaticMaterial;

		pipeMachineCrank.IsUsable = false;

		ExitClunks();

		// After 4.8 seconds (4.7 sound to left pipe + rest), activate next hub
		DelayedExecution.AddDelayedCallback(4.8f, () =>
		{
			hubLoad.ActivateCurrentPipeObject();
			AssetManager.CameraBehaviour.CameraShakeAngular(objectPlacedInMachineCameraShake);
		});

		// After 8 seconds, make the door buttons ready
		DelayedExecution.AddDelayedCallback(8f, () =>
		{
			_doorButtons.Ready();
		});

		if (ItemStored != null)
			ItemStored();
	}

	public void ActivateExitVoid()
	{
		StartCoroutine(ActivateExit());
	}

	/// <summary>
	/// Steps in order: events and sounds, then shake and vibration, then a wait, then the door
	/// animation, particles and blocker sound, and finally the blocker becomes a trigger.
	/// </summary>
	IEnumerator ActivateExit()
	{
		if (ExitActivation != null)
			ExitActivation();

		// First play sound & wait before door opens
		PlayerAudioSource thisAudio = imaginationObject.depositItemCollider.GetComponent<PlayerAudioSource>();
		if (thisAudio != null)
			thisAudio.PlayAll();
		else
			Debug.LogWarning("Pipe is missing PlayerAudioSource", gameObject);

		AudioManager.CheckAndPlay(audio.audioHubMachine);

		// Camera shake
		AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeData.amount, cameraShakeData.duration, cameraShakeData.delay, cameraShakeData.rollof);

		// Vibrate input machine
		GamepadVibration.SetVibration(vibrationBeforeDoorOpoens);

		yield return new WaitForSeconds(waitBeforeDoorOpens);

		if (ExitActivated != null)
			ExitActivated();

		// Now open doors
		float animationLength = 0f;

		if (exitObjects.doorAnimation != null)
		{
			// WrapMode.Once makes the door play one time and not loop. The light ramp runs in
			// parallel over the same length.
			animationLength = exitObjects.doorAnimation[exitObjects.doorAnimation.clip.name].length;
			exitObjects.doorAnimation.clip.wrapMode = WrapMode.Once;
			exitObjects.doorAnimation.Play();
			AudioManager.CheckAndPlay(audio.audioDoor);
			StartCoroutine(AdjustLightIntensityDuringAnimation(animationLength));
			// Particles start 0.5 s into the door animation.
			yield return new WaitForSeconds(0.5f);
		}
		else
		{
			Debug.LogWarning("Exit door animation was not found.");
		}

		exitObjects.exitParticles.Play();
		exitObjects.exitParticles.enableEmission = true;

		PlayerAudioSource blockerAudio = exitObjects.blocker.GetComponent<PlayerAudioSource>();
		if (!AudioManager.CheckAndPlay(blockerAudio))
			Debug.LogWarning("The Blocker is missing PlayerAudioSource.", exitObjects.blocker.gameObject);

		// Make the blocker a trigger at the end of the animation

		yield return new WaitForSeconds(animationLength);
		exitObjects.blocker.GetComponent<Collider>().isTrigger = true;
	}

	/// <summary>
	/// t is elapsed time over the length, so 1 s into a 2 s animation evaluates the curve at 0.5.
	/// When the ramp ends, the light is set back to 0 and the shafts are disabled.
	/// </summary>
	IEnumerator AdjustLightIntensityDuringAnimation(float animationLength)
	{
		exitObjects.exitLight.gameObject.GetComponent<LightShafts>().enabled = true;
		float startTime = Time.time;
		float endTime = startTime + animationLength;
		float t = 0;

		// Adjust light intensity
		while (Time.time < endTime)
		{
			t = (Time.time - startTime) / animationLength;
			exitObjects.exitLight.intensity = exitObjects.exitLightIntensityCurve.Evaluate(t);
			Debug.Log(t);
			yield return null;
		}

		exitObjects.exitLight.intensity = 0;
		exitObjects.exitLight.gameObject.GetComponent<LightShafts>().enabled = false;
	}

	#endregion

	#region Sounds

	/// <summary>
	/// Every delay is measured from this call, and the clunks play in order between 2.5 and 4.8 s.
	/// The steam on each pipe turns on at its clunk, and the door steam turns off at 4.4 s.
	/// </summary>
	void ExitClunks()
	{
		AudioManager.CheckAndPlay(audio.audioObjectInPipe);


		DelayedExecution.AddDelayedCallback(2.5f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk01);
			steamParticles.steamParticlePipe1.SetActive(true);
		});

		DelayedExecution.AddDelayedCallback(2.7f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk02);
		});

		DelayedExecution.AddDelayedCallback(2.9f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk03);
			steamParticles.steamParticlePipe2.SetActive(true);
		});

		DelayedExecution.AddDelayedCallback(3.1f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk04);
		});

		DelayedExecution.AddDelayedCallback(3.2f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk05);
		});

		DelayedExecution.AddDelayedCallback(3.4f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk06);
		});

		DelayedExecution.AddDelayedCallback(3.6f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk07);
			steamParticles.steamParticlePipe3.SetActive(true);
		});

		DelayedExecution.AddDelayedCallback(3.8f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk08);
		});

		DelayedExecution.AddDelayedCallback(4f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk09);
		});

		DelayedExecution.AddDelayedCallback(4.4f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk10);
			steamParticles.steamParticlePipe4.SetActive(true);
			steamParticles.steamParticleDoorClosed.SetActive(false);
		});

		DelayedExecution.AddDelayedCallback(4.8f, () =>
		{
			AudioManager.CheckAndPlay(audio.audioKlunk11);
		});

	}

	#endregion
}
