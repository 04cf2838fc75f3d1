using UnityEngine;

/// <summary>
/// GameObject helpers. FindChild also works as an extension method, in files that import no
/// namespace.
/// </summary>
public static class GameObjectUtils
{
	/// <summary>
	/// Searches all of root's descendants, at any depth and active or not, for a GameObject with
	/// exactly this name; null when there is none.
	/// </summary>
	public static GameObject FindChild(this GameObject root, string name)
	{
		if (root == null)
		{
			return null;
		}

		Transform found = FindInChildren(root.transform, name);
		return found != null ? found.gameObject : null;
	}

	private static Transform FindInChildren(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}

			Transform found = FindInChildren(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
