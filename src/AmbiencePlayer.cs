/*
 * Plays ambience by crossfading between the PlayerAudioSource components in its list, picking one
 * at random each time. Update waits until Time.time passes nextChange, then SwitchAudio gives a
 * different source a new randomized clip, starts it silent at a randomized pitch, fades it up
 * while the current source fades down, and sets when the next switch is due. Activate and
 * Deactivate fade the current source in or out. Deactivate does its fading in a coroutine that
 * first waits while switchingAudio is set. MassUpdate runs the same due-time check as Update over
 * a batch of players.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Obvaria/Audio/AmbiencePlayer")]
public class AmbiencePlayer : MonoBehaviour
{
    [SerializeField]
    private bool isActive = true;
    public bool IsActive { get { return isActive; } }
    /// <summary>
    /// Each fade-up aims for volume minus a random offset within ±volumeRange, so 0.85 and 0.15
    /// give a target between 0.70 and 1.00; pitch and pitchRange are used the same way.
    /// </summary>
    public float volume = 0.85f;
    [SerializeField]
    private float volumeRange = 0.15f;
    [SerializeField]
    private float pitch = 0.85f;
    [SerializeField]
    private float pitchRange = 0.15f;
    [SerializeField]
    private float changeOverlap = 5;
    /// <summary>
    /// Time.time at which the next switch is due; starting at 0 makes the first unblocked Update
    /// switch at once.
    /// </summary>
    private float nextChange = 0;
    private int nextSource = 0;
    [SerializeField]
    private List<PlayerAudioSource> sources = new List<PlayerAudioSource>();
    /// <summary>
    /// -1 means no source has played yet; SwitchAudio and Activate both check for it.
    /// </summary>
    private int activeSource = -1;
    private bool switchingAudio = false;

    void Start()
    {
        foreach (PlayerAudioSource source in sources)
        {
        }
    }

    void Awake()
    {
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Every element is cast to AmbiencePlayer, so the batch must hold only this type.
    /// </summary>
    private static void MassUpdate(IEnumerable<MonoBehaviour> ambiencePlayers)
    {
        foreach (AmbiencePlayer ambiencePlayer in ambiencePlayers)
        {
            if (ambiencePlayer.switchingAudio || !ambiencePlayer.isActive)
            {
                continue;
            }

            if (ambiencePlayer.nextChange < Time.time)
            {
                ambiencePlayer.SwitchAudio();
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (switchingAudio || !isActive)
        {
            return;
        }

        if (nextChange < Time.time)
        {
            SwitchAudio();
        }
    }

    public void Deactivate()
    {
        if (!isActive)
        {
            return;
        }

        isActive = false;

        StartCoroutine(TryDeactivate());
    }

    public void Activate()
    {
        if (isActive)
        {
            return;
        }

        isActive = true;

        // Activating before any switch has happened falls back to the first source.
        if (activeSource == -1 && sources.Count > 0)
        {
            activeSource = 0;
        }

        if (activeSource != -1)
        {
            sources[activeSource].FadeUpAll(changeOverlap, volume - UnityEngine.Random.Range(-volumeRange, volumeRange), false, true, false);
        }
    }

    /// <summary>
    /// Waits frame by frame until no switch is in progress, then fades the active source to 0. If
    /// nextSource differs from activeSource, for example after a switch was skipped because the
    /// chosen source was inactive, that source is faded down too.
    /// </summary>
    private IEnumerator TryDeactivate()
    {
        while (switchingAudio)
        {
            yield return null;
        }

        if (activeSource != -1)
        {
            sources[activeSource].FadeDownAll(changeOverlap, 0, true, false);
        }

        if (activeSource != nextSource)
        {
            sources[nextSource].FadeDownAll(changeOverlap, 0, true, false);
        }
    }

    void SwitchAudio()
    {
        switchingAudio = true;
        nextSource = GetRandomSourceID();
        // If the chosen source is inactive, the switch is skipped and tried again on a later
        // frame.
        if (!sources[nextSource].isActiveAndEnabled)
        {
            switchingAudio = false;
            return;
        }
        sources[nextSource].NewRandomizedClip();
        sources[nextSource].SetVolumeAll(0f);
        sources[nextSource].SetPitchAll(pitch - UnityEngine.Random.Range(-pitchRange, pitchRange));
        // The fade length is shortened when the outgoing clip is shorter than changeOverlap: an
        // average length of 3 s against an overlap of 5 s gives a 1.5 s crossfade.
        float overlap = changeOverlap;
        if (activeSource != -1)
        {
            float averageLength = sources[activeSource].GetAverageLength();
            if (averageLength < overlap)
            {
                overlap = averageLength * .5f;
            }
        }
        sources[nextSource].FadeUpAll(overlap, volume - UnityEngine.Random.Range(-volumeRange, volumeRange), false, true);
        // The next switch starts overlap seconds before the new clip ends: with a 20 s clip and a
        // 5 s overlap, it comes 15 s from now.
        nextChange = Time.time + sources[nextSource].GetAverageLength() - overlap;

        if (activeSource != -1)
        {
            sources[activeSource].FadeDownAll(overlap, 0.0f, true);
        }

        activeSource = nextSource;

        switchingAudio = false;
    }

    /// <summary>
    /// Draws again until the index differs from the active one, but only when there is more than
    /// one source; with a single source the loop runs once and returns 0.
    /// </summary>
    int GetRandomSourceID()
    {
        int newSource = activeSource;

        do
        {
            newSource = Random.Range(0, sources.Count);
        }
        while ((sources.Count > 1) && (newSource == activeSource));

        return newSource;
    }
}
