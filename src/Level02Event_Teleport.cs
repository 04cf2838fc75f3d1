/*
 * Sends whatever enters this trigger to a randomly chosen exit and zeroes its velocity. Each entry
 * that meets the count condition increments triggerCount and disarms the trigger until ResetEvent
 * re-arms it.
 */
using UnityEngine;

public class Level02Event_Teleport : MonoBehaviour {

    public int timesToTrigger;
    public int triggerCount;

    //Locate Rigidbody of players
    private Rigidbody colliderRigidBody;

    //Assign GameObject Exits
    public GameObject[] exit;

    private bool triggerActive = true;

    void OnTriggerEnter(Collider col) {
        if (triggerActive == true) {
            // A timesToTrigger of 0 skips the count limit.
            if (timesToTrigger > triggerCount || timesToTrigger == 0) {
                triggerActive = false;
                triggerCount += 1;
                Debug.Log(col.name + col.tag, col.gameObject);
            }

            colliderRigidBody = col.attachedRigidbody;
            MainEvent();
        }
    }

    void ResetEvent() {
        triggerCount = 0;
        triggerActive = true;
    }

    void MainEvent() {
        //Select one exit randomly
        colliderRigidBody.position = exit[Random.Range(0, exit.Length)].transform.position;

        //Reset velocity so players do not reach unexpected places
        colliderRigidBody.velocity = Vector3.zero;
        Debug.Log(colliderRigidBody);
    }
}
