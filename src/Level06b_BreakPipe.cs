/*
 * Breaks the crank-driven pipe the first time the player's rigidbody enters this trigger. It stops
 * the crank event, then turns every child collider of the pipe into a loose piece with its own
 * rigidbody, random drag and a push in a random direction. Finally it lifts the player slightly
 * and removes the pipe's Rigidbody.
 */
using UnityEngine;

public class Level06b_BreakPipe : MonoBehaviour {

    [SerializeField]
    Level06b_SveiveEvent sveiveEvent;
    [SerializeField]
    Rigidbody megaPipe;

    bool hasPipeBeenDestroyed = false;

    public float drag;
    public float angularDrag;
    public float force;
    public float torque;


    void OnEnable() {
    }


    void OnTriggerEnter(Collider collider) {
        if (hasPipeBeenDestroyed) {
            return;
        }
        if (collider.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>()) {
            // A disabled component gets no FixedUpdate calls, so the crank stops moving the pipe
            // before its pieces come loose.
            sveiveEvent.enabled = false;
            DestroyPipe();
            hasPipeBeenDestroyed = true;
        }
    }


    void DestroyPipe() {
        Collider[] allColliders = megaPipe.GetComponentsInChildren<Collider>();

        foreach (var col in allColliders) {
            // The cast throws if any child collider is not a BoxCollider. Shrinking each box to
            // 80% leaves space between neighbouring pieces.
            BoxCollider boxCol = (BoxCollider)col;
            boxCol.size *= 0.8f;

            Rigidbody rb = col.gameObject.AddComponent<Rigidbody>();
            // Each piece draws its own values. Drag falls between 0 and the drag field, and the
            // force and torque keep their full magnitude but point in random directions.
            rb.drag = Random.Range(0f, drag);
            rb.angularDrag = Random.Range(0f, angularDrag);
            rb.AddForce(Random.onUnitSphere * force);
            rb.AddTorque(Random.onUnitSphere * torque);
        }
        AssetManager.Player.GetComponent<Rigidbody>().position += Vector3.up * 0.3f;
        // Destroy on a Rigidbody removes only that component, so the GameObject and its children
        // stay in place.
        Destroy(megaPipe);
    }


}
