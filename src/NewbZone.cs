/*
 * When a collider with the player's rigidbody enters this trigger, passes this zone's delay, fade
 * duration and volume fractions to the shared NewbZoneManager, which restarts its countdown and
 * restores volumes if they were lowered.
 */
using UnityEngine;

public class NewbZone : MonoBehaviour
{
    [SerializeField]
    private float timeBeforeLowerSound = 900.0f;
    [SerializeField]
    private float timeUntillFullyLowered = 120.0f;
    [SerializeField]
    private float musicVolumePercent = 0.5f;
    [SerializeField]
    private float ambientVolumePercent = 0.5f;
    [SerializeField]
    private float effectsVolumePercent = 0.5f;

    void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<Rigidbody>() != AssetManager.Player.GetComponent<Rigidbody>())
            return;
        AudioManager.NewbZoneManager.ResetValue(timeBeforeLowerSound, timeUntillFullyLowered, musicVolumePercent, ambientVolumePercent, effectsVolumePercent);
    }
}
