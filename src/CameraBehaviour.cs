/*
 * Drives a first-person camera rig in LateUpdate. Mouse or joystick input becomes yaw (rotationX)
 * and pitch (rotationY), applied to the player transform or to this object, the twist bone. Both
 * are clamped by standing or crawling limits and damped near narrowed limits. Lock bits in two
 * BitFields suppress either axis, a look-at target takes over orientation in the first rig state,
 * and timed angular shake is layered on top. It also fronts camera effects (iTween fades,
 * distortion, desaturation, noise, depth of field and fog) fetched from the main camera in
 * OnEnable and again on each rig change.
 */
using UnityEngine;
using System.Collections;
using Obvaria;

public class CameraBehaviour : MonoBehaviour
{
    /// <summary>
    /// Lock reasons stored as bits in canControlCameraHorizontal and canControlCameraVertical. Each
    /// value is a distinct power of two, so several locks can be held at once, and any set bit
    /// stops that axis from taking input.
    /// </summary>
    [System.Flags]
    public enum CameraControlLockMasks
    {
        SystemScript = 1,
        GravityGunSingular = 4,
        AbilitySelector = 16,
        HandIKInteraction = 32,
        DoorOpener = 64,
        DrawerOpener = 128,
        RotateDings = 256,
        BugReporter = 512,
        CustomAnimation = 1024,
        Pushing = 2048,
    };

    /// <summary>
    /// Callers add or clear lock bits here; LateUpdate lets yaw take input only when no bit is set.
    /// </summary>
    public BitField canControlCameraHorizontal
    {
        get { return canControlCameraHorizontal_; }
    }

    /// <summary>
    /// Same rule as the horizontal field, applied to pitch.
    /// </summary>
    public BitField canControlCameraVertical
    {
        get { return canControlCameraVertical_; }
    }

    /// <summary>
    /// If this is turned off TwistBone with rotate down/up, and if true it will rotate left/right
    /// </summary>
    public bool UseMouseXForTwistBone
    {
        get { return useMouseXForTwistBone; }
        set 
        {
            //Changing from TwistBone side to player
            if( value == false && useMouseXForTwistBone == true )
            {
                // The twist bone's world yaw moves to the player and the bone keeps only its
                // pitch, so the view does not jump. rotationX takes the same yaw because
                // MouseMovement continues from it. Example: a bone at world yaw 30 and local pitch
                // 10 leaves the player at yaw 30 and the bone at (10, 0, 0).
                Quaternion twistBoneRotation = twistBone.rotation;
                Vector3 twistBoneEulerAngles = twistBoneRotation.eulerAngles;

                Vector3 newPlayerRotation = new Vector3 (0, twistBoneEulerAngles.y, 0);

                if( overridePlayerRotationX == true )
                {
                    newPlayerRotation.x = playerPrefab.transform.eulerAngles.x;
                }

                playerPrefab.transform.eulerAngles = newPlayerRotation;
                twistBone.localEulerAngles = new Vector3( twistBoneEulerAngles.x, 0, 0 );
                rotationX = twistBoneEulerAngles.y;
            }
            //Changing form player to TwistBone side
            else if( value == true && useMouseXForTwistBone == false )
            {
                // The twist bone's local yaw now starts from 0, so rotationX is reset to match it.
                rotationX = 0f;
            }
            useMouseXForTwistBone = value; 
        }
    }

    /// <summary>
    /// Same effect as running the UseMouseXForTwistBone property set, but with a lerp added
    /// </summary>
    public IEnumerator UseMouseXForTwistBoneLerp( bool value, float time )
    {
        //Use the Player to rotate instead of the twistbone
        if( value == false && useMouseXForTwistBone == true )
        {
            Quaternion twistBoneRotation = twistBone.rotation;
            Vector3 twistBoneEulerAngles = twistBoneRotation.eulerAngles;

            Vector3 newPlayerRotation = new Vector3 (0, twistBoneEulerAngles.y, 0);

            if( overridePlayerRotationX == true )
            {
                newPlayerRotation.x = playerPrefab.transform.eulerAngles.x;
            }

            // The flag flips before the blend, so MouseMovement already treats the player as the
            // yaw target while the loop below drives the transforms.
            useMouseXForTwistBone = value;

            float currentTime = 0f;

            float prevRotationX = rotationX;
            Vector3 prevPlayerRotation = playerPrefab.transform.eulerAngles;
            Vector3 prevTwistBoneAngles =  twistBone.localEulerAngles;
            // Blends by currentTime / time with LerpAngle, so wrap-around takes the short way. A
            // time of 0 or less skips the loop and snaps straight to the end pose set after it.
            while( currentTime < time )
            {
                playerPrefab.transform.eulerAngles = new Vector3( Mathf.LerpAngle( prevPlayerRotation.x, newPlayerRotation.x, currentTime / time ), 
                                                                  Mathf.LerpAngle( prevPlayerRotation.y, newPlayerRotation.y, currentTime / time ),
                                                                  Mathf.LerpAngle( prevPlayerRotation.z, newPlayerRotation.z, currentTime / time ) );

                twistBone.localEulerAngles = new Vector3( Mathf.LerpAngle( prevTwistBoneAngles.x, twistBoneEulerAngles.x, currentTime / time ),
                                                          Mathf.LerpAngle( prevTwistBoneAngles.y, 0, currentTime / time ),
                                                          Mathf.LerpAngle( prevTwistBoneAngles.z, 0, currentTime / time ) );


                rotationX = Mathf.LerpAngle( prevRotationX, twistBoneEulerAngles.y, currentTime / time );

                yield return null;

                // Time advances after the yield, so the first frame uses t = 0 and no loop frame
                // reaches 1; the assignments after the loop set the exact final pose.
                currentTime += Time.deltaTime;
            }

            playerPrefab.transform.eulerAngles = newPlayerRotation;
            twistBone.localEulerAngles = new Vector3( twistBoneEulerAngles.x, 0, 0 );
        }
        //Use TwistBone to rotate horizontally instead of the player
        else if( value == true && useMouseXForTwistBone == false )
        {
            // Eases rotationX to 0, the twist bone's starting local yaw, then sets 0 exactly.
            float currentTime = 0f;
            float prevRotationX = rotationX;
            while( currentTime < time )
            {
                rotationX = Mathf.LerpAngle( prevRotationX, 0, currentTime / time );
                
                yield return null;
                
                currentTime += Time.deltaTime;
            }

            rotationX = 0;
        }

        useMouseXForTwistBone = value; 
        yield return null;
    }

