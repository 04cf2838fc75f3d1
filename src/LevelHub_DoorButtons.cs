/*
 * Pairs two HubButtons, one for the teddy and one for the player, into a door puzzle. At start
 * both are pressed down and covered, and their indicators are kept dark. Ready uncovers and
 * re-arms them. After that, player presses succeed only if the teddy button is already held and
 * AllowFinalActivation is set. The _onStart flags swallow the first OnPressed from each button,
 * which comes from the startup press.
 */
using UnityEngine;

public class LevelHub_DoorButtons : MonoBehaviour
{
	public HubButton teddyButton;
	public HubButton playerButton;

	private bool teddyButtonPressed;
	private bool playerButtonPressed;

	[Header("Event Variables")]
	public bool AllowFinalActivation;
	private bool _onStartTeddy;
	private bool _onStartPlayer;

	private bool _resetLight;

	[System.Serializable]
	private class Audio
	{
		public PlayerAudioSource buttonShieldOpen;
		public PlayerAudioSource buttonShieldClose;
		public PlayerAudioSource buttonPressSuccessful;
		public PlayerAudioSource buttonPressFailed;
	}

	[SerializeField]
	private Audio audio;


	public bool BothButtonsActivated { get { return teddyButton.Pressed && playerButton.Pressed; } }

	void Start()
	{
		playerButton.OnPressed += OnPlayerButtonPressed;
		teddyButton.OnPressed += OnTeddyButtonPressed;

	  // Both buttons start held down. OnPressed fires once each press animation completes, and the
	  // _onStart flags consume it.
	  playerButton.Press(true);
	  teddyButton.Press(true);

		playerButton.Highlight(false);
		teddyButton.Highlight(false);

		playerButton.SetCoveredStatus(true);
		teddyButton.SetCoveredStatus(true);

      // _resetLight makes Update force the indicators off every frame until Ready clears it.
      _onStartTeddy = _onStartPlayer = _resetLight = true;
	}

	public void Ready()
	{
        AudioManager.CheckAndPlay(audio.buttonShieldOpen);

		// UnPress only starts the upward animation if the button is pressed. Reset right after
		// re-arms it at once, so clicks are accepted while it is still rising.
		playerButton.UnPress();
		teddyButton.UnPress();

		playerButton.Reset();
		teddyButton.Reset();

		playerButton.Highlight();
		teddyButton.Highlight();

		playerButton.SetCoveredStatus(false);
		teddyButton.SetCoveredStatus(false);

		_resetLight = false;
	}

	public void Close()
	{
        AudioManager.CheckAndPlay(audio.buttonShieldClose);

		playerButton.SetCoveredStatus(true);
		teddyButton.SetCoveredStatus(true);
	}

    public void PressTeddyButton(bool stayPressed)
    {
        teddyButton.Press(stayPressed);
        AudioManager.CheckAndPlay(audio.buttonShieldOpen);
    }

    public void PressPlayerButton(bool stayPressed)
    {
        playerButton.Press(stayPressed);
        AudioManager.CheckAndPlay(audio.buttonShieldOpen);
    }

	void OnPlayerButtonPressed()
	{
        if (_onStartPlayer)
        {
            playerButton.ToggleGameObjects(false);
          teddyButton.ToggleGameObjects(false);

          _onStartPlayer = false;
          return;
        }
        
        if (teddyButton.Pressed && AllowFinalActivation)
        {
            PlayButtonSuccessAudio();
        }
        else
        {
            PlayButtonFailedAudio();
            // The unpress animation ends in Reset, so the player can try again.
            playerButton.UnPress();
        }
        
    }


	void OnTeddyButtonPressed()
	{
        // This checks the teddy flag, so teddy's startup press clears the indicators without
        // affecting the player's startup press.
        if (_onStartTeddy)
        {
            playerButton.ToggleGameObjects(false);
          teddyButton.ToggleGameObjects(false);

          _onStartTeddy = false;

          return;
        }
        
	}

    void PlayButtonSuccessAudio()
    {
        AudioManager.CheckAndPlay(audio.buttonPressSuccessful);
    }

    void PlayButtonFailedAudio()
    {
        AudioManager.CheckAndPlay(audio.buttonPressFailed);
    }

	void Update()
	{
		if (_resetLight)
		{
			playerButton.ToggleGameObjects(false);
			teddyButton.ToggleGameObjects(false);
		}
	}
}
