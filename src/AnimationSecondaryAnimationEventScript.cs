/*
 * Plays the named clip on another object's Animation component whenever PlaySecondary is invoked,
 * for example by an animation event.
 */
using UnityEngine;

public class AnimationSecondaryAnimationEventScript : MonoBehaviour 
{

	public GameObject ObjectToTrigger;
	public string Animation;

	void PlaySecondary()
	{
		ObjectToTrigger.GetComponent<UnityEngine.Animation>().Play( Animation );
	}

}
