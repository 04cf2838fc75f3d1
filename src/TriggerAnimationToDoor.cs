/*
 * Plays a clip on a door whose rigidbody enters the trigger, as long as the door has an Animation
 * component.
 */
using UnityEngine;

/// <summary>
/// Triggers an animation on a door
/// </summary>
public class TriggerAnimationToDoor : EventBase
{
    [SerializeField] private AnimationClip animationToPlay;

    protected override void OtherEnteredTrigger(Collider collider)
    {
        base.OtherEnteredTrigger(collider);

        // Colliders with no rigidbody are ignored.
        if(!collider.attachedRigidbody)
        {
            return;
        }

        // The door is searched for on the rigidbody's object, not on the collider's.
        DoorBehaviour door = collider.attachedRigidbody.GetComponent<DoorBehaviour>();

        if(door && door.GetComponent<Animation>())
        {
            // play the animation
            door.GetComponent<Animation>().Play(animationToPlay.name);
        }
    }
}
