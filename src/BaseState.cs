/*
 * Supplies empty virtual hooks for a MonoBehaviour-based state: lifecycle calls plus spawn, aggro,
 * target, end-position and door events, so a subclass overrides only what it handles.
 */
using UnityEngine;

public class BaseState : MonoBehaviour  
{
    public virtual void OnEnable() { }
		
	public virtual void Update() { }
	
	public virtual void Initialize() {}

	public virtual void Spawn(Transform startTransform, params GameObject[] moveToPosition)
	{
	}
	
	public virtual void StartAggroTarget()
	{
	}

	public virtual void ReacquiredAggroTarget()
	{
	}

	public virtual void GhostTargetAggro()
	{
	}

	public virtual void TargetPositionReached()
	{
	}

	public virtual void GhostTargetPositionReached()
	{
	}

	public virtual void StopAggroTarget()
	{
	}

	public virtual void OnEndpositionReached()
	{
	}

	public virtual void OnDoorFound(DoorBehaviour doorBehaviour)
	{
	}
}
