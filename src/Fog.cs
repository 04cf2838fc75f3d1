using UnityEngine;

/// <summary>
/// Camera image effect that draws distance fog on the main camera in place of Unity's built-in
/// fog. The colour blends from fogStartColor to fogEndColor. It sits on every rig's main camera.
/// </summary>
public class Fog : MonoBehaviour
{
	/// <summary>
	/// The order matches the shader's fog mode codes 0, 1 and 2.
	/// </summary>
	public enum FogMode
	{
		Linear,
		Exponential,
		ExponentialSquared,
	}

	public FogMode fogMode = FogMode.Linear;
	public float fogStart = 0f;
	public float fogEnd = 100f;
	public float fogDensity = 0.01f;
	public Color fogStartColor = Color.grey;
	public Color fogEndColor = Color.grey;
}
