// Stand-in for the LightShafts effect (volumetric light on a light): nothing is drawn.
using UnityEngine;

public class LightShafts : MonoBehaviour
{
}
