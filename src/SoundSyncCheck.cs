/*
 * Pressing H plays this object's default animation and every sound of the assigned
 * PlayerAudioSource in the same frame.
 */
using UnityEngine;

public class SoundSyncCheck: MonoBehaviour {
    public PlayerAudioSource audioSource;

    void Start( ) {

    }

    void Update( ) {
        if (Input.GetKeyDown(KeyCode.H)) {
            GetComponent<Animation>().Play();
            audioSource.PlayAll();
        }
    }
}
