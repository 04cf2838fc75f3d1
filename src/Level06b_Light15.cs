/*
 * End of the chain. It has no behaviour and only marks the object whose Light and AudioSource
 * Light14 uses.
 */
using UnityEngine;

public class Level06b_Light15 : MonoBehaviour {
}
