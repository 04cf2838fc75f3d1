/*
 * Marker with no members: AreaObjectsManager switches the children of an object carrying it, not
 * the object.
 */
using UnityEngine;

public class HeavyStreamedObject : MonoBehaviour {
}
