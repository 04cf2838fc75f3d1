// Stand-in for AmplifyBloom's camera effect: nothing is drawn; the value keeps what it is given.
using UnityEngine;

namespace AmplifyBloom
{
    public class AmplifyBloomEffect : MonoBehaviour
    {
        public float LensStarburstStrength = 1f;
    }
}
