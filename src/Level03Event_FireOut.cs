/*
 * Puts out a fire when the player first enters the trigger. It stops emission on every listed
 * particle system and legacy emitter, then starts one coroutine per light that lowers its
 * intensity to zero.
 */
using System.Collections;
using UnityEngine;

public class Level03Event_FireOut : EventBase
{
    [SerializeField]
    private Light[] lights;
    [SerializeField]
    private ParticleSystem[] particleSystems;
    [SerializeField]
    private ParticleEmitter[] particleEmitters;
    [SerializeField]
    private float lightFadeDownMultiplier = 1f;

    protected override void PlayerEnteredTriggerOnce()
    {
        foreach (ParticleSystem ps in particleSystems)
            ps.enableEmission = false;

        foreach (ParticleEmitter pe in particleEmitters)
            pe.emit = false;

        foreach (Light l in lights)
            StartCoroutine("FadeDownLight", l);
    }

    /// <summary>
    /// Each frame lowers intensity by deltaTime × lightFadeDownMultiplier. With a multiplier of 1,
    /// a light at intensity 2 goes dark after about 2 seconds.
    /// </summary>
    private IEnumerator FadeDownLight(Light l)
    {
        while (l.intensity > 0)
        {
            l.intensity -= Time.deltaTime * lightFadeDownMultiplier;
            yield return null;
        }
        // The last step can go below zero, so the value is set to exactly 0.
        l.intensity = 0;
    }
}
