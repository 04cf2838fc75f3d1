// Stand-in for the standard image effect BlurEffect (camera blur): nothing is drawn; the fields keep their values.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
    public int iterations = 3;
    public float blurSpread = 0.6f;
}
