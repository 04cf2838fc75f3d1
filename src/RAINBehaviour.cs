/*
 * Puts a RAIN AI agent into and out of the scene and steers it by writing keys into its working
 * memory. Spawn and the two SetXAndSpawn methods place the object at a spawn point, reveal its
 * renderers at once or after half a second, pick the nav graph at that point and re-initialise the
 * mind. SetMoveTarget and SetPatrolRoute then choose what the agent does. VariableResetAndDespawn
 * clears the memory keys and animator values, then hides the object or respawns it. Update runs a
 * stuck-agent failsafe and lets inspector booleans fire one-shot commands.
 */
using UnityEngine;
using System.Collections;
using Obvaria;
using RAIN.Navigation;
using RAIN.Navigation.Graph;
using RAIN.Core;
using RAIN.Action;
using RAIN.Representation;
using RAIN.Perception.Sensors;
using RAIN.Navigation.Waypoints;

public class RAINBehaviour : MonoBehaviour
{
	/// <summary>
	/// These are inspector toggles consumed by Update: each is set back to false and runs its
	/// command once.
	/// </summary>
	[SerializeField]	protected bool setMovetoTarget = false;
	[SerializeField]	protected bool clearMovetoTarget = false;

	[SerializeField]	protected Transform moveToTarget;

	[SerializeField]	protected bool activatePatrol = false;
	[SerializeField]	protected bool stopPatrol = false;

	[SerializeField]	protected bool setRoute = false;
	[SerializeField]	protected bool clearRoute = false;
	[SerializeField]	protected WaypointRig waypointRig;

	[SerializeField]	protected bool deactivate = false;
	[SerializeField]	protected bool pause = false;
	[SerializeField]	protected bool resume = false;
	
	public GameObject despawnParticles;
	[SerializeField]
	protected PlayerAudioSource despawnAudio;

	/// <summary>
	/// This is the number of seconds the agent may go without moving along a path before the
	/// failsafe requests deactivation.
	/// </summary>
	private const float DefaultFailSafeBuffer = 10f;
	private bool ignoreDespawnFailsafe = false;
	private float despawnFailSafeTime = 0;
	/// <summary>
	/// Turning the failsafe back on restarts the window, so the agent gets a full 10 s before it
	/// can trip.
	/// </summary>
	public bool IgnoreDespawnFailsafe {
		get {return ignoreDespawnFailsafe; }
		set {
			if(!value) {
				despawnFailSafeTime = Time.time + DefaultFailSafeBuffer;
			}
			ignoreDespawnFailsafe = value;
		}
	}

	public Animator animator;

	// Current AI agent
	[HideInInspector] protected AIRig rig = null;
	
	// The corresponding NavMesh
	[HideInInspector] protected BasicNavigator navigator = null;
	
	// Check to see if we have we spawned or not
	protected bool wasActiveWhenSpawning = false;

	/// <summary>
	/// Spawn stores these so VariableResetAndDespawn can return the agent to the same point and
	/// respawn it the same way.
	/// </summary>
	protected Transform spawnPoint;
	protected bool spawnInstantly;

	// The renderers
	protected Renderer[] renderers = null;
	/// <summary>
	/// Vector3.zero means the position has not been sampled yet.
	/// </summary>
	private Vector3 lastKnownPosition = Vector3.zero;

	public void Awake()
	{
		if (rig == null)
		{
			rig = gameObject.GetComponentInChildren<AIRig>();
		}

		if (animator == null)
		{
			animator = gameObject.GetComponent<Animator>();
		}

		navigator = rig.AI.Navigator as BasicNavigator;

		renderers = gameObject.GetComponentsInChildren<Renderer>();

		// Renderers start hidden, and only ActivateRenderers shows them, so the agent stays
		// invisible until it is spawned.
		foreach(Renderer i in renderers)
		{
			i.enabled = false;
		}
	}

