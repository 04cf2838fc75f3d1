/*
 * Reset whose only work happens at death: it broadcasts ResetEventBedroom to mainEventNode and its
 * children.
 */
using UnityEngine;

public class Level01Event05Reset : BaseEventReset
{
	public GameObject mainEventNode;

	public override void RunInstant()
	{
	}

	public override void RunAtRespawn()
	{
	}

	public override void RunAtDeath()
	{
		this.mainEventNode.BroadcastMessage("ResetEventBedroom");
	}
}
