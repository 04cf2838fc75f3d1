/*
 * Spawns the heap when something hits this object hard enough, walks it to moveTarget, waits
 * waitTime seconds, then either despawns it or sends it back to the spawn point. The coroutine
 * polls IsMoving each frame, so the wait starts only once the heap's move flag clears.
 */
using UnityEngine;
using System.Collections;

public class HeapSpawnHallwayEntrance : MonoBehaviour {

	[SerializeField]
	private RAINBehaviourHeap heap;
	
	[SerializeField]
	private Transform spawnPoint;

	[SerializeField]
	private Transform moveTarget;

	[SerializeField]
	private bool shouldDespawn;

	[SerializeField]
	private float minMagnitudeToActivate = 3f;

	[SerializeField]
	private float waitTime = 1.0f;

	private static float firstActivationTimeAfterSpawn = 0;

	void OnCollisionEnter(Collision hit) 
	{
		// A hit whose relative speed is below the threshold (default 3) is ignored, so light bumps
		// never spawn the heap.
		if ((hit.relativeVelocity.magnitude < minMagnitudeToActivate) || (firstActivationTimeAfterSpawn > Time.time))
			return;
		Debug.Log ("Spawn.");
		StartCoroutine (Spawn());
	}
	
	private IEnumerator Spawn()
	{
		heap.Spawn(spawnPoint, true);
		heap.SetMoveTarget(moveTarget);
		heap.ShouldUseLookAround(false);
		while( heap.IsMoving() )
		{
			yield return null;
		}

		yield return new WaitForSeconds(waitTime);

		if( shouldDespawn )
			heap.Despawn();
		else
			heap.SetMoveTarget(spawnPoint, true);

		Debug.Log("Despawn");

	}
}
