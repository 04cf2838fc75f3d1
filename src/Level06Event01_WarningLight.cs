using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Level 6 warning light that belongs to a numbered batch; InitiateBatch switches on every
/// light of a batch. The lights register while enabled, so the registry empties itself when a
/// scene unloads.
/// </summary>
public class Level06Event01_WarningLight : MonoBehaviour
{
	private static readonly Dictionary<int, List<Level06Event01_WarningLight>> batches = new Dictionary<int, List<Level06Event01_WarningLight>>();

	[SerializeField]
	private int batch = 1;
	[SerializeField]
	private Light[] lights = new Light[0];
	[SerializeField]
	private Animation lightAnimation;
	[SerializeField]
	private AudioSource alarmAudio;

	public static void InitiateBatch(int batch)
	{
		List<Level06Event01_WarningLight> members;
		if (!batches.TryGetValue(batch, out members))
		{
			return;
		}

		// A copy, since switching a light on may enable or disable others.
		foreach (Level06Event01_WarningLight warningLight in members.ToArray())
		{
			warningLight.SwitchOn();
		}
	}

	private void OnEnable()
	{
		List<Level06Event01_WarningLight> members;
		if (!batches.TryGetValue(batch, out members))
		{
			members = new List<Level06Event01_WarningLight>();
			batches.Add(batch, members);
		}

		if (!members.Contains(this))
		{
			members.Add(this);
		}
	}

	private void OnDisable()
	{
		List<Level06Event01_WarningLight> members;
		if (batches.TryGetValue(batch, out members))
		{
			members.Remove(this);
		}
	}

	private void SwitchOn()
	{
		foreach (Light l in lights)
		{
			if (l != null)
			{
				l.enabled = true;
			}
		}

		if (lightAnimation != null)
		{
			lightAnimation.Play();
		}

		if (alarmAudio != null)
		{
			alarmAudio.Play();
		}
	}
}