	private void Update()
	{
		if(!ignoreDespawnFailsafe)
		{
			// A zero deadline, as left by a reset, opens a fresh 10 s window here.
			if(despawnFailSafeTime == 0)
				despawnFailSafeTime = Time.time + DefaultFailSafeBuffer;

			if (lastKnownPosition == Vector3.zero) {
				lastKnownPosition = this.transform.position;
			}

			// Positions within a 0.01 tolerance count as standing still, and only a real move
			// updates the stored position.
			bool isStillStanding = MathUtils.ApproximatelyEqual (lastKnownPosition, this.transform.position, 0.01f);

			if(!isStillStanding)
			{
				lastKnownPosition = this.transform.position;
			}

			// The deadline is pushed out only while the agent both has a path and is moving. For
			// example, if it last moved along a path at t=20, the deadline stays at 30, and after
			// that the deactivate key is set.
			if(rig.AI.Navigator.CurrentPath != null && !isStillStanding)
			{
				despawnFailSafeTime = Time.time + DefaultFailSafeBuffer;
			}

			if(despawnFailSafeTime < Time.time)
			{
				Debug.LogWarning(string.Format("{0}: Failsafe Deactivate on {1}. Standing still: {2} Path exists: {3}", Time.time, gameObject.name, isStillStanding, !(rig.AI.Navigator.CurrentPath == null)));
				// This writes the same memory key that Despawn writes. It is written again every
				// frame until a reset sets the deadline back to zero.
				rig.AI.WorkingMemory.SetItem<bool>("deactivate", true );
			}
		}

		// Each block clears its flag before acting, so one toggle gives exactly one call.
		if(deactivate)
		{
			deactivate = false;
			Despawn();
		}

		if(pause)
		{
			pause = false;
			PauseAI(true);
		}
		
		if(resume)
		{
			resume = false;
			PauseAI(false);
		}

		if(setRoute)
		{
			setRoute = false;
			SetPatrolRoute(waypointRig, true);
		}

		if(clearRoute)
		{
			clearRoute = false;
			ClearPatrolRoute();
		}

		if(activatePatrol)
		{
			activatePatrol = false;
			ActivatePatrol(true);
		}

		if(stopPatrol)
		{
			stopPatrol = false;
			ActivatePatrol(false);
		}

		if(setMovetoTarget)
		{
			setMovetoTarget = false;
			SetMoveTarget(moveToTarget);
		}

		if(clearMovetoTarget)
		{
			clearMovetoTarget = false;
			ClearMoveTarget();
		}
	}

	/// <summary>
	/// The reset runs first and may deactivate the object, which is then placed at the spawn point
	/// and reactivated. Unlike Spawn, this does not store spawnPoint or clear the current graph, so
	/// an existing graph is kept.
	/// </summary>
	public bool SetMoveTargetAndSpawn(Transform spawnPoint, Transform target, bool spawnInstantly = false, bool despawnAtEndPosition = false) 
	{
		VariableResetAndDespawn ();

		transform.position = spawnPoint.position;
		transform.rotation = spawnPoint.rotation;
		gameObject.SetActive (true);

		rig.AI.WorkingMemory.SetItem<Vector3>("spawnPosition", spawnPoint.position);
		
		// An instant spawn sets haveSpawned in memory and shows the renderers now. Otherwise the
		// renderers appear 0.5 s later, and the memory flag stays as the reset left it.
		if(spawnInstantly)
		{
			rig.AI.WorkingMemory.SetItem<bool>("haveSpawned", true);
			ActivateRenderers();
		}

		else
		{
			StartCoroutine("ActivateRenderersDelayed", 0.5f);
		}

		
		// This function initializes the current graph automatically to what it finds at the spawn point if there wasn't one set
		// If there was, it'll start from there.
		navigator.CheckForGraph( spawnPoint.gameObject, true );
		// Set for the initial reference for the AICheckLoS
		AICheckLineOfSight.lastKnownGraph = navigator.CurrentGraph;
		// Initialize the on enter sensors
		rig.AI.Mind.AIInit();

		Debug.Log(string.Format("AI Spawned at pos {0}", spawnPoint.transform.position));

		// Setting the private haveSpawned field releases any SetRoute coroutine that is waiting
		// for a spawn.
		haveSpawned = true;
		SetMoveTarget(target, despawnAtEndPosition);
		
		return true;
	}
	
