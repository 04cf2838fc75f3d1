using System.Collections.Generic;
using UnityEngine;

public class TriggerAmbiencePlayer : EventBase
{
    private enum State
    {
        Toggle = 0,
        Off = 1,
        On = 2
    }

    [SerializeField]
    private bool repeatTrigger = false;

    [SerializeField]
    private bool onTriggerExit = false; // plays on exit

    [SerializeField]
    private bool onTriggerEnter = true; // plays on enter

    [SerializeField]
    private List<Rigidbody> activationObjects = new List<Rigidbody>(); // list of objects that can activate sound

    [SerializeField]
    private List<AmbiencePlayer> sources = new List<AmbiencePlayer>();

    [SerializeField]
    private State state = State.On;
    
    private bool enteredTrigger = false;
    private bool exitedTrigger = false;

    public void Awake()
    {
        // Moved to a layer by name when only the player activates it; if that layer does not exist
        // NameToLayer returns -1.
        if (activationObjects.Count == 0)
            gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
    }

    public void Start()
    {
        // if neither 'onTriggerEnter' or 'onTriggerExit' is checked
        // then set enter to true
        if (!onTriggerEnter && !onTriggerExit)
            onTriggerEnter = true;

        foreach(AmbiencePlayer audio in sources)
        {
        }
    }

    protected override void PlayerEnteredTrigger()
    {
        // Repeat mode uses the per-entry callback; player callbacks are ignored whenever
        // activation objects are listed, which hands control to OtherEnteredTrigger.
        if (!repeatTrigger || !onTriggerEnter || activationObjects.Count > 0)
            return;

        ActivateSounds();
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        // One-shot mode uses the once callback; the two enter handlers are mutually exclusive on
        // repeatTrigger.
        if (repeatTrigger || !onTriggerEnter || activationObjects.Count > 0)
            return;

        ActivateSounds();
    }

    protected override void PlayerExitedTrigger()
    {
        if (!repeatTrigger || !onTriggerExit || activationObjects.Count > 0)
            return;

        ActivateSounds();
    }

    protected override void PlayerExitedTriggerOnce()
    {
        if (repeatTrigger || !onTriggerExit || activationObjects.Count > 0)
            return;

        ActivateSounds();
    }

    protected override void OtherEnteredTrigger(Collider other)
    {
        if (other == null)
            return;

        // A collider without a rigidbody passes this filter, since the Contains check only runs
        // when a rigidbody is attached. onTriggerEnter is also checked on this path.
        if (!onTriggerEnter || (!repeatTrigger && enteredTrigger) || activationObjects.Count == 0
            || (other.attachedRigidbody != null && !this.activationObjects.Contains(other.attachedRigidbody)))
            return;

        enteredTrigger = true;
        ActivateSounds();
    }

    protected override void OtherExitedTrigger(Collider other)
    {
        if (object.ReferenceEquals(other, null))
            return;


        // Same filter as entering, tracked with its own flag so enter and exit each fire once in
        // one-shot mode; onTriggerExit is also checked here.
        if (!onTriggerExit || (!repeatTrigger && exitedTrigger) || activationObjects.Count == 0
            || (other.attachedRigidbody != null && !this.activationObjects.Contains(other.attachedRigidbody)))
            return;

        exitedTrigger = true;
        ActivateSounds();
    }

    private void ActivateSounds()
    {
        if (sources == null || sources.Count <= 0)
        {
            return;
        }

        foreach(AmbiencePlayer player in sources)
        {
            if(player == null)
            {
                Debug.LogError(string.Format("TriggerAmbiencePlayer '{0}' missing an audio source!", this.name));
                continue;
            }

            // Toggle is resolved per player, so sources in mixed states each flip independently.
            State actualState = state;
            // check if should toggle 
            if(state == State.Toggle)
            {
                // enable if it is not playing
                actualState = (player.IsActive ? State.Off : State.On);
            }

            // deactivateable
            if(player.IsActive && actualState == State.Off)
            {
                player.Deactivate();
            }
            else if(!player.IsActive && actualState == State.On)
            {
                player.Activate();
            }
        }
    }
}
