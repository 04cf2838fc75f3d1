/*
 * Changes a painting's look as the player approaches. The distance to the player is split into
 * five bands. Each change of band fades one channel of a vector shader property up and the others
 * down, and plays that band's sound. Master alpha fades out on reaching the closest band and back
 * in on leaving it. All of this works on per-renderer material instances collected in Start.
 */
using System.Collections;
using Obvaria;
using UnityEngine;

public class Level03NewPaintingFade : MonoBehaviour
{
	public PlayerAudioSource[] audioSources;

	[SerializeField]
	private MeshRenderer[] paintingMeshRenderers;

	[SerializeField]
	private Axis axis;

	private Material[] materials;

	[SerializeField]
	private string propertyName = "_CurrentFrame";

	[SerializeField]
	private string masterAlphaPropertyName = "_MasterAlpha";

	[SerializeField]
	private float duration = 1f;

	[SerializeField]
	private float masterAlphaValue = 1f;

	int lastStep = -1;
	void Start()
	{
		materials = new Material[paintingMeshRenderers.Length];
		for (int i = 0; i < materials.Length; i++)
		{
			materials[i] = paintingMeshRenderers[i].material;
		}

	}

	void Update()
	{
		var distanceFromPainting = (AssetManager.Player.transform.position - transform.position).magnitude;
		float maxDistance = 6.5f;
		float normalizedDist = Mathf.Clamp01(distanceFromPainting / maxDistance);

		// Distance is clamped to 6.5 units and cut into bands of 1.3: 3.9 units gives 0.6, index 3
		// and channel 1. The clamp catches the exact limit, which would otherwise give 5.
		int index = Mathf.FloorToInt(normalizedDist * 5);
		index = Mathf.Clamp(index, 0, 4);

		// The closest band gives channel 4, which matches none of the four vector components, so
		// every component fades toward 0; audioSources needs five entries for this index.
		var axis = 4 - index;
		if (index != lastStep)
		{
			if (index == 0 && index < lastStep)
			{
				masterAlphaValue = 0;
				foreach (var mat in materials)
				{
					StartCoroutine(FadeMasterAlpha(mat));
				}
			}
			else if (lastStep == 0 && index > lastStep)
			{
				masterAlphaValue = 1;
				foreach (var mat in materials)
				{
					StartCoroutine(FadeMasterAlpha(mat));
				}
			}

			foreach (var mat in materials)
			{
				StartCoroutine(FadeColor(mat, axis));
			}

			lastStep = index;
		}
	}

	IEnumerator FadeColor(Material material, int axis)
	{
		audioSources[axis].PlayAll(false);
		var start = Time.time;

		while (true)
		{
			var t = MathUtils.ConvertRange(start, start + duration, 0f, 1f, Time.time);

			if (t >= 1f)
			{
				SetValue(material, 1f, axis);
				yield break;
			}

			SetValue(material, t, axis);
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator FadeMasterAlpha(Material material)
	{
		var start = Time.time;
		float from = material.GetFloat(masterAlphaPropertyName);
		float to = masterAlphaValue;

		while (true)
		{
			// InverseLerp clamps t to 0..1, and the fade starts from whatever alpha the material
			// has now, so a reversed fade picks up mid-way.
			var t = Mathf.InverseLerp(start, start + duration, Time.time);
			var alpha = Mathf.Lerp(from, to, t);

			if (t >= 1f)
			{
				material.SetFloat(masterAlphaPropertyName, masterAlphaValue);
				yield break;
			}

			material.SetFloat(masterAlphaPropertyName, alpha);
			yield return new WaitForEndOfFrame();
		}
	}

	private void SetValue(Material material, float value, int axis)
	{
		var v = material.GetVector(propertyName);

		for (int i = 0; i < 4; i++)
		{
			if (i == axis)
			{
				// Max and min keep earlier fades from being undone: from (1,0,0,0), channel 2 at t
				// 0.4 gives (0.6,0,0.4,0).
				v[i] = Mathf.Max(v[i], value);
			}
			else
			{
				v[i] = Mathf.Min(v[i], 1f - value);
			}
		}
		material.SetVector(propertyName, v);
	}
}
