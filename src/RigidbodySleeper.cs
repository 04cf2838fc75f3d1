/*
 * After initialDelay, checks the main camera's distance every delayBetweenUpdates seconds. When
 * the camera is out of range it puts the listed Rigidbodies to sleep on each pass, and can make
 * them kinematic. When the camera comes back it makes them non-kinematic again. The list is the
 * serialized one plus every Rigidbody found under rigidbodiesInChildren when the component is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class RigidbodySleeper : MonoBehaviour
{
    [SerializeField]
    private float activationRadius = 10;
    [SerializeField]
    private float delayBetweenUpdates = 1;
    [SerializeField]
    private float initialDelay = 5;
    [SerializeField]
    private bool makeKinematicWhenFarAway;
    [SerializeField]
    private List<Rigidbody> rigidbodies;
    [SerializeField]
    private Transform[] rigidbodiesInChildren;

    private Transform player;
    private Transform thisTransform;
    private bool wasPlayerInRange;

    private void OnEnable()
    {
        thisTransform = transform;
        player = AssetManager.MainCamera.transform;
        // Children are gathered only here, so Rigidbodies added to those hierarchies later are not
        // included.
        rigidbodies.AddRange(
            rigidbodiesInChildren.SelectMany(t => t.GetComponentsInChildren<Rigidbody>())
            );

        StartCoroutine(Loop());
    }

    private IEnumerator Loop()
    {
        yield return new WaitForSeconds(initialDelay);

        // Each pass finishes, including its waits, before the next one starts.
        while(true)
            yield return StartCoroutine(SleepRBs());
    }

    private void SetKinematic(bool kinematic)
    {
        foreach(var rb in rigidbodies)
            if(rb != null)
                rb.isKinematic = kinematic;
    }

    private IEnumerator SleepRBs()
    {
        if(IsPlayerInRange())
        {
            // Kinematic is turned off only when the camera enters range, not on every pass inside
            // it.
            if(!wasPlayerInRange && makeKinematicWhenFarAway)
                SetKinematic(false);

            wasPlayerInRange = true;
            yield return new WaitForSeconds(delayBetweenUpdates);
            yield break;
        }

        if(wasPlayerInRange)
        {
            // On the first pass after leaving range there is an extra 5 s wait, and the bodies are
            // slept afterwards without checking range again.
            yield return new WaitForSeconds(5);
        }


        wasPlayerInRange = false;

        foreach(var rb in rigidbodies)
        {
            // Entries may be destroyed objects; those are skipped here and in SetKinematic.
            if(rb == null)
            continue;

            // Sleep is repeated on every pass out of range, so bodies woken in the meantime are
            // put back to sleep.
            rb.Sleep();
        }

        if(makeKinematicWhenFarAway)
            SetKinematic(true);

        yield return new WaitForSeconds(delayBetweenUpdates);
    }

    private bool IsPlayerInRange()
    {
        float sqrDist = player.position.DistanceSquared(thisTransform.position);
        // Comparing squared values avoids a square root; with a radius of 10 the threshold is 100.
        return sqrDist < activationRadius * activationRadius;
    }


    void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, activationRadius);
    }

}
