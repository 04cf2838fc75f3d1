/*
 * On the player's first entry, pushes each listed rigidbody at once. Each body is activated if
 * needed, given a frictionless-style physics material, and pushed every fixed step for its
 * duration or until it starts falling. Two seconds later its original material is restored.
 */
using UnityEngine;
using System.Collections;

public class Level01PushRigidbodyTrigger : EventBase {

    [System.Serializable]
    public class PushRigidbody {
        public Rigidbody rigidBody;
        public Vector3 pushDirection;

        [Range(0, 0.1f)]
        public float pushForce;
        public float pushDuration;
        public bool stopIfFalling;
    }

    [SerializeField]
    PushRigidbody[] pushRigidbodies;

    [SerializeField]
    PhysicMaterial iceMaterial;

    protected override void PlayerEnteredTriggerOnce() {
        PushObjects();
    }

    protected void PushObjects()
    {
        foreach (var pr in pushRigidbodies)
        {
            // Pushing an inactive body would do nothing, so it is activated first.
            if (!pr.rigidBody.gameObject.activeInHierarchy)
                pr.rigidBody.gameObject.SetActive(true);

            StartCoroutine(Push(pr));
        }
    }

    IEnumerator Push(PushRigidbody pr)
    {
        float time = Time.time + pr.pushDuration;
        
        // Keeps the collider's own material so it can be put back after the ice material has let
        // the body slide.
        PhysicMaterial oldPhysicsMaterial = pr.rigidBody.GetComponent<Collider>().sharedMaterial;
        pr.rigidBody.GetComponent<Collider>().sharedMaterial = iceMaterial;

        while (Time.time < time)
        {
            yield return new WaitForFixedUpdate();

            // Stops once the body falls faster than 0.5 units per second, e.g. after being pushed
            // off an edge.
            if (pr.rigidBody.velocity.y < -0.5f)
            {
                break;
            }
            else
            {
                // VelocityChange ignores mass, so a force of 0.05 along x adds 0.05 units per
                // second each fixed step, about 2.5 after 50 steps.
                pr.rigidBody.AddForce(pr.pushDirection * pr.pushForce, ForceMode.VelocityChange);
            }
        }

        // The ice material stays on for two more seconds so the body keeps sliding before friction
        // returns.
        yield return new WaitForSeconds(2f);

        pr.rigidBody.GetComponent<Collider>().sharedMaterial = oldPhysicsMaterial;
    }

}
