/*
 * Runs a DLC ending cutscene: once the player clicks the bunny doll, it hands the player to an
 * animated mom object, schedules timed bunny reactions, turns, music and a fade, then loads
 * another level. Update does the per-frame work: it moves the snow with the player, keeps the
 * carried player kinematic, watches for the click and picks the voice-over language.
 * StartEndingSequence owns the timeline. ParticleSystemFollow, called with trigger-type strings,
 * switches between the player-following snow and the outdoor particle systems. Start must run
 * before the click, since it caches the player's raycaster, rigidbody and "DLCending" animation
 * state that the sequence uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelDLC_Event_Ending : EventBase {
    [SerializeField]
    private Rigidbody bunnyDoll;

    [SerializeField]
    private Animation momEndingAnimation;

    [SerializeField]
    private Transform momEndingAnimationKidParent;

    [SerializeField]
    private float delayBeforeMomStartTurning = 10.0f;

    [SerializeField]
    private float momTurningDuration = 5.0f;

    [SerializeField]
    private float timeToMoveMomDownwards = 3.5f;

    [SerializeField]
    private ParticleSystem snowParticleSystemFollowingPlayer;

    [SerializeField]
    private ParticleSystem snowParticleSystemAttachedToCamera;

    [SerializeField]
    private ParticleSystem[] particleSystemsToStopWhenPlayerIsOutside;

    [SerializeField]
    private Transform objectsFollowingPlayerInSnowyIntro;

    [SerializeField]
    private Light endingDirectionalLight;

    [SerializeField]
    private Transform momEndOrientation;

    [SerializeField]
    private Transform momEndPositionY;

    [SerializeField]
    private Color cameraFadeOutColor = Color.black;

    [SerializeField]
    private float cameraFadeOutDuration = 3.0f;

    [SerializeField]
    private float waitBeforeLoadingLevel = 5.0f;

    [SerializeField]
    private string levelToLoadAfterFade = "_Credits";

    [SerializeField]
    private float timeBeforeFadeout = 23.0f;

    [SerializeField]
    private float delayBeforeBunnyStartled = 4.0f;

    [SerializeField]
    private float delayBeforeBunnyLeftBehindAnim = 5.0f;

    [SerializeField]
    private Renderer blackPlaneForCameraFadeout;

    /// <summary>
    /// Cached in Start from the player's Animation component; the sequence sets its layer and plays
    /// it by name.
    /// </summary>
    private AnimationState kidEndingAnimation;

    [SerializeField]
    private LevelDLC_Event_Ending_Bunny_Sob _bunnySob;

    /// <summary>
    /// True while the player is in the snowy area, so Update moves both snow systems and
    /// objectsFollowingPlayerInSnowyIntro with the player and camera each frame.
    /// </summary>
    private bool particleSystemFollow;

    private PlayerRaycaster raycaster;

    /// <summary>
    /// True from the moment the player is parented to the mom until just before the level load;
    /// Update keeps re-applying isKinematic during that span.
    /// </summary>
    private bool playerIsCarriedAndShouldBeKinematic;

    private Rigidbody playerRb;

    [SerializeField]
    private AudioStuff audios = new AudioStuff();

    protected override void PlayerEnteredTrigger()
    {
        base.PlayerEnteredTrigger();
        bunnyDoll.GetComponent<Animator>().SetTrigger("Happy");
    }

    protected override void PlayerExitedTrigger()
    {
        base.PlayerExitedTrigger();
        // Parks the player-following objects 50 units below the world origin; while
        // particleSystemFollow is true, Update moves them back to the player each frame.
        objectsFollowingPlayerInSnowyIntro.transform.position = (Vector3.down * 50.0f);
    }

    private void Start()
    {
        // The fade writes alpha to the shared material, so it is zeroed here and the plane starts
        // hidden.
        blackPlaneForCameraFadeout.sharedMaterial.SetFloat("_Alpha", 0.0f);
        blackPlaneForCameraFadeout.gameObject.SetActive(false);
        // The light stays dark until ParticleSystemFollow receives "OnTriggerEnter".
        endingDirectionalLight.intensity = 0.0f;
        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
        kidEndingAnimation = AssetManager.Player.GetComponent<Animation>()["DLCending"];
        playerRb = AssetManager.Player.GetComponent<Rigidbody>();

        bunnyDoll.GetComponent<Animator>().SetTrigger("Alone");
    }

    private void Update()
    {
        if (particleSystemFollow)
        {
            snowParticleSystemFollowingPlayer.transform.position = AssetManager.Player.transform.position;
            snowParticleSystemAttachedToCamera.transform.position = AssetManager.MainCamera.transform.position;
            snowParticleSystemAttachedToCamera.transform.rotation = AssetManager.MainCamera.transform.rotation;
            objectsFollowingPlayerInSnowyIntro.transform.position = AssetManager.Player.transform.position;
        }

        // Re-applied every frame while GameManager reports gameplay, so any other code that clears
        // isKinematic on the carried player is overridden within one frame.
        if (playerIsCarriedAndShouldBeKinematic && GameManager.State == GameState.Gameplay)
        {
            playerRb.isKinematic = true;
        }

        // StartEndingSequence sets EventCompleted before its first yield, so the click check below
        // cannot start the sequence a second time. The language volume check also stops once the
        // ending has begun.
        if (EventCompleted)
        {
            return;
        }

        if (Click(bunnyDoll)) {
            StartCoroutine(StartEndingSequence());
            audios.ambOff01.FadeDownAll(3.0f);
            audios.ambOff02.FadeDownAll(3.0f);
        }

        SetAudioLanguageVolume();
    }

    /// <summary>
    /// Keeps one of the two voice-over sources audible: the Norwegian track only when that language
    /// is selected, otherwise the default track.
    /// </summary>
    private void SetAudioLanguageVolume()
    {
        string selectedAudioLanguage = Settings.SelectedAudioLanguage;
        if (selectedAudioLanguage == "Norwegian") {
            audios.momEnding.SetVolumeAll(0.0f);
            audios.momEndingNorwegian.SetVolumeAll(1.0f);
        }
        else {
            audios.momEnding.SetVolumeAll(1.0f);
            audios.momEndingNorwegian.SetVolumeAll(0.0f);
        }
    }

    /// <summary>
    /// Any string other than "OnTriggerEnter" or "OnTriggerExit" is ignored.
    /// </summary>
    public void ParticleSystemFollow(string triggerType)
    {
        if (triggerType == "OnTriggerEnter") {
            particleSystemFollow = true;
            snowParticleSystemFollowingPlayer.enableEmission = true;
            snowParticleSystemAttachedToCamera.enableEmission = true;
            for (int i = 0; i < particleSystemsToStopWhenPlayerIsOutside.Length; i++) {
                particleSystemsToStopWhenPlayerIsOutside[i].enableEmission = false;
            }
            // The exit branch does not reset this, so the light keeps 0.2 once the player has
            // entered.
            endingDirectionalLight.intensity = .2f;
        }
        else if (triggerType == "OnTriggerExit") {
            particleSystemFollow = false;
            snowParticleSystemFollowingPlayer.enableEmission = false;
            snowParticleSystemAttachedToCamera.enableEmission = false;
            for (int i = 0; i < particleSystemsToStopWhenPlayerIsOutside.Length; i++) {
                particleSystemsToStopWhenPlayerIsOutside[i].enableEmission = true;
            }
        }
    }

    /// <summary>
    /// True only when PlayerRaycaster.TryClickObject succeeds for the given rigidbody.
    /// </summary>
    bool Click(Rigidbody r) {
        if (raycaster.TryClickObject(r)) {
            return true;
        }
        return false;
    }

    IEnumerator StartEndingSequence() {
        _bunnySob.StartEndSequence();
        EventCompleted = true;
        // A crawling player is stood up first, with a one-second wait before the custom animation
        // is requested.
        if (CrawlingController.IsCrawling)
        {
            AssetManager.Player.GetComponent<KidController>().Crawling.TryStopCrawling();
            yield return new WaitForSeconds(1.0f);
        }
        // Polls once per frame until CustomAnimation accepts the request; the movement and camera
        // changes below only happen after it succeeds.
        while (!CustomAnimation.TryStartCustomAnimation())
        {
            yield return null;
        }
        CustomAnimation.DisablePlayerMovement();
        AssetManager.CameraBehaviour.SetAngleLimits(-60, 60, -60, 60);
        AssetManager.CameraBehaviour.UseMouseXForTwistBone = true;
        playerIsCarriedAndShouldBeKinematic = true;
        player.GetComponent<Rigidbody>().isKinematic = true;
        // The mom is placed at the player's current pose, and the player is then parented to the
        // mom's kid transform so the mom animation carries them.
        momEndingAnimation.transform.position = player.GetComponent<Rigidbody>().position;
        momEndingAnimation.transform.rotation = player.GetComponent<Rigidbody>().rotation;
        momEndingAnimation.gameObject.SetActive(true);
        player.transform.parent = momEndingAnimationKidParent;

        string audioLanguage = Settings.SelectedAudioLanguage;
        if (audioLanguage == "Norwegian") {
            audios.momEndingNorwegian.PlayAll();
        } else {
            audios.momEnding.PlayAll();
        }
        // This and every later callback is queued only after any crawling wait and CustomAnimation
        // polling have finished.
        DelayedExecution.AddDelayedCallback(5.5f, delegate {
            audios.musicMelody.NewRandomizedClipAndPlay();
        });
        DelayedExecution.AddDelayedCallback(5.5f, delegate {
            audios.musicChords.FadeUpAll(5.0f);
        });

        kidEndingAnimation.layer = 895936;
        AssetManager.Player.GetComponent<Animation>().Play(kidEndingAnimation.name);
        AssetManager.CameraBehaviour.DoF(10.0f, 1.0f, 2.0f);

        DelayedExecution.AddDelayedCallback(delayBeforeBunnyStartled, delegate {
            bunnyDoll.GetComponent<Animator>().SetTrigger("Startled");
        });

        DelayedExecution.AddDelayedCallback(delayBeforeBunnyLeftBehindAnim, delegate {
            bunnyDoll.GetComponent<Animator>().SetTrigger("LeftBehind");
        });

        DelayedExecution.AddDelayedCallback(delayBeforeMomStartTurning, delegate {
            iTween.RotateTo(momEndingAnimation.gameObject, iTween.Hash("y", momEndOrientation.eulerAngles.y, "time", momTurningDuration, "easetype", iTween.EaseType.easeInOutCubic));
            // The bunny's parent turns to momEndOrientation's yaw minus 180 degrees, so it ends
            // facing the opposite way, with the same duration and easing as the mom.
            iTween.RotateTo(bunnyDoll.transform.parent.gameObject, iTween.Hash("y", momEndOrientation.eulerAngles.y - 180, "time", momTurningDuration, "easetype", iTween.EaseType.easeInOutCubic));
        });

        DelayedExecution.AddDelayedCallback(timeBeforeFadeout, delegate {
            StartCoroutine(FadeOutCameraWithPlaneThatPreservesSnow(cameraFadeOutDuration));
            // Stretches the audio fade so that it ends half a second before the level loads.
            // Example: a 40 s "Ending" clip with the defaults gives 40 - 23 + 5 - 0.5 = 21.5 s.
            // Starting 23 s in, the fade ends at 44.5 s, while the load comes at 40 + 5 = 45 s.
            float timeBeforeVolumeFadesAway = momEndingAnimation["Ending"].length - timeBeforeFadeout + waitBeforeLoadingLevel - 0.5f;
            StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeDown, timeBeforeVolumeFadesAway, 0.0f));
            StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Effect, AudioCoroutine.FadeDown, timeBeforeVolumeFadesAway, 0.0f));
            StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Kid, AudioCoroutine.FadeDown, timeBeforeVolumeFadesAway, 0.0f));
            StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Monster, AudioCoroutine.FadeDown, timeBeforeVolumeFadesAway, 0.0f));
            StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Music, AudioCoroutine.FadeDown, timeBeforeVolumeFadesAway, 0.0f));
        });

        // MoveBy takes a relative offset, so the height difference is measured now, while the mom
        // is still at the player's height. For example, a target at y 1 and the mom at y 3 give
        // -2, which ends the move at y 1.
        float distanceToMoveMomDownwards = momEndPositionY.position.y - momEndingAnimation.transform.position.y;
        // This delay is a fixed 23 seconds, independent of timeBeforeFadeout.
        DelayedExecution.AddDelayedCallback(23.0f, delegate {
            iTween.MoveBy(momEndingAnimation.gameObject, iTween.Hash("y", distanceToMoveMomDownwards, "time", timeToMoveMomDownwards, "easetype", iTween.EaseType.easeInOutSine));
        });

        // Waits the full length of the mom's "Ending" clip, then fades the camera over
        // waitBeforeLoadingLevel seconds and waits that long again before tearing down.
        yield return new WaitForSeconds(momEndingAnimation["Ending"].length);
        AssetManager.CameraBehaviour.FadeCameraTo(cameraFadeOutColor, waitBeforeLoadingLevel, 0f);

        yield return new WaitForSeconds(waitBeforeLoadingLevel);
        // Controls, camera limits and depth of field are restored before loading, undoing the
        // changes made when the sequence began.
        playerIsCarriedAndShouldBeKinematic = false;
        AssetManager.CameraBehaviour.UseMouseXForTwistBone = false;
        CustomAnimation.UnlimitCameraMovement();
        CustomAnimation.EnablePlayerMovement();
        CustomAnimation.StopCustomAnimation();
        AssetManager.CameraBehaviour.SetAngleLimits(-180, 180, -80, 80);
        AssetManager.CameraBehaviour.ResetDoF();
        Application.LoadLevel(levelToLoadAfterFade);
    }

    /// <summary>
    /// Parents the plane 0.05 units in front of the camera and raises its shared material's
    /// "_Alpha" from 0 toward 1 over fadeTime seconds; the plane stays attached until Revert.
    /// </summary>
    private IEnumerator FadeOutCameraWithPlaneThatPreservesSnow(float fadeTime) {
        blackPlaneForCameraFadeout.gameObject.SetActive(true);
        blackPlaneForCameraFadeout.transform.parent = AssetManager.MainCamera.transform;
        blackPlaneForCameraFadeout.transform.localPosition = Vector3.forward * 0.05f;
        blackPlaneForCameraFadeout.transform.localRotation = Quaternion.identity;
        float startTime = Time.time;
        float endTime = startTime + fadeTime;
        float t = 0.0f;
        while (Time.time < endTime) {
            // Adds deltaTime / fadeTime each frame. For example, fadeTime 3 at 60 fps adds about
            // 0.0056 per frame and reaches about 1 after 180 frames. The loop stops on elapsed
            // time, so the last value can fall slightly short of 1.
            t += 1.0f / (fadeTime / Time.deltaTime);
            blackPlaneForCameraFadeout.sharedMaterial.SetFloat("_Alpha", Mathf.Lerp(0.0f, 1.0f, t));
            yield return null;
        }
    }

    public override void Revert()
    {
        base.Revert();
        // Restores the dark light and hidden plane set in Start and detaches the plane from the
        // camera; the material's alpha is left as the fade set it.
        endingDirectionalLight.intensity = 0.0f;
        blackPlaneForCameraFadeout.gameObject.SetActive(false);
        blackPlaneForCameraFadeout.transform.parent = null;
    }

    public void CompleteEvent() {

    }

    [Serializable]
    public class AudioStuff {
        public PlayerAudioSource ambOff01;
        public PlayerAudioSource ambOff02;
        public PlayerAudioSource musicChords;
        public PlayerAudioSource musicMelody;
        public PlayerAudioSource momEnding;
        public PlayerAudioSource momEndingNorwegian;
    }
}
