/*
 * Runs a scripted cutscene: the player is snapped to a start marker, and a long timed coroutine
 * then moves Hellge, the crib, the lights, audio and subtitles through fixed stages. StartEvent is
 * the entry point and is called from Start when startOnLoad is set. Event orders each stage with
 * WaitForSeconds, iTween moves and DelayedExecution callbacks. The public pick-up and drop methods
 * reparent props to Hellge's hands through PositionObject and DropObject. At the end the camera
 * rig goes back to the player and SequenceCompleted is raised, so a handler must be attached
 * before the sequence finishes.
 */
using UnityEngine;
using System.Collections;

public class Level06_Hellge : MonoBehaviour 
{
	[Header("For Running From Museum")]
	public Transform playerStartPosition;

	[Header("References")]
	public GameObject hellge;
	public GameObject hellgeMesh;
	public GameObject hellgeTeddyMesh;
	public GameObject teddyHooked;
	public GameObject teddyneck;
	public GameObject crib;
	public GameObject cookingPot;
	public Transform cameraChildParent;
	public GameObject cameraHellgePos;
	public ParticleSystem fearpipeParticle;
	public Level06_Hellge.HellgePaths hellgePaths;
	public Level06_Hellge.AudioStuff audioStuff;
	public GameObject[] lights;
	public Level06_Hellge.Pickup pickup;
	public Level06_Hellge.CribPaths cribPaths;

	/// <summary>
	/// Set by StartEvent or by the player's first contact with this trigger; OnTriggerEnter reads
	/// it only to avoid setting it twice.
	/// </summary>
	private bool hasRun;

	[Header("Config")]
	public bool startOnLoad = true;

	/// <summary>
	/// The main camera's parent, captured in Start after StartEvent returns; ChangePlayer reparents
	/// it, so Start must have run before ChangePlayer is called.
	/// </summary>
	private Transform cameraParent;
	[Header("Debug")]
	public bool dEBUG_timeskip;

