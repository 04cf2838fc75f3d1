/*
 * Drives the teddy's animations on request and reports when an action is finished. Most methods
 * crossfade to a named state; LeaveChest is a coroutine that steers the right hand onto a
 * transform while the climb-out plays. SetMoveTarget starts a coroutine that polls AI working
 * memory until the move target is cleared, then raises ActionFinished.
 */
using UnityEngine;
using RAIN.Memory;
using RAIN.Perception.Sensors;
using System.Collections;
using System.Collections.Generic;

public class RAINBehaviourTeddy : RAINBehaviour
{
    public event System.Action ActionFinished;


    public void OnFootDown(string foot)
    {
        Debug.Log("On Foot Down " + foot);
    }

    public IEnumerator LeaveChest(Transform rightHand)
    {
        // The climb animation takes over on the animator's next update, so the loop below starts a
        // frame later and steers the right hand onto the given transform while it plays.
        animator.Play("Teddy_ClimbOutChestAnim");
        yield return null;
        bool isClimbing = true;
        AnimatorStateInfo state;

        while (isClimbing)
        {
            state = animator.GetCurrentAnimatorStateInfo(0);
            // Only position is matched, since the rotation weight is 0, over the window that the
            // animator's MatchStart and MatchEnd parameters give.
            animator.MatchTarget(rightHand.position, rightHand.rotation, AvatarTarget.RightHand, new MatchTargetWeightMask(new Vector3(1, 1, 1), 0), animator.GetFloat("MatchStart"), animator.GetFloat("MatchEnd"));
            // The loop ends once the state passes 90% of its normalized time, e.g. at 0.95.
            if (state.normalizedTime > 0.9)
            {
                isClimbing = false;
            }
            yield return null;
        }
    }

    public void ReadBook()
    {
        animator.CrossFade("Teddy_Read", 0.1f);
    }
    public void PlayWithTrain()
    {
        SitDown();
    }
    public void PickMeUp()
    {
        animator.CrossFade("Teddy_HoldOutHand", .2f);
    }
    public void SitDown()
    {
        animator.CrossFade("Teddy_SitDown", 0.1f);
    }
    public void Idle()
    {
        animator.CrossFade("Idle", 0.1f);
    }
    public void TalkQuestion()
    {
        animator.CrossFade("Teddy_GenericTalkQuestion", 0.1f);
    }
    public void TalkEager()
    {
        animator.CrossFade("Teddy_GenericTalkEager", 0.1f);
    }
    /// <summary>
    /// Copying the delegate first means a handler that unsubscribes during the call does not cause
    /// a null call.
    /// </summary>
    public void MsgActionFinished()
    {
        Debug.Log("Message: Action Finished");
        var handler = ActionFinished;
        if (handler != null)
        {
            handler();
        }
    }
    public void StandUp()
    {
        animator.CrossFade("Teddy_StandUp", 0.1f);
    }

    public void SetMoveTarget(Transform target)
    {
        SetMoveTarget(target, false);

        // Started by name, so StopCoroutine("WaitForMovement") can cancel it; each call starts
        // another poller, and each poller raises ActionFinished once.
        StartCoroutine("WaitForMovement");
    }

    /// <summary>
    /// Checks every 0.1 s; the event fires on the first check after "moveTarget" in working memory
    /// becomes null, so at least one wait always happens.
    /// </summary>
    private IEnumerator WaitForMovement()
    {
        do
        {
            yield return new WaitForSeconds(.1f);
        }
        while(rig.AI.WorkingMemory.GetItem<GameObject>("moveTarget") != null);

        MsgActionFinished();
    }
}
