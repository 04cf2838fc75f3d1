/*
 * Keeps a teddy either on the character's back or held in front of it, using clips on the legacy
 * Animation component and the Powers action state of AnimationStateMachine. TryStart claims the
 * Powers state and, if the teddy is on its back, starts a coroutine that plays the ready clip and
 * then crossfades to the front idle clip. TryStop, while in Powers, fades the glow if it is not
 * unlit and plays the ready clip backwards, then releases Powers. The isExecutingCoroutine flag
 * makes both calls refuse while a move runs. LateUpdate pins the teddy next to the right hand
 * while it is in front.
 */
using UnityEngine;
using System;
using System.Collections;

public class AbilityStance : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer teddyMesh;
    [SerializeField]
    private Vector3 teddyInFrontOffset = new Vector3(-0.07f, 0, 0.02f);
    [SerializeField]
    private float durationToMaxGlowSecs = 0.5f;
    [SerializeField]
    private Light teddyLight;

    private Animation thisAnimation;
    private AnimationState moveTeddyToFrontClip;
    private AnimationState teddyFrontIdleClip;
    private AnimationState teddyUseClip;
    private Transform ribcage;
    private Transform teddy;
    private Transform rightHand;
    private TeddyPosition teddyPosition;
    private TeddyLightState teddyLightState;
    private bool isExecutingCoroutine;

    [Flags]
    enum TeddyPosition
    {
        OnBack = 0,
        InFrontOfPlayer = 1,
        BeingMovedToFront = 1 << 1,
        BeingMovedToBack = 1 << 2,
        BeingMoved = BeingMovedToFront | BeingMovedToBack,
    }

    [Flags]
    enum TeddyLightState
    {
        UnLit = 0,
        IsLit = 1,
        IsBeingLit = 1 << 1,
        IsBeingUnLit = 1 << 2,
        NotUnlit = IsLit | IsBeingLit | IsBeingUnLit,
    }

    void OnEnable()
    {
        Debug.LogWarning("AbilityStance is deprecated, please remove it from the player.", gameObject);

        thisAnimation = GetComponent<Animation>();
        moveTeddyToFrontClip = thisAnimation["Kid_Powers_Ready"];
        teddyFrontIdleClip = thisAnimation["Kid_Powers_Idle"];
        teddyUseClip = thisAnimation["Kid_Powers_Use"];
        // All three clips share one layer so that CrossFade, which by default fades out clips on
        // the same layer, switches between them while clips on other layers keep playing.
        const int layer = 1337;
        teddyUseClip.layer = layer;
        teddyFrontIdleClip.layer = layer;
        moveTeddyToFrontClip.layer = layer;

        ribcage = transform.Find("Reference/Hip/Spine1/Spine2/Spine3/Spine4/Ribcage");
        teddy = transform.Find("Reference/TeddyDoll_Spelvis1");
        rightHand = ribcage.Find("RightShoulder/RightArm/RightForearm/RightHand");


        // Mixing transforms limit the ready and idle clips to the ribcage and teddy hierarchies,
        // leaving the rest of the body to other animations.
        moveTeddyToFrontClip.AddMixingTransform(ribcage);
        moveTeddyToFrontClip.AddMixingTransform(teddy);
        
        teddyFrontIdleClip.AddMixingTransform(ribcage); 
        teddyFrontIdleClip.AddMixingTransform(teddy); 
    }

    /// <returns>true if the call was successful</returns>
    public bool TryStart()
    {
        if (isExecutingCoroutine)
        {
            return false;
        }

        if ((teddyPosition & TeddyPosition.BeingMoved) != 0)
        {
            return false;
        }

        if (!AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.Powers))
        {
            return false;
        }

        // If the teddy is already in front, the call still succeeds but nothing is restarted.
        if (teddyPosition == TeddyPosition.OnBack)
        {
            StartCoroutine(MoveTeddyInFrontOfPlayer());
        }

        return true;

    }


    public bool TryStop()
    {
        if (AnimationStateMachine.CurrentActionState != AnimationStateMachine.ActionState.Powers)
        {
            return false;
        }
        if (isExecutingCoroutine)
        {
            return false;
        }

        // With the teddy already on its back there is nothing to undo, and the call returns false.
        if (teddyPosition != TeddyPosition.OnBack)
        {
            if ((teddyLightState & TeddyLightState.NotUnlit) != 0)
            {
                // The glow fade runs alongside the move back; only the move sets
                // isExecutingCoroutine.
                StartCoroutine(StopTeddyGlow());
            }
            StartCoroutine(MoveTeddyToBack());
            return true;
        }


        return false;
    }


    IEnumerator StartTeddyGlow()
    {
        teddyLightState = TeddyLightState.IsBeingLit;
        thisAnimation.CrossFade(teddyUseClip.name);
        for (int i = 0; i < 30; i++)
        {
            // Ratio runs from 0 to 29/30, so rim power falls from 8 towards about 0.27 and light
            // intensity rises towards 1; at i = 15 it is 0.5, giving rim power 4 and intensity
            // 0.5.
            float ratio01 = i * 1.0f / 30.0f;
            teddyMesh.material.SetFloat("_RimPower", 8.0f - (ratio01 * 8.0f));
            teddyLight.intensity = ratio01;

            yield return new WaitForSeconds((1.0f / 30.0f) * durationToMaxGlowSecs); // the duration should be independent of the target fps
        }
        teddyLightState = TeddyLightState.IsLit;
    }

    IEnumerator StopTeddyGlow()
    {
        teddyLightState = TeddyLightState.IsBeingUnLit;
        thisAnimation.CrossFade(teddyFrontIdleClip.name);
        for (int i = 30; i > 0; i--)
        {
            // The reverse of the ramp: the first step uses ratio 1 (rim power 0, intensity 1) and
            // the last uses 1/30.
            float ratio01 = i * 1.0f / 30.0f;
            teddyMesh.material.SetFloat("_RimPower", 8.0f - (ratio01 * 8.0f));
            teddyLight.intensity = ratio01;

            yield return new WaitForSeconds((1.0f / 30.0f) * durationToMaxGlowSecs); // the duration should be independent of the target fps

        }
        teddyLightState = TeddyLightState.UnLit;
    }

    IEnumerator MoveTeddyInFrontOfPlayer()
    {
        isExecutingCoroutine = true;
        teddyMesh.enabled = true;
        teddyPosition = TeddyPosition.BeingMovedToFront;
        // Time, weight and speed are reset because MoveTeddyToBack leaves the clip at its end with
        // speed -1; without this it would play backwards.
        moveTeddyToFrontClip.time = 0;
        moveTeddyToFrontClip.weight = 1;
        moveTeddyToFrontClip.speed = 1;
        const float transitionDuration = 0.25f;
        thisAnimation.CrossFade(moveTeddyToFrontClip.name, transitionDuration);

        // Waits one clip length at speed 1; the 0.25 s crossfade overlaps the start of that time.
        yield return new WaitForSeconds(moveTeddyToFrontClip.length);

        // From here on LateUpdate places the teddy at the hand.
        teddyPosition = TeddyPosition.InFrontOfPlayer;
        teddyFrontIdleClip.weight = 1.0f;
        thisAnimation.CrossFade(teddyFrontIdleClip.name, 0.1f);
        isExecutingCoroutine = false;
    }

    IEnumerator MoveTeddyToBack()
    {
        isExecutingCoroutine = true;

        teddyPosition = TeddyPosition.BeingMovedToBack;

        // Speed -1 starting from the clip's end plays the ready motion in reverse back to its
        // start.
        moveTeddyToFrontClip.speed = -1;
        moveTeddyToFrontClip.time = moveTeddyToFrontClip.length;
        thisAnimation.CrossFade(moveTeddyToFrontClip.name);

        yield return new WaitForSeconds(moveTeddyToFrontClip.length);

        thisAnimation.Stop(moveTeddyToFrontClip.name);
        teddyPosition = TeddyPosition.OnBack;
        // Returning the action state to None is what lets CanEnterActionState accept a later
        // action.
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.Powers);
        isExecutingCoroutine = false;
    }


    /// <summary>
    /// Runs after animation is applied, so this placement overrides the animated teddy position
    /// each frame.
    /// </summary>
    void LateUpdate()
    {
        if (teddyPosition == TeddyPosition.InFrontOfPlayer)
        {
            var handPosition = rightHand.position;
            handPosition += transform.rotation * teddyInFrontOffset;
            teddy.position = handPosition;
        }
    }
}
