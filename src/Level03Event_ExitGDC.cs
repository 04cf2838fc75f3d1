/*
 * Ends the level when SpawnManager raises its CheatingDeath event. LastKill fades the camera to
 * deathScreenColor, and a coroutine then loads levelToLoad. The handler is added in OnEnable and
 * removed in OnDisable, so a disabled object does not react.
 */
using System.Collections;
using UnityEngine;

public class Level03Event_ExitGDC : MonoBehaviour
{
    [SerializeField]
    private float fadeInDeathScreen = 1f;
    [SerializeField]
    private float waitBeforeLoading = 4f;
    [SerializeField]
    private Color deathScreenColor = Color.white;
    [SerializeField]
    private string levelToLoad = "_ThankYouForPlaying";


    private void OnEnable()
    {
        SpawnManager.getInstance.CheatingDeath += LastKill;
    }

    private void OnDisable()
    {
        SpawnManager.getInstance.CheatingDeath -= LastKill;
    }

    private void LastKill()
    {
        AssetManager.CameraBehaviour.FadeCameraTo(deathScreenColor, fadeInDeathScreen, 0, 1, iTween.EaseType.easeInOutQuad);
        StartCoroutine(AfterFadeAction());
    }

    IEnumerator AfterFadeAction()
    {
        // The wait covers the fade and then the extra pause. With the defaults, 1 + 4 = 5 seconds
        // pass before the load.
        yield return new WaitForSeconds(fadeInDeathScreen+waitBeforeLoading);
        Application.LoadLevel(levelToLoad);
    }
}