    /// <summary>
    /// Bit mask of the axes input may drive; MouseXAndY holds both bits, so both tests in
    /// MouseMovement pass.
    /// </summary>
    public RotationAxes mouseRotationAxes = RotationAxes.MouseXAndY;

    /// <summary>
    /// Per-frame input is capped at these speeds times deltaTime; for example, 360 at 60 fps allows
    /// 6 degrees per frame.
    /// </summary>
    public float maxHorizontalRotationDegreesPerSecond = 360f;
    public float maxVerticalRotationDegreesPerSecond = 360f;
    
    /// <summary>
    /// Pitch limits for rotationY in degrees. Positive looks up because the twist bone receives
    /// -rotationY as its x angle. LateUpdate picks the standing or crawling pair from isStanding.
    /// </summary>
    public float standingMinimumY = -80f;
    public float standingMaximumY = 80f;
    public float crawlingMinimumY = -80f;
    public float crawlingMaximumY = 35f;

    /// <summary>
    /// Yaw limits for rotationX, compared after it is brought into the -180..180 range.
    /// </summary>
    public float minimumX = -180.0f;
    public float maximumX = 180.0f;

    /// <summary>
    /// Both this and enableCameraShake must be true for either CameraShakeAngular overload to do
    /// anything.
    /// </summary>
    public bool CameraShakeEnabled = true;
    /// <summary>
    /// When false, both ScaryFx overloads return before changing anything; DisableScaryFx still
    /// runs.
    /// </summary>
    public bool CameraScaryFXEnabled = true;

    /// <summary>
    /// Makes the camera look at a certain transform, while still being able to turn horizontally.
    /// This is useful for when you wanna make the camera look at t.Ex. an object, without looking completely at it.
    /// </summary>
    public Transform LookAtTarget2
    {
        get { return lookAtTarget; }
        set
        {
            // Clearing the target reseeds yaw and pitch from the current player and twist bone, so
            // mouse control resumes from the looked-at pose. Pitch is negated to match how
            // MouseMovement writes it.
            if( value == null && playerPrefab != null )
            {
                rotationX = playerPrefab.transform.eulerAngles.y;
                rotationY = -twistBone.localEulerAngles.x;
            }
            lookAtTarget = value;
        }
    }

    /// <summary>
    /// Slerp fraction per frame for the look-at, scaled by TimeUtility.DeltaTimeRatio in LateUpdate
    /// and set by LookAtTarget.
    /// </summary>
    float lookAtTargetSpeed = 0.1f;

    /// <summary>
    /// When false, GetHorizontalRotation returns 0 for input in that direction.
    /// </summary>
    public bool canTurnLeft = true;
    public bool canTurnRight = true;
    
    /// <summary>
    /// Pitch limits for the current frame, chosen in LateUpdate from the standing or crawling
    /// values.
    /// </summary>
    float currentMinimumY;
    float currentMaximumY;

    /// <summary>
    /// Tells whether the player is standing or crawling, affects the players across scripts
    /// </summary>
    bool isStanding = true;

    /// <summary>
    /// Used to diable the restriction of the camera for death animations and such, is default param in CameraShake as well
    /// </summary>
    public bool enableCameraShake = true;

    /// <summary>
    /// Supplies the grounded state and the ground angular velocity for the slope compensation in
    /// MouseMovement.
    /// </summary>
    CharacterMotor motor;

    /// <summary>
    /// Accumulated yaw and pitch in degrees; MouseMovement adds input to them, clamps them and
    /// writes them to the transforms.
    /// </summary>
    float rotationX;
    float rotationY;

    /// <summary>
    /// shakeCamera turns on after the requested delay, shakeTime counts up to totalShakeTime, and
    /// rollof scales the amplitude over the 0..1 progression.
    /// </summary>
    bool shakeCamera = false;
    float shakeAmount = 0f;
    float shakeTime = 0f;
    float totalShakeTime = 0f;
    AnimationCurve rollof = null;

    /// <summary>
    /// Multiplies both mouse and joystick deltas; set through SetMouseSpeedModifier.
    /// </summary>
    float mouseSpeedModifier = 1f;

    /// <summary>
    /// A 1x1 texture recoloured on each fade call and handed to iTween as the overlay.
    /// </summary>
    Texture2D cameraFadeTexture;

    /// <summary>
    /// Its weight is 1 while enableCameraShake is false and 0 otherwise, set each LateUpdate.
    /// </summary>
    AnimationState noHeadShakeAnim;

    /// <summary>
    /// Inspector limits captured in Awake. The reset methods restore them, and the soft-limit
    /// damping applies only while both current limits of an axis differ from them.
    /// </summary>
    float originalStandingMinimumY;
    float originalStandingMaximumY;

