/*
 * Drives a physics drawer that is pushed steadily toward world back, while a ConfigurableJoint's
 * linear limit caps how far it can slide; that cap widens from the first to the second to the
 * third blocker distance as each blocker is cleared. FixedUpdate tracks the drawer's recent
 * positions. When they stay inside a tiny box long enough, it starts a timed retraction that
 * reverses and weakens the push. Once the player reaches the after-end trigger, the push stays
 * reversed for good, and twenty seconds later the body turns kinematic, which also halts
 * FixedUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class EndlessDrawer : MonoBehaviour
{
    Rigidbody rb;
    Vector3 PushForce { get { return Vector3.back * force; } }
    float lastHighMovementTime;
    bool isCurrentlyRetracting;
    bool eventCompleted;
    [SerializeField]
    PhysicsEventForwarder afterEndTrigger;
    Rigidbody playerRB;
    ConfigurableJoint configurableJoint;

    public float firstBlockerDistance;
    public float secondBlockerDistance;
    public float thirdBlockerDistance;


    [SerializeField]
    UnlockWhenRemoved firstBlocker;
    [SerializeField]
    BetterTrigger secondBlocker;
    [SerializeField]
    BetterTrigger secondBlockerPlayerTrigger;
    [SerializeField]
    Rigidbody secondBlockerDoor;

    [SerializeField]
    GameObject firstBlockerGO;
    [SerializeField]
    GameObject secondBlockerGO;

    [SerializeField]
    float force = 10f;
    [SerializeField]
    float maxVelocity = 10;
    [SerializeField]
    float maxMovementForRetraction = 0.05f;
    [SerializeField]
    float stoppedTimeBeforeRetracting = 3;
    [SerializeField]
    float retractDurationMin = .5f;
    [SerializeField]
    float retractDurationMax = 1.5f;
    [SerializeField, Range(0, 1)]
    float retractSpeed = 0.1f;

    void OnEnable()
    {
        rb = GetComponent<Rigidbody>();
        playerRB = AssetManager.Player.GetComponent<Rigidbody>();
        afterEndTrigger.TriggerEnter += PlayerLeftEndlessDrawer;
        configurableJoint = GetComponent<ConfigurableJoint>();

        ReferenceVerifier.VerifyAllReferences(this);

        SetLinearLimitDistance(firstBlockerDistance);
        firstBlocker.RigidbodyRemoved += FirstBlockerRemoved;

        secondBlocker.Entered += SecondBlockerEntered;
        secondBlockerPlayerTrigger.Entered += SecondBlockerPlayerTriggerEntered;

        secondBlockerDoor.isKinematic = true;
    }

    void SecondBlockerPlayerTriggerEntered(Collider collider)
    {
        if (collider.attachedRigidbody == playerRB)
        {
            secondBlockerDoor.isKinematic = false;
        }
    }

    void FirstBlockerRemoved()
    {
        Debug.Log("Endless Drawer: First blocker removed");
        SetLinearLimitDistance(secondBlockerDistance);
    }

    void SecondBlockerEntered(Collider collider)
    {
        if (collider.attachedRigidbody == secondBlockerDoor)
        {
            SecondBlockerRemoved();
        }
    }

    void SecondBlockerRemoved()
    {
        Debug.Log("Endless Drawer: Second blocker removed");
        SetLinearLimitDistance(thirdBlockerDistance);
    }

    void SetLinearLimitDistance(float distance)
    {
        // SoftJointLimit is a struct, so it is copied out, edited and assigned back; editing the
        // copy alone would leave the joint unchanged.
        SoftJointLimit sjl = configurableJoint.linearLimit;
        sjl.limit = distance;
        configurableJoint.linearLimit = sjl;
    }

    private struct PointAndTime
    {
        public Vector3 point;
        public float time;
    }
    List<PointAndTime> positionBuffer = new List<PointAndTime>();
    float bufferDuration = 1;

    /// <summary>
    /// Returns the axis-aligned box around every buffered position, or a zero-size box when the
    /// buffer is empty; its size measures how far the drawer wandered over the last bufferDuration
    /// seconds.
    /// </summary>
    Bounds FindDrawerMovement()
    {
        if (positionBuffer.Count == 0)
        {
            return default(Bounds);
        }

        Bounds bounds = new Bounds(positionBuffer[0].point, Vector3.zero);
        foreach (var p in positionBuffer)
        {
            bounds.Encapsulate(p.point);
        }

        return bounds;
    }

    void FixedUpdate()
    {
        if (rb.isKinematic)
        {
            return;
        }

        positionBuffer.Add(new PointAndTime { point = rb.position, time = Time.time });
        // Drops samples older than bufferDuration; the sample just added always survives, so the
        // buffer is never empty at this point.
        positionBuffer.RemoveAll(p => p.time + bufferDuration < Time.time);

        var movementLength = FindDrawerMovement().size.sqrMagnitude;

        // Compares squared lengths, which avoids a square root: with the default 0.05, a spread of
        // 0.03 on each axis gives 0.0027 against 0.0025 and counts as movement.
        if (movementLength > maxMovementForRetraction * maxMovementForRetraction)
        {
            lastHighMovementTime = Time.time;
        }
        else if (!isCurrentlyRetracting)
        {
            var timeDiff = Time.time - lastHighMovementTime;

            // A retraction does not reset lastHighMovementTime, so if the drawer stays still,
            // another retraction starts on the step after the previous one ends.
            if (timeDiff > stoppedTimeBeforeRetracting)
            {
                // Started by name so that RetractAndFreeze can stop it with
                // StopCoroutine("Retract").
                StartCoroutine("Retract");
            }
        }



        if (isCurrentlyRetracting || eventCompleted)
        {
            // Reverses and scales the push: with force 10 and retractSpeed 0.1, the drawer gets
            // (0,0,1) instead of (0,0,-10).
            rb.AddForce(PushForce * -retractSpeed);
        }
        else
        {
            rb.AddForce(PushForce);
        }

        rb.velocity = Vector3.ClampMagnitude(rb.velocity, maxVelocity);
    }

    IEnumerator Retract()
    {
        isCurrentlyRetracting = true;
        var retractDuration = Random.Range(retractDurationMin, retractDurationMax);

        yield return new WaitForSeconds(retractDuration);

        isCurrentlyRetracting = false;
    }

    IEnumerator RetractAndFreeze()
    {
        if (isCurrentlyRetracting)
        {
            StopCoroutine("Retract");
            isCurrentlyRetracting = false;
        }
        // With these settings, any later stillness starts a retraction at once and keeps it
        // flagged for a thousand seconds.
        stoppedTimeBeforeRetracting = 0;
        retractDurationMin = 1000;
        retractDurationMax = 1000;
        Debug.Log("Endless drawer is retracting");
        yield return new WaitForSeconds(20);

        // Kinematic makes FixedUpdate return early, so the drawer is no longer pushed or tracked.
        rb.isKinematic = true;
    }

    void PlayerLeftEndlessDrawer(Collider collider)
    {
        if (collider.attachedRigidbody == playerRB)
        {
            rb.isKinematic = false;
            eventCompleted = true;
            StartCoroutine(RetractAndFreeze());
        }
    }

    /// <summary>
    /// Applies the first blocker's outcome without the player: it widens the limit, hides the
    /// blocker, moves the drawer to a fixed spot, and unsubscribes so a later removal event cannot
    /// set the second limit again.
    /// </summary>
    public void AutoCompleteFirstBlocker()
    {
        FirstBlockerRemoved();
        firstBlockerGO.SetActive(false);
        transform.position = new Vector3(-8, -1.5f, 8.64f);
        firstBlocker.RigidbodyRemoved -= FirstBlockerRemoved;
    }

    /// <summary>
    /// Same for the second blocker with its own position; unsubscribing keeps a later door entry
    /// from reapplying the third limit.
    /// </summary>
    public void AutoCompleteSecondBlocker()
    {
        SecondBlockerRemoved();
        secondBlockerGO.SetActive(false);
        transform.position = new Vector3(-8, -1.5f, -1.64f);
        secondBlocker.Entered -= SecondBlockerEntered;
    }
}
