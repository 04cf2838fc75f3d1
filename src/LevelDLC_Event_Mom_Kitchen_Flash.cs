/*
 * On each enable it waits delay, then starts a white flash that rises to fadeMaxOpacity over
 * fadeInTime. At the flash's peak it hides mom and plays the flash sound, and 0.1 s after the peak
 * the flash fades back to zero over fadeOutTime. With the defaults, mom vanishes at 1.0 s and the
 * flash is gone at 4.1 s.
 */
using System.Collections;
using UnityEngine;

public class LevelDLC_Event_Mom_Kitchen_Flash : MonoBehaviour
{
    #region Serialize Fields

    [SerializeField]
    private GameObject mom;

    [SerializeField]
    private PlayerAudioSource audioFlash;

    [SerializeField]
    private float delay = 0.5f;

    [SerializeField]
    private float fadeInTime = 0.5f;

    [SerializeField]
    private float fadeOutTime = 3f;

    [SerializeField]
    [Range(0f, 0.5f)]
    private float fadeMaxOpacity = 0.5f;

    #endregion

    private void OnEnable()
    {
        StartCoroutine(RunEvent());
    }

    private IEnumerator RunEvent()
    {
        yield return new WaitForSeconds(delay);

        ApplyCameraFlash();

        yield return new WaitForSeconds(fadeInTime);

        mom.SetActive(false);

        audioFlash.PlayAll();
    }

    private void ApplyCameraFlash()
    {
        AssetManager.CameraBehaviour.FadeCameraTo(Color.white, fadeInTime, 0, fadeMaxOpacity, iTween.EaseType.easeInOutQuad);
        DelayedExecution.AddDelayedCallback( 
            fadeInTime + 0.1f, 
            () => AssetManager.CameraBehaviour.FadeCameraTo(Color.white, fadeOutTime, 0, 0, iTween.EaseType.easeInOutQuad)
           );
    }
}
