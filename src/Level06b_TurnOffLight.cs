/*
 * The first time the player's rigidbody enters this trigger, switches off the assigned light and
 * plays the off sound through lightSounds on the assigned AudioSource. The flag stops any repeat.
 */
using UnityEngine;

public class Level06b_TurnOffLight : MonoBehaviour {

    [SerializeField]
    Light lightToDisable;
    [SerializeField]
    Level06bEvent01_Lights lightSounds;
    [SerializeField]
    AudioSource audioSource;

    Rigidbody player;
    bool lightTurnedOff;


    void OnEnable() {
        // The player rigidbody is cached on enable and compared by reference, so colliders on
        // other rigidbodies are ignored.
        player = AssetManager.Player.GetComponent<Rigidbody>();
    }


    void OnTriggerEnter(Collider collider) {
        if (!lightTurnedOff && collider.attachedRigidbody == player) {
            lightToDisable.enabled = false;
            lightSounds.PlayTurnOffSound(audioSource);
            lightTurnedOff = true;
        }
    }

}
