using UnityEngine;

/// <summary>
/// An object's gameplay tags (what the gravity gun may pick up, climbable, drawer, pushable...)
/// and a stable ID per object for the cache of saved rigidbodies. The GUID is serialized, so it
/// stays the same across sessions; 0 means no ID, which is what components added at run time get.
/// </summary>
public class MultiTag : MonoBehaviour
{
	public Tag tags;

	[SerializeField]
	private int guid;

	public int GUID
	{
		get { return guid; }
	}

	public bool HasTag(Tag tag)
	{
		return (tags & tag) == tag && tag != 0;
	}

	public void AddTag(Tag tag)
	{
		tags |= tag;
	}

	public void RemoveTag(Tag tag)
	{
		tags &= ~tag;
	}
}
