/*
 * Spawns a splash effect, plus an optional sound, where a collider enters this water trigger,
 * destroying both after 3 seconds; player-layer entries can be ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class WaterSplash : MonoBehaviour
{
    [SerializeField]
    GameObject waterSplashPrefab;
    [SerializeField]
    PlayerAudioSource splashSound;
    Collider collider;

    [SerializeField]
    bool allowPlayerTrigger = true;

    void Start()
    {
        collider = GetComponent<Collider>();
    }
    void OnTriggerEnter(Collider coll)
    {
        if (!allowPlayerTrigger && coll.gameObject.layer == 8 /*player layer*/)
            return;

        // Example: water bounds topped at y=0 and an object centered at (2,5,3) above them give
        // (2,0,3), raised to (2,0.01,3) so the effect sits just over the surface.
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
