/*
 * Plays the assigned sound when the player clicks this object's rigidbody through PlayerRaycaster,
 * unless that source is already playing. Without repeatTrigger, the first click marks the object
 * as used and removes its rigidbody.
 */
using UnityEngine;

public class TouchAndPlaySound: MonoBehaviour {

    [SerializeField] private bool repeatTrigger;

    [SerializeField] private PlayerAudioSource audioSource;

    private PlayerRaycaster raycaster;
    private bool hasBeenActivated = false;

    void Start( ) {
        // With no player at start, raycaster stays null and Update returns straight away every
        // frame.
        if (AssetManager.Player == null) {
            return;
        }

        raycaster = AssetManager.Player.GetComponent<PlayerRaycaster>();
    }

    void Update( ) {
        if (raycaster == null || hasBeenActivated) {
            return;
        }

        if (raycaster.TryClickObject(GetComponent<Rigidbody>())) {
            if (!repeatTrigger) {
                hasBeenActivated = true;
                Destroy(GetComponent<Rigidbody>());
            }
            // Checked after the click has been counted, so a click while the sound is playing
            // still uses up a single-use trigger.
            if (audioSource != null && !audioSource.AreAnyonePlaying()) {
                audioSource.PlayAll();
            }
        }
    }
}
