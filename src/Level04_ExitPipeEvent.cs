/*
 * Plays the level-ending cinematic in which the heap catches the kid and the teddy bear, once the
 * player starts climbing inside this event's trigger. OnEnable hooks the player's Climbing events
 * and OnDisable unhooks them. A climb start launches ActivateEvent, which waits briefly, then
 * locks input, swaps player and teddy meshes, plays the animation and queues timed callbacks for
 * effects, audio, a camera handover, a fade to black and a final teleport. The camera handover
 * sets shared fields that Update reads each frame to blend the camera onto the cinematic parent.
 */
using UnityEngine;
using System.Collections;
using Obvaria;

public class Level04_ExitPipeEvent : EventBase {

	// References
	[SerializeField] private RAINBehaviour behaviour;
	[SerializeField] private Animation heapEatsTeddyAnimation;
	[SerializeField] private Transform heapEatsTeddyCameraParent;
	[SerializeField] private Transform cinematicPlayerHip;
	[SerializeField] private SkinnedMeshRenderer playerMesh;
	[SerializeField] private SkinnedMeshRenderer playerMeshAnimation;
	[SerializeField] private SkinnedMeshRenderer teddyMesh;
	[SerializeField] private SkinnedMeshRenderer teddyArm;
	[SerializeField] private SkinnedMeshRenderer teddyAttachedToKidMesh;
	[SerializeField] private SkinnedMeshRenderer teddyMeshWithoutArm;
	[SerializeField] private ParticleSystem teddyArmRipParticles;
	[SerializeField] private AmbiencePlayer ambHeap;
	[SerializeField] private AmbiencePlayer ambBottles;
	[SerializeField] private Transform	playerTeleportLocation;
	[SerializeField] private PlayerAudioSource audioHeapCaughtYou;
	[SerializeField] private PlayerAudioSource audioKid;

	private Transform cameraTransform;
	private TeddyLight3 teddyController;
	private CameraBehaviour cam;

	// Editor variables
	[SerializeField] private float cameraFadeBeforeAnimationOver = 2.0f;
	[SerializeField] private float cameraFadeDuration			 = 0.5f;
	[SerializeField] private float waitOnCrawlDelay				 = 1.0f;
	public float cameraSmoothDuration	= 0.3f;
	public float delayBeforeTurningOnKidMeshInAnimation = 0.7f;

	// Event variables
	private bool eventActivated;
	/// <summary>
	/// Written by the handover callback in ActivateEvent and read by LerpCameraToZero; the recorded
	/// pose and time anchor the blend.
	/// </summary>
	private bool doCameraSmooth;
	private float cameraSmoothStartTime;
	private Vector3 cameraSmoothStartPosition;
	private Quaternion cameraSmoothStartRotation;
	/// <summary>
	/// Kept so that a repeated climb start can stop the pending run.
	/// </summary>
	private Coroutine activateEventRoutine;

	protected override void OnEnable() {
		base.OnEnable();

		Climbing climb = AssetManager.Player.GetComponent<Climbing>();
		climb.StartedClimb += StartedClimbing;
		climb.StoppedClimb += StoppedClimbing;
		climb.FinishedClimb += FinishedClimbing;

		cameraTransform = AssetManager.GetCameraTransform;
		teddyController = player.GetComponent<TeddyLight3>();

		heapEatsTeddyAnimation.gameObject.SetActive(false);
		cam = AssetManager.CameraBehaviour;
	}

	/// <summary>
	/// Removes exactly the handlers added in OnEnable, so enabling the object again does not
	/// subscribe them twice.
	/// </summary>
	protected override void OnDisable() {
		base.OnDisable();
		Climbing climb = AssetManager.Player.GetComponent<Climbing>();
		climb.StartedClimb -= StartedClimbing;
		climb.StoppedClimb -= StoppedClimbing;
		climb.FinishedClimb -= FinishedClimbing;
	}

	#region Climb events

	public void StartedClimbing() {
		if (!eventActivated && IsPlayerInTrigger) {
			// A climb start during the delay restarts the pending run instead of adding a second one.
			if (activateEventRoutine != null) StopCoroutine(activateEventRoutine);
			activateEventRoutine = StartCoroutine(ActivateEvent());

		}
	}

	public void StoppedClimbing() {
		if (!eventActivated && IsPlayerInTrigger) {
		}
	}

	public void FinishedClimbing() {
		if (!eventActivated && IsPlayerInTrigger) {
			// If player climbs out safely this will be activated, and do nothing
		}
	}

	#endregion

	#region Exit pipe trigger events

