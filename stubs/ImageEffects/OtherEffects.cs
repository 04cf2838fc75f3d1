// Stand-in for the standard image effects that src/ only switches on and off or destroys (SSAOEffect,
// AntialiasingAsPostEffect, NoiseAndGrain, Vignetting, TiltShift, GlobalFog): nothing is drawn.
using UnityEngine;

public class SSAOEffect : MonoBehaviour
{
}

public class AntialiasingAsPostEffect : MonoBehaviour
{
}

public class NoiseAndGrain : MonoBehaviour
{
}

public class Vignetting : MonoBehaviour
{
}

public class TiltShift : MonoBehaviour
{
}

public class GlobalFog : MonoBehaviour
{
}
