/*
 * Starts the default clip at a random time, so copies of the object play out of step.
 */
using UnityEngine;

public class OffsetAnimation : MonoBehaviour {
    
	void Start () {
        GetComponent<Animation>()[GetComponent<Animation>().clip.name].time = UnityEngine.Random.Range(0, GetComponent<Animation>()[GetComponent<Animation>().clip.name].length);
	}
}
