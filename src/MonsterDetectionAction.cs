/*
 * Reacts to this object coming into camera view with a burst of audio and visual fear effects, and
 * removes them once it has been out of view long enough. Update polls visibility every 0.1
 * seconds. OnInitiatedContact and OnLostContact test the activated flag, so each runs only on a
 * change of state. Activation fades audio-type volume modifiers, activates ambience players, fades
 * up audio sources, and starts scary FX and a camera shake; loss reverses each of these except the
 * shake. Disabling the component forces the loss path.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CameraFunctions))]
public class MonsterDetectionAction : MonoBehaviour
{
    private CameraFunctions cameraFunctions;
    private float nextCheck;
    private float timeLastSeen;
    private bool activated;
    private bool scaryfxActivateOnSecondaryCamera;

	[SerializeField]
	List<VolumeType> volumeTypes = new List<VolumeType>();

    [System.Serializable]
    private class VolumeType
    {
		public AudioType type;
		public float desiredModifier = 1f;
		public float activationDuration = 1f;
    }

    [SerializeField]
    private AudioSources audioSources = new AudioSources();
    [System.Serializable]
    private class AudioSources
    {
        /// <summary>
        /// Fade-in time for the sources; fading out uses timeBeforeFadeOutAfterNotSeen instead.
        /// </summary>
        public float activationDuration = 1f;
        public List<PlayerAudioSource> sources = new List<PlayerAudioSource>();
    }
    [SerializeField]
    List<AmbiencePlayer> ambiencePlayers = new List<AmbiencePlayer>();

    [SerializeField]
    private float timeBeforeFadeOutAfterNotSeen = 3f;
    [SerializeField]
    private float scaryFxFadeInDuration = 0.5f;
    [SerializeField]
    private bool doDesaturateAndNoise = true;
    [SerializeField]
    private float desaturateValue = 0.5f;
    [SerializeField]
    private float noiseValue = 5f;
    [SerializeField]
    private float scaryFxFadeOutDuration = 5f;
    [SerializeField]
    private CameraShake.CameraShakeData cameraShakeData = new CameraShake.CameraShakeData(1, 3, 0);

    // Do your thing..
    void Start()
    {
        cameraFunctions = GetComponent<CameraFunctions>();
        ReferenceVerifier.VerifyAllReferences<MonsterDetectionAction>(this);
    }

    void OnDisable()
    {
        OnLostContact();
    }

    // Update is called once per frame
    void Update()
    {
        // A check at 2.03 s schedules the next one for 2.13 s.
        if (nextCheck > Time.time)
            return;
        nextCheck = Time.time + 0.1f;

        if (cameraFunctions.IsWithinCameraView(false))
        {
            timeLastSeen = Time.time;
            // Called on every visible check; the activated flag makes repeats return at once.
            OnInitiatedContact();
        }
        else if (timeLastSeen + timeBeforeFadeOutAfterNotSeen < Time.time)
            OnLostContact();
    }
    
    private void OnInitiatedContact()
    {
        if (activated)
            return;
        if (Debug.isDebugBuild)
            Debug.Log("Contact initiated");
        activated = true;
        VolumeTypeModification();
        AmbienceModification();
        PlayerAudioSourceModification(true, audioSources.activationDuration);
        AssetManager.CameraBehaviour.ScaryFx(scaryFxFadeInDuration, ScaryFXDistortAndOverlay.DistortionType.Monster, doDesaturateAndNoise, desaturateValue, noiseValue);
        AssetManager.CameraBehaviour.CameraShakeAngular(cameraShakeData);
    }

    private void OnLostContact()
    {
        if (!activated)
            return;
        if (Debug.isDebugBuild)
            Debug.Log("Lost contact");
        activated = false;

        VolumeTypeModification(false);
        AmbienceModification(false);
        PlayerAudioSourceModification(false, timeBeforeFadeOutAfterNotSeen);
        AssetManager.CameraBehaviour.DisableScaryFx(scaryFxFadeOutDuration);
    }

    void VolumeTypeModification(bool activation = true)
    {
        // Stops every coroutine on this component, including fades from the previous transition,
        // so an older fade cannot keep running against the new one.
        StopAllCoroutines();

        // Unity cannot start coroutines on an inactive GameObject, so when OnDisable runs on
        // deactivation the modifiers are not faded back.
        if (!gameObject.activeInHierarchy)
            return;

        if (activation)
        {
			foreach (VolumeType volumeType in volumeTypes)
            {
                StartCoroutine(AudioManager.ModifierFade(volumeType.type, volumeType.activationDuration, volumeType.desiredModifier));
            }
        }
        else
        {
			foreach (VolumeType volumeType in volumeTypes)
            {
                StartCoroutine(AudioManager.ModifierFade(volumeType.type, timeBeforeFadeOutAfterNotSeen, 1f));
            }
        }
    }

    void AmbienceModification(bool activation = true)
    {
        foreach (AmbiencePlayer player in ambiencePlayers)
        {
            if (activation)
                player.Activate();
            else
                player.Deactivate();
        }
    }

    void PlayerAudioSourceModification(bool activation, float fadeTime)
    {
        if (audioSources == null || audioSources.sources.Count <= 0)
            return;

        foreach (PlayerAudioSource playerAudio in audioSources.sources)
        {
            if (activation)
            {
                // Each activation picks a fresh random clip before fading up.
                playerAudio.NewRandomizedClip();
                playerAudio.FadeUpAll(fadeTime);
            }
            else
            {
                 // A silent source is stopped outright instead of faded.
                 if (playerAudio.GetAverageVolume() > 0f)
                    playerAudio.FadeDownAll(fadeTime);
                else
                    playerAudio.StopAll();
            }
        }
    }
	
}
