using UnityEngine;

/// <summary>
/// Switches the player's teddy, TeddyLight3 on the same object, on or off as a whole.
/// </summary>
public class TeddyController : MonoBehaviour
{
	public void SetActive(bool active)
	{
		TeddyLight3 teddyLight = GetComponent<TeddyLight3>();
		if (teddyLight == null)
		{
			return;
		}

		teddyLight.canBeUsed = active;
		teddyLight.enabled = active;
	}
}