    float originalMinimumX;
    float originalMaximumX;

    ScaryFXDistortAndOverlay scaryFx;
    Desaturate desaturate;
    NoiseEffect noise;
    DepthOfFieldScatter dof;
    public Fog fog { get; private set; }

    /// <summary>
    /// Noise and depth-of-field values read from the camera in OnEnable and restored by
    /// DisableScaryFx and ResetDoF. originalDofBlur keeps its initializer and feeds
    /// ResetDoFMaxBlur.
    /// </summary>
    float originalNoise;

    float originalDofStart = 12f;
    float originalDofEnd = 25f;
    float originalDofBlur = 3f;

    /// <summary>
    /// When true, OnEnable fades in from opaque black over 3 seconds.
    /// </summary>
    public bool CameraFadeOnStart = true;

    /// <summary>
    /// useEXTRA set to false forces EXTRA to 1; autoEXTRA recomputes EXTRA while the ground is
    /// turning.
    /// </summary>
    public bool useEXTRA = true;
    public bool autoEXTRA = true;
    /// <summary>
    /// Scale for the ground angular velocity added to yaw. With autoEXTRA on, it is replaced by the
    /// radians-per-second to degrees-per-physics-step factor whenever angularVelocity.y is non-zero.
    /// </summary>
    public float EXTRA = 0.9549305f;

    /// <summary>
    /// Each LookAtTarget call takes the next ID. A timed removal clears the target only if its ID
    /// is still current, so an older timer cannot cut a newer look-at short.
    /// </summary>
    int timedRemoveIDGenerator = 0;
    int currentTimedRemoveID;

    BitField canControlCameraHorizontal_ = new BitField();
    BitField canControlCameraVertical_ = new BitField();
    
    /// <summary>
    /// Set in OnEnable. The twist bone is this object's own transform.
    /// </summary>
    GameObject playerPrefab;
    Transform twistBone;

    /// <summary>
    /// When true, the mouse delta is multiplied by deltaTime * 60, which is 1 at 60 fps and 2 at 30
    /// fps.
    /// </summary>
    public bool useDeltaTimeForMouseInput = false;

    /// <summary>
    /// Set while a first-rig-state look-at suspends input, so that the first free frame reseeds
    /// pitch from the twist bone.
    /// </summary>
    bool lookedAtLastFrame = false;

    /// <summary>
    /// how much the camera is allowed to move horizontally when it is near its limits
    /// </summary>
	[SerializeField, Range(0, 1)]
    float ratioLimitHorizontal = 0.6f;
    
	/// <summary>
	/// As with the horizontal ratio, this is the fraction of the limited range beyond which input
	/// toward a limit is damped, mirrored at the other end. With 0.6, upward input is damped above
	/// 60% of the range and downward input below 40%.
	/// </summary>
	[SerializeField, Range(0, 1)]
    float ratioLimitVertical = 0.6f;

    /// <summary>
    /// how much the camera is allowed to move horizontally when it is near its limits
    /// </summary>
    [SerializeField]
    AnimationCurve horizontalMovement;
    
    /// <summary>
    /// how much the camera is allowed to move vertically when it is near its limits
    /// </summary>
    [SerializeField]
    AnimationCurve verticalMovement;
    
    /// <summary>
    /// If true, moving the mouse left/right rotates the twist bone instead of the player
    /// </summary>
    [SerializeField]
    bool useMouseXForTwistBone = false;

    /// <summary>
    /// While set and the rig is in its first state, LateUpdate turns the view toward this transform
    /// and MouseMovement ignores input.
    /// </summary>
    [SerializeField]
	Transform lookAtTarget;

    /// <summary>
    /// Toggles the state of the X value of the player gameobject and turns off the twistbone rotation
    /// It's useful when we wanna tweak the playeras transform manually, e.g. when lerping the rotation X.
    /// </summary>
    [HideInInspector]
    public bool overridePlayerRotationX = false;

    /// <summary>
    /// Calls to it are compiled only when UNITY_EDITOR is defined. It warns when limits leave
    /// -180..180 but does not change them.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    void ErrorCheck()
    {
        if (minimumX < -180.0f || maximumX > 180.0f)
        {
            Debug.LogWarning("Minimum/maximum X should be in range [-180, 180]", gameObject);
        }

        if (standingMinimumY < -180.0f || standingMaximumY > 180.0f)
        {
            Debug.LogWarning("Minimum/maximum Y should be in range [-180, 180]", gameObject);
        }

        if (crawlingMinimumY < -180.0f || crawlingMaximumY > 180.0f)
        {
            Debug.LogWarning("Minimum/maximum Y should be in range [-180, 180]", gameObject);
        }
    }
    
    /// <summary>
    /// Captures the limits before any runtime change and subscribes to rig changes on the
    /// CameraRigReferences singleton.
    /// </summary>
    void Awake()
    {
        originalStandingMinimumY = standingMinimumY;
        originalStandingMaximumY = standingMaximumY;
        originalMinimumX = minimumX;
        originalMaximumX = maximumX;
        Singleton<CameraRigReferences>.Instance.OnRigChanged += RigChanged;
    }

    /// <summary>
    /// Re-fetches the effect components from the current main camera; the originals captured in
    /// OnEnable are kept.
    /// </summary>
    void RigChanged(CameraRigReferences.RigState state)
    {
        Camera camera = AssetManager.MainCamera;
        scaryFx = camera.GetComponent<ScaryFXDistortAndOverlay>();
        desaturate = camera.GetComponent<Desaturate>();
        noise = camera.GetComponent<NoiseEffect>();
        dof = camera.GetComponent<DepthOfFieldScatter>();
        fog = camera.GetComponent<Fog>();
    }

