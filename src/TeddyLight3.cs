/*
 * Runs the player's teddy light, a toggled effect that plays an arm animation, fades several
 * lights, bloom and an image effect, scales movement speed and fades ambient volume down.
 * CurrentState moves Disabled → Enabling → Enabled through EnableLight and back through Disabling
 * in DisableLight, while DisableLightNoBlock jumps straight to Disabled. OnKeyPressed starts these
 * transitions and refuses them during the two transitional states. Each enable multiplies
 * KidController.moveMultiplier by movementSpeedMultiplier and each disable divides it back, so the
 * two must stay paired. The TeddyLight action state of AnimationStateMachine is entered before
 * enabling and left by both disable paths or by a failed enable.
 */
using UnityEngine;
using Obvaria;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using AmplifyBloom;

public class TeddyLight3 : MonoBehaviour
{
    public enum State
    {
        Disabling,
        Disabled,
        Enabling,
        Enabled
    }

    private Animation playerAnim;
    public AnimationClip teddyPowersReady;
    public AnimationClip teddyPowersIdle;

    private AnimationState powersReadyState;
    private AnimationState powersIdleState;

    /// <summary>
    /// Time the light reached Enabled, from which LateUpdate measures the teddy's pull toward its
    /// anchor.
    /// </summary>
    private float enabledTime;

    public State CurrentState { get; private set; }

    /// <summary>
    /// Bones the two teddy clips are restricted to, recursively, so those clips leave the rest of
    /// the body to other animation.
    /// </summary>
    public Transform[] mixingTransform;
    public Light light;
    public Light subLight;
    [HideInInspector] public Light playerWeakOmniLight;

    [SerializeField] private float fadeDuration = 1.0f;
    [SerializeField] private AmbiencePlayer lightAudio;

    [SerializeField] private PlayerAudioSource audioOn;
    [SerializeField] private PlayerAudioSource audioOff;

    [SerializeField, Range(0,8)] private float lightIntensity = 1.0f;

    [SerializeField] private Transform teddyLightSphere;
    /// <summary>
    /// Range of the flicker factor applied to lightIntensity while Enabled.
    /// </summary>
    [SerializeField] private Vector2 randomMinMax = new Vector2(0.95f, 1f);
    [SerializeField] private bool enableTeddyLightFX = false;

    [SerializeField] private float fadeInDuration = 0.5f;
    [SerializeField] private float fadeOutDuration = 0.5f;

    [SerializeField] private float movementSpeedMultiplier = 0.75f;

    Material teddyRegularMaterial;
    public Material teddyGlowMaterial;

    public Renderer teddyMesh;

    /// <summary>
    /// When set, the next interact or crawl press in LateUpdate is consumed by clearing this flag
    /// instead of turning the light off.
    /// </summary>
    bool allowTeddyLightOnInteract = false;
    [HideInInspector] public bool canBeUsed = true;

    KidController controller;
    /// <summary>
    /// Anchor created in OnEnable under the ribcage at the teddy pelvis's starting pose, toward
    /// which LateUpdate pulls the teddy while Enabled.
    /// </summary>
    Transform teddyPosition;

    public Transform ribcage;
    public Transform teddySpelvis;
    public Transform neck;

    /// <summary>
    /// Captured once in OnEnable, and both fades scale the weak omni light between this value and
    /// zero.
    /// </summary>
    float playerWeakPointLightOriginalIntensity;

    TeddyLightImageEffect teddyLightFX;
    AmplifyBloomEffect amplifyBloom;

    GravityGunSingular gravityGun;
    DoorOpener doorOpener;
    DrawerOpener drawerOpener;
    Pushing pushing;

    [SerializeField] private float dofEndDistance = 10;
    [SerializeField] private float dofStartDistance = 5;

    InventoryVisualization inventoryVisualization;
    ColoredCrosshair coloredCrosshair;

    KidController kidController;
    CameraBehaviour cam;

    public Vector3 teddyNeckOffset = Vector3.zero;

    public bool AllowTeddyLightOnInteract
    {
        get
        {
            return allowTeddyLightOnInteract;
        }
        set
        {
            allowTeddyLightOnInteract = value;
        }
    }

    /// <summary>
    /// True when the pushing, drawer, door or gravity-gun interaction could start, or when a
    /// clickable inventory item was found during this very frame.
    /// </summary>
    public bool InteractionCanRemoveTeddyLight
    {
        get
        {
            return gravityGun.CanStart || pushing.CanStart || drawerOpener.CanStart || doorOpener.CanStart || ClickableInventoryItem.LastInteractableObjectFoundFrame == Time.frameCount;
        }
    }

