/*
 * Leaves alternating left and right footprint copies on the ground below this object as it moves,
 * and plays a footstep sound for each one. Activate starts a coroutine that checks every 0.1
 * seconds. Each pass starts a fresh copy of itself by name, so Deactivate's StopCoroutine with the
 * same string is what ends the chain. A print is placed once the object is more than feetDistance
 * from the previous print, at the point a downward raycast hits.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class FootprintGenerator: MonoBehaviour {
    [SerializeField] private GameObject leftFoot;
    [SerializeField] private GameObject rightFoot;
    /// <summary>
    /// Minimum spacing between prints: with 0.9, moving 1.0 units from the last print places a new
    /// one, and moving 0.8 does not.
    /// </summary>
    [SerializeField] private float feetDistance = .9f;

    /// <summary>
    /// Starts at the world origin, so the first check measures distance from there; it is updated
    /// only when the raycast hits.
    /// </summary>
    private Vector3 lastFootprintPosition = Vector3.zero;
    private List<GameObject> footprints = new List<GameObject>();

    /// <summary>
    /// Starts false, so the first print uses the right foot and the feet alternate after that.
    /// </summary>
    private bool leftFootNext = false;

    [SerializeField] private PlayerAudioSource[] footSounds;

    public void Activate( ) {
        StartCoroutine("FootprintLoop");
    }

    public void Deactivate( ) {
        StopCoroutine("FootprintLoop");
    }

    IEnumerator FootprintLoop( ) {
        //if the player distance from the last footprint exceeds the distance we desire
        if (Vector3.Distance(transform.position, lastFootprintPosition) > feetDistance) {
            RaycastHit hit;
            // If the raycast misses, the print goes to the world origin and lastFootprintPosition
            // keeps its old value, so the distance check passes again on the next round.
            Vector3 position = Vector3.zero;
            if (Physics.Raycast(transform.position, Vector3.down, out hit)) {
                position = hit.point;
                lastFootprintPosition = position;
            }
            //We'll alternate the feets
            if (leftFootNext) {
                // Keeps the prefab's own pitch and roll but takes this object's yaw, so each print
                // points the way the object faces.
                Vector3 rotation = leftFoot.transform.rotation.eulerAngles;
                rotation.y = transform.rotation.eulerAngles.y;
                GameObject foot = Instantiate(leftFoot, position, Quaternion.Euler(rotation));
                footprints.Add(foot);
                leftFootNext = false;
            }
            else {
                Vector3 rotation = rightFoot.transform.rotation.eulerAngles;
                rotation.y = transform.rotation.eulerAngles.y;
                GameObject foot = Instantiate(rightFoot, position, Quaternion.Euler(rotation));
                footprints.Add(foot);
                leftFootNext = true;
            }
            //Play a footstep sound
            if (footSounds.Length > 0)
                footSounds[Random.Range(0, footSounds.Length)].PlayAll();
        }
        yield return new WaitForSeconds(0.1f);
        // Starts a new copy of the coroutine instead of looping, so this string must match the one
        // in Activate and Deactivate.
        StartCoroutine("FootprintLoop");
    }
}
