// Stand-in for the game's copy of the image effect ColorCorrectionEffect (a colour ramp, blended toward a second ramp
// by ccLerp): nothing is drawn; the fields keep their values.
using UnityEngine;

public class ColorCorrectionEffect : MonoBehaviour
{
    public Texture textureRamp;
    public Texture textureRamp2;
    public float ccLerp;
}
