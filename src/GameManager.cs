/*
 * Runs the in-game pause menu and the per-frame system chores around it. Update watches Escape,
 * the gamepad Menu button and, on the menu's top page, Action2. ToggleMenuVisibility then starts
 * either ShowMenuInternal or ContinueGame. Those coroutines drive the static State from Playing
 * through EnteringMenu to IngameMenu, and back through ExitingMenu or
 * WaitingForHandsDownAnimation. Entering can raise the hands, fade to black, hide the player mesh,
 * blur and fade the audio out; leaving undoes this and restores time scale and volume. Each frame
 * also sets the cursor from State and keeps gamepad vibration going. When the two stored user IDs
 * differ, the menu is forced open rather than toggled.
 */
using System;
using System.Collections;
using System.Linq;
using InControl;
using UnityEngine;

[AddComponentMenu("Obvaria/Managers/Game Manager")]
public class GameManager : Singleton<GameManager>
{
    //------------ SettingsMenu Stuff ------------------
    public GUISkin menuSkin;
    [SerializeField] public GameObject gammaImageRendererPrefab;

    /// <summary>
    /// Set only in ShowMenuInternal after the fade to black; ContinueGame reads it to decide
    /// whether to fade again and bring back the mesh and blur.
    /// </summary>
    private bool didDisablePlayerMesh; //tells whether the player mesh was disables when pressing esc
    /// <summary>
    /// The enter fade-to-black duration is subtracted from the hands animation duration, so the
    /// fade finishes as the hands arrive in front of the face.
    /// </summary>
    [SerializeField]
    private float enterMenuFadeToBlackDuration                                     = 0.3f;

    [SerializeField] private iTween.EaseType enterMenuFadeToBlackEaseType          = iTween.EaseType.easeInSine;
    [SerializeField]
    private float             enterMenuFadeFromBlackDuration                       = 0.3f;

    [SerializeField] private iTween.EaseType enterMenuFadeFromBlackEaseType        = iTween.EaseType.easeOutSine;
    [SerializeField]
    private float             exitMenuFadeToBlackDuration                          = 0.3f;

    [SerializeField] private iTween.EaseType exitMenuFadeToBlackEaseType           = iTween.EaseType.easeInSine;
    [SerializeField]
    private float             exitMenuFadeFromBlackDuration                        = 0.3f;

    [SerializeField] private iTween.EaseType exitMenuFadeFromBlackEaseType
        = iTween.EaseType.easeOutSine;

    /// <summary>
    /// Multiplied into exitMenuFadeToBlackDuration each time ContinueGame starts; with the default
    /// of 1 the duration stays unchanged.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    private float exitMenuWaitAfterFadingToBlack = 1f;

    [SerializeField]
    private PlayerAudioSource audioEnterMenu;

    private SavingIndicatorRenderer savingIndicator;

    private BlurEffect blur;

    /// <summary>
    /// Re-fetches the blur component from the new main camera whenever the camera rig changes, so
    /// menu blur targets the active camera.
    /// </summary>
    private void Awake()
    {
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }

    private CameraBehaviour cameraBehaviour;
    private CharacterAnimations characterAnimations;
    /// <summary>
    /// Both IDs are set from the active cloud profile in OnEnable; Update forces the menu open
    /// whenever they differ.
    /// </summary>
    public  static int        PlayingUser = -1000;
    public static int CurrentPlayingUser = -1000;

    public static bool profileMismatch = false;
    private float masterVolume;

    private SettingsMenuRenderer menuRenderer;

    private Transform lookAtTarget;

    /// <summary>
    /// Holds the localization level active when the menu opened, so ContinueGame can switch back
    /// from the "Menu" localization.
    /// </summary>
    private string lastLevelName = String.Empty;

    //Private
    private SkinnedMeshRenderer playerMesh;
    /// <summary>
    /// Looked up on this GameObject at first access and again on any later access while still null.
    /// </summary>
    public  SavingIndicatorRenderer SavingIndicator
    {
        get
        {
            if (savingIndicator == null)
            {
                savingIndicator = GetComponent<SavingIndicatorRenderer>();
            }

            return savingIndicator;
        }
    }

    /// <summary>
    /// Depends on menuRenderer, which OnEnable assigns; any use before that throws.
    /// </summary>
    private SettingsMenu SettingsMenu
    {
        get { return menuRenderer.settingsMenu; }
    }

    private Transform player;

