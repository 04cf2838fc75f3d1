using System.Collections;
using UnityEngine;

/// <summary>
/// Camera image effect that distorts the main camera's image and lays an overlay on it. It sits
/// on every rig's main camera; SetDistortionType fades to another type.
/// </summary>
public class ScaryFXDistortAndOverlay : MonoBehaviour
{
	/// <summary>
	/// None switches the effect off; RANDOMIZE picks one of the other types.
	/// </summary>
	public enum DistortionType
	{
		None,
		Animated,
		Noise,
		Dark,
		DarkEntityShort,
		DenseFog,
		DoorHandle,
		Ellipse,
		GreenGlimmer,
		BlackPulse,
		RedGlimmer,
		BlackGlimmer,
		Horizontal,
		Monster,
		Nightmare,
		RANDOMIZE,
		ShakingDoor,
		Shockwave_Large,
		Stress,
		TimeWarpModerate,
		Warbling,
		Wiggle,
	}

	[SerializeField]
	private DistortionType distortionType = DistortionType.None;
	/// <summary>
	/// How strongly the current type shows, 0..1.
	/// </summary>
	[SerializeField]
	private float strength;

	private int fadeId;

	/// <summary>
	/// Fades the current type out and the new one in over transitionTime seconds.
	/// </summary>
	public void SetDistortionType(float transitionTime, DistortionType type)
	{
		if (type == DistortionType.RANDOMIZE)
		{
			type = RandomType();
		}

		fadeId++;
		if (transitionTime <= 0f || !gameObject.activeInHierarchy)
		{
			distortionType = type;
			strength = type == DistortionType.None ? 0f : 1f;
			return;
		}

		StartCoroutine(Transition(fadeId, transitionTime, type));
	}

	private static DistortionType RandomType()
	{
		DistortionType type;
		do
		{
			type = (DistortionType)Random.Range((int)DistortionType.Animated, (int)DistortionType.Wiggle + 1);
		}
		while (type == DistortionType.RANDOMIZE);
		return type;
	}

	private IEnumerator Transition(int id, float transitionTime, DistortionType type)
	{
		// Half the time fades the old type out, the other half fades the new one in.
		float half = transitionTime * 0.5f;
		if (distortionType != type && distortionType != DistortionType.None)
		{
			yield return Fade(id, half, 0f);
		}

		if (id != fadeId)
		{
			yield break;
		}

		distortionType = type;
		if (type != DistortionType.None)
		{
			yield return Fade(id, half, 1f);
		}
	}

	private IEnumerator Fade(int id, float time, float to)
	{
		float from = strength;
		float elapsed = 0f;
		while (elapsed < time && id == fadeId)
		{
			elapsed += Time.deltaTime;
			strength = Mathf.Lerp(from, to, elapsed / time);
			yield return null;
		}

		if (id == fadeId)
		{
			strength = to;
		}
	}
}
