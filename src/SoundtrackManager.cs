/*
 * Runs an in-game soundtrack player over a playlist of PlayerAudioSource tracks: play, pause,
 * stop, next and previous, shuffle, loop, mute, volume fades, a progress readout, and a visualizer
 * that swaps between two looping video textures. Update drives most of the behaviour each frame.
 * It fades out and pauses when a menu opens or the player leaves the trigger zone, resumes
 * afterwards, steps the FadeState machine that runs FadeTrack, refreshes progress, and moves on
 * when a track ends. It also reads keyboard or joystick input while the canvas manager is enabled.
 * Playback position, length and the displayed name all come from the first group of
 * _currentAudioSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Object = UnityEngine.Object;
using Random = System.Random;

public class SoundtrackManager : MonoBehaviour
{
    /// <summary>
    /// The track every transport call acts on. ShowSoundtrackPlayer sets it to _playList[0] on its
    /// first call, so at least one track must be assigned.
    /// </summary>
    private PlayerAudioSource _currentAudioSource;

    [SerializeField]
    private SoundtrackCanvasManager canvasManager;

    [SerializeField]
    private PlayerAudioSource[] _tracks;
    public PlayerAudioSource[] Tracks { get => _tracks; set => _tracks = value; }

    [Header("Live Canvas Components")]
    [SerializeField]
    Text _currentTrackNameText;

    [SerializeField]
    Slider _volumeSlider;

    [SerializeField]
    Slider _progressSliderStatic;

    [SerializeField]
    Text _progressTime;

    [SerializeField]
    Text _progressRemainingTime;

    [SerializeField] Button _playButton;
    [SerializeField] Button _nextButton;
    [SerializeField] Button _prevButton;
    [SerializeField] Button _exitButton;
    [SerializeField] Button _muteButton;

    [SerializeField]
    Image _playPauseImage;

    [SerializeField]
    Sprite _pauseImage;

    [SerializeField]
    Sprite _playImage;

    [Header("Visualizer")]
    [SerializeField]
    RawImage _visualizerVideoFrame;
    [SerializeField]
    VideoClip _visualizerOn;
    [SerializeField]
    VideoClip _visualizerOff;
    /// <summary>
    /// Created at runtime by SetupWaveformVideo, and each one owns a RenderTexture that OnDestroy
    /// destroys.
    /// </summary>
    VideoPlayer _waveformOn;
    VideoPlayer _waveformOff;




    PlayState _state = PlayState.Stopped;
    /// <summary>
    /// None means no fade is running. Update moves the other states forward.
    /// </summary>
    FadeState _fadeState = FadeState.None;
    Transform _playerTransform;

    [SerializeField]
    float _fadeOutTime = 1.0f;

    /// <summary>
    /// Index into _playList. ValidateIndex wraps it at both ends.
    /// </summary>
    private int _currentPlayingID;

    bool _loop;
    bool _shuffle;

    float _volume = 1.0f;
    Random rng = new Random();
    List<PlayerAudioSource> _playList;
    /// <summary>
    /// Set while playback has been paused because the player left the trigger, and cleared when
    /// they return.
    /// </summary>
    bool _isToFarAway;

    /// <summary>
    /// Adds a silent, looping VideoPlayer to this GameObject that renders into a new ARGBHalf
    /// RenderTexture sized to the clip, with an 8-bit depth buffer.
    /// </summary>
    VideoPlayer SetupVideoPlayer(VideoClip clip)
    {
        VideoPlayer videoPlayer = gameObject.AddComponent<VideoPlayer>();
        videoPlayer.playOnAwake = true;
        videoPlayer.source = VideoSource.VideoClip;
        videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
        videoPlayer.isLooping = true;
        videoPlayer.clip = clip;
        videoPlayer.targetTexture = new RenderTexture((int)clip.width, (int)clip.height, 8, RenderTextureFormat.ARGBHalf);
        videoPlayer.Prepare();
        videoPlayer.Play();
        return videoPlayer;
    }

    public void IsInTrigger(bool value)
    {
        // Update reads this flag each frame to pause or resume playback.
        _isInTrigger = value;
    }

    private bool _isInTrigger;

    bool _wasPlaying;
    /// <summary>
    /// Stays true from StartFadeOutTrack until the next Play. Play uses it to fade back up to
    /// _prevVolume.
    /// </summary>
    bool _fadeOut;

    float _fadeGoal;
    float _prevVolume;

    /// <summary>
    /// Starts a fade only when playing and no fade is running. The coroutine itself starts in the
    /// next Update.
    /// </summary>
    public void StartFadeOutTrack()
    {
        if (_state == PlayState.Playing && _fadeState == FadeState.None)
        {
            _fadeState = FadeState.StartFading;
            _fadeGoal = 0.0f;
            _fadeOut = true;
        }
    }

    void OnEnable()
    {
        _playerTransform = AssetManager.Player.transform;
        // The video players must exist before StopWaveform reads _waveformOff.
        SetupWaveformVideo();
        StopWaveform();

        ShowSoundtrackPlayer();
    }

    void OnDestroy()
    {
        Destroy(_waveformOff.targetTexture);
        Destroy(_waveformOn.targetTexture);
    }

    public void ShowSoundtrackPlayer()
    {
        if (_playList == null)
            _playList = new List<PlayerAudioSource>();
        // Each call appends _tracks again, so the list grows by the track count every time the
        // component is enabled.
        _playList.AddRange(_tracks);


        if (_currentAudioSource == null)
            _currentAudioSource = _playList[0];

        // The Volume setter pushes the volume to the current source and refreshes the UI.
        Volume = _volume;
        UpdateUI();
    }

    void SetCurrentTrack(int id)
    {
        SetCurrentTrack(_playList[id]);
    }

    void SetCurrentTrack(PlayerAudioSource audioSource)
    {
        _currentAudioSource = audioSource;
        // The new track starts from the beginning and takes the current volume.
        CurrentTime = 0.0f;
        UpdateVolume();
    }

    public void NextSong()
    {
        // Capture this before Stop, which sets the state to Stopped.
        bool wasPlaying = _state == PlayState.Playing;
        Stop();
        CurrentTime = 0.0f;
        // With three tracks, index 2 becomes 3, and ValidateIndex wraps it to 0.
        _currentPlayingID++;
        ValidateIndex();

        SetCurrentTrack(_currentPlayingID);

        if (wasPlaying)
            Play();
        UpdateUI();
    }

    public void PreviousSong()
    {
        // Past the first second, the current track restarts. Otherwise the previous track is
        // chosen, and index 0 wraps to the last track.
        if (CurrentTime > 1.0f)
        {
            CurrentTime = 0.0f;
        }
        else
        {
            bool wasPlaying = _state == PlayState.Playing;
            Stop();
            CurrentTime = 0.0f;
            _currentPlayingID--;
            ValidateIndex();
            SetCurrentTrack(_currentPlayingID);

            if (wasPlaying)
                Play();
            UpdateUI();
        }
    }

    public void Shuffle()
    {
        _shuffle = !_shuffle;

        if (_shuffle)
        {
            // The list is shuffled in place and the current source is left unchanged, but
            // _currentPlayingID now points into the new order for the next and previous steps.
            _playList = Shuffle(_playList);
        }
        else
        {
            _playList.Clear();
            _playList.AddRange(_tracks);

            // Restores the current track's position in the original order. If the source is not in
            // _tracks, this gives -1, which the next NextSong turns into 0.
            _currentPlayingID =
                _playList.FindIndex(x => x == _currentAudioSource);
        }
    }

    public void Loop()
    {
        _loop = !_loop;

        // Only the current source is updated. Play applies _loop again to each track it starts.
        _currentAudioSource.LoopAll(_loop);
    }

    public void Stop()
    {
        canvasManager.IsPlaying(false);
        _currentAudioSource.StopAll(false);
        _state = PlayState.Stopped;
        UpdateUI();
        StopWaveform();
    }

    public void PlayPause()
    {
        if (_state == PlayState.Paused || _state == PlayState.Stopped)
        {
            _playPauseImage.sprite = _pauseImage;
            Play();
            return;
        }

        _playPauseImage.sprite = _playImage;
        Pause();

    }

    public void Pause()
    {
        canvasManager.IsPlaying(false);
        _currentAudioSource.PauseAll();
        _state = PlayState.Paused;
        StopWaveform();
        UpdateUI();
    }

    public void Play()
    {
        // A pending fade-out is reversed by fading back to the volume saved before it.
        if (_fadeOut)
        {
            _fadeOut = false;
            _fadeState = FadeState.StartFading;
            _fadeGoal = _prevVolume;
        }
        canvasManager.IsPlaying(true);
        _currentAudioSource.PlayAll(true);
        _currentAudioSource.LoopAll(_loop);
        _state = PlayState.Playing;
        StartWaveform();
        UpdateUI();
    }

    bool mute;

    public void Mute()
    {
        // Unmuting sets the volume to 1 rather than the earlier level. For example, 0.4, then
        // mute, then unmute gives 1.
        mute = !mute;

        if (mute) {
            Volume = 0;
            StopWaveform();
        }
        else { 
            Volume = 1;
            StartWaveform();
        }

    }

    public void Skip(float amount)
    {
        // Shifts every group by the same amount so layered groups stay aligned. CurrentTime reads
        // only group 0.
        foreach (var group in _currentAudioSource.groups)
        {
            group.source.time += amount;
        }
    }

    public float Volume
    {
        get { return _volume; }
        set
        {
            _volume = value;
            UpdateVolume();
            UpdateUI();

        }
    }

    /// <summary>
    /// Fades the volume linearly over the given seconds by setting Volume once per frame. For
    /// example, going from 1 to 0 over 1 s at 0.25 s frames gives 0.75, 0.5, 0.25, 0, and the final
    /// line sets the exact target.
    /// </summary>
    IEnumerator TweenVolume(float time, float volume)
    {
        float currentTime = 0.0f;
        float startVolume = Volume;

        while (currentTime < time)
        {
            currentTime += Time.deltaTime;

            Volume = Mathf.Lerp(startVolume, volume, currentTime / time);
            yield return null;
        }

        Volume = volume;
    }

    public float CurrentTime
    {
        // Position is read and written on group 0 only.
        get { return _currentAudioSource.groups[0].source.time; }
        set { _currentAudioSource.groups[0].source.time = value; }
    }

    public float CurrentLength
    {
        get { return _currentAudioSource.groups[0].source.clip.length; }
    }

    public float TrackProgress
    {
        get
        {
            // A fraction from 0 to 1. The setter maps it back to seconds through
            // SetTimeFromSlider.
            return CurrentTime / CurrentLength;
        }
        set
        {
            SetTimeFromSlider(value);

        }
    }

    void UpdateVolume()
    {
        _currentAudioSource.SetVolumeAll(_volume);
    }

    void UpdateProgressSlider()
    {
        var length = _currentAudioSource.groups[0].source.clip.length;
        // Adding 1 ms and clamping keeps the value within the clip length.
        var current = _currentAudioSource.groups[0].source.time + 0.001f;

        if (current > length)
        {
            current = length;
        }

        _progressSliderStatic.normalizedValue = current / length;


        // The hours prefix appears only past 3600 s. For example, current 125.4 s of 200 s shows
        // "02:05" and "-01:14".
        string currentTime = (current / 60 > 60 ? Mathf.Floor(current / 60 / 60).ToString("00:") : string.Empty) + Mathf.Floor(current / 60).ToString("00") + ":" + Mathf.Floor(current % 60).ToString("00");
        string remainingTime = $"-" + ((current / 60 > 60) ? Mathf.Floor((length - current) / 60 / 60).ToString("00:") : string.Empty) + Mathf.Floor((length - current) / 60).ToString("00") + ":" + Mathf.Floor((length - current) % 60).ToString("00");

        _progressTime.text = currentTime;
        _progressRemainingTime.text = remainingTime;




    }

    void SetTimeFromSlider(float value)
    {
        var length = _currentAudioSource.groups[0].source.clip.length;
        // For example, 0.25 of a 200 s clip seeks to 50 s.
        _currentAudioSource.groups[0].source.time = length * value;

    }

    void UpdateUI()
    {
        // Shows the first group's group value followed by the play state, for example "Name
        // (Paused)".
        _currentTrackNameText.text =
            $"{_currentAudioSource.groups[0].group} ({_state})";

        _volumeSlider.value = _volume;

        // Each known state does nothing, and an undefined value throws.
        switch (_state)
        {
            case PlayState.Playing:
                break;
            case PlayState.Paused:
                break;
            case PlayState.Stopped:
                break;
            case PlayState.Skipping:
                break;

            default:
                throw new ArgumentOutOfRangeException();
        }


    }
    bool hasChangedTrack;
    bool canvasManagerActive;

    public void Update()
    {

        // While a menu is opening, the volume fades to 0 over one second and Pause runs after one
        // second through DelayedExecution. _wasPlaying records this for resuming.
        if (_state == PlayState.Playing)
        {
            if (GameManager.State == GameManager.SystemState.EnteringMenu ||
                GameManager.State == GameManager.SystemState.IngameMenu)
            {
                _wasPlaying = true;
                DelayedExecution.AddDelayedCallback(1.0f, () =>
                {
                    Pause();
                });
                StartCoroutine(TweenVolume(1.0f, 0.0f));
            }
        }

        // On ExitingMenu, playback resumes and fades up to a volume of 1.
        if (_wasPlaying && _state != PlayState.Playing)
        {
            if (GameManager.State == GameManager.SystemState.ExitingMenu)
            {
                _wasPlaying = false;
                Play();

                StartCoroutine(TweenVolume(1.0f, 1.0f));



            }
        }


        // Leaving the trigger gets the same one-second fade and delayed pause, and re-entering
        // restarts playback.
        if (!_isToFarAway && _state == PlayState.Playing)
        {
            if (!_isInTrigger)
            {
                Debug.Log("Soundtrack manager: Stoped Playing");
                _isToFarAway = true;
                DelayedExecution.AddDelayedCallback(1.0f, () =>
                {
                    Pause();
                });

                StartCoroutine(TweenVolume(1.0f, 0.0f));

                // AudioManager.NewbZoneManager is reset with one set of values on leaving and a
                // different set on re-entering.
                AudioManager.NewbZoneManager.ResetValue(0, 1.0f, 1.0f, 1.0f, 1.0f);

            }
        }
        else if (_isToFarAway && _state != PlayState.Playing)
        {
            if (_isInTrigger)
            {
                Debug.Log("Soundtrack manager: Started Playing");
                _isToFarAway = false;

                Play();

                StartCoroutine(TweenVolume(1.0f, 1.0f));

                AudioManager.NewbZoneManager.ResetValue(0, 0.5f, 1.0f, 0.1f, 0.5f);

            }

        }



        // Escape or the device's Menu button closes the player. The check uses canvasManagerActive
        // from the previous frame.
        bool backTrigger = UnityEngine.Input.GetKeyDown(KeyCode.Escape);
        InputDevice device = InputManager.ActiveDevice;
        backTrigger |= device.MenuWasPressed;

        if (backTrigger && canvasManagerActive)
            canvasManager.CloseSoundtrackPlayer();


        // StartFading launches FadeTrack once and moves to IsFading. FadeTrack sets DoneFading at
        // its end, and this switch then returns to None, pausing if the fade was a fade-out.
        switch (_fadeState)
        {
            case FadeState.StartFading:
                StartCoroutine(FadeTrack(_fadeOutTime, _fadeGoal));
                _fadeState = FadeState.IsFading;
                break;
            case FadeState.IsFading:
                break;
            case FadeState.DoneFading:
                _fadeState = FadeState.None;
                if (_fadeOut)
                    Pause();
                break;
        }

        // _fadeOut stays true after the fade's Pause until Play clears it, so in that time this
        // return also skips the progress, end-of-track and input handling below.
        if (_fadeOut)
            return;

        if (_state == PlayState.Playing)
        {
            UpdateProgressSlider();
        }

        if (_state == PlayState.Playing)
        {
            // Reaching the clip length stops playback.
            if (CurrentTime >= CurrentLength)
            {
                Stop();
            }
        }

        if (_state == PlayState.Playing)
        {
            // When no group is playing and looping is off, the next track starts.
            if (_currentAudioSource.AreAnyonePlaying() == false && _loop == false)
            {
                NextSong();
            }
        }

        if (canvasManagerActive)
        GetInput();

        // Stored after GetInput, so input is gated by the enabled state of the previous frame.
        canvasManagerActive = canvasManager.enabled;


    }

    void SetupWaveformVideo()
    {
        if (_visualizerVideoFrame == null)
        {
            // Falls back to a scene object named "Waveform Video". Find returns null and
            // GetComponent then throws if that object is missing.
            _visualizerVideoFrame = GameObject.Find("Waveform Video").GetComponent<RawImage>();
        }
        if (_waveformOff == null) _waveformOff = SetupVideoPlayer(_visualizerOff);
        if (_waveformOn == null) _waveformOn = SetupVideoPlayer(_visualizerOn);
        _visualizerVideoFrame.texture = _waveformOff.texture;
    }

    void StopWaveform()
    {
        // Both videos keep running, and only the displayed texture switches.
        _visualizerVideoFrame.texture = _waveformOff.targetTexture;
    }

    void StartWaveform()
    {
        _visualizerVideoFrame.texture = _waveformOn.targetTexture;
    }


    /// <summary>
    /// Eases the volume to the target with a sine curve, fast at first and then slowing. For
    /// example, with time 1 at t = 0.5, the blend factor is sin(π/4) ≈ 0.707, so a fade from 1 to 0
    /// gives about 0.293. Only a fade-out saves the starting volume for a later fade-in.
    /// </summary>
    public IEnumerator FadeTrack(float time, float targetVolume)
    {
        if (_fadeOut)
            _prevVolume = Volume;

        float currentTime = 0.0f;
        float currentVolume = Volume;

        while (currentTime < time)
        {
            currentTime += Time.deltaTime;

            Volume = Mathf.Lerp(currentVolume, targetVolume, Mathf.Sin((currentTime / time) * Mathf.PI / 2));
            yield return null;
        }

        Volume = targetVolume;
        // Update picks up DoneFading on the next frame.
        _fadeState = FadeState.DoneFading;
    }

    /// <summary>
    /// Wraps out-of-range indices to the opposite end, giving a circular playlist.
    /// </summary>
    void ValidateIndex()
    {
        if (_currentPlayingID < 0)
        {
            _currentPlayingID = _playList.Count - 1;
        }
        else if (_currentPlayingID > _playList.Count - 1)
        {
            _currentPlayingID = 0;
        }
    }



    void GetInput()
    {
        // On keyboard, left and right invoke the previous and next buttons' onClick handlers, and
        // Jump toggles play and pause.
        if (!Settings.UseJoystick)
        {
            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveLeft) || UnityEngine.Input.GetKeyDown(KeyCode.LeftArrow))
            {
                StartCoroutine(TweenColor(_prevButton));
                _prevButton.onClick.Invoke();
            }
            else if (InputHandler.IsActionPressed(KeybindingsMapper.Action.MoveRight) || UnityEngine.Input.GetKeyDown(KeyCode.RightArrow))
            {
                StartCoroutine(TweenColor(_nextButton));
                _nextButton.onClick.Invoke();
            }
            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.Jump))
            {
                PlayPause();
                StartCoroutine(TweenColor(_playButton));
            }
        }
        else
        {
            InputDevice device = InputManager.ActiveDevice;

            // hasChangedTrack latches after one change and resets only once the stick is back
            // within ±0.8 with no D-pad held, so one push changes exactly one track.
            if (InputHandler.CurrentMovementJoystick.x > 0.8f || device.DPadRight)
            {
                if (hasChangedTrack == false)
                {
                    StartCoroutine(TweenColor(_nextButton));
                    _nextButton.onClick.Invoke();
                    hasChangedTrack = true;
                }
            }
            else if (InputHandler.CurrentMovementJoystick.x < -0.8f || device.DPadLeft)
            {
                if (hasChangedTrack == false)
                {
                    StartCoroutine(TweenColor(_prevButton));
                    _prevButton.onClick.Invoke();
                    hasChangedTrack = true;
                }
            }
            else if (InputHandler.CurrentMovementJoystick.x < 0.8f && InputHandler.CurrentMovementJoystick.x > -0.8f && !device.DPadLeft && !device.DPadRight)
            {
                hasChangedTrack = false;
            }

            // Crawl or the inventory action closes the player.
            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.Crawl) || InputHandler.IsActionPressed(KeybindingsMapper.Action.InventoryMenu))
            {
                StartCoroutine(TweenColor(_exitButton));
                canvasManager.CloseSoundtrackPlayer();
            }

            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.Jump) || InputHandler.IsActionPressed(KeybindingsMapper.Action.ActionKey))
            {
                PlayPause();
                StartCoroutine(TweenColor(_playButton));
            }

            // Beyond a ±0.2 dead zone, the right stick scrubs by x² × 0.01 of the track each
            // frame. For example, x = 0.5 moves 0.0025, and the sign of the branch sets the
            // direction.
            if (InputHandler.CurrentLookJoystick.x > 0.2f)
            {
                TrackProgress += InputHandler.CurrentLookJoystick.x * InputHandler.CurrentLookJoystick.x * 0.01f;
            }
            else if (InputHandler.CurrentLookJoystick.x < -0.2f)
            {
                TrackProgress -= InputHandler.CurrentLookJoystick.x * InputHandler.CurrentLookJoystick.x * 0.01f;
            }
        }
    }

    /// <summary>
    /// Flashes the button by setting the alpha of its normal colour to lerp(0.5, 1, 1 − (t/0.5)⁴).
    /// It starts near 1, reads about 0.969 at t = 0.25, and ends and stays at 0.5.
    /// </summary>
    IEnumerator TweenColor(Button button)
    {
        float currentTime = 0.0f;
        float targetTime = 0.5f;
        float minAlpha = 0.5f;
        float maxAlpha = 1.0f;

        ColorBlock block = button.colors;
        Color color = block.normalColor;

        while (currentTime < targetTime)
        {
            currentTime += Time.deltaTime;

            // Clamping makes the last frame land exactly on 0.5 alpha.
            if (currentTime > targetTime) currentTime = targetTime;

            color.a = Mathf.Lerp(minAlpha, maxAlpha, 1 - Mathf.Pow(currentTime / targetTime, 4));

            block.normalColor = color;
            button.colors = block;

            yield return null;
        }
    }


    private enum PlayState
    {
        Playing,
        Paused,
        Stopped,
        Skipping
    }

    private enum FadeState
    {
        StartFading,
        IsFading,
        DoneFading,
        None
    }


    /// <summary>
    /// An in-place Fisher–Yates shuffle using rng. Each pass swaps the last unfixed slot with a
    /// random slot at or before it, and the same list is returned.
    /// </summary>
    public List<T> Shuffle<T>(List<T> list)
    {

        int n = list.Count;

        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;

        }

        return list;
    }
}
