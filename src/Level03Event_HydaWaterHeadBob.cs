/*
 * Plays the creature's water animation and a delayed splash sound the first time the player enters
 * the trigger. RevertEvent undoes this using the position saved in OnEnable.
 */
using System.Collections;
using UnityEngine;

public class Level03Event_HydaWaterHeadBob : EventBase
{
    [SerializeField]
    Animation hydaInWater;
    [SerializeField]
    AudioSource waterSplashSound;

    private Vector3 originalHydaPosition;

    protected override void OnEnable()
    {
        base.OnEnable();
        originalHydaPosition = hydaInWater.transform.position;
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        hydaInWater.Play();
        StartCoroutine(PlaySplashSound());
    }

    private IEnumerator PlaySplashSound()
    {
        // A fixed delay after the animation starts.
        yield return new WaitForSeconds(1.45f);
        waterSplashSound.Play();
    }

    protected override void RevertEvent()
    {
        hydaInWater.Stop();
        hydaInWater.transform.position = originalHydaPosition;
        // Stopping coroutines keeps a pending splash from playing after the reset.
        StopAllCoroutines();
        waterSplashSound.Stop();
    }
}
