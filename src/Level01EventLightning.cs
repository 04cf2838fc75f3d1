/*
 * On the player's first trigger entry, this starts a lightning loop and activates the
 * haraldEdgeFadeEvent object. Each strike restarts the lightning animation on two main animations,
 * any extra ones and the light animations, then plays thunder and the window plane animation if
 * one is set. It also plays a mild scare camera animation one second later and gamepad vibration
 * after a configurable delay. UpdateLightning strikes inititalLightningBolts + 1 times, spaced by
 * the longer main clip, then hands the spacing to Extend, which does nothing here but can be
 * overridden.
 */
using UnityEngine;
using System.Collections;

// Must be attached on a object to get started!
public class Level01EventLightning : EventBase {
    [SerializeField] private int inititalLightningBolts = 0;
    [SerializeField] private PlayerAudioSource thunderSound;
    [SerializeField] private Animation lightning1;
    [SerializeField] private Animation lightning2;
    [SerializeField] private Animation[] lightningLights;
    [SerializeField] private Animation[] slaveLightning;
    [SerializeField] private GameObject windowPlane;
    [SerializeField] private GameObject haraldEdgeFadeEvent;
    [SerializeField] string lightningAnimationName = "Light_Lightning";
    [SerializeField] GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0.0f, false);
    [SerializeField] float delayBeforeControllerVibration = 0.5f;

    protected void Start() {

    }

    protected override void PlayerEnteredTriggerOnce() {
        StartCoroutine(UpdateLightning());
        haraldEdgeFadeEvent.SetActive(true);
    }

    protected void LightningStrike() {
        // Stopping before playing makes each strike restart from its first frame, even if the
        // previous strike is still running.
        lightning1.Stop(lightningAnimationName);
        lightning2.Stop(lightningAnimationName);
        foreach (Animation lightning in slaveLightning) {
            lightning.Stop(lightningAnimationName);
        }

        Debug.Log("Lightning");
        AudioManager.CheckAndPlay(thunderSound);
        lightning1.Play(lightningAnimationName);
        lightning2.Play(lightningAnimationName);
        for (int i = 0; i < lightningLights.Length; i++) {
            lightningLights[i].Play(lightningAnimationName);
        }
        DelayedExecution.AddDelayedCallback(1.0f, () => {
            AssetManager.MainCamera.GetComponent<Animation>().Play("Scare_Mild");
        });

        foreach (Animation lightning in slaveLightning) {
            lightning.Play(lightningAnimationName);
        }
        if (windowPlane) {
            windowPlane.GetComponent<Animation>().Play();
        }

        DelayedExecution.AddDelayedCallback(delayBeforeControllerVibration, () => {
            GamepadVibration.SetVibration(vibrationSettings);
        });
    }

    virtual protected IEnumerator Extend(float waitTime) {
        yield break;
    }

    IEnumerator UpdateLightning() {
        int counter = -1;

        // The spacing between strikes is the longer of the two main lightning clips.
        float waitTime = lightning1[lightningAnimationName].clip.length > lightning2[lightningAnimationName].clip.length ?
            lightning1[lightningAnimationName].clip.length : lightning2[lightningAnimationName].clip.length;

        // With inititalLightningBolts = 2, strikes happen at counter 0, 1 and 2. There is a wait
        // after the first two strikes but not after the last. With 0, there is one strike and no
        // wait.
        do {
            counter++;
            LightningStrike();

            if (counter < inititalLightningBolts)
                yield return new WaitForSeconds(waitTime);
        } while (counter < inititalLightningBolts);

        StartCoroutine(Extend(waitTime));
    }

}
