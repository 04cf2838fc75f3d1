/*
 * Stages the living-room lightning jump scare. When the player enters, dark particles fade in, and
 * after EventDelay the lightning sequence runs: silent flickers, then the figure appears and moves
 * forward while the screen distorts, then more flickers with thunder. After the figure hides, the
 * callback fires, the particles fade out, and a chosen audio source stops looping after a delay.
 * All particle renderers share one instanced material, so one opacity value fades them together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class Level01_LivingroomJumpScare : EventBase {

    [SerializeField]
    int inititalLightningBolts;

    [SerializeField]
    PlayerAudioSource thunderSound;

    [SerializeField]
    Animation lightning1;

    [SerializeField]
    Animation lightning2;

    [SerializeField]
    GameObject haraldObject;

    [SerializeField]
    string lightningAnimationName = "Light_Lightning";

    [SerializeField]
    AnimationClip spawnAnimationClip;

    [SerializeField]
    float haraldMoveSpeed = 0.2f;

    [SerializeField]
    float visualDuration = 0.8f;

    [SerializeField]
    GameObject spawnPoint;

    [SerializeField]
    GameObject lookAtPoint;

    [SerializeField]
    int lightningBoltsAfterSpawn;

    [SerializeField]
    float stopRepeatAfterBlinkDelay = 2;

    [SerializeField]
    PlayerAudioSource audioSourceToStopRepeat;

    [SerializeField]
    float _particlesFadeInTime = 1f;

    [SerializeField]
    float _particlesFadeOutTime = 1f;

    [Header("Particles")]
    [SerializeField]
    GameObject darkParticlesPrefab;

    [SerializeField]
    Material particleMaterial;

    /// <summary>
    /// Renderers under the particle object whose material slots are all redirected to the instanced
    /// material.
    /// </summary>
    ParticleSystemRenderer[] _particleSystemRenderers;
    
    /// <summary>
    /// Cached shader property ID, so opacity is not looked up by name every frame.
    /// </summary>
    int ID_Opacity;

    public event Action EventCompletedCallback;

    void Start()
    {
        InitParticles();
    }

    void InitParticles()
    {
        ID_Opacity = Shader.PropertyToID("_Opacity");
        _particleSystemRenderers = darkParticlesPrefab.GetComponentsInChildren<ParticleSystemRenderer>();
        // Copies the material so opacity changes affect only this scene's particles, not the
        // asset.
        particleMaterial = Instantiate(particleMaterial);
        particleMaterial.name += " (instance)";
        // Fills every slot of each renderer with the same instance, so one SetFloat drives them
        // all.
        foreach (ParticleSystemRenderer renderer in _particleSystemRenderers)
        {
            List<Material> mats = new List<Material>();
            for (int i = 0; i < renderer.sharedMaterials.Length; i++)
            {
                mats.Add(particleMaterial);
            }
            renderer.sharedMaterials = mats.ToArray();
        }

        SetParticleOpacity(0);
    }

    void SetParticleOpacity(float value)
    {
        // Zero opacity also deactivates the particle object, so fully faded particles stop
        // rendering; any other value reactivates it.
        if (value == 0)
        {
            darkParticlesPrefab.SetActive(false);
        }
        else if (!darkParticlesPrefab.activeSelf)
        {
            darkParticlesPrefab.SetActive(true);
        }
        particleMaterial.SetFloat(ID_Opacity, value);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Each Player-layer entry starts the fade-in and schedules PlayerEnteredTriggerOnce
            // for EventDelay seconds later.
            StartCoroutine(FadeParticlesTo(1f, _particlesFadeInTime));
            DelayedExecution.AddDelayedCallback(EventDelay, PlayerEnteredTriggerOnce);
        }
    }

    IEnumerator FadeParticlesTo(float toValue, float fadeDuration)
    {
        float startValue = particleMaterial.GetFloat(ID_Opacity);
        float t = 0; 

        var endTime = Time.time + fadeDuration;

        // Lerp clamps its fraction to 0..1, so a frame that overshoots the duration cannot push
        // opacity past the target.
        while (endTime > Time.time)
        {
            t += Time.deltaTime;
            var rt = t / fadeDuration;
            var opacity = Mathf.Lerp(startValue, toValue, rt);
            SetParticleOpacity(opacity);
            yield return null;
        }

        // Sets the exact target at the end; a target of 0 leaves the particles deactivated.
        SetParticleOpacity(toValue);
    }

    protected override void PlayerEnteredTriggerOnce() {
        StartCoroutine(UpdateLightning());
    }

    protected IEnumerator UpdateLightning()
    {
        int counter = -1;
        // Uses the longer of the two lightning clips, so a new bolt never restarts a clip still
        // playing on the other light.
        float waitTime = lightning1[lightningAnimationName].clip.length > lightning2[lightningAnimationName].clip.length ?
            lightning1[lightningAnimationName].clip.length : lightning2[lightningAnimationName].clip.length;

        // Runs inititalLightningBolts plus one silent flickers, waiting only between them. With 2,
        // it flickers three times with two waits.
        do
        {
            counter++;
            FlickerLight(false);
            if (counter < inititalLightningBolts)
            {
                yield return new WaitForSeconds(waitTime);
            }
        }
        while (counter < inititalLightningBolts);

        // Waits for the whole appearance before the later bolts begin.
        yield return StartCoroutine(Blink(waitTime));


        // Each later bolt plays thunder and is followed by a full wait.
        for (int i = 0; i < lightningBoltsAfterSpawn; i++)
        {
            FlickerLight();
            if (i < lightningBoltsAfterSpawn)
            {
                yield return new WaitForSeconds(waitTime);
            }
        }
    }

    protected IEnumerator Blink(float waitTime)
    {
        if (haraldObject == null)
        {
            yield break;
        }

        // Distortion starts before the figure appears.
        AssetManager.CameraBehaviour.ScaryFx(0.1f, ScaryFXDistortAndOverlay.DistortionType.DarkEntityShort);

        haraldObject.transform.position = spawnPoint.transform.position;
        // Faces the look-at point at the figure's own height, so it turns only around the vertical
        // axis.
        haraldObject.transform.LookAt(new Vector3(lookAtPoint.transform.position.x, haraldObject.transform.position.y, lookAtPoint.transform.position.z));
        haraldObject.SetActive(true);

        if (spawnAnimationClip != null)
        {
            // Adds the spawn clip if missing and makes it the default. It plays after one physics
            // step, once the object is active.
            if (!haraldObject.GetComponent<Animation>().GetClip(spawnAnimationClip.name))
            {
                haraldObject.GetComponent<Animation>().AddClip(spawnAnimationClip, spawnAnimationClip.name);
            }

            haraldObject.GetComponent<Animation>().clip = haraldObject.GetComponent<Animation>().GetClip(spawnAnimationClip.name);
            yield return new WaitForFixedUpdate();

            haraldObject.GetComponent<Animation>().Play(spawnAnimationClip.name);
        }

        float endTime = Time.time + visualDuration;

        while (Time.time < endTime)
        {
            // Moves haraldMoveSpeed units along its forward direction each frame, so the distance
            // covered depends on frame rate.
            haraldObject.transform.Translate(haraldObject.transform.forward * haraldMoveSpeed, Space.World);
            yield return null;
        }

        // After the figure hides, completion runs, the distortion eases out over 1 s and the
        // particles fade out.
        haraldObject.SetActive(false);

        StartCoroutine(AfterBlink());

        AssetManager.CameraBehaviour.DisableScaryFx(1f);

        StartCoroutine(FadeParticlesTo(0, _particlesFadeOutTime));
    }

    protected IEnumerator AfterBlink()
    {
        // Fires even when no audio source is set to stop.
        if (EventCompletedCallback != null)
            EventCompletedCallback();

        if (audioSourceToStopRepeat == null)
        {
            yield break;
        }

        // The source keeps looping for the delay, 2 s by default, and then looping is turned off.
        yield return new WaitForSeconds(stopRepeatAfterBlinkDelay);

        audioSourceToStopRepeat.LoopAll(false);
    }

    protected void FlickerLight(bool playAudio = true)
    {
        AssetManager.MainCamera.GetComponent<Animation>().Play("Scare_Mild");
        // Stopping first makes each bolt restart both lightning clips from the beginning.
        lightning1.Stop(lightningAnimationName);
        lightning2.Stop(lightningAnimationName);
        Debug.Log("Lightning");

        if (playAudio)
        {
            AudioManager.CheckAndPlay(thunderSound);
        }

        lightning1.Play(lightningAnimationName);
        lightning2.Play(lightningAnimationName);

    }
}
