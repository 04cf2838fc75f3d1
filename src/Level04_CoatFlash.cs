/*
 * On the player's first trigger entry, fires inititalLightningBolts plus one lightning strikes.
 * The strikes are spaced by the longer of the two lightning clips, and then that spacing is passed
 * to the virtual Extend, which does nothing here. Each strike restarts both lightning animations
 * and plays thunder that starts fading after 4 s. After cameraShakeDelay it also applies a
 * shockwave screen effect with a camera shake, and the effect is removed once the shake's duration
 * has passed.
 */
using System.Collections;
using UnityEngine;

public class Level04_CoatFlash : EventBase
{
    [SerializeField]
    private float cameraShakeDelay;

    [SerializeField]
    private int inititalLightningBolts;

    [SerializeField]
    private PlayerAudioSource thunderSound;

    [SerializeField]
    private Animation lightning1;

    [SerializeField]
    private Animation lightning2;

    [SerializeField]
    private CameraShake.CameraShakeData cameraShake = new CameraShake.CameraShakeData(0f, 0f, 0f);

    [SerializeField]
    private string lightningAnimationName = "Light_Lightning";

    protected void Start()
    {
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(UpdateLightning());
    }

    protected void LightningStrike()
    {
        // Stopping before Play makes each strike restart the clip from the beginning, even if the
        // previous strike is still running.
        lightning1.Stop(lightningAnimationName);
        lightning2.Stop(lightningAnimationName);
        AudioManager.CheckAndPlay(thunderSound);
        DelayedExecution.AddDelayedCallback(4f, delegate
        {
            thunderSound.FadeDownAll(3f);
        });
        DelayedExecution.AddDelayedCallback(cameraShakeDelay, delegate
        {
            AssetManager.CameraBehaviour.ScaryFx(0.125f, ScaryFXDistortAndOverlay.DistortionType.Shockwave_Large);
            AssetManager.CameraBehaviour.CameraShakeAngular(cameraShake.amount, cameraShake.duration, 0f, null);
            DelayedExecution.AddDelayedCallback(cameraShake.duration, delegate
            {
                AssetManager.CameraBehaviour.DisableScaryFx();
            });
        });
        lightning1.Play(lightningAnimationName);
        lightning2.Play(lightningAnimationName);
    }

    protected virtual IEnumerator Extend(float waitTime)
    {
        yield break;
    }

    private IEnumerator UpdateLightning()
    {
        // Starts at -1 so the first pass counts as 0. With inititalLightningBolts = 2, strikes
        // fire at counter 0, 1 and 2 (three in all), with a wait only after the first two. With 0,
        // a single strike fires and there is no wait.
        int counter = -1;
        // Uses the longer clip length, so neither animation is cut off by the next strike. If the
        // lengths are equal, lightning2's value is used, which is the same number.
        float waitTime = ((!(lightning1[lightningAnimationName].clip.length > lightning2[lightningAnimationName].clip.length)) ? lightning2[lightningAnimationName].clip.length : lightning1[lightningAnimationName].clip.length);
        do
        {
            counter++;
            LightningStrike();
            if (counter < inititalLightningBolts)
            {
                yield return new WaitForSeconds(waitTime);
            }
        }
        while (counter < inititalLightningBolts);
        // Starts right after the last strike, without waiting for its clip to finish.
        StartCoroutine(Extend(waitTime));
    }
}
