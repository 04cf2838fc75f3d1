/*
 * Applies torque to the seesaw each physics step while something stands in this trigger. The
 * direction depends on allOwlsInBasket, which the seesaw event sets once all owls are placed.
 */
using UnityEngine;

public class Level02Event_Seesaw_Counterweight : EventBase {

    /// <summary>
    /// This is written by Level02Event_Seesaw when the sixth owl is placed. Until then the denied
    /// torque is used.
    /// </summary>
    public bool allOwlsInBasket = false;

    [SerializeField]
    private Level02Event_Seesaw eventSeesaw;

    [SerializeField]
    private Rigidbody seesaw;
    [SerializeField]
    private Vector3 rotationDirectionDenied;
    [SerializeField]
    private Vector3 rotationDirectionAccepted;

    private bool playerIsOn = false;

    void OnEnable() {
    }

    void OnDisable() {
    }

    /// <summary>
    /// Torque is applied every physics step while occupied, independent of frame rate.
    /// </summary>
    void FixedUpdate() {
        if (playerIsOn) {
            if (allOwlsInBasket) {
                seesaw.AddRelativeTorque(rotationDirectionAccepted);
            } else {
                seesaw.AddRelativeTorque(rotationDirectionDenied);
            }
        }
    }

    /// <summary>
    /// Any collider entering sets the flag, and any exit clears it, even if another collider is
    /// still inside.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        playerIsOn = true;
        Debug.LogError("Entity entered: " + other.gameObject.name);
    }

    void OnTriggerExit(Collider other) {
        playerIsOn = false;
        Debug.LogError("Entity exited: " + other.gameObject.name);
    }
}
