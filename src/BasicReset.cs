/*
 * Inspector-configured reset that snapshots its objects when RunInstant is called and restores
 * them at respawn. RunInstant fills the base lists and collects every EventBase found on
 * generalObjects. RunAtRespawn despawns the agent if it is active, resets all snapshotted objects
 * and reverts the collected events. Nothing happens at death.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicReset : BaseObjectReset
{
	[SerializeField]
	private GameObject[] gameObjects;

	[SerializeField]
	private Drawer[] drawerObjects;

	[SerializeField]
	private GameObject[] doorObjects;

	[SerializeField]
	private GameObject[] generalObjects;

    [SerializeField]
    [DoNotVerify]
    private RAINBehaviour agent;
    

    [SerializeField]
    private List<EventBase> eventBaseObjects = new List<EventBase>();

    private void OnEnable()
	{
		ReferenceVerifier.VerifyAllReferences<BasicReset>(this, ReferenceVerifier.VariableMode.ShownInInspector);
    }
    public override void RunInstant()
	{
        AddGeneralArray(this.gameObjects);
        AddDrawerArray(this.drawerObjects);
        AddDoorArray(this.doorObjects);

        // eventBaseObjects is appended to, so entries set in the inspector stay and a repeated
        // call adds duplicates.
        foreach (GameObject gameObject in this.generalObjects)
        {
            EventBase[] baseEvents = gameObject.GetComponents<EventBase>();
            this.eventBaseObjects.AddRange(baseEvents);
        }
    }

	public override void RunAtDeath()
	{
	}

	public override void RunAtRespawn()
	{
        if (this.agent != null && this.agent.gameObject.activeInHierarchy)
        {
            this.agent.Despawn();
        }
        ResetAll();

        foreach (EventBase baseEvent in this.eventBaseObjects)
        {
            baseEvent.Revert();
        }
    }
}
