/*
 * Runs the same audio fade as TriggerImaginationVolume, but driven by the base class's player
 * enter and exit callbacks instead of a plane, and also switches full desaturation on the main
 * camera on entry and off on exit.
 */
using UnityEngine;

public class TriggerImaginationVolumeSphere : EventBase {
	private const string ImaginationAudioFadeInAnimationName = "ImaginationAudioFadeIn";

	private AnimationState FadeInAnimationState {
		get { return AssetManager.AudioListener.GetComponent<Animation>() [ImaginationAudioFadeInAnimationName]; }
	}

    protected override void PlayerEnteredTrigger()
    {
        EnteredVolume();
    }
     
    protected override void PlayerExitedTrigger()
    {
        ExitedVolume();
    }

	public void EnteredVolume () {
		FadeInAnimationState.speed = 1f;
		// If the fade is still running it just reverses from its current point; otherwise it
		// starts from time 0.
		if (!AssetManager.AudioListener.GetComponent<Animation>().isPlaying) {
			FadeInAnimationState.normalizedTime = 0f;
			AssetManager.AudioListener.GetComponent<Animation>().Play(FadeInAnimationState.name);
		}

		AssetManager.CameraBehaviour.ScaryFx(0f, ScaryFXDistortAndOverlay.DistortionType.DenseFog, false, 0f, 0f);
		AssetManager.MainCamera.GetComponent<Desaturate>().enabled = true;
		AssetManager.MainCamera.GetComponent<Desaturate>().amount = 1f;
	}

	public void ExitedVolume () {
		FadeInAnimationState.speed = -1f;
		if (!AssetManager.AudioListener.GetComponent<Animation>().isPlaying) {
			FadeInAnimationState.normalizedTime = 1f;
			AssetManager.AudioListener.GetComponent<Animation>().Play(FadeInAnimationState.name);
		}

		AssetManager.CameraBehaviour.DisableScaryFx(0f);
		// Zeroes the amount before disabling, the reverse of the entry order.
		AssetManager.MainCamera.GetComponent<Desaturate>().amount = 0f;
		AssetManager.MainCamera.GetComponent<Desaturate>().enabled = false;
	}
}
