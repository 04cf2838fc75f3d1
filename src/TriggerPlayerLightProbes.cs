/*
 * On the player's first entry, sets, clears or flips light probe use on the player's child
 * renderer named Kid, which OnEnable looks up and caches.
 */
using UnityEngine;

public class TriggerPlayerLightProbes : EventBase
{
	enum DesiredState
	{
		On,
		Off,
		Toggle
	}

	[SerializeField]
	private DesiredState state;
	
	private Renderer kidMesh;
	
	protected override void OnEnable ()
	{
		base.OnEnable ();
		kidMesh = AssetManager.Player.transform.Find("Kid").GetComponent<Renderer>();
	}

	protected override void PlayerEnteredTriggerOnce ()
	{
		base.PlayerEnteredTriggerOnce ();

		if (state == DesiredState.On)
			kidMesh.useLightProbes = true;

		if (state == DesiredState.Off)
			kidMesh.useLightProbes = false;

		if (state == DesiredState.Toggle)
			kidMesh.useLightProbes = !kidMesh.useLightProbes;
	}
}
