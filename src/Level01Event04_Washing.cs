using UnityEngine;
using System.Collections;

public class Level01Event04_Washing : EventBase {

    [SerializeField] private Animation laundryMachineDoorAnimation;

    [SerializeField] private PlayerAudioSource washingMachineOff;
    [SerializeField] private PlayerAudioSource washingMachineSound;
    [SerializeField] private PlayerAudioSource WashingDoorOpen;
    [SerializeField] private PlayerAudioSource WashingDoorLocked;
    [SerializeField] private PlayerAudioSource audioPlugOut;
    [SerializeField] private PlayerAudioSource audioPickup;
    [SerializeField] private PlayerAudioSource audioCloth;
    [SerializeField] private PlayerAudioSource audioWet;
    [SerializeField] private PlayerAudioSource audioTeddy;
    [SerializeField] private AmbiencePlayer washerLoop;
    [SerializeField] private AgentMecanimTeddy teddyMecanim;
    [SerializeField] private SkinnedMeshRenderer teddyMeshOnKid;
    [SerializeField] private PlayerAudioSource audioTeddyWet;
    [SerializeField] private GameObject waterParticle;
    [SerializeField] private GameObject teddyHead;
    [SerializeField] private Material teddyWet;

    private TeddyLight3 teddyLight;

    [SerializeField] private JointBreakReporter plugJoint;
    private bool plugRemovedFromSocket;

    [SerializeField] private Rigidbody wireEnd;

    [SerializeField] private AnimationClip pickUpTeddyAnimation;
    private Animation playerAnimation;
    [SerializeField] private Transform pickupAnimationStartPosition;

    [SerializeField] private float teddyDelay;
    [SerializeField] private string teddyVoiceAfterPickup;

    [SerializeField] private float puddleScaleTarget = 0.1f; 
    [SerializeField] private float puddleScaleDuration = 4.0f;
    [SerializeField] private Transform waterPuddle;

    [SerializeField] private ParticleSystem waterDrips;

    [SerializeField] private Rigidbody washingMachineDoor;
    [SerializeField] private CapsuleCollider teddyHangOutOfWashingMachineCollider;

    [SerializeField] private Transform stairHallwayGateOpenTrigger;

    public static bool isTeddyPickedUp = false;
    [SerializeField] private float washingMachineDoorRotationLimit = 10.0f;
    [SerializeField] private float doorMotorForce = 200.0f;
    [SerializeField] private float doorMotorTargetVelocity = -200.0f;

    private bool canOpen = false;
    private bool hasBeenOpened = false;
    private Quaternion doorStartRotation;
    private GravityGunSingular gravGun;

    override protected void OnEnable()
    {
        base.OnEnable();
        teddyLight = player.GetComponent<TeddyLight3>();
        teddyLight.canBeUsed = false;      
        teddyMeshOnKid.material = teddyWet;
        teddyMeshOnKid.enabled = false;

        isTeddyPickedUp = false;

        plugJoint.OnJointBreakCallback = PlugRemovedSocket;

        playerAnimation = player.GetComponent<Animation>();
        if (playerAnimation[pickUpTeddyAnimation.name] == null)
        {
            Debug.LogError("You forgot to add the animation 'Kid_PickUpTeddyWash' to the player.");
        }
        AnimationState animationState = playerAnimation[pickUpTeddyAnimation.name];
        animationState.layer = 139;

        gravGun = AssetManager.CameraBehaviour.GetComponent<GravityGunSingular>();
        gravGun.PickedUpObject += OnGravityGunPickup;

        waterPuddle.localScale = Vector3.zero;

        teddyHangOutOfWashingMachineCollider.enabled = false;
        doorStartRotation = washingMachineDoor.transform.localRotation;
    }

    override protected void OnDisable()
    {
        base.OnDisable();
        if (gravGun != null)
        {
            gravGun.PickedUpObject -= OnGravityGunPickup;
        }
    }

    void OnGravityGunPickup(Rigidbody target)
    {
        if (plugJoint.GetComponent<Rigidbody>() == target)
        {
            if (plugJoint.GetComponent<FixedJoint>() != null)
            {
                plugJoint.GetComponent<FixedJoint>().breakForce = 1e-06f;
            }
        }
    }

    protected override void PlayerEnteredTriggerOnce()
    {
        TeddyDrowning();
    }

    private void TeddyDrowning()
    {
        SkinnedMeshRenderer teddyRenderer = teddyMecanim.GetComponentInChildren<SkinnedMeshRenderer>();
        if (teddyRenderer != null)
        {
            teddyRenderer.enabled = false;
        }
    }

    public void TriggerAction()
    {
        if (hasBeenOpened)
        {
            return;
        }

        if (canOpen)
        {
            AudioManager.CheckAndPlay(WashingDoorOpen);
            StartCoroutine(MachineOpening());
            hasBeenOpened = true;
        }
        else
        {
            AudioManager.CheckAndPlay(WashingDoorLocked);
        }
    }

    //Plug removed, play sound and  gimmick stuff
    public void PlugRemovedSocket(float breakForce)
    {
        wireEnd.isKinematic = false;
        plugRemovedFromSocket = true;
        teddyMecanim.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;

        AudioManager.CheckAndPlay(audioPlugOut);
        canOpen = true;
 
        washerLoop.Deactivate();
        washingMachineOff.FadeUpAll(1.6f, 0, false, true, false);
        audioTeddy.StopAll(false);

        washingMachineSound.gameObject.SetActive(false);
        laundryMachineDoorAnimation.Stop();

        DoorBehaviour behaviour = washingMachineDoor.GetComponent<DoorBehaviour>();
        behaviour.Openable = true;
        behaviour.IsLocked = false;
        behaviour.IsLockedWithKey = false;

        washingMachineDoor.isKinematic = false;

        teddyMecanim.isClimbing = true;
        teddyMecanim.SetCustomState("WashingMachineStart", "Teddy_CrawlOutOfWasherStart", AgentMecanimTeddy.CustomState.WashingMachineStart, 0.0f);
    }

