/*
 * Alternates this object's gaze between two targets. For the first minTime seconds of each period
 * it sweeps from one target to the other. It then holds on the new target until a random moment
 * between minTime and maxTime, when it swaps direction and restarts the timer.
 */
using UnityEngine;

public class LookAt2TransformsRandomly : MonoBehaviour {
	
	[SerializeField]
	public float minTime = 3;
	[SerializeField]
	public float maxTime = 7;
	[SerializeField]
	public float lerpTime = .5f;
	[SerializeField]
	public Transform lookAtTarget;
	[SerializeField]
	public Transform lookAtTarget2;
	
	private float time;
	private float rand;
	private bool lookAtPlayer;
	private Transform target;
	
	private float t;
	
	// Update is called once per frame
	void Update () {
		
		time += Time.deltaTime;
		if(time < minTime)
		{

			if(lookAtPlayer)
				transform.LookAt(Vector3.Slerp(lookAtTarget2.position, lookAtTarget.position, time/lerpTime));
			else
				transform.LookAt(Vector3.Slerp(lookAtTarget.position, lookAtTarget2.position, time/lerpTime));
		}
		else if(time >= minTime)
		{
			// A rand of 0 means no hold time has been chosen for this period yet; it is reset to 0
			// on each swap.
			if(rand == 0)
			{
				rand = Random.Range(minTime, maxTime);
			}
			
			if(lookAtPlayer)
				transform.LookAt(lookAtTarget);
			else
				transform.LookAt(lookAtTarget2);
			
			if(time >= rand)
			{
				lookAtPlayer = !lookAtPlayer;
				time = 0;
				rand = 0;
			}
		}	
	}
}
