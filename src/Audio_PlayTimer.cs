/*
 * Plays a random clip from the attached PlayerAudioSource over and over at random intervals, and
 * can also play a particle effect each time. Each cycle waits a random time between minTime and
 * maxTime, plays, then waits for the longest clip length before starting the next cycle.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlayerAudioSource))]
public class Audio_PlayTimer : MonoBehaviour
{
    private PlayerAudioSource audioSource;

    [SerializeField]
    float pitchRange;
    
    [SerializeField]
    float volRange;

    float longestAudioSource = 0f;

    [SerializeField]
    float minTime = 10f;

    [SerializeField]
    float maxTime = 30f;

    [SerializeField]
    ParticleSystem particles;

    [SerializeField]
    bool useParticles = false;
    void OnEnable()
    {
        audioSource = GetComponent<PlayerAudioSource>();
        audioSource.pitchRange = pitchRange;
        audioSource.volumeRange = volRange;

        // Finds the longest clip in all groups so the next cycle never starts while a clip may
        // still be playing.
        foreach (var group in audioSource.groups)
        {
            if (group.GetClipLength() > longestAudioSource)
                longestAudioSource = group.GetClipLength();
        }

        StartCoroutine("PlaySound");
    }

    void OnDisable()
    {
        // Stops the chain by name; this matches because each cycle restarts itself by the same
        // name.
        StopCoroutine("PlaySound");
    }

    IEnumerator PlaySound()
    {        
        yield return new WaitForSeconds(Random.Range(minTime, maxTime));

        AudioManager.CheckAndPlayRandom(audioSource, true);
        if (useParticles)
        {
            particles.Play();
        }

        yield return new WaitForSeconds(longestAudioSource);

        // Starts a new coroutine instead of looping. The next wait is random again, e.g. 10 to 30
        // seconds with the defaults.
        StartCoroutine("PlaySound");
    }

}
