/*
 * Starts loading the next scene in the background as soon as the intro video scene starts, and
 * holds it back from activating. The scene switches only after the video player reports that it
 * reached the end of the clip.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Video;

public class ObvariaIntroPC : MonoBehaviour {

    [SerializeField]
    private VideoPlayer _videoPlayer;

    [SerializeField]
    private string _loadLevel;

    AsyncOperation async;

    /// <summary>
    /// Set by the loopPointReached handler; read every frame by the loading coroutine.
    /// </summary>
    bool allowSceneActivate = false;

	// Use this for initialization
	void Start () {
        // Fires when playback reaches the end of the clip.
        _videoPlayer.loopPointReached += ( VideoPlayer source ) => {
            allowSceneActivate = true;
        };
        StartCoroutine ( LoadNextLevelAsync (_loadLevel));
	}

    IEnumerator LoadNextLevelAsync ( string level ) {
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ( _loadLevel );
        // With activation off, Unity stops the load's progress at 0.9 until activation is allowed
        // again.
        async.allowSceneActivation = false;
        // Waits for the scene data to finish loading, marked by progress reaching 0.9.
        while ( async.progress < 0.9f ) {
            yield return null;
        }
        while ( !allowSceneActivate ) {
            yield return null;
        }
        // Allowing activation now lets the load complete and the new scene take over.
        async.allowSceneActivation = true;
    }
}