    /// <summary>
    /// This class sets Playing, EnteringMenu, ExitingMenu, WaitingForHandsDownAnimation and
    /// IngameMenu; here the other states are only read, for cursor handling and for ShowMenu.
    /// </summary>
    public enum SystemState
    {
        Playing,
        EnteringMenu,
        ExitingMenu,
        WaitingForHandsDownAnimation,
        IngameMenu,
        SceneLoading,
        ArtbookScreen,
        SoundtrackScreen,
        CrankDirectInput,
        PictureViewer,
    }

    /// <summary>
    /// Static shortcut to the singleton's state, so it needs a live GameManager instance.
    /// </summary>
    public static SystemState State
    {
        get { return Singleton<GameManager>.Instance.state; }
        set { Singleton<GameManager>.Instance.state = value; }
    }

    private void RigChanged(CameraRigReferences.RigState state)
    {
        blur = AssetManager.MainCamera.GetComponent<BlurEffect>();
    }

    private void Start()
    {
        DelayedExecution.AddDelayedCallback(1f, () => PersistentSingleton<Pajamas>.Instance.ChangePajamas());
    }

    /// <summary>
    /// True if any slide event in the scene has the player sliding; ShowMenuInternal then skips the
    /// hands animation.
    /// </summary>
    private bool IsCurrentlySliding
    {
        get { return Find.InScene<Level02Event_Slide>().Any(slide => slide.IsPlayerCurrentlySliding); }
    }

    private SystemState state;

    private KidController _kidController;
    /// <summary>
    /// Caches the player, its "Kid" mesh and the settings menu renderer by child name, so those
    /// children must exist under the player.
    /// </summary>
    private void OnEnable()
    {
        if (!AssetManager.Player)
        {
            return;
        }
        player     = AssetManager.Player.transform;
        playerMesh = player.Find("Kid").GetComponent<SkinnedMeshRenderer>();

        menuRenderer         = player.Find(@"Settings Menu Renderer").GetComponent<SettingsMenuRenderer>();
        // Starts disabled; Update turns it on only in IngameMenu or WaitingForHandsDownAnimation.
        menuRenderer.enabled = false;

        Cursor.lockState = CursorLockMode.Confined;

        cameraBehaviour   = AssetManager.CameraBehaviour;
        SettingsMenu.Init(gammaImageRendererPrefab);
        characterAnimations = AssetManager.Player.GetComponent<CharacterAnimations>();

        blur = AssetManager.MainCamera.GetComponent<BlurEffect>();

        //Create a temporary transform for the camera to look at while putting hands in front of face
        lookAtTarget = new GameObject("Menu LookAt Target").transform;
        // ShowMenuInternal moves this hidden object in front of the camera as a look-at point.
        lookAtTarget.gameObject.hideFlags = HideFlags.HideInHierarchy;

        // Fallback when no pause sound is assigned in the inspector; if the path search finds
        // nothing, the field stays null.
        if (!audioEnterMenu)
        {
            var handBackgroundMusic = GameObject.Find(@"PlayerPrefab/CameraCatParent/TwistBone/PlayerAudioSources/Abilities/Pause");
            if (handBackgroundMusic != null)
            {
                audioEnterMenu = handBackgroundMusic.GetComponent<PlayerAudioSource>();
            }
        }

        DelayedExecution.AddDelayedCallback(0.1f, () => SettingsMenu.ApplySettingsToScene());

        GameProgress.Initialize();

        // Both IDs start equal, so there is no mismatch right after enabling.
        PlayingUser = CloudProfile._activeUserID;
        CurrentPlayingUser = CloudProfile._activeUserID;
        profileMismatch = false;
    }

    private void OnUserChanged(int from, int to)
    {
    }

