/*
 * Sample reset that only logs a message from each of the three hooks.
 */
using UnityEngine;

public class ExampleEventReset : BaseEventReset
{
	public override void RunInstant()
	{
		Debug.Log("Example event class RunInstant!");
	}

	public override void RunAtDeath()
	{
		Debug.Log("Example event class RunAtDeath!");
	}

	public override void RunAtRespawn()
	{
		Debug.Log("Example event class RunAtSpawn!");
	}
}
