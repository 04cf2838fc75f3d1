/*
 * When EventBase reports the player entering its trigger, plays the crib Animation's default clip.
 */
using UnityEngine;

public class Level06b_EndTransition : EventBase {

    [SerializeField]
    private Animation cribAnimation;


    protected override void PlayerEnteredTriggerOnce() {
        cribAnimation.Play();
    }

}
