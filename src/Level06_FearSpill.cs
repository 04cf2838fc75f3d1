/*
 * Tracks whether the lamp and the end of the broken wire are inside the spill trigger. It adds
 * their rigidbodies on enter and removes them on exit. Other components poll the public
 * properties, as the control panel button does. Bubble particles are emitted only while the lamp
 * is inside, and the lamp's entry also plays fading bubble sounds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level06_FearSpill : EventBase
{
    [SerializeField]
    private Rigidbody lamp;
    [SerializeField]
    private Rigidbody endOfBrokenWire;
    [SerializeField]
    private ParticleSystem bubbleParticles;

    [SerializeField]
    private PlayerAudioSource audioBubbles;
    [SerializeField]
    private PlayerAudioSource audioElectricBubbles;

    /// <summary>
    /// Holds only the lamp and wire bodies, each at most once, so it never has more than two
    /// entries.
    /// </summary>
    private List<Rigidbody> bodiesInSpill = new List<Rigidbody>();

    public bool IsLampCurrentlyInSpill { get { return bodiesInSpill.Any(body => body == lamp); } }
    public bool IsBrokenWireCurrentlyInSpill { get { return bodiesInSpill.Any(body => body == endOfBrokenWire); } }
    public bool IsEventFinished { get { return IsLampCurrentlyInSpill && IsBrokenWireCurrentlyInSpill; } }

    const float LampRepeatTimer = 1f;

    protected override void OnEnable()
    {
        base.OnEnable();
        bubbleParticles.Play();
        // The system keeps running but emits nothing until Update finds the lamp in the spill.
        bubbleParticles.enableEmission = false;
    }

    protected override void OtherEnteredTrigger(Collider collider)
    {
        // A body that is already listed is ignored, so the lamp sounds play again only after the
        // lamp has left the spill and come back.
        if (bodiesInSpill.Exists(r => r == collider.attachedRigidbody))
        {
            return;
        }

        bool isLamp = collider.attachedRigidbody == lamp;
        bool isWire = collider.attachedRigidbody == endOfBrokenWire;

        if (isLamp || isWire)
        {
            bodiesInSpill.Add(collider.attachedRigidbody);

            if (isLamp)
            {
                LampEnteredTrigger();
            }
        }
    }

    protected override void OtherExitedTrigger(Collider collider)
    {
        // Exits of bodies that were never listed are ignored.
        if (!bodiesInSpill.Exists(r => r == collider.attachedRigidbody))
        {
            return;
        }

        bool isLamp = collider.attachedRigidbody == lamp;
        bool isWire = collider.attachedRigidbody == endOfBrokenWire;

        if (isLamp || isWire)
        {
            bodiesInSpill.Remove(collider.attachedRigidbody);
        }
    }

    void Update()
    {
        bubbleParticles.enableEmission = IsLampCurrentlyInSpill;
    }

    void LampEnteredTrigger()
    {
        audioBubbles.PlayAll(false);
        audioElectricBubbles.PlayAll(false);
        // Both sounds start and fade out at once, the electric layer over 7 s and the bubbles over
        // 15 s.
        audioBubbles.FadeDownAll(15f, 0f, true, false);
        audioElectricBubbles.FadeDownAll(7f, 0f, true, false);
    }
}