    public bool CurrentUserMismatch()
    {
        return !(PlayingUser == CurrentPlayingUser);
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// True while a key is being rebound or gamma is being adjusted; ToggleMenuVisibility also
    /// refuses to close the menu in these cases.
    /// </summary>
    public bool IsTheMenuBlockingAnyKey()
    {
        return SettingsMenu.IsBindingKey||SettingsMenu.IsAdjustingGamma;
    }

    private void Update()
    {
        if (!AssetManager.Player)
        {
            return;
        }

        if (!CurrentUserMismatch())
        {
            menuRenderer.enabled = State == SystemState.IngameMenu || State == SystemState.WaitingForHandsDownAnimation;
            var pressedEsc = Input.GetKeyDown(KeyCode.Escape);
            var device = InputManager.ActiveDevice;
            {
                pressedEsc |= device.MenuWasPressed;

                // Action2 works as a back button only on the top menu page, not while the options
                // view is shown.
                if (State == SystemState.IngameMenu && !menuRenderer.DisplayOptions)
                {
                    pressedEsc |= device.Action2.WasPressed;
                }
            }

            if (pressedEsc)
            {
                ToggleMenuVisibility();
            }
        }
        else
        {
            // On a user mismatch the renderer is enabled and ShowMenu is tried once. The renderer
            // then stays enabled, so later frames don't retry. ShowMenu acts only from Playing,
            // ArtbookScreen or SoundtrackScreen.
            if (!menuRenderer.enabled)
            {
                menuRenderer.enabled = true;

                ShowMenu();
            }
        }
        // These run in both branches, including during menu transitions.
        HandleCursor();
        HandleGamepadVibration();
        SettingsMenu.Update();
    }

    /// <summary>
    /// Gameplay and transition states confine and hide the cursor. CrankDirectInput frees it but
    /// keeps it hidden. IngameMenu, ArtbookScreen and SoundtrackScreen free and show it. Lock mode
    /// is written only when it differs.
    /// </summary>
    private void HandleCursor()
    {
        if (State != SystemState.IngameMenu && State != SystemState.ArtbookScreen && State != SystemState.SoundtrackScreen && State != SystemState.CrankDirectInput)
        {
            if (Cursor.lockState != CursorLockMode.Confined)
            {
                Cursor.lockState = CursorLockMode.Confined;
            }

            Cursor.visible = false;
        }
        else
        {
            if (State == SystemState.CrankDirectInput)
            {
                if (Cursor.lockState != CursorLockMode.None)
                {
                    Cursor.lockState = CursorLockMode.None;
                }

                Cursor.visible = false;
            }
            else
            {
                if (Cursor.lockState != CursorLockMode.None)
                {
                    Cursor.lockState = CursorLockMode.None;
                }

                Cursor.visible = true;
            }
        }
    }

    /// <summary>
    /// Long vibrations without a curve are refreshed once more than 0.5 s have passed since
    /// VibrationInitiatedTime. Curve vibrations are refreshed with the curve's strength after 0.2
    /// s. Both kinds stop at VibrationEndTime.
    /// </summary>
    private void HandleGamepadVibration()
    {
        if (GamepadVibration.IsVibrating && GamepadVibration.LongVibration && !GamepadVibration.UseStrengthCurve)
        {
            //keep vibrating
            if (Time.time > GamepadVibration.VibrationInitiatedTime + 0.5F)
            {
                GamepadVibration.RefreshVibration();
            }
        }
        else if (GamepadVibration.IsVibrating && GamepadVibration.UseStrengthCurve)
        {
            //evaluate strength curve
            var normalizedVibrationTime = 1f - (GamepadVibration.VibrationEndTime - Time.time) / (GamepadVibration.VibrationEndTime - GamepadVibration.VibrationInitiatedTime);

            var strength = GamepadVibration.VibrationStrengthCurve.Evaluate(normalizedVibrationTime);

            if (Time.time > GamepadVibration.VibrationInitiatedTime + 0.2F)
            {
                GamepadVibration.RefreshVibration(strength);
            }
        }

        if (Time.time >= GamepadVibration.VibrationEndTime && GamepadVibration.IsVibrating)
        {
            GamepadVibration.StopVibration(0);
        }
    }

    private void ToggleMenuVisibility()
    {
        // No pause menu in the "_MainMenu" scene.
        if (Application.loadedLevelName.CompareTo("_MainMenu") == 0)
        {
            return;
        }

        if (State == SystemState.Playing)
        {
            ShowMenu();
        }
        else if (State == SystemState.IngameMenu && !SettingsMenu.IsBindingKey && !SettingsMenu.IsAdjustingGamma)
        {
            HideMenu();
        }
    }

    /// <summary>
    /// A failed save is caught and logged, so HideMenu still goes on to ContinueGame.
    /// </summary>
    private void SaveSettings()
    {

        OnScreenLog.Add("GameManager Save Settings");
        try
        {
            GameFileSerializer.SaveCurrentGameExcludingProgress();
        }
        catch (Exception)
        {
            Debug.LogError("Failed Saving Current Game");
        }
    }

    private void LockCursor()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    /// <summary>
    /// Regaining focus locks the cursor again through a deferred Invoke unless the menu is open;
    /// losing focus frees and shows it.
    /// </summary>
    private void OnApplicationFocus(bool isApplicationFocused)
    {
        if (AssetManager.Player == null)
        {
            return;
        }

        if (isApplicationFocused) {
            if (State != SystemState.IngameMenu) {
                Invoke("LockCursor", 0f);
            }
        }
        else {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible   = true;
        }
    }

    /// <summary>
    /// Does nothing unless the menu is fully open; pass false to close without saving.
    /// </summary>
    public void HideMenu(bool allowSettingsSaving = true)
    {
        if (State == SystemState.IngameMenu)
        {
            if (allowSettingsSaving)
            {
                SaveSettings();
            }

            StartCoroutine(ContinueGame());
        }
    }

    /// <summary>
    /// Accepted only from Playing or the artbook and soundtrack screens; any running vibration is
    /// stopped.
    /// </summary>
    public void ShowMenu()
    {
        if (State == SystemState.Playing || State == SystemState.ArtbookScreen || State == SystemState.SoundtrackScreen)
        {
            StartCoroutine(ShowMenuInternal());
            if (GamepadVibration.IsVibrating) //Turn of player vibration in menu
            {
                GamepadVibration.StopVibration(0);
            }
        }
    }

    /// <summary>
    /// Input, physics, time scale and volume are restored before any fade, so the game runs during
    /// the exit animation. Time scale must be back at 1 before ResetVolume starts, because its
    /// scaled WaitForSeconds would otherwise barely advance. If the hands were not raised, camera
    /// control is unlocked at once.
    /// </summary>
    private IEnumerator ContinueGame()
    {
        InputHandler.acceptMovementInput              = true;
        InputHandler.acceptRotationInput              = true;
        player.GetComponent<Rigidbody>().isKinematic  = false;
        Time.timeScale                                = 1f;
        StartCoroutine("ResetVolume");
        LockCursor();
        cameraBehaviour.LookAtTarget2                 = null;
        State                                         = SystemState.ExitingMenu;
        GameAnalyticsEvent.Send("SystemEvent:Leaving Menu");
        exitMenuFadeToBlackDuration *= exitMenuWaitAfterFadingToBlack;
        if (characterAnimations.AreHandsInFrontOfFace)
        {
                if (didDisablePlayerMesh)
                {
                    // Keeps the menu renderer visible under the fade to black, because Update
                    // enables it in this state; it is switched back to ExitingMenu once the screen
                    // is black.
                    State = SystemState.WaitingForHandsDownAnimation;
                    cameraBehaviour.FadeCameraTo(Color.black, exitMenuFadeToBlackDuration, 0F, 0.5F, exitMenuFadeToBlackEaseType);
                    yield return new WaitForSeconds(exitMenuFadeToBlackDuration);
                    State           = SystemState.ExitingMenu;
                    menuRenderer.enabled = false;
                    playerMesh.enabled    = true;
                    didDisablePlayerMesh  = false;
                    blur.enabled          = false;
                    blur.iterations       = 2;
                    blur.blurSpread       = 0F;
                }
            // Runs whenever the hands are up, even if the mesh was never hidden.
            yield return StartCoroutine(ContinueGameWaitForHandsDown());
        }
        else
        {
            cameraBehaviour.canControlCameraVertical.RemoveFlag(CameraBehaviour.CameraControlLockMasks.SystemScript);
            cameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraBehaviour.CameraControlLockMasks.SystemScript);
        }
        menuRenderer.enabled = false;
        LocalizationManager.SetLevel(lastLevelName);
        State = SystemState.Playing;

    }

