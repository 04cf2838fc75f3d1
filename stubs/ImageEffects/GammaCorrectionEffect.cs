// Stand-in for the image effect GammaCorrectionEffect: nothing is drawn; the field keeps its value.
using UnityEngine;

public class GammaCorrectionEffect : MonoBehaviour
{
    public float gamma = 1f;
}
