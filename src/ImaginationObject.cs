/*
 * Holds a single tunable solidify time, in seconds, for other components to read.
 */
using UnityEngine;

public class ImaginationObject : MonoBehaviour
{

    public float solidifyTimeSeconds = 1;

}
