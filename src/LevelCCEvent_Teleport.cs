/*
 * Moves the rigidbody of whatever enters the trigger to a randomly chosen exit and zeroes its
 * velocity. triggerCount rises only while it is below timesToTrigger, or on every entry when
 * timesToTrigger is 0. The teleport happens on every entry either way.
 */
using UnityEngine;

public class LevelCCEvent_Teleport: MonoBehaviour {
    public int timesToTrigger;
    public int triggerCount;
    private Rigidbody colliderRigidBody;
    public GameObject[] exit;

    bool triggerActive = true;

    void OnTriggerEnter(Collider col) {
        if (triggerActive) {
            if ((timesToTrigger > triggerCount) || (timesToTrigger == 0)) {
                triggerCount++;
                Debug.Log(col.name + col.tag, col.gameObject);
            }
            colliderRigidBody = col.attachedRigidbody;
            MainEvent();
        }
    }

    void ResetEvent( ) {
        triggerCount = 0;
    }

    void MainEvent( ) {
        // Random.Range with ints excludes the upper bound, so each exit index from 0 to Length-1
        // can be picked.
        colliderRigidBody.position = exit[Random.Range(0, exit.Length)].transform.position;
        colliderRigidBody.velocity = Vector3.zero;
        Debug.Log(colliderRigidBody);
    }
}
