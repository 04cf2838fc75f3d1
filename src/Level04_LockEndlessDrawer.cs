/*
 * When the endless drawer's rigidbody enters the trigger, adds 5 mass per physics step until its
 * squared speed is at most 0.1. It then removes the EndlessDrawer component and makes the body
 * kinematic.
 */
using System.Collections;
using UnityEngine;

public class Level04_LockEndlessDrawer : EventBase
{
    [SerializeField]
    private Rigidbody endlessDrawerRB = null;
    [SerializeField]
    private EndlessDrawer endlessDrawer = null;

    protected override void OtherEnteredTrigger(Collider collider)
    {
        if (collider.attachedRigidbody == endlessDrawerRB)
        {
            StartCoroutine(LockDrawer());
        }
    }

    private IEnumerator LockDrawer()
    {
        while (endlessDrawerRB.velocity.sqrMagnitude > 0.1f)
        {
            endlessDrawerRB.mass += 5.0f;
            yield return new WaitForFixedUpdate();
        }

        Component.Destroy(endlessDrawer);
        endlessDrawerRB.isKinematic = true;
    }
}
