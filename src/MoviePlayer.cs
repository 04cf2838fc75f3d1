/*
 * Plays a list of movie or still textures in order, each with optional audio, a fade-in of the
 * volume and a camera fade near its end. The frame is shown through OnGUI, either full screen or
 * on a VR surface when a camera rig is active. When the list ends, or the player presses Escape or
 * the menu button, DoneShowingMovies stops playback and then either quits or loads a level.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using InControl;

public class MoviePlayer : MonoBehaviour {

    #region Types

    /// <summary>
    /// One entry in the list. Durations are in seconds.
    /// </summary>
    [Serializable]
    class Movie {
        public Texture movie;
        public AudioClip audio;
        /// <summary>
        /// How long a non-MovieTexture entry stays up, including its fade. A MovieTexture uses its
        /// own duration instead.
        /// </summary>
        public float customShowDuration;
        [Range(0.0f, 1.0f)]
        public float volume = 1.0f;
        public float fadeUpDuration = 1.0f;
        public float fadeDownDuration = 1.0f;
    }

    /// <summary>
    /// What DoneShowingMovies does when playback ends or is skipped.
    /// </summary>
    private enum DonePlayingAction {
        LoadLevel,
        ExitApplication
    }

    #endregion

    #region Editor Assigned Fields

    /// <summary>
    /// Only read when afterPlaying is LoadLevel.
    /// </summary>
    [SerializeField]
    private string levelToLoad;

    [SerializeField]
private DonePlayingAction afterPlaying = DonePlayingAction.ExitApplication;

    [SerializeField]
private List<Movie> movies = new List<Movie>();

    [SerializeField]
private AudioSource audioSource;

    /// <summary>
    /// Shows the movie when a VR rig is active.
    /// </summary>
    [SerializeField]
    private MeshRenderer vrGuiSurface;
    #endregion

    /// <summary>
    /// Texture that OnGUI draws each frame; set per entry by PlayMovies.
    /// </summary>
    private Texture currentMovie;

/// <summary>
/// Set only on the LoadLevel path; once true, OnGUI draws nothing and stops checking input.
/// </summary>
private bool moviesDonePlaying = false;

    void Start () {
        // The VR surface is enabled only when the rig state is not NONE, the same test OnGUI uses.
        vrGuiSurface.enabled = ( CameraRigReferences.RigState.NONE != CameraRigReferences.Instance.State );

        // Must exist before PlayMovies starts, because FadeCameraTo writes into this texture.
        cameraFadeTexture = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
        cameraFadeTexture.name = "CameraBehaviour fade";

        // Starts silent; iTween.AudioTo raises it to each entry's volume.
        audioSource.volume = 0.0f;

        ReferenceVerifier.VerifyAllReferences( this, ReferenceVerifier.VariableMode.ShownInInspector );

        StartCoroutine( PlayMovies() );
    }

    #region Playback Management

    /// <summary>
    /// Each entry fades the camera clear, starts its media, and raises the volume to the entry's
    /// volume at pitch 1 over 0.45 s. It then waits, and fades the camera to half black over
    /// fadeDownDuration.
    /// </summary>
    IEnumerator PlayMovies() {
        Cursor.visible = false;

        foreach ( var movie in movies ) {
            // The as-cast picks the branch. A MovieTexture is played and timed by its length; any
            // other texture is shown for customShowDuration.
            MovieTexture movieTexture = movie.movie as MovieTexture;
            if ( movieTexture != null ) {
                FadeCameraTo( Color.black,  movie.fadeDownDuration, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad );

                currentMovie = movieTexture;
                movieTexture.Play();

                if ( movie.audio ) {
                    audioSource.clip = movie.audio;
                    audioSource.Play();
                }

                iTween.AudioTo( audioSource.gameObject, movie.volume, 1, 0.45f );

                // if the movie clip is longer than fadeDownDuration, let it play normally until reached fadeDownDuration time remaining
                yield return new WaitForSeconds( movieTexture.duration - movie.fadeDownDuration );

                // For example, a 10-second movie with a 1-second fade plays 9 seconds, then fades
                // for 1 second, for 10 seconds in total.
                FadeCameraTo( Color.black, movie.fadeDownDuration, 0.0f, 0.5f, iTween.EaseType.easeInOutQuad );

                yield return new WaitForSeconds( movie.fadeDownDuration );
            } else {
                // Still-image branch: a customShowDuration of 5 and a fade of 1 give 4 seconds
                // shown, then 1 second of fade.
                FadeCameraTo( Color.black,  movie.fadeDownDuration, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad );

                currentMovie = movie.movie;

                if ( movie.audio ) {
                    audioSource.clip = movie.audio;
                    audioSource.Play();
                }

                iTween.AudioTo( audioSource.gameObject, movie.volume, 1, 0.45f );

                // if the movie clip is longer than fadeDownDuration, let it play normally until reached fadeDownDuration time remaining
                yield return new WaitForSeconds( movie.customShowDuration - movie.fadeDownDuration );

                FadeCameraTo( Color.black, movie.fadeDownDuration, 0.0f, 0.5f, iTween.EaseType.easeInOutQuad );

                yield return new WaitForSeconds( movie.fadeDownDuration );
            }
        }

        DoneShowingMovies();
    }

    #endregion

    #region GUI

    /// <summary>
    /// Runs the skip check and the drawing on every GUI event until moviesDonePlaying is set.
    /// </summary>
    void OnGUI() {
        if ( moviesDonePlaying ) {
            return;
        }

        InputHandler.RefreshGamepads();

        // Skipping calls DoneShowingMovies at once, while PlayMovies keeps running.
        if ( Input.GetKeyDown( KeyCode.Escape ) || InputManager.ActiveDevice.MenuWasPressed ) {
            DoneShowingMovies();
        }

        if ( CameraRigReferences.RigState.NONE != CameraRigReferences.Instance.State ) {
            vrGuiSurface.material.mainTexture = currentMovie;
        }
        else {
            Rect fullScreenRect = new Rect( 0, 0, Screen.width, Screen.height );
            // ScaleToFit keeps the aspect ratio, and the final true enables alpha blending.
            GUI.DrawTexture( fullScreenRect, currentMovie, ScaleMode.ScaleToFit, true );
        }

        Cursor.lockState = CursorLockMode.Locked;
    }

    /// <summary>
    /// Stops every MovieTexture in the list and the audio, then quits or loads levelToLoad.
    /// </summary>
    private void DoneShowingMovies() {
        foreach ( var movie in movies ) {
            MovieTexture movieTexture = movie.movie as MovieTexture;
            if ( movieTexture != null ) {
                movieTexture.Stop();
            }
        }

        audioSource.Stop();

        if ( DonePlayingAction.ExitApplication == afterPlaying ) {
            Application.Quit();
        }
        else if ( DonePlayingAction.LoadLevel == afterPlaying ) {
            Application.LoadLevel( levelToLoad );
            moviesDonePlaying = true;
        }
    }

    #endregion

    /// <summary>
    /// A single 1x1 texture, recolored for each fade and used as the fade overlay.
    /// </summary>
    Texture2D cameraFadeTexture = null;

    /// <summary>
    /// Sets the texture's one pixel to the color, then Apply uploads the change. The overlay fades
    /// to the given amount, where 0 is clear and 1 is fully covered, after the delay, over time.
    /// </summary>
    public void FadeCameraTo( Color color, float time, float delay, float transparency = 1.0f, iTween.EaseType easeType = iTween.EaseType.easeInOutQuad ) {
        cameraFadeTexture.SetPixel( 0, 0, color );
        cameraFadeTexture.Apply();
        iTween.CameraFadeAdd( cameraFadeTexture );
        iTween.CameraFadeTo( iTween.Hash(
            "amount", transparency, 
            "time", time, 
            "delay", delay, 
            "easetype", easeType
        ) );
    }
}
