/*
 * Opens and closes a soundtrack canvas with its own alpha fade, depth-of-field blur and player
 * lock. Awake hides the canvas, caches the CanvasGroup and collider, and disables the component.
 * Enabling the component later runs OnEnable, which opens the player. CloseSoundtrackPlayer
 * reverses each step, and once the fade-out delay has passed it disables the component again, so
 * the next enable reopens it. Update advances the fade only while one is running, and OnGUI draws
 * gamepad icons while the canvas is visible.
 */
using UnityEngine;
using System.Collections;

public class SoundtrackCanvasManager : MonoBehaviour
{
	[SerializeField]
	private float _toValueDofStart;
	[SerializeField]
	private float _toValueDofEnd;
	[SerializeField]
	private float _DofFadeInTime;
	[SerializeField]
	private float _DofFadeOutTime;
    [SerializeField]
    private float _DoFMaxBlur;

    [Header("Live Canvas Components")]
    [SerializeField]
    private Canvas _canvas;
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private float _fadeInDuration = 0.5f;
    [SerializeField]
    private float _fadeOutDuration = 0.5f;

    [SerializeField]
    private Vector2 _gamepadButtonsPositionsInUI = new Vector2(0.85f, 0.85f);

    private Collider collider;
    private int _currentPlayingID;
    private bool _isPlaying;

	/// <summary>
	/// Set from outside, this decides whether closing resets the NewbZoneManager values.
	/// </summary>
	public void IsPlaying(bool value)
	{
		_isPlaying = value;
	}
	
	#region Fade Variables
	private float _desiredAlpha;
	private float _alphaOnFadeStart;
	private float _fadeDuration;
	private float _fadeStartTime;
	private bool _isCurrentlyFading;
	private float _currentFadeRatio;
	#endregion
	
	private void OnEnable()
    {
        ShowSoundtrackPlayer();
    }

    private void Awake()
    {
        _canvas.enabled = true;
        _canvasGroup = _canvas.GetComponent<CanvasGroup>();

        StartCoroutine(DelayedEnableCanvas(false, 0.0f));

        collider = GetComponent<Collider>();

        // Disabling the component here keeps the panel closed until something enables it.
        enabled = false;
    }
	
    public void ShowSoundtrackPlayer()
    {
        AudioManager.NewbZoneManager.ResetValue(0.0f, 0.5f, 1f, 0.1f, 0.5f);
        GameManager.State = GameManager.SystemState.SoundtrackScreen;

        AssetManager.CameraBehaviour.DoF(_DofFadeInTime, _toValueDofStart, _toValueDofEnd);
        AssetManager.CameraBehaviour.DoFMaxBlur(_DoFMaxBlur);

        // StartFade captures the current alpha as its start, so it is zeroed here to make the
        // fade-in begin from invisible.
        _canvasGroup.alpha = 0f;
        StartCoroutine(DelayedEnableCanvas(true, 0.0f));

        // Both show and close pass interrupt = true, so each replaces any fade in progress.
        StartFade(1.0f, _fadeInDuration, true);
		
        EnablePlayerActions(false);
    }
	
    public void CloseSoundtrackPlayer()
    {
		// When a track is still playing, the audio values are left alone on close.
		if (!_isPlaying)
		{
			AudioManager.NewbZoneManager.ResetValue(0.0f, 0.5f, 1f, 1f, 1f);
		}
		
        if (GameManager.State == GameManager.SystemState.SoundtrackScreen)
        {
            GameManager.State = GameManager.SystemState.Playing;
        }

        AssetManager.CameraBehaviour.ResetDoF(_DofFadeOutTime);
        AssetManager.CameraBehaviour.ResetDoFMaxBlur();

        StartFade(0.0f, _fadeOutDuration, true);
        StartCoroutine(DelayedEnableCanvas(false, _fadeOutDuration));

        DelayedExecution.AddDelayedCallback(_fadeOutDuration, () =>
        {
            EnablePlayerActions(true);
            // Turning the component off ends Update and OnGUI until the next ShowSoundtrackPlayer
            // via OnEnable.
            enabled = false;

        }, false);
    }

    private IEnumerator DelayedEnableCanvas(bool state, float delay)
    {
        yield return new WaitForSeconds(delay);

        _canvas.enabled = state;
    }

    private void EnablePlayerActions(bool enable)
    {
		// The light is blocked and the collider disabled while the panel is open, then both come
		// back together with movement.
		AssetManager.Player.GetComponent<TeddyLight3>().canBeUsed = enable;

        collider.enabled = enable;

        if (enable)
        {
            CustomAnimation.EnablePlayerMovement();
            CustomAnimation.EnableCameraMovement();
        }
        else
        {
            CustomAnimation.DisablePlayerMovement();
            CustomAnimation.DisableCameraMovement();
        }
    }
	
	#region Fade
	public void StartFade(float toAlpha, float seconds, bool interrupt = false)
	{
		// Without interrupt, a call made during a fade is ignored.
		if(!interrupt && _isCurrentlyFading) return;
		
		// The clamp keeps the 1 / _fadeDuration step finite: a request for 0 seconds becomes 0.001
		// and completes on the first frame.
		seconds = Mathf.Clamp(seconds, 0.001f, float.PositiveInfinity);
		_fadeDuration = seconds;
		_alphaOnFadeStart = _canvasGroup.alpha;
		_desiredAlpha = toAlpha;
		_isCurrentlyFading = true;
		_currentFadeRatio = 0;
	}
    
	public void DoFade()
	{
		// Example: for 0.5 seconds at 60 fps, each frame adds 2 × 0.0167 ≈ 0.033, so the fade
		// takes about 30 frames.
		_currentFadeRatio += (1.0f/_fadeDuration) * Time.deltaTime;
		
		if(_currentFadeRatio >= 1.0f)
		{
			// The last step snaps to the exact target instead of lerping past 1.
			FinishFade();
			return;
		}
		
		_canvasGroup.alpha = Mathf.Lerp(_alphaOnFadeStart,_desiredAlpha,_currentFadeRatio);
	}
	
	private void FinishFade()
	{
		_isCurrentlyFading = false;
		_canvasGroup.alpha = _desiredAlpha;
	}
	#endregion

    private void OnGUI()
    {
        // Icons are drawn only while the canvas is more than barely visible.
        if (_canvasGroup.alpha > 0.01f)
        {
            MainMenu.DrawGamepadGUIElements(_gamepadButtonsPositionsInUI, AssetManager.getInstance.PS4IconSheet, AssetManager.getInstance.xboxTextureSheet, true, true, false);
        }
    }
	
	public void Update()
	{
		if(!_isCurrentlyFading) return;
		DoFade();
	}
}
