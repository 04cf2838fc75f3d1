/*
 * Links an Animator to an AgentLocomotion in both directions. Each Update turns the agent's
 * desired velocity into Speed, AngularSpeed and Direction animator parameters. OnAnimatorMove
 * feeds root motion back as agent velocity, or sets the position directly while climbing.
 * Coroutines run scripted sequences: integer custom states that reset once a named state is
 * entered, playing and awaiting a named animation, on-the-spot turns matched with MatchTarget,
 * following the player by re-pathing every second, and a kill sequence that pulls the player onto
 * an attach point. Activate fetches the component references lazily wherever they are needed.
 */
using System;
using System.Collections;
using Obvaria;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

[AddComponentMenu("Obvaria/AI/Utils/Agent Mecanim")]
[RequireComponent (typeof(Animator))]
[RequireComponent (typeof(NavMeshAgent))]
[RequireComponent (typeof(AgentLocomotion))]
public class AgentMecanim : MonoBehaviour
{
    /// <summary>
    /// Filled in by Activate from the same GameObject if unset.
    /// </summary>
    [HideInInspector]
    public Animator		    animator;
    public AgentLocomotion  locomotion;

    /// <summary>
    /// Parameter hashes assigned in Start.
    /// </summary>
    private int	speedId				= 0;
    private int	angularSpeedId		= 0;
    private int	directionId			= 0;
    public	bool isClimbing         = false;

	public float 	animationSpeed    	= 1.0f;
	public float	speedDampTime		= 0.3f;
	public float	anguarSpeedDampTime = 0.8f;
	public float	directionResponseTime = 1.0f;
    /// <summary>
    /// When true, UpdateMovement leaves the animator parameters alone, so derived classes can drive
    /// them.
    /// </summary>
    protected bool	overrideMovementUpdate = false;
    /// <summary>
    /// The target state CoroutineReset waits for before clearing CustomID. The second
    /// SetCustomState overload sets these.
    /// </summary>
    public string   stateMachineName = string.Empty;
    public string   stateName = string.Empty;
    private bool    useIK = false;
    private bool    playingAnim = false;

    public bool followingPlayer = false;

    private float leftFootWeightPosition = 1.0f;
    private float leftFootWeightRotation = 1.0f;
    private float rightFootWeightPosition = 1.0f;
    private float rightFootWeightRotation = 1.0f;

    protected void OnEnable()
    {
        // Activate only looks up references that are still null, so calling it repeatedly is
        // harmless.
        Activate();
    }

    // Use this for initialization
    protected void Start ()
    {            
        Activate();

        speedId 		= Animator.StringToHash("Speed");
        angularSpeedId 	= Animator.StringToHash("AngularSpeed");
        directionId 	= Animator.StringToHash("Direction");
    }
	
	// Update is called once per frame
    protected void Update ()
    {
        UpdateMovement();
        UpdateIK();
	}

    private void SetLowFPS(int targetFrameRate)
    {
        // vSyncCount is set to 0 because Application.targetFrameRate is ignored while vsync is on.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = targetFrameRate;
    }

    protected void SetBool(string parameter, bool value)
    {
        animator.SetBool(parameter, value);
    }
    
    protected void SetLayerWeight(int layer, float weight)
    {
        animator.SetLayerWeight (layer, weight);
    }
    
    public void ResetCustomState()
    {
        animator.SetInteger("CustomID", 0);
    }

    /// <summary>
    /// Raises Break and lowers it again once a transition starts, so it works like a one-shot
    /// trigger.
    /// </summary>
    public void BreakOutOfCurrentState()
    {
        animator.SetBool("Break", true);
        StartCoroutine(CoroutineBreak());
    }

    protected void SetCustomState<TEnum>(TEnum state, float resetAfterSeconds = 0.0f)
        where TEnum : struct, IConvertible, IFormattable
    {
        if (!typeof(TEnum).IsEnum)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        // Unboxing through object needs an enum whose underlying type is int. Other underlying
        // types throw InvalidCastException.
        this.animator.SetInteger("CustomID", (int) (object) state);
        // The reset waits on whatever stateMachineName and stateName currently hold.
        StartCoroutine(CoroutineReset(resetAfterSeconds));
    }

    protected void SetCustomState<TEnum>(string stateMachineName, string stateName, TEnum state, float resetAfterSeconds = 0.0f)
        where TEnum : struct, IConvertible, IFormattable
    {
        if (!typeof(TEnum).IsEnum)
        {
            throw new ArgumentException("T must be an enumerated type");
        }

        this.stateMachineName = stateMachineName;
        this.stateName = stateName;
        this.animator.SetInteger("CustomID", (int) (object) state);
        StartCoroutine(CoroutineReset(resetAfterSeconds));
    }