    /// <summary>
    /// Resolves the player, motor, animation and effect references that every per-frame and effect
    /// method uses.
    /// </summary>
    void OnEnable()
    {
        Camera camera = AssetManager.MainCamera;

        playerPrefab = AssetManager.Player;
        twistBone = transform;

        // The twist bone's world yaw seeds rotationX.
        rotationX = twistBone.eulerAngles.y;

        motor = playerPrefab.GetComponent<CharacterMotor>();

        cameraFadeTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        cameraFadeTexture.name = "CameraBehaviour fade";
        
        // Mixed only into CameraCatParent on layer 245 and clamped at its end. It is started once
        // here so that LateUpdate can switch it on and off through weight alone.
        noHeadShakeAnim = AssetManager.Player.GetComponent<Animation>()["Kid_RemoveHands"];
        noHeadShakeAnim.AddMixingTransform(GameObjectUtils.FindChild(playerPrefab, "CameraCatParent").transform);
        noHeadShakeAnim.layer = 245;
        noHeadShakeAnim.wrapMode = WrapMode.ClampForever;
        noHeadShakeAnim.GhettoPlay();

        scaryFx = camera.GetComponent<ScaryFXDistortAndOverlay>();
        desaturate = camera.GetComponent<Desaturate>();
        noise = camera.GetComponent<NoiseEffect>();
        // Originals captured here are what DisableScaryFx and ResetDoF return to.
        originalNoise = noise.grainIntensity;
        dof = camera.GetComponent<DepthOfFieldScatter>();
        originalDofStart = dof.startDistance;
        originalDofEnd = dof.endDistance;
        fog = camera.GetComponent<Fog>();

        if(CameraFadeOnStart)
        {
            FadeCameraFrom(Color.black, 3, 0, 1);
        }
        
    }
    
    /// <summary>
    /// Order matters. Limits are chosen first, then input moves the transforms, shake is added on
    /// top, and a look-at target overrides orientation last.
    /// </summary>
    void LateUpdate()
    {       
        noHeadShakeAnim.weight = enableCameraShake ? 0 : 1;

        currentMinimumY = isStanding ? standingMinimumY : crawlingMinimumY;
        currentMaximumY = isStanding ? standingMaximumY : crawlingMaximumY;

        // An axis takes input only while no lock bit is set for it.
        bool independantCameraMovement = canControlCameraHorizontal.NoneSet();
        bool independantVerticalCameraMovement = canControlCameraVertical.NoneSet();

        MouseMovement(independantCameraMovement, independantVerticalCameraMovement);
  
        // Shake
        if(shakeCamera)
        {
            shakeTime += Time.deltaTime;
            if(shakeTime >= totalShakeTime)
            {
                // Ending restores the camera position and clears the shaken yaw and roll, leaving
                // pitch, which MouseMovement owns.
                totalShakeTime = 0;
                shakeTime = 0;
                shakeCamera = false;
                transform.localPosition = Vector3.zero;

                Vector3 euler = transform.localEulerAngles;
                euler.y = 0;
                euler.z = 0;
                transform.localEulerAngles = euler;
            }
            else
            {
                // Progression is the elapsed fraction of the duration; for example, 0.5 s into a 2
                // s shake gives 0.25, which is evaluated on the rolloff curve. With no curve, the
                // amplitude stays full.
                float shakeProgression = MathUtils.ConvertRange(0, totalShakeTime, 0, 1, shakeTime);
                float mod = rollof == null ? 1 : rollof.Evaluate(shakeProgression);
                Vector3 euler = transform.localEulerAngles;
                // The pitch jitter is added to the current angle, while the yaw jitter is set
                // absolutely from 0 each frame.
                euler.x += Random.Range(-shakeAmount, shakeAmount) * mod;
                euler.y = Random.Range(-shakeAmount, shakeAmount) * mod;
                transform.localEulerAngles = euler;
            }
        }

        // Look at
        if(LookAtTarget2 != null && Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.First)
        {
            // A NaN direction would corrupt the rotation, so the look-at is abandoned for this
            // frame.
            if(Vector3Extension.ContainsNaN(LookAtTarget2.position - twistBone.position))
            {
                Debug.LogError( "Camera Look At is nan (1) : " + LookAtTarget2.position + " : " + twistBone.position ); 
                return;
            }

            Quaternion l = Quaternion.LookRotation((LookAtTarget2.position - twistBone.position).normalized, Vector3.up);
            // The twist bone keeps only the pitch of the slerped rotation; the yaw goes to the
            // player below.
            Quaternion rotation = Quaternion.Slerp(twistBone.localRotation, l, lookAtTargetSpeed * TimeUtility.DeltaTimeRatio);            
            Vector3 eulerAngles = rotation.eulerAngles.Mul(new Vector3(1, 0, 0));
            twistBone.localEulerAngles = eulerAngles;

            if(Vector3Extension.ContainsNaN(LookAtTarget2.position - playerPrefab.transform.position))
            {
                Debug.LogError( "Camera Look At is nan: (2) " + LookAtTarget2.position + " : " + playerPrefab.transform.position ); 
                return;
            }
            Quaternion l2 = Quaternion.LookRotation((LookAtTarget2.position - playerPrefab.transform.position).normalized, Vector3.up);
            Quaternion rotation2 = Quaternion.Slerp(playerPrefab.transform.rotation, l2, lookAtTargetSpeed * TimeUtility.DeltaTimeRatio);
            // The player takes the yaw, and takes the pitch only when overridePlayerRotationX is
            // set.
            Vector3 eulerAngles2 = rotation2.eulerAngles.Mul(new Vector3(overridePlayerRotationX ? 1 : 0, 1, 0));

            if(Vector3Extension.ContainsNaN(eulerAngles2))
            {
                Debug.LogError( "Camera Look At is nan: (3) " + eulerAngles2 ); 
                return;
            }
            
            playerPrefab.transform.eulerAngles = eulerAngles2;
        }
    }

