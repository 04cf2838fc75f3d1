/*
 * Tracks whether the main camera is on the inner side of a plane through inwardsFacingTransform,
 * checked only while the player is in the trigger. Crossing inward fades the listener's audio
 * animation forward, turns on dense-fog effects and flashes the camera white; crossing outward
 * reverses the fade, turns the effects off and flashes again.
 */
using UnityEngine;

public class TriggerImaginationVolume : EventBase {
	private const string ImaginationAudioFadeInAnimationName = "ImaginationAudioFadeIn";

	[SerializeField]
	private Transform inwardsFacingTransform;

	private Plane plane;
	private bool isCameraInVolume;

	private AnimationState FadeInAnimationState {
		get { return AssetManager.AudioListener.GetComponent<Animation>() [ImaginationAudioFadeInAnimationName]; }
	}

	protected override void OnEnable() {
		base.OnEnable();
		// Built once per enable; later moves of the transform take effect only on re-enable.
		plane = new Plane(inwardsFacingTransform.forward, inwardsFacingTransform.position);
	}

	private void Update () {
		if (!IsPlayerInTrigger) return;

		var cameraPosition = AssetManager.MainCamera.transform.position;

		if (plane.GetSide(cameraPosition)) {
			// isCameraInVolume makes each crossing fire once rather than every frame.
			if (!isCameraInVolume) {
				EnteredVolume();
			}
		}
		else {
			if (isCameraInVolume) {
				ExitedVolume();
			}
		}
	}

	public void EnteredVolume () {
		isCameraInVolume = true;

		FadeInAnimationState.speed = 1f;
		// A fade already playing only changes direction from its current point; an idle one
		// restarts from the start.
		if (!AssetManager.AudioListener.GetComponent<Animation>().isPlaying) {
			FadeInAnimationState.normalizedTime = 0f;
			AssetManager.AudioListener.GetComponent<Animation>().Play(FadeInAnimationState.name);
		}

		AssetManager.CameraBehaviour.ScaryFx(0, ScaryFXDistortAndOverlay.DistortionType.DenseFog, true, 1, 0);
		ApplyCameraFlash();
	}

	private void ApplyCameraFlash() {
		AssetManager.CameraBehaviour.FadeCameraTo(Color.white, 0.05f, 0, 0.2f, iTween.EaseType.easeInOutQuad);

		DelayedExecution.AddDelayedCallback(.1f, () => {
			AssetManager.CameraBehaviour.FadeCameraTo(Color.white, 0.5f, 0, 0, iTween.EaseType.easeInOutQuad);
		}, false, DelayedExecution.Mode.Normal);
	}

	public void ExitedVolume () {
		isCameraInVolume = false;

		FadeInAnimationState.speed = -1f;
		if (!AssetManager.AudioListener.GetComponent<Animation>().isPlaying) {
			FadeInAnimationState.normalizedTime = 1f;
			AssetManager.AudioListener.GetComponent<Animation>().Play(FadeInAnimationState.name);
		}


		AssetManager.CameraBehaviour.DisableScaryFx(0);
		ApplyCameraFlash();
	}
}