    /// <summary>
    /// Starts lowering the hands, then waits so the second fade ends with the animation. For
    /// example, a 1.0 s animation and a 0.3 s fade mean a 0.7 s wait, then 0.3 s of fade. Camera
    /// control is unlocked only afterwards.
    /// </summary>
    private IEnumerator ContinueGameWaitForHandsDown()
    {
        characterAnimations.PutHandsDown();
        yield return new WaitForSeconds(characterAnimations.PutHandsInFrontOfFaceDuration - exitMenuFadeFromBlackDuration);
        cameraBehaviour.FadeCameraTo(Color.black, exitMenuFadeFromBlackDuration, 0F, 0f, exitMenuFadeFromBlackEaseType);
        yield return new WaitForSeconds(exitMenuFadeFromBlackDuration);
        characterAnimations.DisableMenuHandsAnimation();
        cameraBehaviour.canControlCameraVertical.RemoveFlag(CameraBehaviour.CameraControlLockMasks.SystemScript);
        cameraBehaviour.canControlCameraHorizontal.RemoveFlag(CameraBehaviour.CameraControlLockMasks.SystemScript);
    }

    /// <summary>
    /// Locks camera, input and physics, and swaps localization to the menu. The hands animation
    /// plays only when no intro cinematic is running, the player isn't sliding, no action state is
    /// active and the player is standing. In that case the fade, mesh hiding and blur happen behind
    /// it. Afterwards audio fades out and State becomes IngameMenu.
    /// </summary>
    private IEnumerator ShowMenuInternal()
    {
        cameraBehaviour.canControlCameraVertical.AddFlag(CameraBehaviour.CameraControlLockMasks.SystemScript);
        cameraBehaviour.canControlCameraHorizontal.AddFlag(CameraBehaviour.CameraControlLockMasks.SystemScript);
        InputHandler.acceptMovementInput             = false;
        InputHandler.acceptRotationInput             = false;
        player.GetComponent<Rigidbody>().isKinematic = true;
        State                                        = SystemState.EnteringMenu;
        GameAnalyticsEvent.SendWithPlayerPosition("SystemEvent:Entering Menu", Time.timeSinceLevelLoad);
        // Stays zero on the path without hands, so the time freeze below follows without a timed
        // wait.
        var timeUntilFadesAreDone = 0F;
        lastLevelName = LocalizationManager.ActiveLevel.level;
        LocalizationManager.SetMenu("Menu");

        //only show hand animation if in playfield
        var allowHandAnimation = true;
        var level0Cinematic    = Find.FirstInScene<Level00Cinematic_Intro>();
        if (level0Cinematic != null)
        {
            if (level0Cinematic.IsInIntro)
            {
                allowHandAnimation = false;
            }
        }
        if (IsCurrentlySliding)
        {
            allowHandAnimation = false;
        }

        if (AnimationStateMachine.CurrentActionState == AnimationStateMachine.ActionState.None)
        {
            if (AnimationStateMachine.IsStanding)
            {
                if (allowHandAnimation)
                {
                    // One unit ahead of the camera along the player's facing direction.
                    var inFrontOfPlayer = AssetManager.MainCamera.transform.position + player.forward;
                    if (lookAtTarget)
                    {
                        lookAtTarget.position = inFrontOfPlayer;
                        cameraBehaviour.LookAtTarget2 = lookAtTarget;
                    }
                    characterAnimations.PutHandsInFrontOfFace();


                    AudioManager.CheckAndPlay(audioEnterMenu);
                    yield return new WaitForSeconds(characterAnimations.PutHandsInFrontOfFaceDuration - enterMenuFadeToBlackDuration);
                    // The fade and mesh hiding run only if the mesh is currently visible.
                    if (playerMesh.enabled)
                    {
                        cameraBehaviour.FadeCameraTo(Color.black, enterMenuFadeToBlackDuration, 0F, 0.5F, enterMenuFadeToBlackEaseType);
                        yield return new WaitForSeconds(enterMenuFadeToBlackDuration);

                        didDisablePlayerMesh = true;
                        playerMesh.enabled    = false;
                        blur.enabled          = true;
                        blur.iterations       = 2;
                        blur.blurSpread       = 1F;
                        cameraBehaviour.FadeCameraTo(Color.black, enterMenuFadeFromBlackDuration, 0F, 0F, enterMenuFadeFromBlackEaseType);
                        timeUntilFadesAreDone = enterMenuFadeFromBlackDuration;
                    }
                }
            }
        }

        StartCoroutine("LowerVolume");
        State = SystemState.IngameMenu;
        yield return new WaitForSeconds(timeUntilFadesAreDone);

        // If HideMenu ran during the wait, State is no longer IngameMenu and time is not frozen.
        if (State == SystemState.IngameMenu)
        {
            Time.timeScale = 0.000001F;
        }
    }