    /// <summary>
    /// Shake the camera on the angular axis. This is best used for gameplay and FX effects.
    /// </summary>
    public void CameraShakeAngular(float maxAngleSpread, float duration, float delay = 0f, AnimationCurve rolloff = null)
    {
        // The values are stored at once, but shaking starts only after the delay, through
        // DelayedCameraShake.
        if (!CameraShakeEnabled || !enableCameraShake)
        {
            return;
        }

        shakeAmount = maxAngleSpread;
        totalShakeTime = duration;
        rollof = rolloff;

        StartCoroutine(DelayedCameraShake(delay));
    }

    /// <summary>
    /// Shake the camera on the angular axis. This is best used for gameplay and FX effects.
    /// </summary>
    public void CameraShakeAngular(CameraShake.CameraShakeData shake)
    {
        if (!CameraShakeEnabled || !enableCameraShake) 
        {
            return;
        }
        
        shakeAmount = shake.amount;
        totalShakeTime = shake.duration;
        rollof = shake.rollof;
        
        StartCoroutine(DelayedCameraShake(shake.delay));
    }

    IEnumerator DelayedCameraShake(float delay)
    {
        yield return new WaitForSeconds(delay);
        shakeCamera = true;
    }

    /// <summary>
    /// Makes the camera look at a certain target, that will be in focus regardless of where it is.
    /// </summary>
    public void LookAtTarget(Transform target, float time, float speed = 0.1f)
    {
        // The target is set through the property, and the timer clears it after time seconds
        // unless another call has replaced it. Example: calls at 0 s for 5 s and at 2 s for 5 s
        // keep the target until 7 s, because the first timer's ID no longer matches.
        LookAtTarget2 = target;
        currentTimedRemoveID = (timedRemoveIDGenerator += 1);
        StartCoroutine(TimedRemoveLookAtTarget(time, currentTimedRemoveID));
        lookAtTargetSpeed = speed;
    }

    IEnumerator TimedRemoveLookAtTarget(float time, int ID)
    {
        yield return new WaitForSeconds(time);

        if (ID == currentTimedRemoveID)
        {
            LookAtTarget2 = null;
        }
    }

    /// <summary>
    /// Fades the camera in from a color identical to the parameter
    /// </summary>
    public void FadeCameraFrom(Color color, float time, float delay, float transparency = 1)
    {
        // The shared texture takes the colour and becomes iTween's overlay; amount is the opacity
        // faded from.
        cameraFadeTexture.SetPixel(0, 0, color);
        cameraFadeTexture.Apply();
        iTween.CameraFadeAdd(cameraFadeTexture);
        iTween.CameraFadeFrom(iTween.Hash("amount", transparency, "time", time, "delay", delay));
    }

    /// <summary>
    /// Fades the camera in to a color identical to the parameter
    /// </summary>
    public void FadeCameraTo(Color color, float time, float delay, float transparency = 1.0f, iTween.EaseType easeType = iTween.EaseType.easeInOutQuad)
    {
        // Same overlay setup as FadeCameraFrom, but fades toward amount with the given ease.
        cameraFadeTexture.SetPixel(0, 0, color);
        cameraFadeTexture.Apply();
        iTween.CameraFadeAdd(cameraFadeTexture);
        iTween.CameraFadeTo(iTween.Hash("amount", transparency, "time", time, "delay", delay, "easetype", easeType));
    }

    public void FadeCameraTemporarily(float fadeTime, float fadedDuration)
    {
        // Fades to opaque black, then a callback scheduled at call time fades the overlay to
        // amount 0. Because fadedDuration is counted from the call, it includes fadeTime.
        FadeCameraTo(Color.black, fadeTime, 0, 1, iTween.EaseType.easeInOutQuad);
        DelayedExecution.AddDelayedCallback(fadedDuration, () =>
        {
            FadeCameraTo(Color.black, fadeTime, 0, 0, iTween.EaseType.easeInOutQuad);
        }
        , false, DelayedExecution.Mode.Normal);
    }