	/// <summary>
	/// The call returns false when the agent's body is not on a nav graph or no graph point is
	/// found near the target. A null target clears the move and still counts as success. On success
	/// the target is snapped to the nearest graph point and shouldMoveToPosition is set, which is
	/// what IsMoving reports.
	/// </summary>
	public bool SetMoveTarget(Transform target, bool despawnAtEndPosition = false)
	{
		bool isOnGraph = navigator.CheckForGraph(rig.AI.Body, false);

		if(!isOnGraph)
			return false;

		if( target == null )
		{
			Debug.Log("Target is null for " + gameObject.name);
			rig.AI.WorkingMemory.SetItem("moveTarget", Vector3.zero);
			rig.AI.WorkingMemory.SetItem("shouldMoveToPosition", false);
			return true;
		}

		Vector3 position = target.position;

		bool foundValidPosition = navigator.FindClosestPointOnGraph( target, ref position );

		if( foundValidPosition == false )
		{
			Debug.LogWarning("Could not find moveTarget position for " + gameObject.name + 
				(navigator.CurrentGraph != null ? " on the graph " + navigator.CurrentGraph.graphName : " because no graph was set."));
			return false;
		}

		rig.AI.WorkingMemory.SetItem("moveTarget", position);
		rig.AI.WorkingMemory.SetItem("shouldMoveToPosition", true);

		// Passing false leaves any earlier moveAndDespawn flag in place, and only
		// VariableResetAndDespawn clears it.
		if(despawnAtEndPosition)
			rig.AI.WorkingMemory.SetItem<bool>("moveAndDespawn", true );
			
		return true;
	}

	public void ClearMoveTarget()
	{
		Debug.Log("Clear move target");
		SetMoveTarget(null);
	}

	public bool IsMoving()
	{
		// This reflects the memory flag, so it turns false only when something writes false to
		// shouldMoveToPosition, such as ClearMoveTarget or a reset.
		return rig.AI.WorkingMemory.GetItem<bool>("shouldMoveToPosition");
	}

	public void ActivatePatrol( bool shouldPatrol )
	{
		rig.AI.WorkingMemory.SetItem("shouldPatrol", shouldPatrol);
	}

	/// <summary>
	/// This follows the same sequence as SetMoveTargetAndSpawn but ends by assigning a waypoint
	/// route instead of a move target.
	/// </summary>
	public void SetPatrolRouteAndSpawn(
		Transform spawnPoint, 
		WaypointRig route, 
		bool spawnInstantly = false, 
		bool shouldLoop = false, 
		bool shouldPatrol = false)
	{
		VariableResetAndDespawn ();

		transform.position = spawnPoint.position;
		transform.rotation = spawnPoint.rotation;
		gameObject.SetActive (true);
		
		rig.AI.WorkingMemory.SetItem<Vector3>("spawnPosition", spawnPoint.position);
		
		if(spawnInstantly)
		{
			rig.AI.WorkingMemory.SetItem<bool>("haveSpawned", true);
			ActivateRenderers();
		}
		
		else
		{
			StartCoroutine("ActivateRenderersDelayed", 0.5f);
		}

		// This function initializes the current graph automatically to what it finds at the spawn point if there wasn't one set
		// If there was, it'll start from there.
		navigator.CheckForGraph( spawnPoint.gameObject, true );
		// Set for the initial reference for the AICheckLoS
		AICheckLineOfSight.lastKnownGraph = navigator.CurrentGraph;
		// Initialize the on enter sensors
		rig.AI.Mind.AIInit();

		Debug.Log(string.Format("AI Spawned at pos {0}", spawnPoint.transform.position));
		haveSpawned = true;
		SetPatrolRoute(route, shouldLoop, shouldPatrol);
	}

