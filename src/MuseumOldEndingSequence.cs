/*
 * Loads _oldEndingScene additively at start, then finds its Level06_Hellge and subscribes to
 * SequenceCompleted. When the player enters the trigger, or Run is called, the camera fades out,
 * the old event starts, and the camera fades back. When that sequence completes, the player is
 * placed at _playerReturnPosition and the camera fades again over three seconds. Run needs the
 * load to have finished, because _oldEventScript is only assigned then.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MuseumOldEndingSequence : EventBase
{
	[SerializeField]
	private string _oldEndingScene;

	[SerializeField]
	private Transform _playerReturnPosition;

	private Level06_Hellge _oldEventScript;


	void Start()
	{
		StartCoroutine(LoadEndingSceneAsync());
	}

    IEnumerator LoadEndingSceneAsync()
    {
        AsyncOperation loading = SceneManager.LoadSceneAsync(_oldEndingScene, LoadSceneMode.Additive);

        // Polls once per frame until the additive load completes.
        while (!loading.isDone)
        {
            yield return null;
        }

        _oldEventScript = FindObjectOfType<Level06_Hellge>();
        _oldEventScript.SequenceCompleted += OnSequenceCompleted;
    }

	protected override void PlayerEnteredTrigger()
    {
        Run();
    }

	public void Run()
    {
        StartCoroutine(StartEvent());
    }

    IEnumerator
    StartEvent()
    {
        float fadeTime = 2.0f;
        AssetManager.CameraBehaviour.FadeCameraTo(Color.black, fadeTime, 0.0f, 1.0f, iTween.EaseType.easeInOutQuad);

        // The wait matches the fade time, so the old event starts only after the first fade has
        // run.
        yield return new WaitForSeconds(fadeTime);

        _oldEventScript.StartEvent();

        AssetManager.CameraBehaviour.FadeCameraTo(Color.black, fadeTime, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad);
    }

    void OnSequenceCompleted()
    {
        ReturnPlayerToMuseum();
    }

    void ReturnPlayerToMuseum()
    {
        AssetManager.Player.transform.position = _playerReturnPosition.position;
        AssetManager.Player.transform.rotation = _playerReturnPosition.rotation;

        AssetManager.CameraBehaviour.FadeCameraTo(Color.black, 3.0f, 0.0f, 0.0f, iTween.EaseType.easeInOutQuad);
    }
}
