/*
 * A physical button that the player clicks through PlayerRaycaster. A click starts a coroutine
 * that slides the object down by a set depth along a curve and plays click audio. It then either
 * holds the button down, turning on its status indicators and invoking OnPressed, or slides it
 * back up and re-arms it. _waitingForPress and _pressed form the cycle: Reset arms the button,
 * Press disarms it, Complete marks it pressed, and the unpress coroutine ends in Reset. While
 * covered, Update ignores clicks, and SetCoveredStatus also drives the cover Animator. Positions
 * are local and measured from the position captured in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class HubButton : MonoBehaviour {

    [SerializeField] private Animator _hubButtonCover;

    [Header("Animation")]
    [SerializeField] private float _pressDepth = 0.05f;
    [SerializeField] private float _pressAnimationDuration = 0.5f;
    [SerializeField] private AnimationCurve _pressAnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);
    [SerializeField] private float _unpressAnimationDuration = 0.5f;
    [SerializeField] private AnimationCurve _unpressAnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);

    /// <summary>
    /// Serialized, but overwritten in Awake with the local position at startup. Both coroutines
    /// measure from it, so the rest position is fixed after Awake.
    /// </summary>
    [SerializeField] private Vector3 _originalUnpressedPosition;

    [Header("Audio")]
    [Tooltip("Generic button click, played when button is fully pressed")]
    [SerializeField] private PlayerAudioSource[] _audioOnPress;
    [Tooltip("Generic button UN-click, played when button is unpressed because it wasn't ready")]
    [SerializeField] private PlayerAudioSource[] _audioOnUnpress;
    
	[Header("Status Indicators")]
	[SerializeField] private GameObject[] _enabledOnActivated;
	[SerializeField] private GameObject[] _disabledOnActivated;

	[Header("Debug Variables")]
    private Rigidbody _rigidbody;
    private bool _pressed;
    private bool _waitingForPress;
    private bool _isCovered;
    private bool _stayPressed;

    private PlayerRaycaster _playerRaycaster;

    public bool RequireTeddyArm;
	public Rigidbody Rigidbody { get { return _rigidbody; } }
	public bool Pressed { get { return _pressed; } }

    public bool WaitingForPress { get { return _waitingForPress; } set { _waitingForPress = value; } }
    public bool IsCovered { get { return _isCovered; } set { _isCovered = value; } }
    public bool StayPressed { get { return _stayPressed; } set { _stayPressed = value; } }

    /// <summary>
    /// Invoked only when a press completes with stay-pressed set; a press that springs back never
    /// raises it.
    /// </summary>
    public UnityAction OnPressed;

	public void SetCoveredStatus(bool isCovered)
	{
		_isCovered = isCovered;
		if (isCovered)
		{
			_hubButtonCover.SetTrigger("Close");
		}
		else
		{
			_hubButtonCover.SetTrigger("Open");
		}
	}

	public void Highlight(bool enable = true) { }

	private void Awake () {
        _rigidbody = GetComponent<Rigidbody>();

        // Captured before Reset and before any press animation can run, so it holds the resting
        // position.
        _originalUnpressedPosition = transform.localPosition;

        _playerRaycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();

        Reset();
	}

    private void Update()
    {
        if (_isCovered)
        {
            return;
        }

        // With RequireTeddyArm, a click while the teddy arm item is selected leaves the button
        // held down; any other click presses it but lets it spring back.
        if (RequireTeddyArm)
        {
            if (Inventory.IsItemCurrentlySelected(InventoryItem.Level4TeddyArm) && _waitingForPress && _playerRaycaster.TryClickObject(_rigidbody))
            {
                Press(true);
            }
            else if (_waitingForPress && _playerRaycaster.TryClickObject(_rigidbody))
            {
                Press(false);
            }
        }
        else
        {
            // Without the teddy arm rule, the StayPressed property, set from outside, decides
            // whether a click holds the button down.
            if (_waitingForPress && _playerRaycaster.TryClickObject(_rigidbody))
            {
                Press(_stayPressed);
            }
        }
    }

    public void Reset()
    {
      _waitingForPress = true;
      _pressed = false;
      Highlight(false);
      ToggleGameObjects(false);
    }

    private void Complete()
    {
        // Order matters: _pressed must be true before UnPress, which returns early otherwise.
        _pressed = true;
        _waitingForPress = false;
        if (!_stayPressed)
        {
            UnPress();
        }
        else
        {
            ToggleGameObjects(true);
          OnPressed();
        }
    }

    public void ToggleGameObjects(bool enable)
    {
        _enabledOnActivated.Toggle(enable);
        _disabledOnActivated.Toggle(!enable);
    }

    public void Press(bool stayPressed = false)
    {
        // Ignored while the button is held down. Update is also kept out during the animation
        // because _waitingForPress is cleared here.
        if (_pressed)
        {
            return;
        }
        _stayPressed = stayPressed;
        _waitingForPress = false;
        StartCoroutine(PressButton());
    }
	
    public void UnPress()
    {
        if (!_pressed)
        {
            return;
        }
        StartCoroutine(UnPressButton());
    }

    private IEnumerator PressButton()
    {
        float pressTime = Time.time;
        Vector3 lerpEndPosition = _originalUnpressedPosition + Vector3.down * _pressDepth;
        float ratio = .0f;
        while (ratio < 1)
        {
            // The curve maps elapsed time to travel, and the loop exits once the curve's output
            // reaches 1, not when the duration runs out. Example: with 0.5 s and the linear curve,
            // 0.25 s in gives a ratio of 0.5, and the button sits 0.025 below rest.
            ratio = (Time.time - pressTime + 0.0001f) / _pressAnimationDuration;
            ratio = _pressAnimationCurve.Evaluate(ratio);
            transform.localPosition = Vector3.Lerp(_originalUnpressedPosition, lerpEndPosition, ratio);
            yield return null;
        }
        // Snaps to the exact depth, since the last lerp step may not land on it.
        transform.localPosition = lerpEndPosition;
        PlayGenericButtonAudio();
        Complete();
    }

    private IEnumerator UnPressButton()
    {
        float startTime = Time.time;
        // Starts from the current position rather than from the full pressed depth.
        Vector3 startPosition = transform.localPosition;
        Vector3 lerpEndPosition = _originalUnpressedPosition;
        float ratio = .0f;
        while (ratio < 1)
        {
            ratio = (Time.time - startTime + 0.0001f) / _unpressAnimationDuration;
            ratio = _unpressAnimationCurve.Evaluate(ratio);
            transform.localPosition = Vector3.Lerp(startPosition, lerpEndPosition, ratio);
            yield return null;
        }
        PlayGenericUnpressButtonAudio();
        transform.localPosition = lerpEndPosition;
        // Re-arms the button so Update accepts the next click.
        Reset();
    }

    private void PlayGenericButtonAudio()
    {
        // Null entries in the inspector array are skipped.
        for (int i = 0; i < _audioOnPress.Length; i++)
        {
            if (_audioOnPress[i] != null)
            {
                _audioOnPress[i].PlayAll(false);
            }
        }
    }

    private void PlayGenericUnpressButtonAudio()
    {
        for (int i = 0; i < _audioOnUnpress.Length; i++)
        {
            if (_audioOnUnpress[i] != null)
            {
                _audioOnUnpress[i].PlayAll(false);
            }
        }
    }
}
