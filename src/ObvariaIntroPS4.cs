using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Background-loads _loadLevel with activation held back until allowSceneActivate is set.
/// </summary>
public class ObvariaIntroPS4 : MonoBehaviour {
    public Image videoImage;
    public string moviePath;
    [SerializeField]
    private string _loadLevel;

    AsyncOperation async;

    /// <summary>
    /// Set once loading reaches 0.9 progress; the scene waits at 0.9 progress until the flag is
    /// set.
    /// </summary>
    bool allowSceneActivate = false;

	void Update () {
        
    }

    // Use this for initialization
    void Start () {
        StartCoroutine ( LoadNextLevelAsync (_loadLevel));
	}

    IEnumerator LoadNextLevelAsync ( string level ) {
        async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ( _loadLevel );
        async.allowSceneActivation = false;
        while ( async.progress < 0.9f ) {
            yield return null;
        }
        allowSceneActivate = true;
        while ( !allowSceneActivate ) {
            yield return null;
        }
        async.allowSceneActivation = true;
    }
}
