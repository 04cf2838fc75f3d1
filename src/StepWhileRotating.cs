/*
 * Plays stepping-in-place clips when the character turns on the spot. Each frame, Update records
 * the yaw change since the previous frame in a queue covering the last 0.2 s. While the character
 * is nearly still, ChangeAnimationWeights turns that history into a signed rotation value. That
 * value sets the right step clip's weight for positive turns and feeds the left one through
 * MathUtils.ConvertRange, using the standing or crawling pair per CrawlingController.IsCrawling.
 * When the character moves, all four step clips blend out.
 */
using System.Collections.Generic;
using Obvaria;
using UnityEngine;

public class StepWhileRotating : MonoBehaviour
{
    [SerializeField]
    private AnimationClip stepLeftClip;
    [SerializeField]
    private AnimationClip stepRightClip;
    [SerializeField]
    private AnimationClip stepLeftCrawlingClip;
    [SerializeField]
    private AnimationClip stepRightCrawlingClip;
    private AnimationState stepLeft;
    private AnimationState stepRight;
    private AnimationState stepLeftCrawling;
    private AnimationState stepRightCrawling;
    private AnimationState crawlIdle;
    [SerializeField]
    private Transform leftUpLeg;
    [SerializeField]
    private Transform rightUpLeg;
    [SerializeField]
    private Transform ribcage;
    [SerializeField]
    private float fadeInDuration = 0.2f;
    [SerializeField]
    private float fadeOutDuration = 0.2f;

    private float weight;
    private CharacterMotor motor;
    private Transform player;
    private float lastPlayerY;
    /// <summary>
    /// Pairs of (Time.time, yaw change that frame), oldest first.
    /// </summary>
    private readonly Queue<KeyValuePair<float, float>> rotationHistory = new Queue<KeyValuePair<float, float>>();
    private float averageRotationSpeed;
    private string stepLeftName;
    private string stepRightName;
    private string stepLeftCrawlingName;
    private string stepRightCrawlingName;

    private float FadeOutSpeed
    {
        // Weight change per second; the default 0.2 s gives 5.
        get { return 1f / fadeOutDuration; }
    }

    private float FadeInSpeed
    {
        get { return 1f / fadeInDuration; }
    }

    private void OnEnable()
    {
        stepLeftName = stepLeftClip.name;
        stepRightName = stepRightClip.name;
        stepLeftCrawlingName = stepLeftCrawlingClip.name;
        stepRightCrawlingName = stepRightCrawlingClip.name;

        stepLeft = GetComponent<Animation>()[stepLeftName];
        stepRight = GetComponent<Animation>()[stepRightName];
        stepLeftCrawling = GetComponent<Animation>()[stepLeftCrawlingName];
        stepRightCrawling = GetComponent<Animation>()[stepRightCrawlingName];
        crawlIdle = GetComponent<Animation>()["Kid_Crawl_Idle"];

        // Layer -4 places the standing step clips below the default layer 0. The mixing transforms
        // limit those clips to both upper legs and the ribcage's grandparent, each with its child
        // bones.
        stepLeft.layer = -4;
        stepRight.layer = -4;

        stepLeft.AddMixingTransform(leftUpLeg);
        stepLeft.AddMixingTransform(rightUpLeg);
        stepLeft.AddMixingTransform(ribcage.parent.parent);
        stepRight.AddMixingTransform(leftUpLeg);
        stepRight.AddMixingTransform(rightUpLeg);
        stepRight.AddMixingTransform(ribcage.parent.parent);

        motor = GetComponent<CharacterMotor>();
        player = transform;
        lastPlayerY = player.eulerAngles.y;

        ReferenceVerifier.VerifyAllReferences<StepWhileRotating>(this, ReferenceVerifier.VariableMode.All);
    }

    private static void SetAnimationWeight(AnimationState state, float weight)
    {
        state.speed = 1f;
        state.weight = weight;
        state.enabled = true;
    }

