/*
 * Keeps a splash effect on the player while they are inside this trigger. Entry through the
 * EventBase hook creates the effect once and afterwards only reactivates it. Update moves it to
 * the player and starts its particles while the player's speed is not near zero, and leaving the
 * trigger hides it.
 */
using UnityEngine;

public class WaterSplashFollowPlayer : EventBase
{
    [SerializeField]
    GameObject waterSplashPrefab;

    bool followPlayer;
    GameObject splash;

    ParticleSystem particlesWaves;
    ParticleSystem particlesSplash;

    void Update()
    {
        if (followPlayer)
        {
            splash.transform.position = player.position;

            if (!Obvaria.MathUtils.ApproximatelyEqual(player.velocity.magnitude, 0, 0.01f))
            {
                if (particlesSplash != null && !particlesSplash.isPlaying)
                {
                    particlesSplash.Play();
                }
                if (particlesWaves != null && !particlesWaves.isPlaying)
                {
                    particlesWaves.Play();
                }
            }
        }
    }
    protected override void PlayerEnteredTrigger()
    {
        if (splash == null)
        {
            splash = Instantiate(waterSplashPrefab, player.transform.position, waterSplashPrefab.transform.rotation);
            particlesWaves = splash.GetComponent<ParticleSystem>();
            // GetComponentInChildren checks the object itself first, so when the prefab root has a
            // ParticleSystem both fields reference it.
            particlesSplash = splash.GetComponentInChildren<ParticleSystem>();
        }
        else
        {
            splash.SetActive(true);
        }

        followPlayer = true;
    }

    void OnTriggerExit(Collider coll)
    {
        // Runs for any collider leaving the trigger, not only the player.
        followPlayer = false;
        if (splash != null)
        {
            splash.SetActive(false);
        }
    }
}
