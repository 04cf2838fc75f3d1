/*
 * Plays a one-shot kitchen attack each time the component is enabled. Camera shake, pre-attack
 * audio and stress distortion start together while the explosion light follows the shake curve and
 * both kitchen lights fade out. After delayBeforeExplosion the halos and bulb go dark, attack
 * audio plays and an explosion force centred on the player's position hits three groups of
 * rigidbodies. Kinematic bodies are released for delayBeforeEnding and then frozen where they
 * landed. After the same delay the attack audio fades, the post-attack audio plays and fades, and
 * the distortion is removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Level04_KitchenEvent : EventBase
{
    [SerializeField]
    private Rigidbody[] genericRigidbodies = null;
    [SerializeField]
    private Rigidbody[] weakForceRigidbodies = null;
    [SerializeField]
    private Rigidbody[] kinematicRigidbodies = null;
    [SerializeField]
    private Light explosionLight = null;
    [SerializeField]
    private Light kitchenLight = null;
    [SerializeField]
    private Light kitchenLightSecondary = null;
    [SerializeField]
    private MeshRenderer kitchenLightbulb = null;

    private CameraBehaviour cam;

    [SerializeField]
    private PlayerAudioSource audioPreAttack;
    [SerializeField]
    private PlayerAudioSource audioAttack;
    [SerializeField]
    private PlayerAudioSource audioPostAttack;

    [SerializeField]
    private ParticleSystem[] lightHaloParticleSystems;

    [SerializeField]
    private float delayBeforeExplosion = 2.0f;
    [SerializeField]
    private float delayBeforeEnding = 4.0f;
    /// <summary>
    /// A negative force makes AddExplosionForce pull bodies toward the centre instead of pushing
    /// them away.
    /// </summary>
    [SerializeField]
    private float explosionStrength = -750.0f;
    [SerializeField]
    private float weakForceMultiplier = 0.5f;
    [SerializeField]
    private float explosionRadius = 5f;
    [SerializeField]
    private CameraShake.CameraShakeData cameraShake = new CameraShake.CameraShakeData(0f, 0f, 0f);
    [SerializeField]
    private GamepadVibration.VibrationSettings vibrationSettings = new GamepadVibration.VibrationSettings(true, 0.5f, 0.5f, 1f, 0f, false, null);

    protected override void OnEnable()
    {
        base.OnEnable();
        cam = AssetManager.CameraBehaviour;
        StartCoroutine(RunEvent());
    }

    private IEnumerator RunEvent()
    {
        cam.CameraShakeAngular(cameraShake);

        audioPreAttack.PlayAll();

        cam.ScaryFx(delayBeforeExplosion, ScaryFXDistortAndOverlay.DistortionType.Stress);

        StartCoroutine(LightShake(explosionLight, cameraShake));
        // The fade takes a quarter of the pre-explosion delay; with 2 seconds the kitchen is dark
        // after 0.5 seconds.
        StartCoroutine(FadeOverTime(kitchenLight, 0.0f, delayBeforeExplosion * 0.25f));
        StartCoroutine(FadeOverTime(kitchenLightSecondary, 0.0f, delayBeforeExplosion * 0.25f));

        yield return new WaitForSeconds(delayBeforeExplosion);

        for (int i = 0; i < lightHaloParticleSystems.Length; i++)
        {
            lightHaloParticleSystems[i].gameObject.SetActive(false);
        }

        audioAttack.PlayAll();
        // The player's position is read once here, so the force centre does not follow the player
        // afterwards.
        StartCoroutine(Explosion(AssetManager.Player.transform.position));
        kitchenLightbulb.enabled = false;

        yield return new WaitForSeconds(delayBeforeEnding);

        audioAttack.FadeDownAll(5.0f, 0.0f);

        audioPostAttack.PlayAll();
        audioPostAttack.FadeDownAll(10.0f, 0.0f);
        cam.DisableScaryFx(1f);
    }

    private IEnumerator Explosion(Vector3 pos)
    {
        GamepadVibration.SetVibration(vibrationSettings);
        for (int i = 0; i < genericRigidbodies.Length; i++)
        {
            // Each body gets a separate random factor from 0.8 to 1.1; with -750 that gives
            // between -600 and -825.
            genericRigidbodies[i].AddExplosionForce(explosionStrength * UnityEngine.Random.Range(0.8f, 1.1f), pos, explosionRadius);
        }

        for (int i = 0; i < weakForceRigidbodies.Length; i++)
        {
            // With a multiplier of 0.5 and a strength of -750, the range becomes -300 to -412.5.
            weakForceRigidbodies[i].AddExplosionForce(explosionStrength * UnityEngine.Random.Range(0.8f, 1.1f) * weakForceMultiplier, pos, explosionRadius);
        }

        for (int i = 0; i < kinematicRigidbodies.Length; i++)
        {
            // Kinematic bodies ignore forces, so they are made dynamic before the force is added.
            kinematicRigidbodies[i].isKinematic = false;
            kinematicRigidbodies[i].AddExplosionForce(explosionStrength * UnityEngine.Random.Range(0.8f, 1.1f), pos, explosionRadius);
        }		

        // This waits the same delay as RunEvent, so freezing happens about when the ending
        // sequence starts.
        yield return new WaitForSeconds(delayBeforeEnding);

        for (int i = 0; i < kinematicRigidbodies.Length; i++)
        {
            kinematicRigidbodies[i].isKinematic = true;
        }
    }

    private IEnumerator LightShake(Light li, CameraShake.CameraShakeData shake)
    {

        var startTime = Time.time;
        var endTime = startTime + shake.duration;
        var t = 0f;
        while (Time.time < endTime)
        {
            // Adds deltaTime/duration each frame, so t nears 1 at the end; for 0.5 seconds at 60
            // fps that is about 0.033 per frame. The loop ends on time, so no final curve value is
            // written afterwards.
            t += 1f / (shake.duration / Time.deltaTime);
            li.intensity = shake.rollof.Evaluate(t);
            yield return null;
        }
    }

    private IEnumerator FadeOverTime(Light li, float toValue, float transitionTime)
    {
        var startTime = Time.time;
        var endTime = startTime + transitionTime;
        var t = 0f;
        // Starts from the light's current intensity. Mathf.Lerp clamps t, so an overshoot on the
        // last frame still gives toValue.
        var fromValue = li.intensity;
        while (Time.time < endTime)
        {
            t += 1f / (transitionTime / Time.deltaTime);
            li.intensity = Mathf.Lerp(fromValue, toValue, t);
            yield return null;
        }
    }
}
