/*
 * Fades the teddy's lights, its material alpha and three named child particle effects together.
 * Activate starts a fade in; FixedUpdate raises light intensities in Basic mode, or, in
 * DistanceFromTarget mode, sets them from how close the scale target is. scaleParticles turns a 0
 * to 1 ratio into material alpha and particle sizes and emission, each skipped by ignoreFlags.
 * Enabling shows the effects at full strength and disabling hides them.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class LightData
{
    public Light light;
    public float disabledIntensity = 0;
    public float enabledIntensity = 1;
    /// <summary>
    /// Added or subtracted once per physics step, so the fade's speed depends on the fixed
    /// timestep.
    /// </summary>
    public float fadeAmountPerFrame = 0.1f;
}

public class TeddyLight : MonoBehaviour
{
    /// <summary>
    /// Each set bit turns off one kind of effect; the combined members are only shorthands for
    /// pairs.
    /// </summary>
    [System.Flags]
    public enum Flags
    {
        IgnoreNone = 0,
        IgnoreLight = 1,
        IgnoreParticles = 2,
        IgnoreAlpha = 4,
        IgnoreLightAndParticles = IgnoreLight | IgnoreParticles,
        IgnoreLightAndAlpha = IgnoreLight | IgnoreAlpha,
        IgnoreParticlesAndAlpha = IgnoreParticles | IgnoreAlpha,
    }

    public enum Mode
    {
        Basic,
        DistanceFromTarget,
    }

    enum Fade
    {
        FadeIn = 0,
        FadeOut = 1,
        FadedIn = 1024,
        FadedOut = 2048,
        Faded = 3072,
        None = 3073,
    }

    public Mode intensityMode;
    public List<LightData> lights = new List<LightData>();
    public Transform lightIntensityScaleTarget;
    /// <summary>
    /// By default both lights and particles are ignored, so only the material alpha follows the
    /// fade.
    /// </summary>
    public TeddyLight.Flags ignoreFlags = Flags.IgnoreLightAndParticles;
    public SkinnedMeshRenderer teddyMesh;
    public GameObject particleParent; // If null, will use own game object
    public float minIntensityDistance = 0;
    public float maxIntensityDistance = 10;

    private Fade currentFadeState = Fade.None;
    private Transform particleParentTransform;

    private ParticleEmitter glare;
    private ParticleRenderer shine;
    private ParticleEmitter sparkles;

    public void Start()
    {
    }

    public void Activate()
    {
        currentFadeState = Fade.FadeIn;
    }

    void OnEnable()
    {
        if(particleParent == null )
        {
            particleParent = gameObject;
        }
        particleParentTransform = particleParent.transform;
        // Needs children named Glare, Shine and Sparkles carrying these components; if one is
        // missing, Find returns null and the GetComponent call throws.
        glare = particleParentTransform.Find("Glare").GetComponent<ParticleEmitter>();
        shine = particleParentTransform.Find("Shine").GetComponent<ParticleRenderer>();
        sparkles = particleParentTransform.Find("Sparkles").GetComponent<ParticleEmitter>();
        scaleParticles(1);
    }

    void OnDisable()
    {
        scaleParticles(0);
    }

    /// <summary>
    /// Uses squared distances, e.g. with min 0, max 10 and the target 5 away: 25 / 100 = 0.25,
    /// returning 0.75. Anything at or beyond max gives 0.
    /// </summary>
    float GetDistanceFromTargetRatio()
    {
        Vector3 distance = lightIntensityScaleTarget.position - transform.position;
        float sqrMagnitude = distance.sqrMagnitude;
        float intensityDistanceRange = maxIntensityDistance * maxIntensityDistance - minIntensityDistance * minIntensityDistance;
        float distanceRatio = sqrMagnitude / intensityDistanceRange;
        if (distanceRatio > 1)
        {
            distanceRatio = 1;
        }
        return 1 - distanceRatio;
    }

    public void FixedUpdate()
    {
        // Returns early when no fade has started, or when the light has faded out in Basic mode;
        // DistanceFromTarget mode keeps running after a fade out.
        if (currentFadeState == Fade.None || currentFadeState == Fade.FadedOut && intensityMode != Mode.DistanceFromTarget)
        {
            return;
        }
        if (currentFadeState == Fade.FadeIn)
        {
            if (intensityMode == Mode.Basic)
            {
                if ((ignoreFlags & Flags.IgnoreLight) == 0)
                {
                    bool allFadedIn = true;
                    foreach (LightData lightData in lights)
                    {
                        lightData.light.intensity += lightData.fadeAmountPerFrame;
                        if (lightData.light.intensity >= lightData.enabledIntensity)
                        {
                            lightData.light.intensity = lightData.enabledIntensity;
                        }
                        else
                        {
                            allFadedIn = false;
                        }
                    }
                    // The state flips only once every light has reached its target.
                    if (allFadedIn)
                    {
                        currentFadeState = Fade.FadedIn;
                    }
                }
                // Runs even when IgnoreLight is set; the lights are then untouched, the state
                // stays FadeIn, and the ratio is recomputed from the first light each step. The
                // list must not be empty.
                float lerp = Mathf.InverseLerp(lights[0].disabledIntensity, lights[0].enabledIntensity, lights[0].light.intensity);
                scaleParticles(lerp);
                Debug.Log(lerp);
            }
        }
        else if (currentFadeState == Fade.FadeOut)
        {
            if ((ignoreFlags & Flags.IgnoreLight) == 0)
            {
                foreach (LightData lightData in lights)
                {
                    lightData.light.intensity -= lightData.fadeAmountPerFrame;
                    if (lightData.light.intensity < lightData.disabledIntensity)
                    {
                        lightData.light.intensity = lightData.disabledIntensity;
                        currentFadeState = Fade.FadedOut;
                    }
                }
            }
            float lerp = Mathf.InverseLerp(lights[0].disabledIntensity, lights[0].enabledIntensity, lights[0].light.intensity);
            scaleParticles(lerp);
        }

        // In DistanceFromTarget mode the state never leaves FadeIn here, so intensities keep
        // following the target's distance every step.
        if (currentFadeState == Fade.FadeIn && intensityMode == Mode.DistanceFromTarget)
        {
            float lerp = GetDistanceFromTargetRatio();

            if ((ignoreFlags & Flags.IgnoreLight) == 0)
            {
                foreach (LightData lightData in lights)
                {
                    lightData.light.intensity = Mathf.Lerp(lightData.disabledIntensity, lightData.enabledIntensity, lerp);
                }
            }

            scaleParticles(lerp);
        }
    }

    /// <summary>
    /// Sizes and emission scale linearly from zero, e.g. ratio 0.5 gives glare sizes 1.5 to 2.75,
    /// shine length 7.5, emission 50 and random velocity 0.3.
    /// </summary>
    private void scaleParticles(float ratio)
    {
        if ((ignoreFlags & Flags.IgnoreAlpha) == 0)
        {
            // Reading .material gives this renderer its own material instance, so the alpha change
            // affects only this teddy.
            Material teddyMaterial = teddyMesh.material;
            Color materialColor = teddyMaterial.color;
            materialColor.a = ratio;
            teddyMaterial.color = materialColor;
        }

        if ((ignoreFlags & Flags.IgnoreParticles) == 0)
        {
            glare.minSize = Mathf.Lerp(0, 3, ratio);
            glare.maxSize = Mathf.Lerp(0, 5.5f, ratio);

            shine.lengthScale = Mathf.Lerp(0, 15, ratio);

            sparkles.minEmission = Mathf.Lerp(0, 100, ratio);
            sparkles.maxEmission = Mathf.Lerp(0, 100, ratio);
            float sparkleRnd = Mathf.Lerp(0.1f, 0.5f, ratio);
            sparkles.rndVelocity = new Vector3(sparkleRnd, sparkleRnd, sparkleRnd);
        }
    }

    /// <summary>
    /// Starts a fade in but shows the effects at full strength immediately; in Basic mode the next
    /// physics step rescales them from the first light's intensity.
    /// </summary>
    public void HackyFunctionForLevel1Event()
    {
        Activate();
        scaleParticles(1);
    }
}