    void OnEnable()
    {
        gravityGun = AssetManager.CameraBehaviour.GetComponent<GravityGunSingular>();
        doorOpener = GetComponent<DoorOpener>();
        drawerOpener = GetComponent<DrawerOpener>();
        pushing = GetComponent<Pushing>();
        inventoryVisualization = GetComponent<InventoryVisualization>();
        coloredCrosshair = gravityGun.GetComponent<ColoredCrosshair>();
        kidController = GetComponent<KidController>();
        cam = AssetManager.CameraBehaviour;
        

        controller = GetComponent<KidController>();

        // Adds the image effect to the main camera when it is missing, so the lookup below finds
        // one.
        if (!AssetManager.MainCamera.GetComponent<TeddyLightImageEffect>())
        {
            AssetManager.MainCamera.gameObject.AddComponent<TeddyLightImageEffect>();
        }

        teddyLightFX = AssetManager.MainCamera.GetComponent<TeddyLightImageEffect>();
        amplifyBloom = AssetManager.MainCamera.GetComponent<AmplifyBloomEffect>();

        teddyRegularMaterial = teddyMesh.sharedMaterial;
        CurrentState = State.Disabled;
        teddyLightFX.enabled = false;
        amplifyBloom.LensStarburstStrength = 0;

        playerAnim = GetComponent<Animation>();

        powersReadyState = playerAnim[teddyPowersReady.name];
        // Both clips share one high layer, so they play over lower-layer animation and a CrossFade
        // with StopSameLayer touches only these two.
        powersReadyState.layer = 42242;
        powersIdleState = playerAnim[teddyPowersIdle.name];
        powersIdleState.layer = 42242;

        foreach (Transform mixedTransform in mixingTransform)
        {
            powersReadyState.AddMixingTransform(mixedTransform, true);
            powersIdleState.AddMixingTransform(mixedTransform, true);
        }

        subLight.intensity = 0;
        // Reparents the sub light onto the teddy pelvis bone at a fixed local offset, so it moves
        // with the teddy.
        subLight.transform.parent = teddySpelvis;
        subLight.transform.localPosition = new Vector3(-0.1821f, -0.0339f, 0.0515f);

        light.intensity = 0;

        playerWeakOmniLight = AssetManager.Player.transform.Find("CameraCatParent/TwistBone/Player_WeakOmni").GetComponent<Light>();
        playerWeakPointLightOriginalIntensity = playerWeakOmniLight.intensity;

        // Samples the idle clip at time 0 before the anchor below copies the pelvis pose, so the
        // anchor takes that pose.
        teddyPowersIdle.SampleAnimation(gameObject, 0);

        teddyPosition = new GameObject("TeddyLight Teddy Position").transform;
        teddyPosition.parent = ribcage;
        teddyPosition.position = teddySpelvis.position;
        teddyPosition.rotation = teddySpelvis.rotation;

        teddyLightSphere.GetComponent<Renderer>().enabled = false;

        SetTeddyEnabledVR(false);

        ReferenceVerifier.VerifyAllReferences(this);
    }

    private void SetTeddyEnabledVR(bool enabled)
    {

    }

    void LateUpdate()
    {
        if (CurrentState == State.Enabled)
        {
            // Grows by 3 per second, so Lerp and Slerp sit fully on the anchor after 1/3 s, and
            // e.g. 0.1 s after enabling the teddy covers 30% of the remaining gap each frame.
            float percent = (Time.time - enabledTime) * 3;

            teddySpelvis.position = Vector3.Lerp(teddySpelvis.position, teddyPosition.position + Vector3.up * 0.015f, percent);
            teddySpelvis.rotation = Quaternion.Slerp(teddySpelvis.rotation, teddyPosition.rotation, percent);

            // An interact click while the crosshair showed an interaction icon last frame, or a
            // crawl press, turns the light off unless allowTeddyLightOnInteract lets one such
            // press through.
            if ((coloredCrosshair.WasInteractionIconVisibleLastFrame && InputHandler.IsActionPressed(KeybindingsMapper.Action.LeftMouse)) || InputHandler.IsActionPressed(KeybindingsMapper.Action.Crawl))
            {
                if (!allowTeddyLightOnInteract)
                {
                    OnKeyPressed();
                }
                else
                {
                    allowTeddyLightOnInteract = false;
                }
            }

            // Counts LateUpdate calls rather than time, so the flicker changes every 6 frames, and
            // e.g. lightIntensity 2 with the default range gives 1.9 to 2.
            randomTimer++;
            if (randomTimer >= 6)
            {
                light.intensity = lightIntensity * Random.Range(randomMinMax.x, randomMinMax.y);
                randomTimer = 0;
            }

            // Opening the inventory drops the light at once, without waiting for the animation.
            if (InputHandler.IsActionPressed(KeybindingsMapper.Action.InventoryMenu))
            {
                StartCoroutine(DisableLightNoBlock());
                inventoryVisualization.ToggleShowing();
            }
        }

        // In any VR rig state while disabled, pins the teddy to the neck, with teddyNeckOffset.z
        // along neck.up, .y along neck.right and .x along neck.forward.
        if(CurrentState == State.Disabled && Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.CameraRigState.NotVR)
        {
            teddySpelvis.position = neck.position + neck.up * teddyNeckOffset.z + neck.right * teddyNeckOffset.y + neck.forward * teddyNeckOffset.x;
        }
    }
    