	/// <summary>
	/// This guard allows one SetRoute coroutine at a time. A request made while another is still
	/// waiting is dropped, not queued.
	/// </summary>
	private bool settingRoute = false;

	// Deactivation stops any waiting SetRoute coroutine, so its guard must be released here.
	private void OnDisable()
	{
		settingRoute = false;
	}
	
	public void SetPatrolRoute( WaypointRig route, bool shouldLoop, bool shouldPatrol = false )
	{
		StartCoroutine(SetRoute(route, shouldLoop, shouldPatrol));
	}

	IEnumerator SetRoute( WaypointRig route, bool shouldLoop, bool shouldPatrol = false)
	{
		if(settingRoute)
			yield break;
		
		settingRoute = true;
		
		// Before the first spawn haveSpawned is false, so a route requested then waits here until
		// a spawn completes.
		while(!haveSpawned)
			yield return null;

		// Clearing waypointTarget first means no waypoint from the previous route stays in memory.
		rig.AI.WorkingMemory.SetItem("waypointTarget", (GameObject)null);

		if( route != null )
		{
			rig.AI.WorkingMemory.SetItem("path", route.gameObject);
			rig.AI.WorkingMemory.SetItem("shouldLoopPatrol", shouldLoop);
			if(shouldPatrol)
			{
				ActivatePatrol(true);
			}
		}
		
		else
		{
			rig.AI.WorkingMemory.SetItem("path", (GameObject)null);
			ActivatePatrol(false);
		}
			
		settingRoute = false;
		Debug.Log("Setting path.");
	}

	public void ClearPatrolRoute()
	{
		SetPatrolRoute(null, false);
	}
	
	public virtual void PauseAI( bool pause ) 
	{ 
		rig.AI.WorkingMemory.SetItem("pause", pause);
	}

	private bool haveSpawned = false;
	
	public virtual bool Spawn(Transform spawnPoint, bool spawnInstantly = false)
	{
		// A fresh failsafe window stops a newly spawned agent from being deactivated at once.
		despawnFailSafeTime = Time.time + DefaultFailSafeBuffer;

		// The same particle prefab marks both spawns and despawns.
		Instantiate (despawnParticles, spawnPoint.position, spawnPoint.rotation);

		haveSpawned = false;
		this.spawnPoint = spawnPoint;
		this.spawnInstantly = spawnInstantly;
		
		// An already active agent is reset first. Because wasActiveWhenSpawning is false, the
		// reset deactivates it and the next step turns it back on, so it restarts with clean
		// memory. The spawnPoint stored above means the reset already moves it to the new point.
		if (gameObject.activeInHierarchy && !wasActiveWhenSpawning) {
			VariableResetAndDespawn();
		}

		this.gameObject.SetActive(true);
		wasActiveWhenSpawning = false;
		
		transform.position = spawnPoint.position;
		transform.rotation = spawnPoint.rotation;
		
		rig.AI.WorkingMemory.SetItem<Vector3>("spawnPosition", spawnPoint.position);
		
		if(spawnInstantly)
		{
			rig.AI.WorkingMemory.SetItem<bool>("haveSpawned", true);
			ActivateRenderers();
		}
		
		else
		{
			// The coroutine is started by its string name, so renaming ActivateRenderersDelayed
			// would not be caught by the compiler.
			StartCoroutine("ActivateRenderersDelayed", 0.5f);
		}

		rig.AI.Navigator.CurrentGraph = null;

		// This function initializes the current graph automatically to what it finds at the spawn point if there wasn't one set
        // If there was, it'll start from there.
		navigator.CheckForGraph( spawnPoint.gameObject, true );
		// Set for the initial reference for the AICheckLoS
		AICheckLineOfSight.lastKnownGraph = navigator.CurrentGraph;
		// Initialize the on enter sensors
		rig.AI.Mind.AIInit();



		Debug.Log("AI Spawned!");
		haveSpawned = true;
		return true;
	}

