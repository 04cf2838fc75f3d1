using UnityEngine;
/// <summary>
/// Add's force to anything that enters the collider. Use for puzzles.
/// </summary>
public class TriggerAddForce : EventBase
{
    [SerializeField] private Vector3 force;

    /// <summary>
    /// Pushes every overlapping body each physics step, so the total push grows with time spent in
    /// the zone. Colliders without a rigidbody are skipped.
    /// </summary>
    private void FixedUpdate()
    {
        //NOTE: This is using a rigidbody instead of a character controller
        foreach(Collider col in overlappingColliders)
        {
            // check for null object
            if(col.attachedRigidbody)
            {
                col.attachedRigidbody.AddForce(force);
            }
        }


    }
}
