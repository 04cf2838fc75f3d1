/*
 * A component that needs a PlayerAudioSource on the same object and keeps a field for it.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerAudioSource))]
public class PlayTestSound : MonoBehaviour {
    private PlayerAudioSource audioSource = null;
}
