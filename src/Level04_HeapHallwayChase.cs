/*
 * Stages the hallway chase. On entering the trigger it queues a creak and two ambience layers,
 * slides a door-animation trigger to its target position over a fixed time, and then spawns the
 * heap aimed at the player. Each queued callback remembers the value of eventRun when it was
 * queued; RevertEvent increments it and stops the coroutines, so callbacks left over from a
 * reverted run do nothing.
 */
using UnityEngine;
using System.Collections;

public class Level04_HeapHallwayChase : EventBase {

	[SerializeField] private RAINBehaviourHeap heapBehaviour;
	[SerializeField] private GameObject spawnPosition;

	[SerializeField] private TriggerAnimationToDoor doorAnimationTrigger;
	[SerializeField] private Transform doorAnimationMoveToPosition;

	[SerializeField] private PlayerAudioSource hugeCreak;
	/// <summary>
	/// hugeCreakDelay and heapScreamDelay have no default, so they are 0 unless set in the
	/// inspector.
	/// </summary>
	[SerializeField] private float hugeCreakDelay;
	[SerializeField] private PlayerAudioSource heapScream;
	[SerializeField] private float heapScreamDelay;

	[SerializeField] private AmbiencePlayer heapAmb;
	[SerializeField] private AmbiencePlayer heapBottleAmb;

	[SerializeField] private float doorAnimationTriggerTranslationTime = 10f;
	[SerializeField] private float heapAmbDelay = 5f;
	[SerializeField] private float heapBottleAmbDelay = 3f;

	/// <summary>
	/// Run counter: capturing it in each callback lets a revert disable the callbacks without
	/// removing them. For example, a callback queued with run 0 that fires after a revert raised
	/// eventRun to 1 sees 0 ≠ 1 and skips.
	/// </summary>
	private int eventRun;


	protected override void OnEnable () {
		base.OnEnable ();
		doorAnimationTrigger.gameObject.SetActive (false);
	}

	protected override void PlayerEnteredTriggerOnce () {
		StartCoroutine (StartEvent ());
	}

	IEnumerator StartEvent () {
		int run = eventRun;
		DelayedExecution.AddDelayedCallback(hugeCreakDelay, () => {
			if (run == eventRun) hugeCreak.PlayAll();
		});
		// With defaults, the bottle layer starts at 3 s, before the heap layer at 5 s.
		DelayedExecution.AddDelayedCallback(heapAmbDelay, () => {
			if (run == eventRun) heapAmb.Activate();
		});
		DelayedExecution.AddDelayedCallback(heapBottleAmbDelay, () => {
			if (run == eventRun) heapBottleAmb.Activate();
		});
		heapBehaviour.gameObject.SetActive (false);
		doorAnimationTrigger.gameObject.SetActive (true);
		// The linear ease moves the trigger at constant speed, and the wait below matches its
		// duration, so the heap spawns when the trigger arrives.
		iTween.MoveTo (doorAnimationTrigger.gameObject, iTween.Hash ("position", doorAnimationMoveToPosition.position, "time", doorAnimationTriggerTranslationTime, "easetype", iTween.EaseType.linear));
		yield return new WaitForSeconds (doorAnimationTriggerTranslationTime);
		SpawnHeap ();
	}

	void SpawnHeap () {
		int run = eventRun;
		DelayedExecution.AddDelayedCallback(heapScreamDelay, () => {
			if (run == eventRun) heapScream.PlayAll();
		});
		if (!heapBehaviour.gameObject.activeInHierarchy || heapBehaviour.gameObject.activeInHierarchy) {
			heapBehaviour.Spawn (spawnPosition.transform, false);
		}
		// Aims the heap at the player's transform right after spawning.
		heapBehaviour.SetMoveTarget (AssetManager.Player.transform, false);
	}

	void ResetHeap () {

	}

	protected override void RevertEvent () {
		base.RevertEvent ();
		eventRun++;
		// Stops StartEvent before it spawns the heap, and hides the door trigger again as OnEnable
		// does.
		StopAllCoroutines ();
		doorAnimationTrigger.gameObject.SetActive (false);
	}

	void Update () {
	}
}
