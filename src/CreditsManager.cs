/*
 * Plays the credits scroll after fading the camera in from white. The player can hold input to
 * scrub it forward or backward. When the scroll reaches its end, or the player skips once the
 * lockout has passed, the camera fades to black and another level loads. OnEnable schedules the
 * input unlock and the scroll start through DelayedExecution and caches the clip's AnimationState.
 * Update checks for the ending each frame and eases that state's speed toward the target from
 * CalculateAnimationTargetSpeed. The depth-of-field reference is fetched again whenever the camera
 * rig changes, because Update disables it every frame.
 */
using UnityEngine;

public class CreditsManager : MonoBehaviour
{
    [SerializeField] private float delayBeforeScrolling = 3f;
    [SerializeField] private float timeBeforePlayerCanSkipCredits = 2f;
    [SerializeField] private Animation creditsTextAnimation;
    [SerializeField] private AnimationClip creditsScroll;
    [SerializeField] private string levelToLoad = "_MainMenu";
    [SerializeField] private float lengthOfCameraFadeFromWhite = 2f;
    [SerializeField] private float cameraFadeOutTime = 1f;
    [SerializeField] private float fastForwardMultiplier = 25f;
    [SerializeField] private Color _backgroundColor = Color.white;

    private AnimationState creditsScollState;
    private DepthOfFieldScatter dofEffect;
    private float animationSpeedTarget = 1f;
    private bool allowInput;
    private bool isEnding;
    private Texture2D cameraFadeTexture;

    private void Awake()
    {
        // The rig's position is recorded now and written back 0.01 seconds later, which undoes any
        // movement made to it in between.
        Transform cam = GameObject.Find("CameraRigs").transform;
        var startPos = cam.position;
        DelayedExecution.AddDelayedCallback(0.01f, () => { cam.position = startPos; });
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }

    private void RigChanged(CameraRigReferences.RigState state)
    {
        dofEffect = AssetManager.MainCamera.GetComponent<DepthOfFieldScatter>();
    }

    private void OnEnable()
    {
        cameraFadeTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        cameraFadeTexture.name = "CreditsManager fade";
        FadeCameraFrom(Color.white, lengthOfCameraFadeFromWhite, 0f);
        DelayedExecution.AddDelayedCallback(timeBeforePlayerCanSkipCredits, () => { allowInput = true; });
        DelayedExecution.AddDelayedCallback(delayBeforeScrolling, () => { creditsTextAnimation.Play(); });
        // The state is looked up by the clip's name, so the clip must be on creditsTextAnimation.
        // ClampForever holds the scroll at its last frame instead of looping, which lets
        // normalizedTime reach the end check in Update.
        creditsScollState = creditsTextAnimation[creditsScroll.name];
        creditsScollState.wrapMode = WrapMode.ClampForever;
        dofEffect = AssetManager.MainCamera.GetComponent<DepthOfFieldScatter>();
        ReferenceVerifier.VerifyAllReferences(this);
    }

    private void Update()
    {
        AssetManager.MainCamera.backgroundColor = _backgroundColor;
        dofEffect.enabled = false;
        // The scroll counts as finished just before its last frame, when normalizedTime is past
        // 0.999.
        var gameOver = creditsScollState.normalizedTime > 0.999f;
        var skip = Input.GetKeyDown(KeyCode.Escape) || InControl.InputManager.MenuWasPressed;
        // The isEnding flag makes sure the fade and the level load are scheduled only once. A skip
        // press is ignored until the allowInput callback has fired.
        if (!isEnding && ((skip && allowInput) || gameOver))
        {
            isEnding = true;
            FadeCameraTo(Color.black, cameraFadeOutTime, 0f, 1f, iTween.EaseType.linear);
            // The level load is delayed by the fade length, so it happens as the screen reaches
            // black.
            DelayedExecution.AddDelayedCallback(cameraFadeOutTime, () => { UnityEngine.Application.LoadLevel(levelToLoad); });
        }
        CalculateAnimationTargetSpeed();
        // Speed changes by at most deltaTime * fastForwardMultiplier each frame. With a multiplier
        // of 25, going from 1 to 25 takes (25 - 1) / 25 = 0.96 seconds, whatever the frame rate.
        creditsScollState.speed = Mathf.MoveTowards(creditsScollState.speed, animationSpeedTarget, Time.deltaTime * fastForwardMultiplier);
    }

    /// <summary>
    /// The target is reset to normal speed (1) each call, so letting go of the input eases the
    /// scroll back to normal.
    /// </summary>
    private void CalculateAnimationTargetSpeed()
    {
        animationSpeedTarget = 1f;
        if (Settings.UseJoystick)
        {
            InputHandler.RefreshGamepads();
            var inputDevice = InControl.InputManager.ActiveDevice;
            var axis = inputDevice.LeftStick.Y;
            if (axis != 0)
            {
                // A nonzero stick Y overrides the d-pad. Pushing up gives Sign(-positive) = -1, so
                // the target is -25 and the scroll rewinds. Pushing down gives +25 and
                // fast-forwards.
                animationSpeedTarget = Mathf.Sign(-axis) * fastForwardMultiplier;
            }
            else if (inputDevice.DPadDown.IsPressed || inputDevice.DPadRight.IsPressed)
            {
                animationSpeedTarget = fastForwardMultiplier;
            }
            else if (inputDevice.DPadUp.IsPressed || inputDevice.DPadLeft.IsPressed)
            {
                animationSpeedTarget = -fastForwardMultiplier;
            }
        }
        else
        {
            var forwardKey = KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.MoveForward);
            var backKey = KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.MoveBackward);
            var leftKey = KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.MoveLeft);
            var rightKey = KeybindingsMapper.GetKeyCodeFromAction(KeybindingsMapper.Action.MoveRight);

            // The rewind keys are checked first, so holding a rewind key and a fast-forward key
            // together rewinds.
            if (Input.GetKey(forwardKey) || Input.GetKey(leftKey) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.LeftArrow))
            {
                animationSpeedTarget = -fastForwardMultiplier;
            }
            else if (Input.GetKey(backKey) || Input.GetKey(rightKey) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.RightArrow))
            {
                animationSpeedTarget = fastForwardMultiplier;
            }
        }
    }

    /// <summary>
    /// Both fade methods reuse one 1x1 texture: the colour is written into its pixel, and Apply
    /// uploads it before iTween uses it as the fade overlay.
    /// </summary>
    private void FadeCameraFrom(Color color, float time, float delay, float transparency = 1f)
    {
        cameraFadeTexture.SetPixel(0, 0, color);
        cameraFadeTexture.Apply();
        iTween.CameraFadeAdd(cameraFadeTexture);
        iTween.CameraFadeFrom(iTween.Hash("amount", transparency, "time", time, "delay", delay));
    }

    private void FadeCameraTo(Color color, float time, float delay, float transparency = 1f, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        cameraFadeTexture.SetPixel(0, 0, color);
        cameraFadeTexture.Apply();
        iTween.CameraFadeAdd(cameraFadeTexture);
        iTween.CameraFadeTo(iTween.Hash("amount", transparency, "time", time, "delay", delay, "easetype", easeType));
    }
}
