/*
 * Walks the creature along a list of waypoints the first time the player enters the trigger. It
 * teleports to startPosition, turns toward each node, tweens there at movementSpeed, then is
 * deactivated. EventTriggered is raised when the walk starts and PathCompleted when it ends.
 * Reverting stops the tween and coroutine and restores the position recorded in OnEnable.
 */
using UnityEngine;
using System.Collections;

public class Level03Event06_MoveHyda : EventBase 
{
	[SerializeField] private Transform hyda;
	private Vector3 originalHydaPosition;
	
	[SerializeField] public Transform startPosition;
	
	[SerializeField] public Transform[] path;
	
	[SerializeField] private float movementSpeed = 1.0f;
	
	private Animator hydaAnimator;
	
	public System.Action EventTriggered;
	public System.Action PathCompleted;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		originalHydaPosition = hyda.position;
		hydaAnimator = hyda.GetComponentInChildren<Animator>();
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		hyda.gameObject.SetActive(true);
		// Started by name so RevertEvent can stop it with the matching string overload.
		StartCoroutine("MoveHyda");	
		if(EventTriggered != null)
			EventTriggered();
	}
	
	IEnumerator MoveHyda() 
	{	
		hyda.position = startPosition.position;
		
		for(int i = 0; i < path.Length; i++) 
		{
			Vector3 targetPosition = path[i].position;
			
			// Leg time comes from distance over speed. A node 4 units away at speed 1 gives a
			// 4-second tween.
			float duration = (targetPosition - hyda.position).magnitude / movementSpeed;
			
			Vector3 targetHydaY = targetPosition;
			// Flattening the target to the creature's own height keeps LookAt from tilting it up
			// or down.
			targetHydaY.y = hyda.position.y;
			hyda.LookAt(targetHydaY);
			
			iTween.MoveTo(hyda.gameObject, iTween.Hash(
				"position", path[i].position,
				"time", duration,
				"easetype", iTween.EaseType.easeOutSine));
			
			hydaAnimator.SetFloat("Speed", movementSpeed);
			
			// Waiting the full leg time lets the tween finish before the next leg starts.
			yield return new WaitForSeconds(duration);
		}
		
		hyda.gameObject.SetActive(false);
		if(PathCompleted != null)
			PathCompleted();
	}
	
	protected override void RevertEvent ()
	{
		// Reactivated because a finished walk leaves the object inactive.
		hyda.gameObject.SetActive(true);
		
		iTween.Stop(hyda.gameObject);
		
		StopCoroutine("MoveHyda");
		
		hyda.position = originalHydaPosition;
	}
}
