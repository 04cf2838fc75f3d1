/*
 * Every 0.1 seconds, picks one random acceleration vector and applies it to the Cloth component of
 * every object in the cloth array, so all the cloths flutter together.
 */
using UnityEngine;
using System.Collections;

public class ClothHack : MonoBehaviour {

	// Use this for initialization
	void Start () {
        StartCoroutine(RandomizeAcceleration());
	}
	/// <summary>
	/// Each component of the vector is drawn from 0 to 0.5. The coroutine starts a new copy of
	/// itself after each wait instead of looping, so the cycle runs until the object is disabled or
	/// destroyed.
	/// </summary>
	IEnumerator RandomizeAcceleration() {
        Vector3 rndForce = new Vector3(Random.Range(0f, 0.5f), Random.Range(0f, 0.5f), Random.Range(0f, 0.5f));
        foreach (GameObject cloth_ in cloth) {
            cloth_.GetComponent<Cloth>().randomAcceleration = rndForce;
        }
        yield return new WaitForSeconds( 0.1f );
        StartCoroutine(RandomizeAcceleration());
	}
	// Update is called once per frame
	void Update () {
	}
	public GameObject[] cloth;
}