    private int randomTimer = 0;
    /// <summary>
    /// Returns false when unusable or mid-transition and true otherwise, even when neither branch
    /// runs, e.g. Enabled without the TeddyLight action state or when that state cannot be entered.
    /// </summary>
    public bool OnKeyPressed()
    {
        if(!canBeUsed || CurrentState == State.Enabling || CurrentState == State.Disabling )
        {
            return false;
        }

        if (CurrentState == State.Enabled && AnimationStateMachine.CurrentActionState == AnimationStateMachine.ActionState.TeddyLight)
        {
            // Stops the fade-in and every other coroutine of this component, so nothing keeps
            // raising the light while it fades out.
            StopAllCoroutines();
            StartCoroutine(DisableLight());
        }
        else if (CurrentState == State.Disabled &&  AnimationStateMachine.TryEnterActionState(AnimationStateMachine.ActionState.TeddyLight))
        {
            StartCoroutine(EnableLight());
        }

        return true;
    }

    /// <summary>
    /// Turns the light off without blocking when an interaction could take over, and always returns
    /// false.
    /// </summary>
    public bool OnLeftMousePressed()
    {
        if(InteractionCanRemoveTeddyLight)
        {
            if(CurrentState == State.Enabled)
            {
                StartCoroutine(DisableLightNoBlock());
            }
        }

        return false;
    }
    IEnumerator EnableLight()
    {
        // OnKeyPressed already entered the action state, so it is released here when crawling
        // cannot be stopped, and otherwise a 1 s wait follows the stop.
        if (CrawlingController.IsCrawling)
        {
            if (kidController.Crawling.TryStopCrawling())
            {
                yield return new WaitForSeconds(1f);
            }
            else
            {
                AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.TeddyLight);
                yield break;
            }
        }

        teddyLightFX.enabled = enableTeddyLightFX;
        teddyMesh.sharedMaterial = teddyGlowMaterial;

        SetTeddyEnabledVR(true);

