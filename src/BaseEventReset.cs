/*
 * Abstract component with three reset hooks: one run immediately, one at death, one at respawn.
 */
using UnityEngine;

public abstract class BaseEventReset : MonoBehaviour
{
	public abstract void RunInstant();

	public abstract void RunAtDeath();

	public abstract void RunAtRespawn();
}