    private void Update()
    {
        var playerY = player.eulerAngles.y;

        // Unwraps the 0/360 seam: turning from 359° to 2° makes lastPlayerY -1 and the difference
        // +3; turning from 1° to 358° makes it 361 and the difference -3.
        if (playerY < 60f && lastPlayerY > 300f)
            lastPlayerY -= 360f;
        else if (playerY > 300f && lastPlayerY < 60f)
            lastPlayerY += 360f;

        var difference = playerY - lastPlayerY;
        lastPlayerY = playerY;

        rotationHistory.Enqueue(new KeyValuePair<float, float>(Time.time, difference));
        // Drops entries older than 0.2 s; this frame's entry always remains.
        while (rotationHistory.Count != 0 && Time.time - rotationHistory.Peek().Key > 0.2f)
            rotationHistory.Dequeue();

        if (motor.PlayerVelocity.magnitude > 0.1f)
        {
            // Blend with weight 0 fades each step clip out rather than cutting it.
            GetComponent<Animation>().Blend(stepLeftName, 0f);
            GetComponent<Animation>().Blend(stepRightName, 0f);
            GetComponent<Animation>().Blend(stepLeftCrawlingName, 0f);
            GetComponent<Animation>().Blend(stepRightCrawlingName, 0f);
        }
        else
        {
            ChangeAnimationWeights();
            if (CrawlingController.IsCrawling)
            {
                // Example while crawling: a value of 3 gives weight 1.5, and the right crawl step
                // gets Clamp01(1.5) = 1.
                weight = averageRotationSpeed * 0.5f;
                SetAnimationWeight(stepLeftCrawling, MathUtils.ConvertRange(-1f, 0f, 1f, 0f, weight));
                SetAnimationWeight(stepRightCrawling, Mathf.Clamp01(weight));

                GetComponent<Animation>().Blend(stepLeftName, 0f);
                GetComponent<Animation>().Blend(stepRightName, 0f);
            }
            else
            {
                weight = averageRotationSpeed * 0.2f;
                SetAnimationWeight(stepLeft, MathUtils.ConvertRange(-1f, 0f, 1f, 0f, weight));
                SetAnimationWeight(stepRight, Mathf.Clamp01(weight));

                GetComponent<Animation>().Blend(stepLeftCrawlingName, 0f);
                GetComponent<Animation>().Blend(stepRightCrawlingName, 0f);
            }

            ResetAnimationTime();
        }
    }

    private float CalculateAngleDifferenceFromHistoryStart()
    {
        if (rotationHistory.Count == 0)
            return 0f;
        var newestDifference = 0f;
        foreach (var kvp in rotationHistory)
        {
            // Only the newest entry survives the loop, and it is divided by the entry count, so a
            // latest change of 3° with 10 entries gives 0.3.
            newestDifference = kvp.Value;
        }
        return newestDifference / rotationHistory.Count;
    }

    private void ChangeAnimationWeights()
    {
        var difference = CalculateAngleDifferenceFromHistoryStart();

        var deltaInc = Time.deltaTime * FadeInSpeed;
        var deltaDec = Time.deltaTime * FadeOutSpeed;

        averageRotationSpeed = difference;

        if (difference < -0.1f)
        {
            weight -= deltaInc;

            // Turning by more than 0.1 restarts the crawl idle clip from its first frame.
            crawlIdle.time = 0f;
        }
        else if (difference > 0.1f)
        {
            weight += deltaInc;

            crawlIdle.time = 0f;
        }
        else if (weight > 0f)
        {
            // With no turn, the weight moves back toward 0 at the fade-out speed and stops at 0
            // rather than crossing it.
            weight -= deltaDec;

            if (weight < 0f)
                weight = 0f;
        }
        else if (weight < 0f)
        {
            weight += deltaDec;

            if (weight > 0f)
                weight = 0f;
        }

        weight = Mathf.Clamp(weight, -1f, 1f);
    }

    private void ResetAnimationTime()
    {
        // Crawl step clips that have faded below 0.1 are rewound, so the next turn starts the step
        // from the beginning.
        if (stepLeftCrawling.weight < 0.1f)
            stepLeftCrawling.time = 0f;

        if (stepRightCrawling.weight < 0.1f)
            stepRightCrawling.time = 0f;
    }
}