    /// <summary>
    /// Camera post processing/distort effect
    /// </summary>
    public void ScaryFx(float transitionTime, ScaryFXDistortAndOverlay.DistortionType distortionType, bool additionalFx = false, float desaturationValue = 0, float noiseIntensity = 0)
    {
        if (!CameraScaryFXEnabled)
        {
            return;
        }

        // The distortion is always applied; desaturation, noise and vibration follow only when
        // additionalFx is set.
        scaryFx.SetDistortionType(transitionTime, distortionType);

        if (!additionalFx) { return; }
        desaturate.SetDesaturation(transitionTime, desaturationValue);
        // Noise input is scaled down, so 10 becomes 0.4.
        noiseIntensity *= 0.04f;
        noise.SetNoise(transitionTime, noiseIntensity);

        // BlackPulse gives 0.5 and BlackGlimmer 0.2; every other type keeps 1.
        float vibration = 1.0f;
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.GreenGlimmer ) { vibration = 1.0f; }
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.BlackPulse ) { vibration = 0.5f; }
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.RedGlimmer ) { vibration = 1.0f; }
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.BlackGlimmer ) { vibration = 0.2f; }

        GamepadVibration.SetVibration(vibration);
    }

    /// <summary>
    /// Same steps as the overload above, with transitionTime moved after distortionType and
    /// defaulting to 1.
    /// </summary>
    public void ScaryFx(ScaryFXDistortAndOverlay.DistortionType distortionType, float transitionTime = 1, bool additionalFx = false, 
                        float desaturationValue = 0, float noiseIntensity = 0)
    {
        if( CameraScaryFXEnabled == false ) { return; }

        scaryFx.SetDistortionType(transitionTime, distortionType);

        if( additionalFx == false ) { return; }

        desaturate.SetDesaturation(transitionTime, desaturationValue);
        noiseIntensity *= 0.04f;
        noise.SetNoise(transitionTime, noiseIntensity);

        float vibration = 1.0f;
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.GreenGlimmer ) { vibration = 1.0f; }
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.BlackPulse ) { vibration = 0.5f; }
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.RedGlimmer ) { vibration = 1.0f; }
        if( distortionType == ScaryFXDistortAndOverlay.DistortionType.BlackGlimmer ) { vibration = 0.2f; }

        GamepadVibration.SetVibration(vibration);
    }

    /// <summary>
    /// Disables the camera's post processing/distort effect
    /// </summary>
    public void DisableScaryFx(float transitionTime = 0)
    {
        // The transition is kept between 0.025 and 100 seconds, so the default of 0 becomes 0.025.
        transitionTime = Mathf.Clamp(transitionTime, 0.025f, 100.0f);
        scaryFx.SetDistortionType(transitionTime, ScaryFXDistortAndOverlay.DistortionType.None);
        desaturate.SetDesaturation(transitionTime, 0);
        // Noise returns to the grain intensity captured in OnEnable rather than to zero.
        noise.SetNoise(transitionTime, originalNoise);

        GamepadVibration.StopVibration();
    }

    public void Desaturation(float transitionTime, float toValue)
    {
        desaturate.SetDesaturation(transitionTime, toValue);
    }

    public void Noise(float transitionTime, float toValue)
    {
        noise.SetNoise(transitionTime, toValue);
    }

    public void DoF(float transitionTime, float toValueDofStart, float toValueDofEnd)
    {
        dof.SetDoF(transitionTime, toValueDofStart, toValueDofEnd);
    }

    public void ResetDoF(float transitionTime = 0)
    {
        // Restores the start and end distances read from the camera in OnEnable.
        dof.SetDoF(transitionTime, originalDofStart, originalDofEnd);
    }

    public void DoFMaxBlur(float size)
    {
        dof.maxBlurSize = size;
    }

    public void ResetDoFMaxBlur()
    {
        dof.maxBlurSize = originalDofBlur;
    }

    public void SetFog(bool fogEnabled = true)
    {
        // Fetches the Fog component lazily when no reference is held.
        if (fog == null) { fog = AssetManager.MainCamera.GetComponent<Fog>(); }
        fog.enabled = fogEnabled;
    }

    [System.Flags]
    public enum RotationAxes
    {
        MouseX = 1,
        MouseY = 2,
        MouseXAndY = 3
    }

    /// <summary>
    /// Turns this frame's input into yaw and pitch. The flags are false when a lock bit is set for
    /// that axis.
    /// </summary>
    void MouseMovement(bool horizontalEnabled, bool verticalEnabled)
    {
        // During a first-rig-state look-at, input is ignored entirely.
        if( LookAtTarget2 && Singleton<CameraRigReferences>.Instance.State == CameraRigReferences.RigState.First )
        {
            lookedAtLastFrame = true;
            return;
        }
        else if( lookedAtLastFrame )
        {
            lookedAtLastFrame = false;
            SetRotationY(-twistBone.localEulerAngles.x);
        }

        Vector2 mouseDelta;
        if (Settings.UseMouseSmoothing)
        {
            // Smoothing uses the averaged delta instead of the latest one; both are scaled by the
            // exponential sensitivity and the speed modifier.
            mouseDelta = InputHandler.AverageMouseDelta * Settings.MouseSensitivityExponential * mouseSpeedModifier;
        }
        else
        {
            mouseDelta = InputHandler.CurrentMouseDelta * Settings.MouseSensitivityExponential * mouseSpeedModifier;
        }

        if (useDeltaTimeForMouseInput)
        {
            mouseDelta *= (Time.deltaTime * 60);
        }

        // Joystick input replaces the mouse delta outright, scaled by 2 and by DeltaTimeRatio
        // instead of by the deltaTime option above.
        if (Settings.UseJoystick)
        {
            if (Settings.UseMouseSmoothing)
            {
                mouseDelta = InputHandler.AverageLookJoystick * Settings.MouseSensitivity * mouseSpeedModifier * 2;
            }
            else
            {
                mouseDelta = InputHandler.CurrentLookJoystick * Settings.MouseSensitivity * mouseSpeedModifier * 2;
            }

            mouseDelta *= TimeUtility.DeltaTimeRatio;
        }

        // Locked axes are zeroed before the soft limit and the rotation steps.
        if (!horizontalEnabled)
        {
            mouseDelta.x = 0;
        }

        if(!verticalEnabled)
        {
            mouseDelta.y = 0;
        }

        if (Settings.InvertMouseY)
        {
            mouseDelta.y *= -1;
        }

        // used to soft-lock the user on the camera ratio edges
        LimitCameraMovementTowardsLimitEdge(ref mouseDelta);

        if ((mouseRotationAxes & RotationAxes.MouseX) != 0 && horizontalEnabled)
        {
            // Yaw goes to the twist bone or to the player, depending on useMouseXForTwistBone.
            Transform rotateTransform = useMouseXForTwistBone ? twistBone : playerPrefab.transform;

            //Always sync with the player's rotation when using the TwistBone for horizontal rotation
            //Unless we're lerping and using this method the whole time, which will result in the rotationY value not being updated and causing
            //a snap back to the old value in the middle of the lerp
            if( useMouseXForTwistBone == false )
            {
                rotationX = playerPrefab.transform.eulerAngles.y;
            }

            float horizontalRatio = Singleton<CrosshairRenderer>.Instance.HorizontalRatio;

            // Outside the first rig state, yaw input applies only when the crosshair sits at the
            // edge it is moving toward: ratio 1 moving right, or ratio 0 moving left.
            if( Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.First )
            {

                if( ( mouseDelta.x > 0 && horizontalRatio == 1 ) ||   //Prevents a horizonal drift when moving left or right while being on the edge
                    ( mouseDelta.x < 0 && horizontalRatio == 0 ) )   
                {
                    rotationX += GetHorizontalRotation (mouseDelta.x);
                } 
            }
            else
            {
                rotationX += GetHorizontalRotation (mouseDelta.x);    
            }

            //EXTRA: To prevent the player from drifting when going up slopes we need to adjust the mouse X rotation
            //so the player will stick to the ground
            //Apply the angular velocity from ground, start Extra compensation stuff
            if( motor.IsStableGrounded == true )
            {
                Vector3 angularVelocity = motor.GroundAngularVelocity;
                
                if( angularVelocity.y != 0 && autoEXTRA == true )
                {
                    // Converts ground angular velocity in radians per second into degrees per
                    // fixed step; a fixedDeltaTime of 0.02 gives about 1.146. The value stays in
                    // EXTRA afterwards.
                    EXTRA = Mathf.Rad2Deg * Time.fixedDeltaTime;
                }
                if( useEXTRA == false )
                {
                    // Overrides any automatic value, so the angular velocity is added unconverted.
                    EXTRA = 1f;
                }
                
                // The adjustment is rescaled from physics steps to this frame and added to yaw.
                float gravityAdjust = angularVelocity.y * EXTRA * TimeUtility.DeltaTimeRatioToPhysicsTimeStep;
                
                rotationX += gravityAdjust;
            }
            //End Extra compensation stuff





            rotationX = Obvaria.MathUtils.ClampDegrees180( rotationX );
            // After being brought into the -180..180 range, yaw is clamped to the current limits.
            rotationX = Mathf.Clamp(rotationX, minimumX, maximumX);

            // A NaN yaw sets the transform's yaw to 0 instead of writing NaN.
            if( !float.IsNaN( rotationX ) )
            {
                rotateTransform.localEulerAngles = new Vector3(rotateTransform.localEulerAngles.x, rotationX, 0);
            }
            else
            {
                rotateTransform.localEulerAngles = new Vector3( rotateTransform.localEulerAngles.x, 0, 0 );
            }
            
        }
        
        if ((mouseRotationAxes & RotationAxes.MouseY) != 0 && verticalEnabled)
        {
            float verticalRatio = Singleton<CrosshairRenderer>.Instance.VerticalRatio;

            // Same edge rule as yaw, using the crosshair's vertical ratio.
            if( Singleton<CameraRigReferences>.Instance.State != CameraRigReferences.RigState.First )
            {
                if( ( mouseDelta.y > 0 && verticalRatio == 1 ) || 
                    ( mouseDelta.y < 0 && verticalRatio == 0 ) )
                {
                    rotationY += GetVerticalRotation (mouseDelta.y);
                }
            }
            else
            {
                rotationY += GetVerticalRotation (mouseDelta.y);
            }

            // Clamped to the standing or crawling range chosen this frame, then written as
            // negative pitch.
            rotationY = Mathf.Clamp (rotationY, currentMinimumY, currentMaximumY);

            twistBone.localEulerAngles = new Vector3(-rotationY, twistBone.localEulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Input heading toward a narrowed limit past the ratio threshold is scaled by the curve.
    /// Example: with limits -60..60 and rotationX 30 the ratio is 0.75; with a threshold of 0.6 and
    /// a positive delta, the curve is evaluated at (0.75 - 0.6) / 0.4 = 0.375.
    /// </summary>
    void LimitCameraMovementTowardsLimitEdge(ref Vector2 mouseDelta)
    {
        if(minimumX != originalMinimumX && maximumX != originalMaximumX)
        {
            float ratioXTotal = MathUtils.ConvertRange(minimumX, maximumX, 0, 1, rotationX);
            if(ratioXTotal > ratioLimitHorizontal && mouseDelta.x > 0)
            {
                //transformed ratio limit
                float ratioToMinimumHorizontal = MathUtils.ConvertRange(ratioLimitHorizontal, 1, 0, 1, ratioXTotal);
                
                //calculate new value
                mouseDelta.x *= horizontalMovement.Evaluate(ratioToMinimumHorizontal);
            }
            // Mirror case toward the minimum: the curve input runs from 0 at 1 - ratio up to 1 at
            // the minimum.
            if(ratioXTotal < 1 - ratioLimitHorizontal && mouseDelta.x < 0)
            {
                //transformed ratio limit
                float ratioToMinimumHorizontal = MathUtils.ConvertRange(1 - ratioLimitHorizontal, 0, 0, 1, ratioXTotal);
                
                //calculate new value
                mouseDelta.x *= horizontalMovement.Evaluate(ratioToMinimumHorizontal);
            }
        }

        // The gate checks the standing limits, while the ratio uses the crawling range when
        // crawling.
        if(standingMinimumY != originalStandingMinimumY && standingMaximumY != originalStandingMaximumY)
        {
            float ratioYTotal = (isStanding)
            ?   MathUtils.ConvertRange(standingMinimumY, standingMaximumY, 0, 1, rotationY)
            :   MathUtils.ConvertRange(crawlingMinimumY, crawlingMaximumY, 0, 1, rotationY);
        
            if(ratioYTotal > ratioLimitVertical && mouseDelta.y > 0)
            {
                //transformed ratio limit
                float ratioToMinimumVertical = MathUtils.ConvertRange(ratioLimitVertical, 1, 0, 1, ratioYTotal);
                
                //calculate new value
                mouseDelta.y *= verticalMovement.Evaluate(ratioToMinimumVertical);
            }
            if(ratioYTotal < 1 - ratioLimitVertical && mouseDelta.y < 0)
            {
                //transformed ratio limit
                float ratioToMinimumVertical = MathUtils.ConvertRange(1 - ratioLimitVertical, 0, 0, 1, ratioYTotal);
                
                //calculate new value
                mouseDelta.y *= verticalMovement.Evaluate(ratioToMinimumVertical);
            }
        }
    }

    float GetHorizontalRotation(float mouseXDelta)
    {
    	// A blocked direction yields no rotation.
    	if( ( mouseXDelta < 0f && canTurnLeft == false ) ||
    		( mouseXDelta > 0f && canTurnRight == false ) ) {
    		return 0;
    	}

        // Caps the input at the per-second speed for this frame, in both directions.
        float maxRotation = maxHorizontalRotationDegreesPerSecond * Time.deltaTime;
        float rotation = Mathf.Clamp(mouseXDelta, -maxRotation, maxRotation);

        return rotation;
    }

    float GetVerticalRotation(float mouseYDelta)
    {
        float maxRotation = maxVerticalRotationDegreesPerSecond * Time.deltaTime;
        float rotation = Mathf.Clamp(mouseYDelta, -maxRotation, maxRotation);

        return rotation;
    }

    /// <summary>
    /// Moves the yaw limits and standing pitch limits linearly to the targets over time, then sets
    /// them exactly. Crawling limits stay unchanged, and overlapping calls each keep writing until
    /// they finish.
    /// </summary>
    public void SetAngleLimitsOverTime(float time, float minX = -180, float maxX = 180, float minY = -80, float maxY = 80)
    {
        StartCoroutine( ApplyAngleLimits(time, minX, maxX, minY, maxY) );
    }

    IEnumerator ApplyAngleLimits(float time, float minX = -180, float maxX = 180, float minY = -80, float maxY = 80)
    {
        float currentTime = 0;
        float origMinX = minimumX;
        float origMaxX = maximumX;

        float origMinY = standingMinimumY;
        float origMaxY = standingMaximumY;

        while( currentTime < time )
        {
            minimumX = Mathf.Lerp( origMinX, minX, currentTime / time );
            maximumX = Mathf.Lerp( origMaxX, maxX, currentTime / time );

            standingMinimumY = Mathf.Lerp( origMinY, minY, currentTime / time );
            standingMaximumY = Mathf.Lerp( origMaxY, maxY, currentTime / time );

            currentTime += Time.deltaTime;
            yield return null;
        }

        minimumX = minX;
        maximumX = maxX;

        standingMinimumY = minY;
        standingMaximumY = maxY;
    }

    /// <summary>
    /// Applies the limits at once; narrowing both ends of an axis also enables the soft-limit
    /// damping.
    /// </summary>
    public void SetAngleLimits(float minX = -180, float maxX = 180, float minY = -80, float maxY = 80)
    {
        minimumX = minX;
        maximumX = maxX;

        standingMinimumY = minY;
        standingMaximumY = maxY;
    }

    /// <summary>
    /// Restores the Awake yaw limits, which also turns yaw damping off.
    /// </summary>
    public void ResetHorizontalLimits()
    {
        minimumX = originalMinimumX;
        maximumX = originalMaximumX;
    }

    /// <summary>
    /// Restores the Awake standing pitch limits, which also turns pitch damping off.
    /// </summary>
    public void ResetVerticalLimits()
    {
        standingMinimumY = originalStandingMinimumY;
        standingMaximumY = originalStandingMaximumY;
    }

    /// <summary>
    /// Brought into the -180..180 range; pitch is clamped to the limits on the next vertical input.
    /// </summary>
    public void SetRotationY(float rotY)
    {
        float rot = Obvaria.MathUtils.ClampDegrees180( rotY );
        rotationY = rot;
    }

    /// <summary>
    /// Brought into the -180..180 range. While the player carries yaw, horizontal input re-reads
    /// rotationX from the player and replaces this value.
    /// </summary>
    public void SetRotationX(float rotX)
    {
        float rot = Obvaria.MathUtils.ClampDegrees180( rotX );
        rotationX = rot;
    }

    public float GetRotationY()
    {
        return rotationY;
    }

    /// <summary>
    /// Selects the pitch range LateUpdate uses from the next frame.
    /// </summary>
    public void SetStanding()
    {
        isStanding = true;
    }

    public void SetCrawling()
    {
        isStanding = false;
    }

    public void SetMouseSpeedModifier(float mouseSpeedModifier)
    {
        this.mouseSpeedModifier = mouseSpeedModifier;
    }
}
