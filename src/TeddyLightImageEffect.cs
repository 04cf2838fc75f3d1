using UnityEngine;

/// <summary>
/// Camera image effect that makes the screen glow while the teddy light is on, at strength
/// intensity. TeddyLight3 adds it at run time when the camera lacks it, so it needs no inspector
/// setup.
/// </summary>
public class TeddyLightImageEffect : MonoBehaviour
{
	public float intensity;
}
