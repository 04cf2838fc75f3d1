/*
 * Pulls a rigidbody toward this object after another collider enters the trigger and a set delay
 * passes. A negative explosion force is applied within attractRadius each physics step.
 */
using UnityEngine;

public class Level02RockAttractionHelper : EventBase {
    [SerializeField]
    private float delayBeforeActive;
    [SerializeField]
    private Rigidbody attractObject;
    private bool attractorActive;
    [SerializeField]
    private float attractForce = 100.0f;
    [SerializeField]
    private float attractRadius = 10.0f;

    protected override void OtherEnteredTrigger(Collider collider) {
        base.OtherEnteredTrigger(collider);
        DelayedExecution.AddDelayedCallback(delayBeforeActive, ActivateAttractor);
    }

    private void ActivateAttractor() {
        attractorActive = true;
    }

    void FixedUpdate() {
        if (attractorActive) {
            // Unity's normalized returns zero for a near-zero vector, so the factor is 1 while the
            // body moves and 0 at rest. A resting body gets no pull.
            attractObject.AddExplosionForce(-attractForce * attractObject.velocity.normalized.magnitude, transform.position, attractRadius);
        }
    }
}
