/*
 * Sets out what every heap state implements: its enum value, its owning agent, and the callbacks
 * AgentBehaviourHeap forwards to its active state.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class HeapState  
{
	/// <summary>
	/// A new value also needs a case in HeapStates.GetState, or SetState falls back to Default.
	/// </summary>
	public enum States
	{
		Default,
		Room,
	}
	
	public abstract States state { get; }
	protected abstract AgentBehaviourHeap heap { get; set; }
	
	public abstract void OnEnable();
	
	public abstract void Update();
	
	public abstract void Initialize(AgentBehaviourHeap heap);

	public abstract void Spawn(Transform startTransform, params GameObject[] moveToPosition);

	public abstract void StartAggroTarget();
	public abstract void ReacquiredAggroTarget();
	public abstract void GhostTargetAggro();

	public abstract void TargetPositionReached();
	public abstract void GhostTargetPositionReached();

	public abstract void StopAggroTarget();
	
	public abstract void OnEndpositionReached();

	public abstract void OnDoorFound(DoorBehaviour doorBehaviour);
	
	public abstract void Clear();
}