    /// <summary>
    /// Stops ResetVolume first so the two fades don't fight. Volume drops by 0.225 per frame and is
    /// clamped at 0; from 1.0 that gives 0.775, 0.55, 0.325, 0.1, then 0, over five frames. The
    /// listener is then paused.
    /// </summary>
    private IEnumerator LowerVolume()
    {
        StopCoroutine("ResetVolume");

        while (AudioListener.volume > 0F)
        {
            if (AudioListener.volume - 0.225f >= 0)
            {
                AudioListener.volume -= 0.225f;
            }
            else
            {
                AudioListener.volume = 0F;
            }
            yield return null;
        }
        AudioListener.pause = true;
    }

    /// <summary>
    /// Unpauses and raises volume by 0.225 per step until it passes the master volume, then sets it
    /// exactly. From 0 with master 0.8, the steps are 0.225, 0.45, 0.675 and 0.9, then 0.8 is set.
    /// If volume already exceeds master, it is set at once.
    /// </summary>
    private IEnumerator ResetVolume()
    {
        StopCoroutine("LowerVolume");
        AudioListener.pause = false;
        // The master volume now, which the menu's options may have changed.
        masterVolume = AudioManager.MasterVolume;

        while (AudioListener.volume <= masterVolume)
        {
            AudioListener.volume += 0.225f;
            yield return new WaitForSeconds(0.001f);
        }

        AudioListener.volume = masterVolume;
    }
}
