/*
 * Fades audio channel modifiers when the player, or a listed rigidbody, enters or leaves the
 * trigger. Each enabled instance joins a shared static list. Starting a fade first stops every
 * coroutine on every registered instance, so only the newest trigger's fades keep running.
 * repeatTrigger chooses between the repeated and once-only callbacks, and the triggeredEnter and
 * triggeredExit flags keep once-only firing from repeating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TriggerAudioModifier : EventBase
{ 
    /// <summary>
    /// Target for one channel: the AudioType to fade, the modifier to reach and the fade length
    /// passed to AudioManager.ModifierFade. Both values default to 1.
    /// </summary>
    [Serializable]
    private class VolumeType
    { 
        public AudioType type;
        public float desiredModifier = 1;
        public float fadeDuration = 1;
    }

    [SerializeField]
    private bool repeatTrigger = false;

    [SerializeField]
    private bool onTriggerExit = false; // plays track on exit

    [SerializeField]
    private bool onTriggerEnter = true; // plays track on enter

    [SerializeField]
    private List<Rigidbody> triggerObjects = new List<Rigidbody>(); // list of objects that can fire script

    // List of modifiers that are active in the scene
    private static List<TriggerAudioModifier> triggerModifiers = new List<TriggerAudioModifier>();

    [SerializeField]
    private List<VolumeType> volumeTypes = new List<VolumeType>();

    private bool triggeredEnter = false;
    private bool triggeredExit = false;

    public void Awake()
    {
        // With no listed rigidbodies, the object goes on the player-only layer, found by name.
        if (triggerObjects.Count == 0)
            gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
    }

    public void Start()
    {
        // if neither 'onTriggerEnter' or 'onTriggerExit' is checked
        // then set enter to true
        if (!onTriggerEnter && !onTriggerExit)
            onTriggerEnter = true;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Joining the list lets any instance's fade cancel this one's running fades. Leaving it on
        // disable keeps disabled components out of that list.
        triggerModifiers.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        triggerModifiers.Remove(this);
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        // Once-only path: it fires a single time per component, and only while repeatTrigger is
        // off.
        if (repeatTrigger || triggeredEnter || !onTriggerEnter)
            return;

        triggeredEnter = true;
        FadeVolume();
    }

    protected override void PlayerEnteredTrigger()
    {
        // In repeat mode it fires on every entry. It still sets triggeredEnter, which only the
        // once-only and rigidbody paths read.
        if (!repeatTrigger)
            return;

        if (!onTriggerEnter)
            return;

        triggeredEnter = true;
        FadeVolume();
    }

    protected override void OtherEnteredTrigger(Collider collider)
    {
        // check attachedRigidbody
        if (this.triggerObjects.Count == 0)
            return;
        // The player callbacks do not check triggerObjects, so a trigger with listed rigidbodies
        // can still fire for the player as well.
        if ((repeatTrigger == false && this.triggeredEnter) || !this.onTriggerEnter)
            return;
        if (!this.Exists(collider))
            return;

        triggeredEnter = true;
        FadeVolume();

    }

    protected override void PlayerExitedTriggerOnce()
    {
        if (repeatTrigger || triggeredExit || !onTriggerExit)
            return;

        triggeredExit = true;
        FadeVolume();
    }

    protected override void PlayerExitedTrigger()
    {
        if (!repeatTrigger)
            return;

        if (!onTriggerExit)
            return;

        triggeredExit = true;
        FadeVolume();
    }

    protected override void OtherExitedTrigger(Collider collider)
    {
        // check attachedRigidbody
        if (this.triggerObjects.Count == 0)
            return;
        if ((repeatTrigger == false && this.triggeredExit) || !this.onTriggerExit)
            return;
        if (!this.Exists(collider))
            return;

        triggeredExit = true;
        FadeVolume();
    }

    private bool Exists(Collider collider)
    {
        // Compares each listed rigidbody with the collider's attached rigidbody, and returns false
        // for an empty list.
        foreach (Rigidbody item in this.triggerObjects)
        {
            if (item == collider.attachedRigidbody)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Builds an array of every AudioType value. An empty list gets one default entry per value.
    /// Otherwise only the values not yet present are appended, so existing entries keep their
    /// settings.
    /// </summary>
    public void InitiateVolumeTypes()
    {
        AudioType[] allTypes = Enum.GetValues(typeof(AudioType)).Cast<AudioType>().ToArray();

        // if no additions to the list has been done then add all instances
        if (volumeTypes.Count <= 0)
        {
            foreach (AudioType v in allTypes)
            {
                volumeTypes.Add(new VolumeType() { type = v });
            }
        }
        else
        {
            // go through and leave unchanged and add new channels w/ hard coded defaults
            foreach (AudioType type in allTypes)
            {
                // The membership check means calling this method again adds no duplicates.
                bool found = volumeTypes.Any(v => v.type == type);

                if (found)
                    continue;

                volumeTypes.Add(new VolumeType() { type = type });
            }
        }
    }

    // Applies the actual fading sequence
    private void FadeVolume()
    {
        // make sure all previous fades stop
        triggerModifiers.ForEach(t => t.StopAllCoroutines());

        foreach (VolumeType v in volumeTypes)
        {
            // One coroutine per entry, all started on this component, so the StopAllCoroutines
            // pass in a later FadeVolume cancels them.
            StartCoroutine(AudioManager.ModifierFade(v.type, v.fadeDuration, v.desiredModifier));
        }
    }
}
