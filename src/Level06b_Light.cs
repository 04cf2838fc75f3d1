/*
 * Passes its own Light to the scene's Level06bEvent01_Lights the first time the player enters, or
 * when HellgeSpawner calls ActivateTrigger. ActivateTrigger does not check done, so every direct
 * call repeats the handoff.
 */
using UnityEngine;

public class Level06b_Light : MonoBehaviour {

    Rigidbody player;
    bool done;


    void OnEnable() {
        player = AssetManager.Player.GetComponent<Rigidbody>();
    }


    void OnTriggerEnter(Collider collider) {
        if (!done && collider.attachedRigidbody == player) {
            ActivateTrigger();
        }
    }


    public void ActivateTrigger() {
        // FindObjectOfType searches the scene again on every activation.
        var lightScript = (Level06bEvent01_Lights)FindObjectOfType(typeof(Level06bEvent01_Lights));
        lightScript.PlayerEnteredTrigger(GetComponent<Light>());
        done = true;
    }

}
