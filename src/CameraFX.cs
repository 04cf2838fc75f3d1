using UnityEngine;

/// <summary>
/// The damage and aggro effect on every rig's main camera. CharacterCameraFX owns the health
/// logic; this component holds the values the effect shows: lost health, a hit (isHit flips on
/// every hit) and aggro.
/// </summary>
public class CameraFX : MonoBehaviour
{
	public int health = 100;
	public int maxHealth = 100;
	public bool isHit;
	public bool haveAggro;
}
