/*
 * Scrubs the bucket animation to follow the crank: while the player is in the trigger, the hinge's
 * current angle is mapped onto the clip's length, and the clip is posed at that time.
 */
using Obvaria;
using UnityEngine;

public class Level03Event_WellCrank : EventBase
{
    [SerializeField]
    private HingeJointExtendedLimits hingeJointExtendedLimits;

    [SerializeField]
    private Animation bucketAnimation;

    [SerializeField]
    private string animationClipName;

    [SerializeField]
    private RotatableCrank rotatableCrank;

    [SerializeField]
    private HingeJointExtendedLimits hingeLimits;

    protected override void OnEnable()
    {
        base.OnEnable();
        SampleAnimation(0.0f);
    }

    private void SampleAnimation(float time = 0f)
    {
        bucketAnimation[animationClipName].enabled = true;
        // Speed 0 keeps the clip from playing on its own, so only the time set here decides the
        // pose.
        bucketAnimation[animationClipName].speed = 0;
        bucketAnimation[animationClipName].time = time;
    }

    void Update()
    {
        if (!IsPlayerInTrigger)
        {
            return;
        }

        float newTime;
        // Positive angles map against MaxAngle and negative ones against MinAngle, so turning the
        // crank either way moves the bucket along the same clip.
        if (hingeLimits.CurrentAngle > 0)
        {
            newTime = MathUtils.ConvertRange(0f, hingeLimits.MaxAngle, 0f, bucketAnimation[animationClipName].length, hingeLimits.CurrentAngle);
        }
        else
        {
            newTime = MathUtils.ConvertRange(0f, hingeLimits.MinAngle, 0f, bucketAnimation[animationClipName].length, hingeLimits.CurrentAngle);
        }
        SampleAnimation(newTime);
    }
}