	void Start()
	{
		if (startOnLoad)
		{
			StartEvent();
		}

		cameraParent = AssetManager.GetCameraTransform.parent;
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject == AssetManager.Player && !hasRun)
		{
			hasRun = true;
		}
	}
	
	public void StartEvent()
	{
		Debug.Log ("Running Level06_Hellge (alternate ending)");
		AssetManager.Player.transform.position = playerStartPosition.position;
		AssetManager.Player.transform.rotation = playerStartPosition.rotation;
		StartCoroutine(Event());
		LocalizationManager.SetHint("Hint");
		LocalizationManager.SetLevel("Level06");

		if (dEBUG_timeskip)
		{
			Time.timeScale = 7;
		}

		hasRun = true;
	}

	void ChangePlayer()
	{
		// Puts the camera's parent under cameraChildParent and zeroes its local pose so the view
		// sits exactly at that point; mouse X then drives the twist bone within ±60 degree limits,
		// and player movement is disabled.
		cameraParent.parent = cameraChildParent;
		cameraParent.localPosition = Vector3.zero;
		cameraParent.localRotation = Quaternion.identity;
		cameraParent.localScale = Vector3.one;

		AssetManager.CameraBehaviour.SetAngleLimits(-60, 60, -60, 60);
		AssetManager.CameraBehaviour.UseMouseXForTwistBone = true;

		CustomAnimation.DisablePlayerMovement();

		crib.transform.localEulerAngles = new Vector3(270, -90, 0);
	}



	IEnumerator Event()
	{
		yield return new WaitForSeconds (1);
		hellge.SetActive(true);
		// Hellge is active from here, but its mesh stays hidden until the callback scheduled in
		// the burst stage turns the renderer back on.
		hellgeMesh.GetComponent<Renderer>().enabled = false;

		yield return new WaitForSeconds (1);
		{
			// The handle-turning animation plays while the crib travels linearly to path1; the
			// wait equals the tween time, so the next stage starts as the crib arrives.
			float time = 35;
			string animClip = "Hellge_TurningHandle";
			hellge.GetComponent<Animation>().Play(animClip);
			iTween.MoveTo
			(
				crib, iTween.Hash(
				"time", time,
				"position", cribPaths.path1.transform,
				"easetype", iTween.EaseType.linear
				)
				);
			
			yield return new WaitForSeconds (time);
		}

		// The crib-stop sound, a 4-second engine fade-down, a 3-second turn of the crib and a
		// camera shake all begin together; the 5-second wait lets the rotation finish.
		audioStuff.audioCribStop.PlayAll();
		audioStuff.audioEngineFade.FadeDownAll(4f, 0, true);

		iTween.RotateTo(crib, new Vector3(270,0,0), 3);
		AssetManager.CameraBehaviour.CameraShakeAngular(1, 1);

		yield return new WaitForSeconds (5);

		{
			float time = 5;
			string animString = "Hellge_WalkTeddy1";
			hellge.GetComponent<Animation>().Play (animString);
			iTween.MoveTo(hellge, iTween.Hash (
				"time", time,
				"position", hellgePaths.HellgePathGoIntoShadow.transform,
				"easetype", iTween.EaseType.linear
				)
				);
			
			yield return new WaitForSeconds (time);
		}

		// Each light's last material turns green, one light every 0.25 seconds, so 4 lights take 1
		// second before the 9-second pause.
		foreach (GameObject go in lights)
		{
			go.GetComponent<Renderer>().materials[go.GetComponent<Renderer>().materials.Length-1].color = Color.green;
			Debug.Log("light color change");
			yield return new WaitForSeconds(0.25f);
		}

		yield return new WaitForSeconds(9);

		// The fear-pipe particle is optional; a null reference just skips this step.
		if (fearpipeParticle != null)
		{
			fearpipeParticle.Play();
		}

		yield return new WaitForSeconds (7);

		// Hellge is teleported to the shadow marker rather than moved there, then turned to 180
		// degrees over 1 second while the 12-second walk to the crib runs.
		hellge.transform.position = hellgePaths.HellgePathShadow.transform.position;
		iTween.RotateTo(hellge, iTween.Hash("time", 1, "rotation", new Vector3(0, 180, 0)));

		{
			float time = 12;
			string animString = "Hellge_Walk1";
			hellge.GetComponent<Animation>().Play (animString);
			hellge.SetActive(true);
			iTween.MoveTo(hellge, iTween.Hash (
				"time", time,
				"position", hellgePaths.HellgePathLookInsideCrib.transform,
				"easetype", iTween.EaseType.linear
				)
				);
			
			yield return new WaitForSeconds (time);
		}

		ScreenTextManager.PostToScreen("VA_06_Teddy_01", false, 0f, PostToScreenType.Subtitle, false);

		StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeDown, 4.0f, 0.5f));
		{
			string animString = "Hellge_HellgeBurst";
			// The wait is the burst clip's length minus 1, and the yield subtracts 3 more, so
			// Event resumes 4 seconds before the clip ends; a 20-second clip gives a 16-second
			// wait.
			float time = hellge.GetComponent<Animation>() [animString].length - 1f;

			// The position is read before CrossFade and written back after it, which keeps Hellge
			// where the walk tween left it.
			Vector3 hellgePos = hellge.GetComponent<Animation>().transform.position;
			hellge.GetComponent<Animation>().CrossFade (animString);
			hellge.transform.position = hellgePos;

			// Hellge's mesh, hidden since Hellge was activated, becomes visible 10 seconds into
			// the burst.
			DelayedExecution.AddDelayedCallback(10, () => hellgeMesh.GetComponent<Renderer>().enabled = true);
			audioStuff.audioTransformation.PlayAll();

			yield return new WaitForSeconds (time - 3);
		}

		AssetManager.CameraBehaviour.CameraShakeAngular(3, 1);
		{
			float time = 1;
			// The 1-second move to the burst-out point is not awaited; the 3-second wait after the
			// subtitle covers it.
			iTween.MoveTo(hellge, iTween.Hash (
				"time", time,
				"position", hellgePaths.HellgePathBurstOutPos.transform,
				"easetype", iTween.EaseType.linear
				)
				);
		}
		ScreenTextManager.PostToScreen("VA_06_Teddy_02", false, 0f, PostToScreenType.Subtitle, false);

		yield return new WaitForSeconds(3);

		{
			float time = 3;
			iTween.MoveTo
			(
				crib, iTween.Hash(
				"time", time,
				"position", cribPaths.path2.transform,
				"easetype", iTween.EaseType.linear
				)
				);
			
			yield return new WaitForSeconds (time);
		}

		{
			// Hellge turns to -90 degrees over 1 second while the crib both rotates to path3's
			// rotation and moves to its position over the same 3 seconds, so it arrives already
			// aligned.
			float time = 3;
			iTween.RotateTo 
			(
				hellge, iTween.Hash("time", 1, "rotation", new Vector3(0, -90, 0))
				);

			iTween.RotateTo
			(
				crib, iTween.Hash(
				"time", time,
				"rotation", cribPaths.path3.transform,
				"easetype", iTween.EaseType.linear
				)
				);

			iTween.MoveTo
			(
				crib, iTween.Hash(
				"time", time,
				"position", cribPaths.path3.transform,
				"easetype", iTween.EaseType.linear
				)
				);

			yield return new WaitForSeconds (time);
		}

		// Normal time is restored here, so the remaining stages run at real speed even with
		// dEBUG_timeskip set.
		if (dEBUG_timeskip)
		{
			Time.timeScale = 1;
		}

		{
			float time = 7;
			iTween.MoveTo(crib, iTween.Hash (
				"time", time,
				"position", cribPaths.path4.transform,
				"easetype", iTween.EaseType.linear
				)
				);

			string animString = "Hellge_Idle";
			hellge.GetComponent<Animation>().CrossFade (animString);

			yield return new WaitForSeconds (time);
		}


		{
			string animString = "Hellge_HookTeddy";
			float time = hellge.GetComponent<Animation>() [animString].length;

			hellge.GetComponent<Animation>().CrossFade (animString);

			// Measured from this point, the callbacks move the teddy arm to Hellge's left hand
			// with a shake at 8.5 s and onto the teddy neck at 10.5 s; at 12 s they hide the teddy
			// mesh on Hellge and show the hooked teddy with the arm attached.
			DelayedExecution.AddDelayedCallback(8.5f, () =>
			    {
				AssetManager.CameraBehaviour.CameraShakeAngular(3, 1);
				PositionObject(pickup.teddyarm,pickup.hHand_L);
			});
			DelayedExecution.AddDelayedCallback(10.5f, () =>
			    {
				PositionObject(pickup.teddyarm,teddyneck.transform);
			});
			DelayedExecution.AddDelayedCallback(12, () => 
			    {
				hellgeTeddyMesh.GetComponent<SkinnedMeshRenderer>().enabled = false;
				PositionObject(pickup.teddyarm, teddyHooked.transform);
				teddyHooked.SetActive(true);
			});

			// Event resumes 2 seconds before the hook clip ends, so the ending clip's 2-second
			// CrossFade overlaps the hook clip's tail.
			yield return new WaitForSeconds (time - 2);
		}

		{
			string animString = "Hellge_Ending";
			float time = hellge.GetComponent<Animation>() [animString].length;

			hellge.GetComponent<Animation>().CrossFade (animString, 2f);

			// The ambient fade-up is scheduled 44 seconds into the ending clip; Event itself waits
			// the clip's full length.
			DelayedExecution.AddDelayedCallback(44, () => {
				StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeUp, 6.0f, 0.9f));
			});

			yield return new WaitForSeconds (time);
		}

		ReturnCameraToPlayerPrefab();

		TriggerEventOnComplete();
	}

	public void PickUpSpoon()
	{
		PositionObject(pickup.spoon, pickup.hHand_L);
	}

	public void PickUpKey1()
	{
		PositionObject(pickup.key1, pickup.hHand_R);
	}

	public void PickUpKey2()
	{
		PositionObject(pickup.key2, pickup.hHand_R);
	}

	public void PickUpKey3()
	{
		PositionObject(pickup.key3, pickup.hHand_R);
	}
	
	public void PickUpKey4()
	{
		PositionObject(pickup.key4, pickup.hHand_R);
	}

	public void PickUpKey5()
	{
		PositionObject(pickup.key5, pickup.hHand_R);
	}

	public void DropKey1()
	{
		DropObject(pickup.key1);
	}

	public void DropKey2()
	{
		DropObject(pickup.key2);
	}
	public void DropKey3()
	{
		DropObject(pickup.key3);
	}

	public void DropKey4()
	{
		DropObject(pickup.key4);
	}

	public void DropKey5()
	{
		DropObject(pickup.key5);
	}

	/// <summary>
	/// Makes the object kinematic if it has a Rigidbody, so physics cannot pull it out of the hand.
	/// It then parents the object to the hand and zeroes its local position and rotation, which
	/// snaps it to the hand's origin; a null hand leaves it at the scene root.
	/// </summary>
	public void PositionObject(Transform go, Transform hand)
	{
		if (go.GetComponent<Rigidbody>())
		{
			go.GetComponent<Rigidbody>().isKinematic = true;
		}
		go.parent = hand;
		go.transform.localPosition = Vector3.zero;
		go.transform.localEulerAngles = Vector3.zero;
	}

	/// <summary>
	/// Unparents the object and makes its own Rigidbody and every child Rigidbody non-kinematic, so
	/// an item held through PositionObject falls under physics again.
	/// </summary>
	public void DropObject(Transform go)
	{
		go.parent = null;
		if (go.GetComponent<Rigidbody>())
		{
			go.GetComponent<Rigidbody>().isKinematic = false;
		}
		Rigidbody[] rbs = go.GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody rb in rbs)
		{
			rb.isKinematic = false;
		}
	}

	public void PickUpKid()
	{
		// The rig three levels above the main camera is carried in Hellge's right hand. Its former
		// parent, one level higher, is stored so ReturnCameraToPlayerPrefab can put the rig back;
		// an ancestor must exist at every one of those levels.
		_originalParent = AssetManager.MainCamera.transform.parent.parent.parent.parent;

		PositionObject(AssetManager.MainCamera.transform.parent.parent.parent, pickup.hHand_R);
		AssetManager.CameraBehaviour.ScaryFx(3, ScaryFXDistortAndOverlay.DistortionType.Wiggle);
	}

	/// <summary>
	/// Set only by PickUpKid; if PickUpKid has not run, ReturnCameraToPlayerPrefab parents the rig
	/// to null, which is the scene root.
	/// </summary>
	Transform _originalParent;
	public void ReturnCameraToPlayerPrefab()
	{
		PositionObject(AssetManager.MainCamera.transform.parent.parent.parent, _originalParent);
		AssetManager.CameraBehaviour.DisableScaryFx();
	}

	public void FadeToBlack()
	{
		AssetManager.CameraBehaviour.FadeCameraTo(Color.black, 1f, 0f);
	}

	/// <summary>
	/// Invoked directly by TriggerEventOnComplete at the end of Event, so a handler must be
	/// assigned before then.
	/// </summary>
	public System.Action SequenceCompleted;

	public void TriggerEventOnComplete()
	{
		SequenceCompleted();
	}


	[System.Serializable]
	public class AudioStuff
	{
		public PlayerAudioSource audioTransformation;
		public PlayerAudioSource audioHook;
		public PlayerAudioSource audioScream;
		public PlayerAudioSource audioGushWater;
		public PlayerAudioSource audioThunder;
		public PlayerAudioSource audioScreams;
		public PlayerAudioSource audioteddyGrowl;
		public PlayerAudioSource audioFearLiquid;
		public PlayerAudioSource audioSplash;
		public PlayerAudioSource audioHellgeEnding;
		public PlayerAudioSource audioCribStop;
		public PlayerAudioSource audioEngineFade;
	}

	[System.Serializable]
	public class HellgePaths
	{
		public GameObject HellgePathShadow;
		public GameObject HellgePathLookInsideCrib;
		public GameObject HellgePathBurstOutPos;
		public GameObject HellgePathCooking;
		public GameObject HellgePathGoIntoShadow;
		public GameObject path4;
		public GameObject path5;

	}

	[System.Serializable]
	public class Pickup
	{
		public Transform hHand_L;
		public Transform hHand_R;
		public Transform spoon;
		public Transform key1,key2,key3,key4,key5;
		public Transform teddyarm;
	}

	[System.Serializable]
	public class CribPaths
	{
		public GameObject path1;
		public GameObject path2;
		public GameObject path3;
		public GameObject path4;
	}
}