	IEnumerator ActivateEvent() {

		// Waits waitOnCrawlDelay (1 s by default) before committing; a new climb start in that
		// window restarts this wait.
		yield return new WaitForSeconds(waitOnCrawlDelay);

		Debug.Log("Activating Level04 ending event");

		eventActivated = true;
		behaviour.gameObject.SetActive(false);

		ambBottles.Deactivate();
		ambHeap.Deactivate();
		// Start heap eats teddybear sequence
		InputHandler.acceptMovementInput = false;
		InputHandler.acceptRotationInput = false;

		// The animated kid mesh stays hidden until the callback below swaps it in for the normal
		// player mesh.
		playerMeshAnimation.enabled 	 = false;
		teddyAttachedToKidMesh.enabled 	 = false;
		teddyController.canBeUsed 		 = false;
		teddyController.enabled 		 = false;

		heapEatsTeddyAnimation.gameObject.SetActive (true);

		// Fires four seconds after being queued and adds the distortion effect and the caught
		// sound.
		DelayedExecution.AddDelayedCallback(4, () => {
			cam.ScaryFx(0.5f, ScaryFXDistortAndOverlay.DistortionType.RANDOMIZE, false);
			audioHeapCaughtYou.PlayAll();
		}, false);

		// Start animation
		heapEatsTeddyAnimation.Play ();
		// Moves the caught sound to the cinematic camera parent, so it plays from where the camera
		// will end up.
		audioHeapCaughtYou.transform.position = heapEatsTeddyCameraParent.position;
		audioKid.PlayAll();
	
		// Add animation callbacks
		DelayedExecution.AddDelayedCallback (delayBeforeTurningOnKidMeshInAnimation, () => {
			playerMesh.enabled 		  = false;
			playerMeshAnimation.enabled = true;
		}, false);
		// Waiting the same delay as the mesh swap means the callbacks below are queued after the
		// swap has been due.
		yield return new WaitForSeconds (delayBeforeTurningOnKidMeshInAnimation);
		// Queued for about one frame later, this records the camera's world pose just before
		// reparenting it, so the blend starts from exactly where the camera was.
		DelayedExecution.AddDelayedCallback (Time.deltaTime, () => {
						// Start camera rotation by declaring variables
			cameraSmoothStartPosition = cameraTransform.position;
			cameraSmoothStartRotation = cameraTransform.rotation;
			cameraTransform.parent = heapEatsTeddyCameraParent;
			cameraSmoothStartTime = Time.time;
			doCameraSmooth = true;
		}, false);

		// These are queued after the wait, so their delays start later than Play: with a 10 s clip
		// and default values, the fade starts about 0.7 + 10 − 2 = 8.7 s after the animation
		// begins and lasts 0.5 s.
		DelayedExecution.AddDelayedCallback (heapEatsTeddyAnimation.clip.length-cameraFadeBeforeAnimationOver, () => {
			cam.FadeCameraTo (Color.black, cameraFadeDuration, 0.0f, 1.0f, iTween.EaseType.easeInOutQuad);
			// The audio fade is 0.01 s shorter than the picture fade, so it ends just before the
			// screen finishes fading.
			AudioManager.FinalFadeDown (cameraFadeDuration - 0.01f);
		}, false);

		// With the same 10 s clip, about 0.7 + 10 + 5 = 15.7 s after Play the camera fade is
		// called again and the player is moved to playerTeleportLocation.
		DelayedExecution.AddDelayedCallback (heapEatsTeddyAnimation.clip.length+5.0f, () => {
			cam.FadeCameraTo (Color.black, cameraFadeDuration, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad);
			player.position = playerTeleportLocation.position;
		}, false);

	}

	void Update() {
		if (doCameraSmooth) { LerpCameraToZero (); }
	}

	/// <summary>
	/// ConvertRange maps the elapsed time from 0..cameraSmoothDuration onto 0..1, and the result is
	/// clamped: with 0.3 s, 0.15 s elapsed gives t = 0.5, halfway from the recorded start pose to
	/// the parent's pose.
	/// </summary>
	void LerpCameraToZero() {
		float tCurrentTime 		= Time.time - cameraSmoothStartTime;
		float t 				= MathUtils.ConvertRange(0.0f, cameraSmoothDuration, 0.0f, 1.0f, tCurrentTime);
		t 						= Mathf.Clamp01 (t);

		// Change positions
		cameraTransform.position = Vector3.Lerp (cameraSmoothStartPosition, cameraTransform.parent.position, t);
		cameraTransform.rotation = Quaternion.Lerp (cameraSmoothStartRotation, cameraTransform.parent.rotation, t);

		// Stop smoothing?
		if (t >= 1.0f) {
			doCameraSmooth = false;
			cameraTransform.localPosition = Vector3.zero;
			cameraTransform.localRotation = Quaternion.identity;
		}
	}

	/// <summary>
	/// Swaps the intact teddy for the armless mesh plus the separate arm, and plays the rip
	/// particles.
	/// </summary>
	public void TeddyArmRip() {
		teddyArm.enabled = true;
		teddyMesh.enabled = false;
		teddyMeshWithoutArm.enabled = true;
		teddyArmRipParticles.Play();

	}
	#endregion
}
