/*
 * Keeps a body frozen until one of the listed rigidbodies hits it, then lets it move freely. After
 * a 0.2 s grace period it is slept and made kinematic again once both its speeds fall below the
 * threshold.
 */
using UnityEngine;
using System.Linq;

public class UnKinematicOnCollision : MonoBehaviour
{
    [SerializeField]
    private Rigidbody[] objectsCanAffect;

    /// <summary>
    /// Holds the Time.time value until which refreezing is blocked.
    /// </summary>
    float buffer = 0f;
    float bufferTime = 0.2f;
    [SerializeField]
    private float minVelocityBeforeSleep = 0.1f;


    void Update()
    {
        // Both linear and angular speed must be below the threshold before the body is frozen.
        if (buffer < Time.time && !GetComponent<Rigidbody>().IsSleeping())
            if (GetComponent<Rigidbody>().velocity.magnitude < minVelocityBeforeSleep)
                if (GetComponent<Rigidbody>().angularVelocity.magnitude < minVelocityBeforeSleep)
                {
                    GetComponent<Rigidbody>().Sleep();
                    GetComponent<Rigidbody>().isKinematic = true;
                }
    }

    void OnCollisionEnter(Collision col)
    {
        if(objectsCanAffect.Contains(col.collider.attachedRigidbody))
        {
            GetComponent<Rigidbody>().isKinematic = false;
            GetComponent<Rigidbody>().WakeUp();
            buffer = Time.time + bufferTime;
        }
    }

}
