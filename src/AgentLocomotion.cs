/*
 * Drives a NavMeshAgent through a list of waypoint GameObjects. Update moves the agent to the next
 * waypoint whenever it comes within stopping distance, and at the last waypoint it either loops or
 * stops and raises an event. A temporary destination override replaces the waypoint target and its
 * stopping distance until the override is reached or cleared. The shared stop flag, set by Pause
 * or by reaching an override, is checked first each frame to halt or resume the agent. A stuck
 * check teleports a stalled agent onto its current waypoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvaria;
using UnityEngine;
using UnityEngine.AI;

[AddComponentMenu("Obvaria/AI/Utils/Locomotion")]
public class AgentLocomotion : MonoBehaviour
{
	public List<GameObject> path = new List<GameObject>();
	public float stoppingDistance = 1.0f;
	public bool IsFollowingTarget { get; private set; }
	public bool IsPaused { get; private set; }

	public bool shouldLoop = false;

	/// <summary>
	/// True whenever no override is pending. SetTempDestinationOverride clears it, and reaching or
	/// clearing the override sets it again. IsDestinationReached reports it.
	/// </summary>
	private bool overridedDestinationReached = true;
	public bool ignoreStuck = false;
	/// <summary>
	/// Zero means no stall timer is running. Otherwise it holds the Time.time after which an agent
	/// that is still stalled gets teleported.
	/// </summary>
	private float stuckTime = 0.0f;
	public float waittimeBeforeStuck = 10.0f;
	/// <summary>
	/// Spaces stuck checks about one second apart.
	/// </summary>
	private float stuckEntryCooldown = 0.00f;
	
	/// <summary>
	/// While set, ShouldUpdate stops the agent every frame and skips the rest of Update. Pause sets
	/// it, and so does reaching a non-following override.
	/// </summary>
	private bool stop = false;
	
	private NavMeshAgent navMeshAgent = null;
	private AgentMecanim mecanim = null;
	
	private bool overridingDestination = false;
	private bool isChasing = false;
	private bool isPlaying = true;
	private bool isStopped = false;
	private int pathPoint = 0;
	/// <summary>
	/// After an arrival is handled, further arrival checks are held off for 0.1 s.
	/// </summary>
	private float nextDestinationChangeTime = 0.0f;
	/// <summary>
	/// Latches so OverridePositionReached fires once per following override. SetPosition, SetPath
	/// and setting or clearing an override reset it.
	/// </summary>
	private bool arrived = false;

	public event System.Action OverridePositionReached;
	public event System.Action GoToNextNode;
	public event System.Action LastNodeReachedLooping;
	public event System.Action EndNodeReached;
	
	public Vector3 Velocity
	{
		get
		{
			// GetAgent finds or adds the agent on first use, so these accessors also work before
			// OnEnable.
			GetAgent();
			return navMeshAgent.velocity;
		}
		set
		{
			GetAgent();
			navMeshAgent.velocity = value;
		}
	}

	public Vector3 DesiredVelocity
	{
		get
		{
			GetAgent();
			return navMeshAgent.desiredVelocity;
		}
	}

	public bool UpdateRotation
	{
		get
		{
			GetAgent();
			return navMeshAgent.updatePosition;
		}
		set
		{
			GetAgent();
			navMeshAgent.updatePosition = value;
		}
	}

	private void OnEnable()
	{
		GetAgent();
	}
	
	// Use this for initialization
	private void Start ()
	{
		GetAgent();
		if (path != null && path.Count > 0)
		{
			// pathPoint is still 0 here unless it was changed before Start.
			navMeshAgent.SetDestination(path[pathPoint].transform.position);
			navMeshAgent.stoppingDistance = stoppingDistance;
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (!ShouldUpdate())
		{
			return;
		}
		
		// Re-applied every frame while no override is active, because an override swaps in its own
		// stopping distance on the agent.
		if (!overridingDestination && stoppingDistance != navMeshAgent.stoppingDistance)
		{
			navMeshAgent.stoppingDistance = stoppingDistance;
		}

		CheckIfStuck();

		if (DestinationReachedAndTimeForCheck())
		{
			// For example, an arrival handled at t = 5.0 blocks the next one until t > 5.1.
			nextDestinationChangeTime = Time.time + 0.1f;

			// A non-following override that is reached pauses the agent and re-aims it at the
			// current waypoint. It stays paused until Continue, a new override or
			// ClearTempDestinationOverride clears stop.
			if (overridingDestination && IsFollowingTarget == false)
			{
				stop = true;
				overridedDestinationReached = true;
				overridingDestination = false;
				navMeshAgent.stoppingDistance = stoppingDistance;
				navMeshAgent.SetDestination(path[pathPoint].transform.position);
			}
			else if (IsFollowingTarget == false)
			{
				// For example, with 3 waypoints and pathPoint 2, 3 <= 3 holds, so this is the last
				// waypoint.
				if (path.Count <= pathPoint + 1)
				{
					// While chasing, the end of the path neither finishes nor loops, and the check
					// repeats after each 0.1 s hold-off.
					if (isChasing)
					{
						return;
					}
	
					if (!shouldLoop)
					{
						navMeshAgent.Stop();
						// With isPlaying false, both the arrival and stuck checks are off until
						// the resume branch below runs.
						isPlaying = false;

						if (EndNodeReached != null)
						{
							EndNodeReached();
						}
					}
					else
					{
						pathPoint = 0;
						navMeshAgent.SetDestination(path[pathPoint].transform.position);

						if (LastNodeReachedLooping != null)
						{
							LastNodeReachedLooping();
						}
					}
				}
				else
				{
					++pathPoint;
					navMeshAgent.SetDestination(path[pathPoint].transform.position);

					if (GoToNextNode != null)
					{
						GoToNextNode();
					}
				}
			}
		}
		else if (isPlaying == false && navMeshAgent.destination.DistanceSquared(transform.position) > navMeshAgent.stoppingDistance * navMeshAgent.stoppingDistance)
		{
			// Wakes a finished agent once its destination lies farther than its stopping distance,
			// with both sides squared, for instance after SetPath or an override gives it a new
			// target.
			isPlaying = true;
			navMeshAgent.Resume();
		}
	}
	
	/// <summary>
	/// Besides deciding whether Update continues, this fires OverridePositionReached for a
	/// following override. It also applies the stop flag: the agent is stopped every frame while
	/// stop is set.
	/// </summary>
	private bool ShouldUpdate()
	{
		if (navMeshAgent == null)
		{
			return false;
		}
		
		if (overridingDestination && IsFollowingTarget && !arrived)
		{
			if ((stop && !IsPaused) || DestinationReachedAndTimeForCheck())
			{
				arrived = true;
				if (OverridePositionReached != null)
				{
					OverridePositionReached();
				}
			}
		}

		if (stop)
		{
			navMeshAgent.Stop();
			isStopped = true;
			return false;
		}
		// isStopped makes Resume run only once, on the first frame after stop is cleared.
		if (!stop && isStopped)
		{
			navMeshAgent.Resume();
			isStopped = false;
		}
		
		// Update indexes path[pathPoint], so an empty path ends here.
		if (path == null || path.Count <= 0)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// For example, with waittimeBeforeStuck 10, an agent whose squared speed drops below 0.02
	/// (about 0.14 units/s) at t = 20 gets stuckTime 30. If it is still that slow at a check after
	/// t = 30, it is moved to its current waypoint. Moving again in between cancels the timer.
	/// </summary>
	private void CheckIfStuck()
	{
		if (ignoreStuck == false && stuckEntryCooldown < Time.time && navMeshAgent.enabled)
		{		
			if (isPlaying && navMeshAgent.remainingDistance > navMeshAgent.stoppingDistance)
			{
				float speedEpsilon = 0.02f;
				stuckEntryCooldown = Time.time + 1.0f;

				if (navMeshAgent.velocity.sqrMagnitude < speedEpsilon && stuckTime == 0.0f)
				{
					stuckTime = Time.time + waittimeBeforeStuck;
				}
				else if (navMeshAgent.velocity.sqrMagnitude > speedEpsilon && stuckTime > 0.0f)
				{
					// Agent not stuck after all... woot
					stuckTime = 0.0f;
				}
			
				if (navMeshAgent.velocity.sqrMagnitude < speedEpsilon && stuckTime > 0.0f && Time.time > stuckTime)
				{
					Debug.LogWarning(string.Format("{0}: The Agent appears to be stuck.\nMoveto: {1}", Time.time, path[pathPoint].name), gameObject);
					stuckTime = 0.0f;
					// The agent is switched off while the transform moves and then back on, so it
					// restarts from the new spot.
					navMeshAgent.enabled = false;
					gameObject.transform.position = path[pathPoint].transform.position;
					navMeshAgent.enabled = true;
					navMeshAgent.Resume();
				}
			}
			
		}
		else if (ignoreStuck)
		{
			// Clears any running timer, so turning the check back on starts it fresh.
			stuckTime = 0.0f;
		}

	}

	private bool DestinationReachedAndTimeForCheck()
	{
		return isPlaying && nextDestinationChangeTime < Time.time && AgentDone();
	}

	public void Pause()
	{
		stop = true;
		IsPaused = true;
		stuckTime = 0.0f;
	}

	public void Continue()
	{
		stop = false;
		IsPaused = false;
		stuckTime = 0.0f;
	}

	public void ResetPath()
	{
		pathPoint = 0;
		path.Clear();
	}
	
	/// <summary>
	/// Keeps the waypoints and restarts at the first one. Clear below empties them instead.
	/// </summary>
	public void Reset()
	{
		IsChasing(false);
		pathPoint = 0;
		ClearTempDestinationOverride();
	}
	
	public void Clear()
	{
		IsChasing(false);
		ResetPath();
		ClearTempDestinationOverride();
	}

	public void IsChasing(bool isChasing)
	{
		this.isChasing = isChasing;
	}
	
	public void ShouldIgnoreStuck(bool ignoreStuck)
	{
		this.ignoreStuck = ignoreStuck;
	}
	
	/// <summary>
	/// Side effect: this re-enables a disabled agent. An agent that is off the NavMesh counts as
	/// within stopping distance.
	/// </summary>
	public bool IsWithinStoppingDistance()
	{
		if (!navMeshAgent.enabled)
		{
			navMeshAgent.enabled = true;
		}

		if (!navMeshAgent.isOnNavMesh)
		{
			return true;
		}
		return navMeshAgent.remainingDistance <= navMeshAgent.stoppingDistance;
	}

	public bool IsFinished()
	{
		return isPlaying == false;
	}

	public bool AgentDone()
	{
		return navMeshAgent.pathPending == false && IsWithinStoppingDistance();
	}

	public bool IsDestinationReached()
	{
		return overridedDestinationReached;
	}

	public void SetStoppingDistance(float distance)
	{
		stoppingDistance = distance;
	}

	public void SetMovementSpeed(float speed)
	{
		navMeshAgent.speed = speed;
	}

	public float GetMovementSpeed()
	{
		return navMeshAgent.speed;
	}

	public void SetPosition(Vector3 position)
	{
		arrived = false;
		bool enabled = navMeshAgent.enabled;
		navMeshAgent.enabled = false;
		gameObject.transform.position = position;
		// Switched on and then set back to the saved state, so an agent that was disabled stays
		// disabled.
		navMeshAgent.enabled = true;
		navMeshAgent.enabled = enabled;
	}

	public void SetRotation(Quaternion rotation)
	{
		bool enabled = navMeshAgent.enabled;
		navMeshAgent.enabled = false;
		gameObject.transform.rotation = rotation;
		navMeshAgent.enabled = true;
		navMeshAgent.enabled = enabled;
	}

	public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
	{
		arrived = false;
		bool enabled = navMeshAgent.enabled;
		navMeshAgent.enabled = false;
		gameObject.transform.position = position;
		gameObject.transform.rotation = rotation;
		Debug.Log("Rotation " + gameObject.transform.rotation + " desired rotation " + rotation);
		navMeshAgent.enabled = true;
		navMeshAgent.enabled = enabled;
	}

	public void LookAt(Vector3 targetPos)
	{
		bool enabled = navMeshAgent.enabled;
		navMeshAgent.enabled = false;
		// The target's height is replaced with the agent's own, so the rotation is yaw only.
		Vector3 targetPostition = new Vector3(targetPos.x, this.transform.position.y, targetPos.z);
		Quaternion lookOnLook = Quaternion.LookRotation(targetPostition - this.transform.position);
		gameObject.transform.rotation = lookOnLook;
		navMeshAgent.enabled = true;
		navMeshAgent.enabled = enabled;
	}
	
	/// <summary>
	/// A null or empty array leaves the path empty. Otherwise the first waypoint becomes the
	/// destination.
	/// </summary>
	public void SetPath(params GameObject[] newPath)
	{
		path.Clear();
		
		if (newPath == null || newPath.Length == 0)
		{
			return;
		}
		
		arrived = false;
		isPlaying = true;
		path.AddRange(newPath);
		pathPoint = 0;

		if (navMeshAgent == null)
		{
			return;
		}

		// Uses the same off/on/restore toggle as SetPosition before setting the first waypoint.
		bool enabled = navMeshAgent.enabled;
		navMeshAgent.enabled = false;
		navMeshAgent.enabled = true;
		navMeshAgent.enabled = enabled;
		navMeshAgent.SetDestination(path[pathPoint].transform.position);
	}
	
	public void SetPath(List<GameObject> newPath)
	{
		SetPath(newPath.ToArray());
	}

	public void SetTempDestinationOverride(Vector3 position, float distance = 0.0f, bool following = false)
	{
		// Zero or a negative distance falls back to stoppingDistance.
		if (distance <= 0.0f)
		{
			distance = stoppingDistance;
		}

		// Unless following, a target within distance of the current path end is ignored, so
		// repeating an override toward the same spot does not restart it.
		if (navMeshAgent == null || (MathUtils.ApproximatelyEqual(navMeshAgent.pathEndPosition, position, distance) && !following))
		{
			return;

		}
		
		arrived = false;
		overridingDestination = true;
		overridedDestinationReached = false;
		IsFollowingTarget = following;
		navMeshAgent.stoppingDistance = distance;
		navMeshAgent.SetDestination(position);
		// Setting an override also lifts a pause caused by stop.
		stop = false;
	}

	public void SetTempDestinationOverride(GameObject positionGo, float distance = 0.0f, bool following = false)
	{
		SetTempDestinationOverride(positionGo.transform.position, distance, following);
	}

	public void ClearTempDestinationOverride()
	{
		if (navMeshAgent == null || path == null)
		{
			return;
		}

		arrived = false;
		stop = false;
		overridingDestination = false;
		overridedDestinationReached = true;
		IsFollowingTarget = false;
		navMeshAgent.stoppingDistance = stoppingDistance;
		// Re-aims at the current waypoint only when the path still has entries.
		if (path.Count > 0 && path[pathPoint] != null)
		{
			navMeshAgent.SetDestination(path[pathPoint].transform.position);
		}
	}
	
	private void GetAgent()
	{
		if (navMeshAgent != null)
		{
			return;
		}
		NavMeshAgent agent = gameObject.GetComponent<NavMeshAgent>();
		// Adds a NavMeshAgent when the GameObject has none.
		navMeshAgent = agent != null ? agent : gameObject.AddComponent<NavMeshAgent>();
	}

}
