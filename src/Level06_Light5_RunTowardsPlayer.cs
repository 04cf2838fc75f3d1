/*
 * Start pulls the object back along its forward axis by moveFromDistance, and the first player
 * trigger tweens it linearly forward by the same distance over moveFromDuration, back to its
 * placed position if it has not turned; the defaults give 3 units in 3 seconds.
 */
using UnityEngine;

public class Level06_Light5_RunTowardsPlayer : EventBase
{
    [SerializeField] private float moveFromDistance = 3f;
    [SerializeField] private float moveFromDuration = 3f;

    void Start()
    {
        transform.position -= transform.forward * moveFromDistance;
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        base.PlayerEnteredTriggerOnce();
        

        iTween.MoveTo(gameObject, iTween.Hash("position", transform.position + transform.forward * moveFromDistance, "time", moveFromDuration, "easetype", iTween.EaseType.linear));
    }
}