    void FixedUpdate()
    {
        if (plugRemovedFromSocket && !hasBeenOpened)
        {
            Quaternion currentDoorRotation = washingMachineDoor.transform.localRotation;
            float angles = Quaternion.Angle(doorStartRotation, currentDoorRotation);
            if (angles > washingMachineDoorRotationLimit)
            {
                AssetManager.Player.GetComponent<DoorOpener>().OnMouseReleased();
                TriggerAction();
            }
        }
    }

    public IEnumerator MachineOpening()
    {
        waterDrips.Play();
        waterDrips.enableEmission = true;

        AudioManager.CheckAndPlay(WashingDoorOpen);

        AudioManager.CheckAndPlay(audioTeddyWet);
        AudioManager.CheckAndPlay(audioWet);

        ScreenTextManager.PostToScreen(teddyVoiceAfterPickup, false, 00.0f, PostToScreenType.Subtitle);

        HingeJoint doorJoint = washingMachineDoor.GetComponent<HingeJoint>();
        JointLimits limits = doorJoint.limits;
        limits.min = -110.0f;
        doorJoint.limits = limits;
        doorJoint.useMotor = true;
        doorJoint.motor = new JointMotor
        {
            force = doorMotorForce,
            targetVelocity = doorMotorTargetVelocity
        };

        DoorBehaviour doorBehaviour = washingMachineDoor.GetComponent<DoorBehaviour>();
        doorBehaviour.Openable = false;

        teddyMecanim.SetCustomState("WashingMachine", "Teddy_CrawlOutOfWasher", AgentMecanimTeddy.CustomState.WashingMachine, 0.0f);
        teddyMecanim.isClimbing = true;

        waterParticle.transform.parent = teddyHead.transform;
        waterParticle.transform.localPosition = Vector3.zero;
        waterParticle.GetComponent<ParticleSystem>().Play();

        iTween.ScaleTo(waterPuddle.gameObject, Vector3.one * puddleScaleTarget, puddleScaleDuration);

        yield return StartCoroutine(teddyMecanim.WaitForStateToExit("WashingMachine", "Teddy_CrawlOutOfWasher"));
        teddyMecanim.isClimbing = false;

        StartCoroutine(TeddyPickup());
    }
    
    IEnumerator TeddyPickup()
    {
        teddyHangOutOfWashingMachineCollider.enabled = true;
        TouchAndSendMessage message = teddyHangOutOfWashingMachineCollider.gameObject.AddComponent<TouchAndSendMessage>();
        message.target = gameObject;
        message.functionName = "EventTeddyPickup";

        while (!isTeddyPickedUp)
        {
            yield return null;
        }
        StartCoroutine("PostText");
        yield return new WaitForSeconds(3.0f);
    }

    IEnumerator PostText()
    {
        yield return new WaitForSeconds(teddyDelay);
    }

    public IEnumerator EventTeddyPickup()
    {
        teddyHangOutOfWashingMachineCollider.enabled = false;
        if (CrawlingController.IsCrawling)
        {
            player.GetComponent<KidController>().Crawling.TryStopCrawling();
            yield return new WaitForSeconds(1.0f);
        }

        while (!CustomAnimation.TryStartCustomAnimation())
        {
            yield return null;
        }

        DelayedExecution.AddDelayedCallback(3.7f, () => { AudioManager.CheckAndPlay(audioPickup); });

        AudioManager.CheckAndPlay(audioCloth);
        DelayedExecution.AddDelayedCallback(2.0f, () => { AudioManager.CheckAndPlay(audioCloth); });
        DelayedExecution.AddDelayedCallback(1.3f, () => { AudioManager.CheckAndPlay(audioCloth); });

        player.GetComponent<CharacterMotor>().canControl.AddFlag(CannotMoveReasons.TemporaryCutscene);
        CustomAnimation.TweenPlayerToPositionAndRotation(pickupAnimationStartPosition.position, pickupAnimationStartPosition.eulerAngles, 0.5f);
        yield return new WaitForSeconds(0.5f);

        teddyMecanim.gameObject.SetActive(false);
        teddyMeshOnKid.enabled = true;

        CustomAnimation.LimitCameraMovement(0, 0.01f, -85, 80);
        CustomAnimation.DisablePlayerMovement();

        playerAnimation.Play(pickUpTeddyAnimation.name, PlayMode.StopSameLayer);

        yield return new WaitForSeconds(pickUpTeddyAnimation.length - 0.3f);

        playerAnimation.Blend(pickUpTeddyAnimation.name, 0.0f, 0.3f);

        yield return new WaitForSeconds(0.3f);

        CustomAnimation.UnlimitCameraMovement();
        CustomAnimation.EnablePlayerMovement();

        CustomAnimation.StopCustomAnimation();
        player.GetComponent<CharacterMotor>().canControl.RemoveFlag(CannotMoveReasons.TemporaryCutscene);
 

        teddyLight.canBeUsed = true;

        isTeddyPickedUp = true;

        stairHallwayGateOpenTrigger.gameObject.SetActive(true);

        washingMachineDoor.GetComponent<DoorBehaviour>().Openable = true;

        washingMachineDoor.GetComponent<HingeJoint>().useMotor = false;

        yield break;
    }

}
