/*
 * On the player's first entry into the trigger, activates the referenced teddy and runs up to four
 * configured events in order, each finishing before the next starts. Events place the teddy, send
 * it along a path, turn it toward the player, play a named animation, or disable it near the
 * path's end.
 */
using System.Collections;
using UnityEngine;

public class MecanimTeddyTrigger : EventBase {
	[SerializeField] private AgentMecanimTeddy mecanimTeddy;
	[SerializeField] private GameObject spawnPosition = default(GameObject);
	[SerializeField] private GameObject[] path = default(GameObject[]);
	[SerializeField] private string animationName;
	
	[SerializeField] public Events event1;
	public Events event2;
	public Events event3;
	public Events event4;

	public enum Events {
		None,
		SpawnAtPos,
		SetPath,
		Disable,
		RotateTowardsPlayer,
		PlayAnimation,
	}

	protected override void PlayerEnteredTriggerOnce()
	{
		StartCoroutine(Activate());
	}

	private IEnumerator Activate() {
		// Without a teddy reference nothing runs.
		if (mecanimTeddy != null) {
			mecanimTeddy.gameObject.SetActive(true);
			yield return StartCoroutine(EventCheck(event1));
			yield return StartCoroutine(EventCheck(event2));
			yield return StartCoroutine(EventCheck(event3));
			yield return StartCoroutine(EventCheck(event4));
		}
	}

	IEnumerator EventCheck(Events eventnumber)
	{
		switch (eventnumber)
		{
			case Events.None:
				break;
			case Events.SpawnAtPos:
				yield return StartCoroutine(mecanimTeddy.SetPos(spawnPosition.transform.position));
				break;
			case Events.SetPath:
				yield return StartCoroutine(mecanimTeddy.SetPath(path));
				break;
			case Events.Disable:
				// Disables only when within 1 unit of the last path object, so path must not be
				// empty.
				if (Vector3.Distance(mecanimTeddy.gameObject.transform.position, path[path.Length-1].transform.position) < 1f ) {
					mecanimTeddy.gameObject.SetActive(false);
				}
				break;
			case Events.RotateTowardsPlayer:
				yield return StartCoroutine(mecanimTeddy.RotateTowardPos(AssetManager.Player.transform.position));
				break;
			case Events.PlayAnimation:
				Debug.Log("PLAY ANIMATION" + animationName);
				yield return StartCoroutine(mecanimTeddy.PlayAnimation(animationName, 0.02f));
				break;
		}
	}
}
