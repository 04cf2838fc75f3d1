/*
 * BasicReset that also snapshots bottleObjects. At respawn the base reset runs, and then the
 * general objects, bottles included, are restored a second time.
 */
using UnityEngine;

public class Level04PerspectiveHallwayHeapEventReset : BasicReset
{
	[SerializeField]
	private GameObject[] bottleObjects;

	public override void RunInstant()
	{
		base.RunInstant();
		base.AddGeneralArray(this.bottleObjects);
	}

	public override void RunAtDeath()
	{
	}

	public override void RunAtRespawn()
	{
		base.RunAtRespawn();
		base.ResetGeneralObjects();
	}
}