        // Enabling is only set here, after the crawl wait, so CurrentState reads Disabled until
        // then.
        CurrentState = State.Enabling;
        AudioManager.CheckAndPlayRandom(audioOn);
        StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeDown, 4, 0.2f));
        
        controller.moveMultiplier *= movementSpeedMultiplier;

        powersReadyState.speed = 1;

        powersReadyState.time = 0;
        // Starts the ready clip 40% in, yet the wait below lasts the full clip length before the
        // idle clip blends in and the state becomes Enabled.
        powersReadyState.normalizedTime = 0.4f;

        playerAnim.CrossFade(powersReadyState.name, 0.2f);

        StartCoroutine(FadeInLight());
        yield return new WaitForSeconds(powersReadyState.length);
        playerAnim.Blend(powersIdleState.name, 1.0f, 0.1f);

        CurrentState = State.Enabled;
        lightAudio.Activate();

        enabledTime = Time.time;
    }

    IEnumerator FadeInLight()
    {
        // Starts a depth-of-field change over the fade-in time.
        cam.DoF(fadeInDuration, dofStartDistance, dofEndDistance);

        Renderer lightSphereRenderer = teddyLightSphere.GetComponent<Renderer>();
        lightSphereRenderer.enabled = true;
        lightSphereRenderer.material.SetFloat("_Multiplier", 0);

        float time = 0;
        while (time < fadeInDuration)
        {
            // Yields before advancing time, so the first change shows on the next frame and the
            // loop ends on the frame where time reaches fadeInDuration.
            yield return null;

            time += Time.deltaTime;
            float ratio = MathUtils.ConvertRange(0, fadeInDuration, 0, 1, time);
            // SmoothStep eases from 0 to lightIntensity, e.g. lightIntensity 1 at ratio 0.5 gives
            // 0.5, while the weak omni light falls toward 0.
            float intensity = Mathf.SmoothStep(0, lightIntensity, ratio);

            light.intensity = intensity;
            subLight.intensity = intensity;            
            playerWeakOmniLight.intensity = playerWeakPointLightOriginalIntensity * (1 - ratio);
            teddyLightFX.intensity = intensity;
            amplifyBloom.LensStarburstStrength = intensity;
            teddyGlowMaterial.SetFloat("_Multiplier", intensity * 4f);
            lightSphereRenderer.material.SetFloat("_Multiplier", intensity * 0.3333f);
        }
    }

    /// <summary>
    /// Blocking disable: the state stays Disabling until the reversed clip is nearly done, so
    /// OnKeyPressed refuses input meanwhile.
    /// </summary>
    public IEnumerator DisableLight()
    {
        Renderer lightSphereRenderer = teddyLightSphere.GetComponent<Renderer>();

        CurrentState = State.Disabling;
        audioOff.PlayAll();
        lightAudio.Deactivate();
        StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeUp, 6, 0.9f));

        playerAnim.Blend(powersIdleState.name, 0, fadeDuration);
        playerAnim.CrossFade(powersReadyState.name, fadeDuration, PlayMode.StopSameLayer);
        // Plays the ready clip backwards from 60%, and the wait below is its length minus 0.6 s,
        // e.g. 1.4 s for a 2 s clip before the sphere, image effect and starburst switch off.
        powersReadyState.speed = -1;
        powersReadyState.normalizedTime = 0.6f;

        StartCoroutine(FadeOutLight());
        yield return new WaitForSeconds(powersReadyState.length - 0.6f);
        lightSphereRenderer.enabled = false;
        teddyLightFX.enabled = false;
        amplifyBloom.LensStarburstStrength = 0;

        playerAnim.Blend(powersReadyState.name, 0.0f, 0.6f);
        
        // Undoes the factor from EnableLight, e.g. 0.75 and then 1/0.75 return the multiplier to
        // its former value.
        controller.moveMultiplier *= 1 / movementSpeedMultiplier;
        
        CurrentState = State.Disabled;

        SetTeddyEnabledVR(false);

        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.TeddyLight);
    }

    /// <summary>
    /// Sets Disabled and releases the action state at once. Walking speed returns at once as well.
    /// </summary>
    public IEnumerator DisableLightNoBlock(bool forceStopAnimation = false)
    {
        CurrentState = State.Disabled;
        AnimationStateMachine.LeaveActionState(AnimationStateMachine.ActionState.TeddyLight);
        controller.moveMultiplier *= 1 / movementSpeedMultiplier;

        audioOff.PlayAll();
        lightAudio.Deactivate();
        StartCoroutine(AudioManager.FadeMasterVolume(AudioType.Ambient, AudioCoroutine.FadeUp, 6, 0.9f));

        if (forceStopAnimation)
        {
            // Stops both clips at once instead of fading them, and the closing blend below is
            // skipped too.
            playerAnim.Stop(powersIdleState.name);
            playerAnim.Stop(powersReadyState.name);
        }
        else
        {
            playerAnim.Blend(powersIdleState.name, 0, fadeDuration);
            playerAnim.CrossFade(powersReadyState.name, fadeDuration, PlayMode.StopSameLayer);
        }
        
        powersReadyState.speed = -1;
        powersReadyState.normalizedTime = 0.6f;

        StartCoroutine(FadeOutLight());
        yield return new WaitForSeconds(powersReadyState.length - 0.6f);
        // When the light was turned on again during the wait, CurrentState is no longer Disabled,
        // and the tail is skipped so it does not swap back the new activation's material.
        if (CurrentState != State.Disabled) yield break;
        teddyMesh.sharedMaterial = teddyRegularMaterial;

        SetTeddyEnabledVR(false);

        if (!forceStopAnimation)
        {
            playerAnim.Blend(powersReadyState.name, 0.0f, 0.6f);
        }
    }

    IEnumerator FadeOutLight()
    {
        Renderer lightSphereRenderer = teddyLightSphere.GetComponent<Renderer>();

        cam.ResetDoF(fadeOutDuration);

        float time = 0;
        while (time < fadeOutDuration)
        {
            yield return null;

            time += Time.deltaTime;
            float ratio = MathUtils.ConvertRange(0, fadeOutDuration, 0, 1, time);
            // Mirrors the fade-in: intensity falls from lightIntensity to 0 while the weak omni
            // light climbs back to its captured value.
            float intensity = lightIntensity - Mathf.SmoothStep(0, lightIntensity, ratio);

            playerWeakOmniLight.intensity = playerWeakPointLightOriginalIntensity * (ratio);
            light.intensity = intensity;
            subLight.intensity = intensity;            
            teddyLightFX.intensity = intensity;
            amplifyBloom.LensStarburstStrength = intensity;
            teddyGlowMaterial.SetFloat("_Multiplier", intensity * 4f);
            lightSphereRenderer.material.SetFloat("_Multiplier", intensity * 0.3333f);
        }
    }
}
