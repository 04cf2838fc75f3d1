/*
 * Plays one clip by name on several Animation components when the player enters or leaves the
 * trigger. triggerEvent picks the direction, and playOnce picks which callbacks act: the once-only
 * callbacks when it is set, the repeated ones when it is not.
 */
using UnityEngine;

public class TriggerAnimation : EventBase
{
    private enum TriggerEvent
    {
        OnTriggerEnter,
        OnTriggerExit
    }

    [SerializeField]
    private TriggerEvent triggerEvent;

    [SerializeField] private Animation[] animationComponent;
    [SerializeField] private AnimationClip animationToPlay;
    [SerializeField] private bool playOnce = true;

    private void Awake()
    {
        // Put on the player-only layer by name, so only the player's colliders raise these
        // callbacks.
        gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
    }

    // checks if we hit the trigger
    protected override void PlayerEnteredTrigger()
    {
        base.PlayerEnteredTrigger();
        if (triggerEvent != TriggerEvent.OnTriggerEnter || playOnce)
            return;

        PlayAnimations();
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        base.PlayerEnteredTriggerOnce();
        if (triggerEvent != TriggerEvent.OnTriggerEnter || !playOnce)
            return;

        PlayAnimations();
    }

    protected override void PlayerExitedTrigger()
    {
        base.PlayerEnteredTrigger();
        if (triggerEvent != TriggerEvent.OnTriggerExit || playOnce)
            return;

        PlayAnimations();
    }

    protected override void PlayerExitedTriggerOnce()
    {
        base.PlayerEnteredTriggerOnce();
        if (triggerEvent != TriggerEvent.OnTriggerExit || !playOnce)
            return;

        PlayAnimations();
    }

    private void PlayAnimations()
    {
        foreach (Animation anim in animationComponent)
        {
            // The clip is looked up by its name in each Animation component, so every listed
            // component needs a clip with that name.
            anim.Play(animationToPlay.name);
        }
    }
}
