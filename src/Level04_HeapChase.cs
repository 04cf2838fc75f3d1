/*
 * Runs a chase in which the lights go out and the heap hunts the player. Entering the trigger
 * schedules StartEvent after eventTriggerDelay. StartEvent switches the lights off one by one,
 * waits in darkness, spawns the heap with unlimited aggro range, then sets controlHeapSpeed so
 * that Update adjusts the heap's speed by distance. Entering the kill trigger stops that
 * adjustment and sets the heap to its maximum speed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;
using Obvaria;

public class Level04_HeapChase : EventBase {
	[SerializeField] private PhysicsEventForwarder	killTrigger;
	[SerializeField] private NavMeshAgent			heap;
	[SerializeField] private Transform				heapSpawnPosition;
	[SerializeField] private Light[]				lightsToTurnOff;
	[SerializeField] private Level04_HeapEatsTeddy	animationData;

	[SerializeField] private PlayerAudioSource heapNoticed;
	[SerializeField] private PlayerAudioSource heapComes;
	[SerializeField] private PlayerAudioSource heapCame;
	[SerializeField] private AmbiencePlayer heapBass;
	[SerializeField] private AmbiencePlayer heapBottles;
	[SerializeField] private PlayerAudioSource heapCaughtYa;

	private Transform				playerTransform;
	private Transform 				heapTransform;
	private AgentBehaviourHeap		heapBehaviour;

	[SerializeField] private float	minHeapSpeed			= 3.5f;
	[SerializeField] private float	maxHeapSpeed			= 10f;
	[SerializeField] private float	minSpeedDistance		= 2f;
	[SerializeField] private float	maxSpeedDistance		= 10f;
	[SerializeField] private float	eventTriggerDelay		= 3f;
	[SerializeField] private float	timeBetweenLightMin		= 0.1f;
	[SerializeField] private float	timeBetweenLightMax		= 0.3f;
	[SerializeField] private float	darknessDuration		= 3f;

	private bool					controlHeapSpeed;
	private bool					hasPlayerEnteredKillTrigger;
	private bool					listenForHeapReachingPlayer;






	protected override void OnEnable() {
		base.OnEnable();
		playerTransform = AssetManager.Player.transform;
		heapTransform	= heap.transform;
		heapBehaviour	= heap.GetComponent<AgentBehaviourHeap>();


		// Only the first entry by the player's rigidbody counts; other colliders and later entries
		// are ignored.
		killTrigger.TriggerEnter += collider => {
			if (!hasPlayerEnteredKillTrigger && collider.attachedRigidbody == player) {
				PlayerEnteredKillTrigger();
			}
		};
		heapBehaviour.TargetPositionReachedDelegate += HeapReachedTargetPosition;
	}
	
	/// <summary>
	/// Delegate for the heap's target-reached check: answers false until the player has entered the
	/// kill trigger.
	/// </summary>
	bool HeapReachedTargetPosition () {
		if (!listenForHeapReachingPlayer) {
			return false;
		}

		listenForHeapReachingPlayer = true;

		return true;
	}

	void PlayerEnteredKillTrigger () {
		hasPlayerEnteredKillTrigger = true;
		heapBehaviour.SetAggroSpeed(maxHeapSpeed, false);
		listenForHeapReachingPlayer = true;
		controlHeapSpeed = false;
	}

	protected override void PlayerEnteredTriggerOnce () {
		DelayedExecution.AddDelayedCallback(eventTriggerDelay, () => {
			StartCoroutine(StartEvent());
		});
	}

	IEnumerator StartEvent () {
		// Waits for every light to be off before the darkness delay starts.
		yield return StartCoroutine(TurnOffLights());
		yield return new WaitForSeconds(darknessDuration);
		SpawnHeap();
		// Set only after the heap is spawned, so Update never steers an inactive heap.
		controlHeapSpeed = true;
	}

	void SpawnHeap () {
		// Unlimited aggro distances and ignoring line of sight make the heap pursue the player
		// from anywhere.
		heapBehaviour.aggroDistanceFront 	= float.MaxValue;
		heapBehaviour.aggroDistanceRear 	= float.MaxValue;
		heapBehaviour.ignoreLineOfSight		= true;
		heap.gameObject.SetActive(true);
		heapBehaviour.SetPosition(heapSpawnPosition.position);
	}

	/// <summary>
	/// Undoes SpawnHeap's overrides and stops the speed control.
	/// </summary>
	void ResetHeap () {
		heapBehaviour.ResetAggroDistance();
		heapBehaviour.ignoreLineOfSight = false;
		heapBehaviour.ResetSpeed();
		heap.gameObject.SetActive(false);
		controlHeapSpeed = false;
	}

	IEnumerator TurnOffLights () {

		// Each light waits a random 0.1–0.3 s by default before going off, so three lights take
		// 0.3–0.9 s; an empty array finishes at once.
		foreach(Light l in lightsToTurnOff) {
			yield return new WaitForSeconds(Random.Range(timeBetweenLightMin, timeBetweenLightMax));
			l.enabled = false;
		}
	}

	void AdjustHeapSpeed () {
		// Squared distances avoid a square root, so the bounds are squared too, and closer means
		// slower. With defaults the input runs 4..100 and the output 3.5..10, so at 6 m (36) a
		// linear mapping gives 3.5 + 6.5 × 32/96 ≈ 5.67. Clamping holds the speed at 3.5 inside 2
		// m and at 10 beyond 10 m.
		float distanceSquared = playerTransform.position.DistanceSquared(heapTransform.position);
		float speed = MathUtils.ConvertRange(minSpeedDistance * minSpeedDistance, maxSpeedDistance * maxSpeedDistance, minHeapSpeed, maxHeapSpeed, distanceSquared);
		speed = Mathf.Clamp(speed, minHeapSpeed, maxHeapSpeed);
		heapBehaviour.SetAggroSpeed(speed, false);
	}

	void Update () {
		if (controlHeapSpeed) {
			AdjustHeapSpeed();
		}
	}
}
