// Stand-in for the standard image effect MotionBlur: nothing is drawn; the field keeps its value.
using UnityEngine;

public class MotionBlur : MonoBehaviour
{
    public float blurAmount = 0.8f;
}