    void OnAnimatorMove ()
    {
	    Activate();

        // While climbing, root motion moves the transform directly. Otherwise it becomes agent
        // velocity: for example, a deltaPosition of 0.05 over a 0.02 s frame gives 2.5 units/s.
        if (isClimbing)
        {
            transform.position = animator.rootPosition;
        }
        else
        {
            locomotion.Velocity = animator.deltaPosition / Time.deltaTime;
        }

		transform.rotation	= animator.rootRotation;
    }

    void OnAnimatorIK(int layerIndex)
    {
        // When useIK is set, each foot gets its stored position and rotation weights.
        if (!animator || !useIK)
        {
            return;
        }

        animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, leftFootWeightPosition);
        animator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, leftFootWeightRotation);
        animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, rightFootWeightPosition);
        animator.SetIKRotationWeight(AvatarIKGoal.RightFoot, rightFootWeightRotation);
    }

    private void UpdateIK()
    {
    }

    private void UpdateMovement()
    {
        if (animator == null || locomotion == null || !locomotion.enabled || overrideMovementUpdate)
        {
            return;
        }

        // At the destination, speed and direction are driven to zero.
        if (locomotion.AgentDone())
        {
            Move(0.0f, 0.0f);
            return;
        }

        // Desired velocity is taken into local space and turned into a heading in degrees. For
        // example, local (1, 0, 1) gives Atan2(1, 1) = 45° with a speed of about 1.414.
        float velocity			            = locomotion.DesiredVelocity.magnitude;
        Vector3 localDesiredVelocity    	= Quaternion.Inverse(transform.rotation) * locomotion.DesiredVelocity;
        float angle                     	= Mathf.Atan2(localDesiredVelocity.x, localDesiredVelocity.z)  * 180.0f / 3.14159f;
        Move(velocity, angle);
    }

    /// <summary>
    /// Works like UpdateMovement but always passes speed 0, so only the heading changes. It also
    /// ignores overrideMovementUpdate.
    /// </summary>
    protected void UpdateRotation(float rotationSpeed, float angle)
    {
        if (animator == null || locomotion == null || !locomotion.enabled)
        {
            return;
        }

        if (locomotion.AgentDone())
        {
            Move(0.0f, 0.0f);
            return;
        }

        Vector3 localDesiredVelocity    	= Quaternion.Inverse(transform.rotation) * locomotion.DesiredVelocity;
        float desiredAngle              	= Mathf.Atan2(localDesiredVelocity.x, localDesiredVelocity.z) * 180.0f / 3.14159f;
        Move(0.0f, desiredAngle);
    }

    protected void Move(float velocity, float direction)
    {
    	animator.speed	= animationSpeed;
        AnimatorStateInfo currentBaseState	    = animator.GetCurrentAnimatorStateInfo(0);	// set our currentState variable to the current state of the Base Layer 
        bool inTransition				        = animator.IsInTransition(0);
        bool idleState						    = currentBaseState.IsName("Base Layer.Idle");
        bool inPlaceState					    = currentBaseState.IsName("Movement.TurnOnSpot");
        bool moveState 						    = currentBaseState.IsName("Movement.WalkRun");
        bool startState						    = false;
        // Speed is not damped in Idle, so movement starts at once. AngularSpeed is damped only in
        // WalkRun or during a transition.
        float dampTime						    = idleState ? 0.0f : speedDampTime;
        float angularDampTime			        = (moveState || inTransition) ? anguarSpeedDampTime : 0.0f;
        float inPlaceDampTime 				    = (inPlaceState || inTransition) ? 1000000 : 0;
        // AngularSpeed gets the angle divided by directionResponseTime: 45° gives 45 at 1.0 and 90
        // at 0.5.
        float scaledDirectionResponseTime	    = direction / directionResponseTime;

        animator.SetFloat(speedId, velocity, dampTime, Time.deltaTime);
        animator.SetFloat(angularSpeedId, scaledDirectionResponseTime, angularDampTime, Time.deltaTime);
        animator.SetFloat(directionId, direction, inPlaceDampTime, Time.deltaTime);

        // With startState false, Direction is also written undamped as the raw angle.
        if (!startState)
        {
            animator.SetFloat(directionId, direction);
        }
    }

    private void Activate ()
    {
        ActivateAnimator();
        ActivateAgentComponents();
    }

    private void ActivateAgentComponents()
    {
        if (locomotion != null)
        {
            return;
        }

        locomotion = gameObject.GetComponent<AgentLocomotion>();
    }

    private void ActivateAnimator ()
    {
        if (animator != null)
        {
            return;
        }

        animator = gameObject.GetComponent<Animator>();
    }

    /// <summary>
    /// Optional delay first, then a wait until the target state is entered, then CustomID goes back
    /// to 0.
    /// </summary>
    protected IEnumerator CoroutineReset(float time = 0.0f)
    {
        if (time > 0.0f)
        {
            yield return new WaitForSeconds(time);
        }
        yield return StartCoroutine(WaitForStateToEnter(stateMachineName, stateName));
        animator.SetInteger("CustomID", 0);
    }

    /// <summary>
    /// Polls once a frame until layer 0 starts a transition.
    /// </summary>
    private IEnumerator CoroutineBreak()
    {
        while (animator.IsInTransition(0) == false)
        {
            yield return null;
        }

        animator.SetBool("Break", false);
    }

    /// <summary>
    /// State names are hashed as "Machine.State". The first loop waits until the state is either
    /// next or current. The second waits while it is still only next, until it becomes current. It
    /// ends at once if the state is already current.
    /// </summary>
    public IEnumerator WaitForStateToEnter(string stateMachineName, string stateName)
    {
        int state = Animator.StringToHash(string.Format("{0}.{1}", stateMachineName, stateName));

        AnimatorStateInfo nextState = animator.GetNextAnimatorStateInfo(0);
        while (nextState.nameHash != state)
        {
            AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
            if (currentState.nameHash == state)
            {
                break;
            }
            nextState = animator.GetNextAnimatorStateInfo(0);
            yield return null;
        }

        while (nextState.nameHash == state)
        {
            AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
            if (currentState.nameHash == state)
            {
                break;
            }
            nextState = animator.GetNextAnimatorStateInfo(0);
            yield return null;
        }
    }

    /// <summary>
    /// playingAnim stays true until the named state has been entered, left, and one more frame has
    /// passed. KillPlayer polls this flag.
    /// </summary>
    public IEnumerator PlayAnimation(string name, float fadeDuration = 0.02f)
    {
        playingAnim = true;	

        animator.CrossFade(name, fadeDuration);

        if (Debug.isDebugBuild) Debug.Log("AgentMecanim: Playing animation " + name);	

        while (!animator.GetCurrentAnimatorStateInfo(0).IsName(name))
        {
            yield return null;
        }

        while (animator.GetCurrentAnimatorStateInfo(0).IsName(name))
        {
            yield return null;
        }

        yield return null;

        playingAnim = false;
    }

    public void SetSpeed(float speed)
    {
        // Looks up the NavMeshAgent on every call.
        GetComponent<NavMeshAgent>().speed = speed;
    }

    public void Disable()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Turns on the spot through the animator. The turn angle is the angle to the target, negated
    /// when the target lies to the left. For example, a target straight to the left gives dotLeft 1
    /// and a Direction of -90.
    /// </summary>
    public IEnumerator RotateTowardPos(Vector3 targetPos)
    {
        // Set speed to 0 to enable turn trigger 
		animator.SetFloat ("Speed", 0.0f);

        Quaternion targetRotation = Quaternion.identity;
        bool doTurn = false;

        // Rotate Actual object
        targetRotation = Quaternion.LookRotation(targetPos - transform.position);
        targetRotation.x = 0;
        targetRotation.z = 0;
               
        float degreesDifference = Quaternion.Angle(transform.rotation, Quaternion.LookRotation(targetPos - transform.position));

        Vector3 towardsKloss = (targetPos - transform.position).normalized;
        float dotLeft = Vector3.Dot(towardsKloss, -transform.right);
        float targetTurn = dotLeft > 0 ? -degreesDifference : degreesDifference;
        doTurn = true;

        // Do manual rotation
        animator.SetBool("ManualRotation", true);

        // Set values for rotation blend tree.
        animator.SetBool("Turn", doTurn);
        animator.SetFloat("Direction", targetTurn);
        
        // Turn stays raised until TurnOnSpot is entered, then it is lowered so the turn does not
        // retrigger.
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Movement.TurnOnSpot") == false)
        {
            yield return null;
        }
        
        animator.SetBool("Turn", false);
        
        while (animator.GetCurrentAnimatorStateInfo(0).IsName("Movement.TurnOnSpot"))
        {
            animator.SetFloat("Direction", targetTurn);

            if (animator.IsInTransition(0) == false)
            {
                // Outside transitions, MatchTarget pulls the root toward the target rotation only,
                // since the position weight is zero, from the current normalized time until 0.9.
                animator.MatchTarget(Vector3.one, targetRotation, AvatarTarget.Root, new MatchTargetWeightMask(Vector3.zero, 1.0f), animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.9f);
            }
            
            yield return null;
        }
        
        animator.SetFloat("Direction", 0.0f);
        animator.SetBool("ManualRotation", false);
        
        yield return null;
    }
    
    public void StartFollowPlayer()
    {
        StartCoroutine(FollowPlayer());
    }

    public void StopFollowPlayer()
    {
        // Clearing the flag ends the FollowPlayer loop. Speed goes back to 1, and the locomotion
        // path and override are cleared.
        followingPlayer = false;
        SetSpeed(1.0f);
        locomotion.Clear();
    }

    private IEnumerator FollowPlayer()
    {
        if (Debug.isDebugBuild) Debug.Log("Start Follows");	

        GameObject target = AssetManager.Player;
        this.followingPlayer = true;

        // Re-paths about once a second: toward its own position when within 0.9 units of the
        // player, so it stays put, and otherwise toward the player. Each pass starts a new SetPath
        // coroutine.
        while (followingPlayer)
        {
            if (Vector3.Distance(target.transform.position, transform.position) < 0.9f)
            {
                StartCoroutine(SetPath(this.gameObject));
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                StartCoroutine(SetPath(target));
                yield return new WaitForSeconds(1.0f);
            }
            yield return null;
        }
        yield return null;
    }

    public IEnumerator KillPlayer(GameObject attachPosition)
    {
        StopFollowPlayer();

        StartCoroutine(PlayAnimation("KillPlayer"));

        if (CrawlingController.IsCrawling)
        {
            AssetManager.Player.GetComponentInChildren<KidController>().Crawling.TryStopCrawling();    
        }

        AssetManager.Player.GetComponent<Rigidbody>().isKinematic = true;

        // A scene object looked up by name may be missing, which throws here. The exception is
        // only logged in debug builds.
        try
        {
            GameObject.Find("HydaLight").GetComponent<Light>().enabled = true;
        }
        catch (Exception)
        {
            if (Debug.isDebugBuild) Debug.Log("Can not find HydaLight");
        }

        // The camera limit is applied 0.8 s later.
        DelayedExecution.AddDelayedCallback(0.8f, () => CustomAnimation.LimitCameraMovement(0.0f, 0.01f, -30.0f, 30.0f));

        if (CrawlingController.IsCrawling)
        {
            AssetManager.Player.GetComponentInChildren<KidController>().Crawling.TryStopCrawling();
        }

        GameObject target = AssetManager.Player;
        float startTime = Time.time;
        // While the kill animation plays, the player is turned and moved toward a point 0.8 units
        // below the attach point along its up axis. timescaler is elapsed time × 3, so each Slerp
        // and Lerp step reaches its end after about a third of a second.
        while (playingAnim)
        {
            float timescaler = (Time.time - startTime) * 3.0f;
            Vector3 newRotationEuler = Quaternion.Slerp(target.transform.rotation,
                                                        attachPosition.transform.rotation, timescaler).eulerAngles;
            target.transform.eulerAngles = newRotationEuler;
            AssetManager.CameraBehaviour.SetRotationY(newRotationEuler.y);
            Vector3 pos = attachPosition.transform.position - attachPosition.transform.up*0.8f;
            target.transform.position = Vector3.Lerp(target.transform.position, pos, timescaler);
            yield return null;
        }
        yield return null;
    }

    public IEnumerator SetPos(Vector3 targetPos)
    {
        transform.position = targetPos;
        yield return null;
    }

    public IEnumerator MatchPos(Vector3 targetPos)
    {
        yield return new WaitForSeconds(1.0f);
    }

    public IEnumerator SetPath(params GameObject[] path)
    {
        if (Debug.isDebugBuild) Debug.Log("SetPath");
        AgentLocomotion locomotion = GetComponent<AgentLocomotion>();
        // Continue clears a pause first, so the new path is not held back by stop.
        locomotion.Continue();
        locomotion.SetPath(path);

        // Completes when the agent reports it is within stopping distance.
        while (locomotion.AgentDone() == false)
        {
            yield return null;
        }
    }

    public IEnumerator WaitForStateToExit(string stateMachineName, string stateName)
    {
        int state = Animator.StringToHash(string.Format("{0}.{1}", stateMachineName, stateName));
        
        yield return StartCoroutine(WaitForStateToEnter(stateMachineName, stateName));
        
        AnimatorStateInfo currentState = animator.GetCurrentAnimatorStateInfo(0);
        // Caps the wait at the clip length divided by animator speed. For example, a 2 s clip at
        // speed 0.5 gives 4 s. At speed 0 the cap is 0, so the loop ends on its first check.
        float clipExitTime = animator.speed > 0.0f ? (Time.time + (animator.GetCurrentAnimatorClipInfo(0)[0].clip.length / animator.speed)) : 0.0f;
        while (currentState.nameHash == state)
        {
            if (Time.time > clipExitTime)
            {
                break;
            }
            
            currentState = animator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
        }
    }
}
