/*
 * After a random delay, creates a sphere with a Rigidbody near this object, scaled by scale, and
 * adds a copy of this spawner with the same delay and scale settings, so every new sphere starts
 * spawning in turn.
 */
using System.Collections;
using UnityEngine;
using UnityEngineExtension;

public class BoxSpawner : MonoBehaviour {
	[SerializeField]
	private float delayBetweenSpawnMin = 0.75f;
	[SerializeField]
	private float delayBetweenSpawnMax = 1.5f;
	[SerializeField]
	private float scale = 1.0f;

	private float SpawnTimer {
		get { return Random.Range(delayBetweenSpawnMin, delayBetweenSpawnMax); }
	}

	private void Start () {
		StartCoroutine (Spawn ());
	}

	private IEnumerator Spawn () {
		yield return new WaitForSeconds (SpawnTimer);

		Rigidbody rb = GameObject.CreatePrimitive (PrimitiveType.Sphere).AddComponent<Rigidbody> ();
		rb.transform.position = transform.position + Random.insideUnitSphere*.1f;
		rb.transform.localScale = Vector3.one * scale;
		BoxSpawner bs = rb.gameObject.AddComponent<BoxSpawner>();
		bs.delayBetweenSpawnMin = delayBetweenSpawnMin;
		bs.delayBetweenSpawnMax = delayBetweenSpawnMax;
		bs.scale = scale;

		// Removes only this component after two seconds; the sphere stays.
		Destroy (this, 2f);
		
		StartCoroutine (Spawn ());
	}
}
