/*
 * Slows the player and forbids sprinting inside the zone. After each entry or exit, walk and crawl
 * speed ease over speedFadeDuration, toward scaled targets on entry and back to the values cached
 * in OnEnable on exit.
 */
using UnityEngine;

public class NoRunningZone : EventBase
{
	[SerializeField, Range(0, 1)]
	private float playerWalkSpeed = 1.0f;
	[SerializeField, Range(0, 1)]
	private float playerCrawlSpeed = 1.0f;
	[SerializeField]
	private float speedFadeDuration = 0.5f;
		/// <summary>
		/// Starting at float.MinValue keeps Update idle until the first entry or exit.
		/// </summary>
		private float lastTimePlayerEnteredOrLeftTrigger = float.MinValue;
	private KidController controller;
	private float originalPlayerWalkSpeed;
	private float originalPlayerCrawlSpeed;
	
	protected override void OnEnable()
	{
		base.OnEnable();
		controller = player.GetComponent<KidController>();
		originalPlayerWalkSpeed = controller.walkSpeed;
		originalPlayerCrawlSpeed = controller.crawlSpeed;
	}
	
	void Awake()
	{
		gameObject.layer = LayerMask.NameToLayer("Collide_Player_Only");
	}
	
	void Update()
	{
		// Speeds are adjusted only during the fade window after the last entry or exit; outside it
		// the controller is left alone.
		if (lastTimePlayerEnteredOrLeftTrigger + speedFadeDuration < Time.time)
			return;
		
		float walkSpeed = originalPlayerWalkSpeed;
		float crawlSpeed = originalPlayerCrawlSpeed;
		if (IsPlayerInTrigger)
		{
			walkSpeed *= playerWalkSpeed;
			crawlSpeed *= playerCrawlSpeed;
		}
		// The step per second is the full speed gap divided by speedFadeDuration, so the target is
		// reached by the time the window shuts.
		float walkStep = speedFadeDuration > 0 ? Mathf.Abs(originalPlayerWalkSpeed * (1 - playerWalkSpeed)) * Time.deltaTime / speedFadeDuration : float.PositiveInfinity;
		float crawlStep = speedFadeDuration > 0 ? Mathf.Abs(originalPlayerCrawlSpeed * (1 - playerCrawlSpeed)) * Time.deltaTime / speedFadeDuration : float.PositiveInfinity;
		// Example: original walk speed 4, factor 0.5 and duration 0.5 give a gap of 2 and a step
		// of 4 per second, so 2 is reached in 0.5 s. A zero duration snaps to the target at once.
		controller.walkSpeed = Mathf.MoveTowards(controller.walkSpeed, walkSpeed, walkStep);
		controller.crawlSpeed = Mathf.MoveTowards(controller.crawlSpeed, crawlSpeed, crawlStep);
	}
	
	protected override void PlayerEnteredTrigger()
	{
		controller.allowSprinting = false;
			lastTimePlayerEnteredOrLeftTrigger = Time.time;
	}
	
	protected override void PlayerExitedTrigger()
	{
		controller.allowSprinting = true;
			lastTimePlayerEnteredOrLeftTrigger = Time.time;
	}
}