	IEnumerator ActivateRenderersDelayed(float delay)
	{
		yield return new WaitForSeconds(delay);
		ActivateRenderers();
	}

	void ActivateRenderers()
	{
		foreach(Renderer i in renderers)
		{
			i.enabled = true;
		}
	}

	public virtual void Despawn()
	{
		rig.AI.WorkingMemory.SetItem ("deactivate", true);
	}

	/// <summary>
	/// Despawn only requests deactivation through memory, while this acts at once. It hides the
	/// renderers, clears each memory key the class uses, zeroes the animator parameters, then
	/// deactivates or respawns the object.
	/// </summary>
	public void VariableResetAndDespawn() {
		Debug.Log("Reset AI");

		// A zero deadline makes Update open a new 10 s window the next time it runs.
		ignoreDespawnFailsafe = false;
		despawnFailSafeTime = 0;

		Instantiate (despawnParticles, gameObject.transform.position, gameObject.transform.rotation);

		// The subclass hook runs before the shared keys are cleared.
		CustomVariableResetAndDespawn ();

		AudioManager.CheckAndPlayRandom(despawnAudio);

		foreach(Renderer i in renderers)
		{
			i.enabled = false;
		}
		
		RAIN.Core.AI i_robot = rig.AI;
		
		i_robot.WorkingMemory.SetItem<bool>("shouldKillTarget", false);
		i_robot.WorkingMemory.SetItem<bool>("isAttacking", false);
		i_robot.WorkingMemory.SetItem<bool>("targetIsDead", false);
		i_robot.WorkingMemory.SetItem<bool>("inLineOfSight", false);
		i_robot.WorkingMemory.SetItem("target", (GameObject)null);
		i_robot.WorkingMemory.SetItem("withinAttackRange", (GameObject)null);
		i_robot.WorkingMemory.SetItem<GameObject>("waypointTarget", null);
		i_robot.WorkingMemory.SetItem("path", (GameObject)null);
		i_robot.WorkingMemory.SetItem("shouldMoveToPosition", false);
		i_robot.WorkingMemory.SetItem("moveTarget", Vector3.zero);
		i_robot.WorkingMemory.SetItem<bool>("haveSpawned", false);

		i_robot.WorkingMemory.SetItem<bool>("shouldLookAround", false);
		
		// Before any Spawn call, spawnPoint is null and the position is left where it is.
		if(spawnPoint != null)
		{
			transform.position = spawnPoint.position;
			transform.rotation = spawnPoint.rotation;
			i_robot.WorkingMemory.SetItem<Vector3>("spawnPosition", spawnPoint.position);
		}

		i_robot.WorkingMemory.SetItem("havePlayedAggro", false);
		i_robot.WorkingMemory.SetItem("aggroCount", 0);
		i_robot.WorkingMemory.SetItem("haveBeenChasing", false);
		i_robot.WorkingMemory.SetItem<Vector3>("lastKnownLocation", Vector3.zero);
		i_robot.WorkingMemory.SetItem("moveAndDespawn", false);
		
		if(animator != null)
		{
			animator.SetBool("Kill", false);
			animator.SetFloat("Speed", 0);
			animator.SetFloat("AngularSpeed", 0);
			animator.SetFloat("Direction", 0);
		}
		
		i_robot.WorkingMemory.SetItem<bool>("deactivate", false);

		AICheckLineOfSight.lastKnownGraph = null;

		// With wasActiveWhenSpawning false, as Spawn leaves it, the object is deactivated, which
		// also stops its coroutines and runs OnDisable. Otherwise it respawns at the stored point
		// with the stored instant flag.
		if(!wasActiveWhenSpawning)
			this.gameObject.SetActive(false);
		else
			Spawn(spawnPoint, spawnInstantly);
	}

	protected virtual void CustomVariableResetAndDespawn() { }
}
