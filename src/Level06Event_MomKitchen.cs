/*
 * Runs a scripted kitchen scene in which the mother speaks, the player clicks the teddy, a camera
 * cutscene plays and the player can then pat the mother. OnEnable caches the player's animation
 * states, raycaster and attached teddy mesh. Entering the trigger starts the StartEvent coroutine.
 * That coroutine waits on two flags, checkForTeddyClick and checkForMomClick, which it sets and
 * which Update clears when the matching object is clicked. The mom click also starts PatMom, so
 * the pat can only happen after the cutscene has handed control back.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class Level06Event_MomKitchen : EventBase
{
    [SerializeField]
    private Animation mom;
    [SerializeField]
    private Rigidbody teddyRB;
    [SerializeField]
    private Rigidbody momheadRB;

    [SerializeField]
    private SkinnedMeshRenderer cinKidmesh;
    [SerializeField]
    private SkinnedMeshRenderer cinTeddymesh;
    [SerializeField]
    private SkinnedMeshRenderer playerMesh;
    private SkinnedMeshRenderer teddyAttachedToKidMesh;
    [SerializeField]
    private Transform cinCameraParent;
    [SerializeField]
    private Transform cinKidhip;
    [SerializeField]
    private Transform bottle;

    [SerializeField]
    private PlayerAudioSource audioHorror;
    [SerializeField]
    private PlayerAudioSource audioKidCry;
    [SerializeField]
    private PlayerAudioSource audioEerie;
    [SerializeField]
    private PlayerAudioSource audioSudden;
    [SerializeField]
    private PlayerAudioSource audioKnocks;
    [SerializeField]
    private PlayerAudioSource audioBottle;
    [SerializeField]
    private AmbiencePlayer momSobbing;
    [SerializeField]
    private PlayerAudioSource audioBreath;

    [SerializeField]
    private GameObject gameobjectKnockEvents;
    [SerializeField]
    private Transform playerTweenTarget;
    [SerializeField]
    private Transform playerTweenTargetLeft;

    private Animation playerAnimation;
    private AnimationState kidEndingFall;
    private AnimationState kidEndingPat;

    /// <summary>
    /// Length of the first player tween, and of the wait that follows it, in seconds.
    /// </summary>
    float tweenDuration = 1f;
    [SerializeField]
    float endTweenTime = 0.3f;
    [SerializeField]
    float startTwistBoneTweenDuration = 0.2f;

    private Transform cameraTransform;
    private PlayerRaycaster raycaster;
    /// <summary>
    /// Set by StartEvent and cleared by Update when the teddy is clicked; StartEvent polls it to
    /// resume.
    /// </summary>
    private bool checkForTeddyClick = false;
    /// <summary>
    /// Armed near the end of the push animation; the first click on the mom's head clears it and
    /// starts PatMom.
    /// </summary>
    private bool checkForMomClick = false;

    protected override void OnEnable()
    {
        base.OnEnable();
        // The cutscene kid mesh stays hidden until StartEvent swaps it in for the player mesh.
        cinKidmesh.enabled = false;

        raycaster = player.GetComponent<PlayerRaycaster>();

        cameraTransform = AssetManager.GetCameraTransform;
        playerAnimation = player.GetComponent<Animation>();
        kidEndingFall = playerAnimation["Kid_EndingFall"];
        kidEndingPat = playerAnimation["Kid_EndingPat"];
        // Both states go on a very high layer so that, in Unity's legacy Animation, they take
        // precedence over lower-layer clips.
        kidEndingFall.layer = kidEndingPat.layer = 98765;
        // Takes the first skinned mesh named "TeddyMesh" under the player mesh's parent; if there
        // is none, indexing the empty list throws.
        teddyAttachedToKidMesh = playerMesh.transform.parent.GetComponentsInChildren<SkinnedMeshRenderer>().Where(s => s.name == "TeddyMesh").ToList()[0];

        ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.All);
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        StartCoroutine(StartEvent());
    }

    IEnumerator StartEvent()
    {
        mom.CrossFade("SpeechOne");
        ScreenTextManager.PostToScreen("VA_06_Mother_01", false, 0f, PostToScreenType.Subtitle, false, false);
        // Counted from the start of the speech, so the bottle sound plays partway through
        // SpeechOne.
        DelayedExecution.AddDelayedCallback(4.5f, delegate
        {
            audioBottle.PlayAll(false);
        }, false, DelayedExecution.Mode.Normal);

        yield return new WaitForSeconds(mom["SpeechOne"].length);
        mom.CrossFade("Sleep");
        checkForTeddyClick = true;


        // Detaching the bottle and making it non-kinematic lets it fall under physics while the
        // mom sleeps.
        bottle.parent = null;
        bottle.GetComponent<Rigidbody>().isKinematic = false;
        // Frame-by-frame wait; only Update can end it, by clearing the flag on a teddy click.
        while (checkForTeddyClick)
        {
            yield return null;
        }
        // The teddy collider is turned off, so the teddy can no longer be clicked.
        teddyRB.GetComponent<Collider>().enabled = false;

        audioBreath.FadeDownAll(2f, 0f, true, false);
        audioSudden.FadeUpAll(6f, 0f, false, true, false);
        // These delays are counted from the teddy click: the subtitle comes at 2 s, the horror
        // sound and nightmare effect at 3 s.
        DelayedExecution.AddDelayedCallback(2f, delegate
        {
            ScreenTextManager.PostToScreen("VA_06_Mother_02", false, 0f, PostToScreenType.Subtitle, false, false);
        }, false, DelayedExecution.Mode.Normal);
        DelayedExecution.AddDelayedCallback(3f, delegate
        {
            audioHorror.PlayAll(false);
            AssetManager.CameraBehaviour.ScaryFx(0.5f, ScaryFXDistortAndOverlay.DistortionType.Nightmare);
        }, false, DelayedExecution.Mode.Normal);

       

        Singleton<VRInterface>.Instance.TakeControl(cinCameraParent);
        gameobjectKnockEvents.SetActive(true);

        CustomAnimation.DisablePlayerMovement();
        CustomAnimation.DisableCameraMovement();
        // Each wait matches its tween duration, so the body tween ends before the twist bone tween
        // starts.
        CustomAnimation.TweenPlayerToPositionAndRotation(playerTweenTarget.position, playerTweenTarget.eulerAngles, tweenDuration);
        yield return new WaitForSeconds(tweenDuration);
        CustomAnimation.TweenTwistBoneToPositionAndRotation(cinCameraParent.position, cinCameraParent.eulerAngles, startTwistBoneTweenDuration);
        yield return new WaitForSeconds(startTwistBoneTweenDuration);


        audioSudden.FadeDownAll(5f, 0f, true, false);
        audioEerie.FadeUpAll(8f, 0f, false, true, false);
        DelayedExecution.AddDelayedCallback(1f, delegate
        {
            audioKidCry.PlayAll(false);
        }, false, DelayedExecution.Mode.Normal);
        DelayedExecution.AddDelayedCallback(3f, delegate
        {
            audioHorror.FadeDownAll(5f, 0f, true, false);
        }, false, DelayedExecution.Mode.Normal);

        // Player movement is re-enabled here, but both input flags are switched off, so the kid
        // cannot be moved during the push.
        CustomAnimation.EnablePlayerMovement();
        InputHandler.acceptMovementInput = false;
        InputHandler.acceptRotationInput = false;

        // The player mesh is swapped for the cutscene kid, and the camera is snapped onto the
        // cutscene rig. The original parent is kept so it can be restored after the push.
        playerMesh.enabled = false;
        cinKidmesh.enabled = true;
        Transform originalCameraParent = cameraTransform.parent;
        cameraTransform.parent = cinCameraParent;
        cameraTransform.localPosition = Vector3.zero;
        cameraTransform.localRotation = Quaternion.identity;

        mom.CrossFade("Push");

        // Resumes one second before Push ends, so the next steps overlap its tail; a 4 s clip
        // resumes after 3 s.
        yield return new WaitForSeconds(mom["Push"].length - 1f);

        checkForMomClick = true;

        AssetManager.CameraBehaviour.DisableScaryFx(3f);
        ScreenTextManager.PostToScreen("VA_06_Mother_04", false, 0f, PostToScreenType.Subtitle, false, false);
        audioKidCry.FadeDownAll(10f, 0f, true, false);
        ScreenTextManager.PostToScreen("VA_06_Mother_05", false, 0f, PostToScreenType.Subtitle, false, false);

        DelayedExecution.AddDelayedCallback(5f, delegate
        {
            momSobbing.Activate();
        }, false, DelayedExecution.Mode.Normal);
        DelayedExecution.AddDelayedCallback(7.5f, delegate
        {
            audioKnocks.PlayAll(false);
        }, false, DelayedExecution.Mode.Normal);

        // Moves the player under the cutscene kid's hip, on x and z only, and keeps the player's
        // own height.
        AssetManager.Player.transform.position = new Vector3(cinKidhip.position.x, AssetManager.Player.transform.position.y, cinKidhip.position.z);


        playerMesh.enabled = true;
        cinKidmesh.enabled = false;
        cinTeddymesh.enabled = false;

        AssetManager.CameraBehaviour.SetRotationY(cameraTransform.eulerAngles.x - 20f);
        CustomAnimation.EnableCameraMovement();

        // After one frame, CameraBehaviour is disabled and takes the cutscene camera's pose. Its
        // previous Euler angles are saved for the twist bone tween.
        yield return null;
        AssetManager.CameraBehaviour.enabled = false;
        var euler = AssetManager.CameraBehaviour.transform.eulerAngles;
        AssetManager.CameraBehaviour.transform.position = cameraTransform.position;
        AssetManager.CameraBehaviour.transform.rotation = cameraTransform.rotation;
        cameraTransform.parent = originalCameraParent;
        // A failure in ReturnControl is only logged, so the rest of the handback still runs.
        try
        {
            Singleton<VRInterface>.Instance.ReturnControl();
        }
        catch (Exception e)
        {
            Debug.LogError("VR ERROR: " + e.Message);
        }
        mom.CrossFade("Sleep", 1f);

        float tim = 0;
        // Read after the camera is reparented, so this is its local offset under the original
        // parent.
        var startpos = cameraTransform.localPosition;

        CustomAnimation.TweenTwistBoneRotation(euler, endTweenTime);
        // At 1.5 per second, tim reaches 1 after about 0.67 s. Over that time the twist bone's
        // local position is slerped from startpos to zero.
        while (tim < 1)
        {
            tim += Time.deltaTime * 1.5f;
            CustomAnimation.TwistBone.transform.localPosition = Vector3.Slerp(startpos, Vector3.zero, tim);
            yield return null;
        }

        // Fading on start is switched off only for the frame in which CameraBehaviour is
        // re-enabled, then restored, so this re-enable does not trigger a fade.
        AssetManager.CameraBehaviour.CameraFadeOnStart = false;
        AssetManager.CameraBehaviour.enabled = true;
        yield return new WaitForEndOfFrame();
        AssetManager.CameraBehaviour.CameraFadeOnStart = true;
        mom.CrossFade("Kneecry", 1f);
        // The teddy is shown on the player kid, replacing the hidden cutscene teddy.
        teddyAttachedToKidMesh.enabled = true;
        teddyAttachedToKidMesh.gameObject.SetActive(true);
        InputHandler.acceptMovementInput = true;
        InputHandler.acceptRotationInput = true;

        yield return new WaitForSeconds(3f);
    }

    private IEnumerator PatMom()
    {
        // Cleared first, so only one pat sequence can run.
        checkForMomClick = false;
        if (CrawlingController.IsCrawling)
        {
            AssetManager.Player.GetComponent<KidController>().Crawling.TryStopCrawling();
            yield return new WaitForSeconds(1f);
        }

        // Retries every frame until the custom animation slot is free.
        while (!CustomAnimation.TryStartCustomAnimation())
        {
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);
        InputHandler.acceptMovementInput = false;
        InputHandler.acceptRotationInput = false;
        CustomAnimation.DisablePlayerMovement();
        // Tweens to whichever target is nearer; with right at 2.0 and left at 1.5, the left target
        // is used.
        float distanceRight = Vector3.Distance(AssetManager.Player.transform.position, playerTweenTarget.position);
        float distanceLeft = Vector3.Distance(AssetManager.Player.transform.position, playerTweenTargetLeft.position);
        if (distanceRight > distanceLeft)
        {
            CustomAnimation.TweenPlayerToPositionAndRotation(playerTweenTargetLeft.position, playerTweenTargetLeft.eulerAngles, 0.5f);
        }
        else
        {
            CustomAnimation.TweenPlayerToPositionAndRotation(playerTweenTarget.position, playerTweenTarget.eulerAngles, 0.5f);
        }
        yield return new WaitForSeconds(0.5f);

        kidEndingPat.layer = 895936;
        AssetManager.Player.GetComponent<Animation>().Play(kidEndingPat.name);
        // Resumes half a second before the pat clip ends; the next line then fades it to zero
        // weight over 0.5 s.
        yield return new WaitForSeconds(kidEndingPat.length - 0.5f);

        AssetManager.Player.GetComponent<Animation>().Blend(kidEndingPat.name, 0f, 0.5f);
        yield return new WaitForSeconds(1f);
        // Input and camera movement are restored only after the blend-out and one more second.
        InputHandler.acceptMovementInput = true;
        InputHandler.acceptRotationInput = true;

        CustomAnimation.UnlimitCameraMovement();
        CustomAnimation.EnablePlayerMovement();
        CustomAnimation.StopCustomAnimation();

        // Widens the camera limits to a full horizontal turn and ±80 degrees vertically.
        AssetManager.CameraBehaviour.SetAngleLimits(-180f, 180f, -80f, 80f);
        yield return new WaitForSeconds(3f);
    }

    private void Update()
    {
        // The && means the raycaster is only asked about a click while the matching flag is set.
        if (checkForTeddyClick && raycaster.TryClickObject(teddyRB))
        {
            checkForTeddyClick = false;
        }
        if (checkForMomClick && raycaster.TryClickObject(momheadRB))
        {
            checkForMomClick = false;
            StartCoroutine(PatMom());
        }
    }
}
