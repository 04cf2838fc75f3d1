/*
 * Sets canPickUpKid on the MothaTutorialEvent three parents up while the player's rigidbody is
 * inside this trigger, and clears it when that rigidbody leaves.
 */
using UnityEngine;

public class MothaTutorialPickupTrigger : MonoBehaviour {

    void OnTriggerEnter(Collider collider)
    {
        if (collider.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
        {
            transform.parent.parent.parent.GetComponent<MothaTutorialEvent>().canPickUpKid = true;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.attachedRigidbody == AssetManager.Player.GetComponent<Rigidbody>())
        {
            transform.parent.parent.parent.GetComponent<MothaTutorialEvent>().canPickUpKid = false;
        }
    }
}
