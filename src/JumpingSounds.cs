/*
 * Plays a randomly chosen jump clip through the player's breath audio source, with random volume
 * and pitch for variety.
 */
using UnityEngine;

public class JumpingSounds : MonoBehaviour {
    public AudioClip[] jumpingSound;
    private AudioSource breathAudioSource;

    private void Start() {
        breathAudioSource = AssetManager.Player.FindChild("BreathAudio").GetComponent<AudioSource>();
    }

    private void kidControllerComponent_JumpStarted() {
        breathAudioSource.Volume(AudioType.Effect, Random.Range(0.17f, 0.40f));
        breathAudioSource.pitch = Random.Range(.93f, 1.06f);
        // Integer Random.Range excludes its upper bound, so the index stays inside the array.
        AudioClip jumpSound = jumpingSound[Random.Range(0, jumpingSound.Length)];
        breathAudioSource.PlayOneShot(jumpSound);
    }

    // Update is called once per frame
    void Update() {
    }
}
