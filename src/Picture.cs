using UnityEngine;

/// <summary>
/// Holds both the picture and the collider that shows it in one class, for the picture viewer.
/// </summary>
public class Picture : MonoBehaviour
{
	public Texture texture;
	public Collider collider;
}
