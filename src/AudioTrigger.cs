/*
 * Runs audio zones that the player enters through CompoundTrigger children, with one global owner
 * held in StaticAudio. An accepted entry claims ownership if this zone's priority is higher than
 * the active one, then fades the source in. It subscribes to ChangedZone and starts a coroutine
 * that, every fixed step, plays the source while its priority is at least the active one and fades
 * it out otherwise. On exit the zone fades out, and if it was the owner it resets ownership and
 * raises ChangedZone, so zones the player is still inside can claim it. MassUpdate, registered
 * with UpdateOptimizer, keeps the AudioObject on the player while the source is audible and at the
 * trigger otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared state for all triggers: the owning zone and its priority, with Off meaning that no zone
/// owns it.
/// </summary>
public static class StaticAudio
{
    public static AudioTrigger priorityOwner = null;
    public static Priority activeZonePriority = Priority.Off;
}

[System.Serializable]
public class AudioTrigger : MonoBehaviour
{
    public enum ShowText
    {
        OnAll,
        SelfOnly,
        None
    }

    public static bool useEditorWindow = false;
    public static string icon = "AudioIcon.png";
    public static ShowText floatingTextOption = ShowText.None;

    //use audioSourceVolume
    public bool useAudioSourceVolume = false;

    //Trigger options
    public Priority priority = Priority.Normal;
    public float maxFadeUpVolume = 1f;
    public float fadeInTime = 3f;
    public float fadeOutTime = 3f;

    [HideInInspector]
    public AudioObject audioObject;
    [HideInInspector]
    public PlayerAudioSource source;
    private Transform player;
    public Rigidbody playerRB = null;
    private bool updateIsActive;
    private bool hasEntered;


    /// <summary>
    /// Entries during the first 6 s of game time are ignored.
    /// </summary>
    private const float timeBeforeDoAnything = 6f;
    /// <summary>
    /// Static, so ChangedZone.Invoke runs PriorityChecking on every trigger currently subscribed,
    /// which is every zone the player entered and has not yet left.
    /// </summary>
    private static event Action ChangedZone;

    private void OnEnable()
    {
        UpdateOptimizer.Register(this);
        UpdateOptimizer.SetUpdateCallback<AudioTrigger>(MassUpdate);
    }

    private void OnDisable()
    {
        UpdateOptimizer.UnRegister(this);
    }

    private void OnDestroy()
    {
        ChangedZone -= PriorityChecking;
    }

    private static void MassUpdate(IEnumerable<MonoBehaviour> audioTriggers)
    {
        foreach (AudioTrigger audioTrigger in audioTriggers)
        {
            if (audioTrigger.source == null)
            {
                continue;
            }

            // Above an average volume of 0.01 the sound sits on the player; at or below it, the
            // sound returns to the trigger's position.
            if(audioTrigger.source.GetAverageVolume() > 0.01f)
            {
                audioTrigger.audioObject.SetPosition(audioTrigger.player.transform.position);
            }
            else
            {
                audioTrigger.audioObject.SetPosition(audioTrigger.transform.position);
            }
        }
    }

    void Awake()
    {
        InitiateChildren();
    }

    void Reset()
    {
        InitiateChildren();
    }

    void Start()
    {
        InitiateManager();
        InitiateSource();
        // Starts silent, so the first entry fades in from zero.
        source.SetVolumeAll(0f);
    }

    public void InitiateManager()
    {
        if (AssetManager.Player == null)
        {
            return;
        }
        player = AssetManager.Player.transform;
        playerRB = player.GetComponent<Rigidbody>();
    }

    public void InitiateSource()
    {
        if (audioObject == null)
        {
            audioObject = GetComponentInChildren<AudioObject>();
            if (audioObject == null)
            {
                Debug.LogError("No AudioObjects were found!", gameObject);
                return;
            }
            else
            {
                audioObject.InitiateSource();
            }
        }
        source = audioObject.GetSource();
    }

    public void InitiateChildren()
    {
        CompoundTrigger[] compoundTriggers = gameObject.GetComponentsInChildren<CompoundTrigger>();
        if (compoundTriggers != null)
        {
            foreach (CompoundTrigger compoundTrigger in compoundTriggers)
            {
                compoundTrigger.masterTrigger = this;
            }
        }
        AudioObject[] audioObjects = gameObject.GetComponentsInChildren<AudioObject>();
        if (audioObjects == null)
        {
            return;
        }
        foreach (AudioObject audioObject in audioObjects)
        {
            audioObject.masterTrigger = this;
        }
    }

    public void Deactivate()
    {
        source.SetVolumeAll(0);
        source.StopAll();
        gameObject.SetActive(false);
    }

    void PriorityChecking()
    {
        // Claims ownership only when strictly higher. With Normal active, a High zone takes over,
        // while another Normal zone leaves the owner unchanged.
        if (priority > StaticAudio.activeZonePriority && StaticAudio.priorityOwner != this)
        {
            //Assign ownership
            StaticAudio.priorityOwner = this;
            StaticAudio.activeZonePriority = priority;
        }
    }

    void PriorityUpdate(bool play = false)
    {
        // Zones at or above the active priority play, so two zones of equal priority are heard
        // together; lower ones fade out and stop.
        if (priority >= StaticAudio.activeZonePriority)
        {
            // play forces a new fade-in even while everything is already playing, as on entry.
            if (!source.AreAllPlaying() || play)
            {
                FadeInAll(source, fadeInTime);
            }
        }
        else if (priority < StaticAudio.activeZonePriority)
        {
            if (source.AreAllPlaying())
            {
                FadeOutAll(source, fadeOutTime, true);
            }
        }
    }

    public void AudioTriggerEnter(Collider hit)
    {
        if (hit.attachedRigidbody != playerRB || Time.time < timeBeforeDoAnything)
        {
            return;
        }
        
        // If the flag is already set, this entry only clears it and starts nothing.
        if (updateIsActive)
        {
            updateIsActive = false;
            return;
        }

        hasEntered = true;
        audioObject.SetPosition(player.transform.position);
        source.StopCoroutines();

        //Priority Stuff
        PriorityChecking();

        //Start and Update()
        PriorityUpdate(true);

        //Event Subscribe
        ChangedZone += PriorityChecking;

        //Start Update()
        StartCoroutine("CoroutineUpdate");
    }

    /// <summary>
    /// Sets updateIsActive and re-checks priority once per fixed step until AudioTriggerExit stops
    /// it. It is started by name so that StopCoroutine with the same string can end it.
    /// </summary>
    IEnumerator CoroutineUpdate()
    {
        updateIsActive = true;

        while(true)
        {
            PriorityUpdate();
            yield return new WaitForFixedUpdate();
        }
    }

    public void AudioTriggerExit(Collider hit)
    {
        // First exit while no update runs only sets the flag (if an entry was accepted), pairing
        // with the skip in AudioTriggerEnter.
        if (hit.attachedRigidbody == playerRB && !updateIsActive)
        {
            if (hasEntered)
            {
                updateIsActive = true;
            }
            return;
        }
        if (hit.attachedRigidbody != playerRB)
        {
            return;
        }

        updateIsActive = false;
        hasEntered = false;
        //Event Unsubscribe
        ChangedZone -= PriorityChecking;

        //End Update()
        StopCoroutine("CoroutineUpdate");

        // Fades out with stopTrack set, whether or not this zone was the owner.
        FadeOutAll(source, fadeOutTime, true);

        //Priority Checking
        if (StaticAudio.priorityOwner == this)
        {
            //Remove ownership
            StaticAudio.priorityOwner = null;
            // With the level back at Off, any subscribed zone above Off reclaims ownership during
            // the Invoke. Each handler compares against the level set by the ones before it, so
            // the highest priority ends up as owner.
            StaticAudio.activeZonePriority = Priority.Off;

            //Run checker since player has left an area that was active
            if (ChangedZone != null)
            {
                ChangedZone.Invoke();
            }
        }
    }

    /// <summary>
    /// Clamps maxFadeUpVolume in place to the range 0 to 1, so 1.4 is stored as 1.
    /// </summary>
    void FadeInAll(PlayerAudioSource source, float duration)
    {
        if (maxFadeUpVolume > 1f)
        {
            maxFadeUpVolume = 1f;
        }
        else if (maxFadeUpVolume < 0f)
        {
            maxFadeUpVolume = 0f;
        }
        if (useAudioSourceVolume)
        {
            // With useAudioSourceVolume set, 0 is passed as the target instead of maxFadeUpVolume.
            source.FadeUpAll(duration, 0f);
        }
        else
        {
            source.FadeUpAll(duration, maxFadeUpVolume);
        }
    }

    void FadeOutAll(PlayerAudioSource source, float duration, bool stopTrack = false)
    {
        source.FadeDownAll(duration, 0f, stopTrack);
    }
}
