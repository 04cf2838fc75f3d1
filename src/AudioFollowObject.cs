/*
 * Ties a set of audio sources, ambience players and plain objects to one target object. While the
 * target is active in the hierarchy, they are moved onto its position every frame, and each change
 * in its active state fades the audio up or down. Update moves the objects before checking for a
 * state change, and the fade coroutines work through their arrays one item per frame.
 */
using System.Collections;
using UnityEngine;

public class AudioFollowObject : MonoBehaviour
{
    [SerializeField]
    GameObject objectToFollow;

    [SerializeField]
    PlayerAudioSource[] audioSources;

    [SerializeField]
    AmbiencePlayer[] ambiencePlayers;

    [SerializeField]
    GameObject[] gameObjects;

    /// <summary>
    /// Starts false, so a target that is already active in the first frame counts as a change and
    /// triggers the fade-up.
    /// </summary>
    bool activeStatusLastUpdate = false;

    bool followObject;

    float fadeInTime = 1f;
    float fadeOutTime = 7f;

    void Update()
    {
        FollowUpdate();
        if (objectToFollow == null || objectToFollow.activeInHierarchy == activeStatusLastUpdate)
            return;
        if (objectToFollow.activeInHierarchy)
        {
            // Stopping everything first cancels any fade-down still waiting out its half second,
            // so it can't undercut the new fade-up. The fade-down branch does not stop fade-ups
            // that are still running.
            StopAllCoroutines();
            StartCoroutine(FadeUpAmbience());
            StartCoroutine(FadeUpAudioSource());
            followObject = true;
        }
        else
        {
            StartCoroutine(FadeDownAmbience());
            StartCoroutine(FadeDownAudioSource());
            followObject = false;
        }
        activeStatusLastUpdate = objectToFollow.activeInHierarchy;
    }

    IEnumerator FadeUpAudioSource()
    {
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].FadeUpAll(fadeInTime, 0f);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator FadeUpAmbience()
    {
        for (int i = 0; i < ambiencePlayers.Length; i++)
        {
            ambiencePlayers[i].Activate();
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator FadeDownAudioSource()
    {
        // The half-second wait lets a quick reactivation cancel this coroutine before any fade-out
        // starts.
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].FadeDownAll(fadeOutTime, 0f);
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator FadeDownAmbience()
    {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < ambiencePlayers.Length; i++)
        {
            ambiencePlayers[i].Deactivate();
            yield return new WaitForEndOfFrame();
        }
    }

    void FollowUpdate()
    {
        // Cleared as soon as the target deactivates, so the objects stay where they were while the
        // audio fades out.
        if (!followObject)
            return;

        for (int i = gameObjects.Length - 1; i >= 0; i--)
        {
            gameObjects[i].transform.position = objectToFollow.transform.position;
        }

        for (int i = ambiencePlayers.Length - 1; i >= 0; i--)
        {
            ambiencePlayers[i].transform.position = objectToFollow.transform.position;
        }

        for (int i = audioSources.Length - 1; i >= 0; i--)
        {
            audioSources[i].transform.position = objectToFollow.transform.position;
        }

    }
}
