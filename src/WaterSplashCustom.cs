/*
 * Spawns a splash and optional sound at the water surface, both destroyed after 3 seconds, but
 * only when the assigned triggerObject enters.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class WaterSplashCustom : MonoBehaviour
{
    [SerializeField]
    GameObject triggerObject;
    [SerializeField]
    GameObject waterSplashPrefab;
    [SerializeField]
    PlayerAudioSource splashSound;
    Collider collider;

    void Start()
    {
        collider = GetComponent<Collider>();
    }
    void OnTriggerEnter(Collider coll)
    {
        // Compares GameObjects exactly, so a collider on a child of triggerObject does not count.
        if (coll.gameObject != triggerObject)
            return;

        // Point on this collider's bounds nearest the entrant's center, lifted 0.01 units.
        Vector3 spawnSplashPosition = collider.ClosestPointOnBounds(coll.bounds.center) + (Vector3.up * 0.01f);
        GameObject splash = Instantiate(waterSplashPrefab, spawnSplashPosition, waterSplashPrefab.transform.rotation);
        
        if (splashSound != null)
        {
            PlayerAudioSource sound = Instantiate(splashSound, spawnSplashPosition, Quaternion.identity);
            sound.PlayAll();
            Destroy(sound.transform.gameObject, 3);
        }
        Destroy(splash, 3);
    }
}
