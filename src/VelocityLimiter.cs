/*
 * Once a second, rebuilds a list of the non-sleeping Rigidbodies taken from a scene snapshot. The
 * first rebuild runs immediately, against the empty array, before the snapshot exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VelocityLimiter : MonoBehaviour
{
    Rigidbody[] allRigidbodiesInScene = new Rigidbody[0];
    List<Rigidbody> activeRBs = new List<Rigidbody>();

    IEnumerator Start ()
    {
        InvokeRepeating("FindActiveRBs", 0, 1 );
        yield return new WaitForSeconds(0.1f);
        // The snapshot is taken only once, so bodies created later are never included.
        allRigidbodiesInScene = Find.InScene<Rigidbody>();
    }

    void FindActiveRBs()
    {
        activeRBs.Clear();

        foreach(Rigidbody rb in allRigidbodiesInScene)
            if(rb != null && !rb.IsSleeping())
                activeRBs.Add(rb);
    }

    void FixedUpdate ()
    {
    }

}
