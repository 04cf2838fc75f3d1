using UnityEngine;

/// <summary>
/// Tag part as movable, making the physics plugin work
/// </summary>
public class MovableTag : MonoBehaviour
{
	public MovableType type;

	private void Start()
	{
		// Logs an error on every Start to flag scenes that still use this component.
		Debug.LogError("MovableTag is deprecated, please use TagFixer (Tools/Quality Control/Tag Fixer) to upgrade the scene.");
	}
}
