using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using System;

#pragma warning disable 618
/// <summary>
/// Moves a character with a NavMeshAgent, whose animation root motion drives the agent; it can
/// follow the player or walk to a clicked point.
/// </summary>
public class KrillFollow : MonoBehaviour
{
    protected NavMeshAgent agent;
    protected Animator animator;
    protected Locomotion locomotion;
    private bool follow = false;
    // Use this for initialization
    void Start () {
        agent = GetComponent<NavMeshAgent>();
        // Rotation comes from the animator root rotation in OnAnimatorMove, not from the agent.
        agent.updateRotation = false;
        animator = GetComponent<Animator>();
        locomotion = new Locomotion( animator );
        // A random stopping distance per character keeps a group from stopping on the same spot.
        agent.stoppingDistance = UnityEngine.Random.Range(0.2f, 1f);
	}
    void OnEnable()
    {
    }

    public void StartFollow()
    {
        // Calling this twice starts two follow loops that share the one follow flag.
        StartCoroutine(Follow());
    }
    public void StopFollow()
    {
        follow = false;
    }

    public void PlayAnimation( string anim )
    {
        // A zero cross-fade time switches to the state at once.
        GetComponent<Animator>().CrossFade(anim, 0.0f );
        Debug.Log("PLay animations");
    }

    public void SetPath() {
    }

    IEnumerator Follow() {
        follow = true;
        // Int Range excludes the top value, so the delay is 2 or 3 seconds; the refresh below
        // waits 1 or 2.
        yield return new WaitForSeconds((float)UnityEngine.Random.Range(2, 4));
        // Re-targets the player each pass; StopFollow ends the loop after its current wait.
        while (follow) {
            Debug.Log("follooww");
            Quaternion target = new Quaternion();
            target.SetLookRotation(AssetManager.Player.transform.position , Vector3.forward);
            agent.destination = AssetManager.Player.transform.position;
            yield return new WaitForSeconds((float)UnityEngine.Random.Range(1, 3));

        }
    }

    // Set the target of the NavmeshAgent
    protected void SetDestination()
    {

        //Raycast
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        // Walks to wherever the mouse ray hits; a click on nothing leaves the destination
        // unchanged.
        RaycastHit hit = new RaycastHit();
        if (Physics.Raycast(ray, out hit))

        {
            Quaternion targetRotation = new Quaternion();
            targetRotation.SetLookRotation( hit.normal, Vector3.forward);
            agent.destination = hit.point;
        }
    }

    // Sets up the locomotion so that it matches the one of the NavMeshAgent
    protected void SetupAgentLocomotion() {
        if (AgentDone()) {
            locomotion.Do(0, 0);
        } else {
            float speed = agent.desiredVelocity.magnitude;
            // Converts the desired velocity into local space so the angle is relative to the
            // facing, 0 ahead and plus or minus 90 to the sides.
            Vector3 velocity = Quaternion.Inverse(transform.rotation) * agent.desiredVelocity;
            float angle = Mathf.Atan2(velocity.x, velocity.z) * 180.0f / 3.14159f;
            locomotion.Do (speed, angle);
        }
    }

    void OnAnimatorMove () {
        // Drive the agent velocity and rotation from the animation movement
        agent.velocity = animator.deltaPosition / Time.deltaTime;
        transform.rotation = animator.rootRotation;
    }

    // Returns true if the agent isn't pathfinding and is close enough to the target
    protected bool AgentDone () {
        return !agent.pathPending && AgentStopping ();
    }

    // Returns true if the agent is close to the target
    protected bool AgentStopping()
    {
        return agent.remainingDistance <= agent.stoppingDistance;
    }
  
	// Update is called once per frame
	void Update ()
    {
        // Click-to-move is off while following so it cannot fight the follow target.
        if ( Input.GetMouseButtonDown( 0 ) && !follow )
        {
            SetDestination ();
        }
        SetupAgentLocomotion ();
	}
}
