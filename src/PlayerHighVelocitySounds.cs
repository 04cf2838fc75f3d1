/*
 * Fades a player audio source with movement speed: speed goes through MathUtils.ConvertRange with
 * the two serialized speeds and 0–1, is clamped to 0–1, and is compared with the source's average
 * volume to fade up or down.
 */
using UnityEngine;
using Obvaria;

public class PlayerHighVelocitySounds : MonoBehaviour {

    [SerializeField]
    float minSpeedForAudio;
    [SerializeField]
    float maxVolumeSpeed;
    [SerializeField]
    PlayerAudioSource audioSource;
    
    CharacterMotor motor;
    float playerSpeed;

    void OnEnable() {
        // The motor comes from the global player object, not from this GameObject.
        motor = AssetManager.Player.GetComponent<CharacterMotor>();

        ReferenceVerifier.VerifyAllReferences(this);
    }

    void Update() {
        playerSpeed = motor.PlayerVelocity.magnitude;

        var speedFactor = MathUtils.ConvertRange(minSpeedForAudio, maxVolumeSpeed, 0, 1, playerSpeed);
        speedFactor = Mathf.Clamp01(speedFactor);

        var currentFactor = audioSource.GetAverageVolume();
        if (speedFactor > currentFactor) {
            audioSource.FadeUpAll(1f - speedFactor, speedFactor);
        } else if (currentFactor > 0) {
            audioSource.FadeDownAll(speedFactor, speedFactor);
        }
    }
}
