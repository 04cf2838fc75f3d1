using System.Collections;
using UnityEngine;

/// <summary>
/// Camera image effect that turns the main camera's image grey by amount (0 none, 1 fully grey).
/// It sits on every rig's main camera.
/// </summary>
public class Desaturate : MonoBehaviour
{
	[Range(0f, 1f)]
	public float amount;

	private int fadeId;

	/// <summary>
	/// Fades amount to value over transitionTime seconds; a later call replaces a running fade.
	/// </summary>
	public void SetDesaturation(float transitionTime, float value)
	{
		fadeId++;
		if (transitionTime <= 0f || !gameObject.activeInHierarchy)
		{
			amount = value;
			return;
		}

		StartCoroutine(Fade(fadeId, transitionTime, value));
	}

	private IEnumerator Fade(int id, float transitionTime, float value)
	{
		float from = amount;
		float elapsed = 0f;
		while (elapsed < transitionTime)
		{
			if (id != fadeId)
			{
				yield break;
			}
			elapsed += Time.deltaTime;
			amount = Mathf.Lerp(from, value, elapsed / transitionTime);
			yield return null;
		}

		if (id == fadeId)
		{
			amount = value;
		}
	}
}
