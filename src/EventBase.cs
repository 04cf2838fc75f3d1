/*
 * Base for trigger-driven events. It tracks the non-trigger colliders inside its trigger and sets
 * apart those on the player's rigidbody. Subclass hooks run when the first player collider enters,
 * when the last one leaves, once per Revert for each, and on every enter or exit of other
 * colliders, each either at once or after eventDelay seconds, with optional analytics. Instances
 * register with UpdateOptimizer, whose shared late-update callback periodically clears destroyed
 * or inactive colliders by sending them through OnTriggerExit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class EventBase : MonoBehaviourBase
{
	protected Rigidbody player;
    /// <summary>
    /// True while at least one player collider is inside; the player may have several colliders.
    /// </summary>
    protected bool IsPlayerInTrigger { get { return (playerCollidersInTrigger.Count != 0); } }
	public float EventDelay { get { return eventDelay; } }
	public bool EventCompleted { get; protected set; }

	private bool hasPlayerEnteredTrigger;
	private bool hasPlayerExitedTrigger;

	/// <summary>
	/// Distinct player colliders inside; the count going from 0 to 1 and back to 0 drives the
	/// player enter and exit hooks.
	/// </summary>
	private readonly List<Collider> playerCollidersInTrigger = new List<Collider>();
	/// <summary>
	/// Every non-trigger collider that entered, player or not; OnTriggerExit removes them, and the
	/// cleanup also removes null or inactive ones.
	/// </summary>
	protected readonly List<Collider> overlappingColliders = new List<Collider>();

	/// <summary>
	/// Chooses whether entering and exiting send an analytics event.
	/// </summary>
	[SerializeField] protected Analytics analytics = new Analytics();
	[SerializeField] private float eventDelay;

    [Serializable]
    protected class Analytics
    {
        public bool fireEventOnEnter;
        public bool fireEventOnExit;
    }

	protected virtual void OnEnable()
	{
		player = AssetManager.Player.GetComponent<Rigidbody>();
        DelayedExecution.AddDelayedCallback(0.1f, () =>
        {
            ReferenceVerifier.VerifyAllReferences(this, ReferenceVerifier.VariableMode.ShownInInspector);
        });
        UpdateOptimizer.Register(this);
        // The static MassUpdate is set as the late-update callback for all EventBase instances.
        UpdateOptimizer.SetLateUpdateCallback<EventBase>(MassUpdate);
    }

    protected virtual void OnDisable()
    {
        UpdateOptimizer.UnRegister(this);
    }

    /// <summary>
    /// Static, so it counts MassUpdate calls across every instance.
    /// </summary>
    private static int fcnt = 0;

    private void OnTriggerEnter(Collider collider)
    {
        // Trigger colliders are ignored, so overlapping trigger volumes never notify each other.
        if (collider.isTrigger)
        {
            return;
        }

        overlappingColliders.Add(collider);

        if (collider.attachedRigidbody == player)
        {
            if (playerCollidersInTrigger.Contains(collider) == false)
            {
                playerCollidersInTrigger.Add(collider);
            }

            // Only the first player collider fires the hooks: if the player has two colliders, the
            // count goes 1 then 2, and only the call that reached 1 runs this block.
            if (playerCollidersInTrigger.Count == 1)
            {
                if (this.eventDelay == 0f)
                {
                    this.PlayerEnteredTrigger();
                }
                else
                {
                    DelayedExecution.AddDelayedCallback(this.eventDelay, this.PlayerEnteredTrigger);
                }

                this.ActivateAnalytics(this.analytics.fireEventOnEnter);

                // Cleared only by Revert, so the once-hook runs a single time per reset.
                if (this.hasPlayerEnteredTrigger == false)
                {
                    this.hasPlayerEnteredTrigger = true;

                    if (this.eventDelay == 0f)
                    {
                        this.PlayerEnteredTriggerOnce();
                    }
                    else
                    {
                        DelayedExecution.AddDelayedCallback(this.eventDelay, this.PlayerEnteredTriggerOnce);
                    }

                    this.ActivateAnalytics(this.analytics.fireEventOnEnter);
                }
            }
        }
        else
        {
            // Non-player colliders are not counted; each enter calls the hook.
            if (this.eventDelay == 0f)
            {
                this.OtherEnteredTrigger(collider);
            }
            else
            {
                // The lambda captures this collider, which may have been destroyed by the time the
                // delay ends.
                DelayedExecution.AddDelayedCallback(this.eventDelay, () => { this.OtherEnteredTrigger(collider); });
            }

            this.ActivateAnalytics(this.analytics.fireEventOnEnter);
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        // Trigger colliders that were ignored on enter are ignored on exit as well.
        if (collider != null && collider.isTrigger && !overlappingColliders.Contains(collider))
        {
            return;
        }

        // Remove deletes one occurrence, whether the collider turns out to be the player's or not.
        overlappingColliders.Remove(collider);

        var isPlayerCollider = (collider.attachedRigidbody == player);

        if (!isPlayerCollider)
        {
            // A collider that is destroyed, disabled or inactive is still treated as the player's
            // if its transform is the player's or TransformUtils.IsParentOf holds for the player's
            // transform and it.
            if (IsInactiveOrNull(collider))
            {
                if (this.player.transform == collider.transform || TransformUtils.IsParentOf(this.player.transform, collider.transform))
                {
                    isPlayerCollider = true;
                }
            }
        }

        if (isPlayerCollider)
        {
            if (playerCollidersInTrigger.Contains(collider))
            {
                playerCollidersInTrigger.Remove(collider);
            }

            // On exit the once-hook is scheduled before the regular hook, the reverse of the order
            // on enter.
            if (this.playerCollidersInTrigger.Count == 0)
            {
                if (this.hasPlayerExitedTrigger == false)
                {
                    this.hasPlayerExitedTrigger = true;

                    if (this.eventDelay == 0f)
                    {
                        this.PlayerExitedTriggerOnce();
                    }
                    else
                    {
                        DelayedExecution.AddDelayedCallback(this.eventDelay, this.PlayerExitedTriggerOnce);
                    }
                }

                if (this.eventDelay == 0f)
                {
                    this.PlayerExitedTrigger();
                }
                else
                {
                    DelayedExecution.AddDelayedCallback(this.eventDelay, this.PlayerExitedTrigger);
                }

                this.ActivateAnalytics(this.analytics.fireEventOnExit);
            }
        }
        else
        {
            if (this.eventDelay == 0f)
            {
                this.OtherExitedTrigger(collider);
            }
            else
            {
                DelayedExecution.AddDelayedCallback(this.eventDelay, () => { this.OtherExitedTrigger(collider); });
            }

            this.ActivateAnalytics(this.analytics.fireEventOnExit);
        }

        // Each exit, real or synthetic, runs the cleanup again.
        RemoveInvalidOrInactiveColliders(this);
    }

    /// <summary>
    /// Runs the cleanup only on every tenth call (10, 20, 30, ...) and skips entries that are not
    /// EventBase.
    /// </summary>
    private static void MassUpdate(IEnumerable<MonoBehaviour> evts)
    {
        fcnt++;
        
        if (fcnt % 10 == 0)
        {
            foreach(var mb in evts)
            {
                var e = mb as EventBase;

                if (e == null)
                {
                    continue;
                }

                RemoveInvalidOrInactiveColliders(e);
            }
        }
    }

    /// <summary>
    /// A customEventDelay of -1 means use eventDelay; any other value, including 0, overrides it.
    /// Nothing is sent unless fire is true and Settings.UseAnalytics is on.
    /// </summary>
    protected void ActivateAnalytics(bool fire, float customEventDelay = -1)
	{
		var eventDelay = this.eventDelay;
		if (customEventDelay != -1)
		{
			eventDelay = customEventDelay;
		}

		if (fire && Settings.UseAnalytics)
		{
			if (eventDelay == 0f)
			{
				// Fire event analytics immediately
				this.AnalyticsEvent();
			}
			else
			{
				DelayedExecution.AddDelayedCallback(eventDelay, this.AnalyticsEvent);
			}
		}
	}

	protected void AnalyticsEvent()
	{
		// The event is named after the runtime type, so each subclass reports its own name.
		GameAnalyticsEvent.SendEvent(this.GetType().ToString());
	}

	/// <summary>
	/// Treats a destroyed, disabled or inactive-in-hierarchy collider in the same way.
	/// </summary>
	private static bool IsInactiveOrNull(Collider collider)
	{
		return collider == null || !collider.enabled || !collider.gameObject.activeInHierarchy;
	}

    private static void RemoveInvalidOrInactiveColliders(EventBase e)
    {
        // When nothing overlaps, the player list is not cleaned either.
        if (e.overlappingColliders.Count > 0)
        {
            e.RemoveInvalidOverlappingColliders();
            e.RemoveInactiveColliders();
        }
    }

    private void RemoveInvalidOverlappingColliders()
    {
        overlappingColliders.RemoveAll(col => col == null);
        playerCollidersInTrigger.RemoveAll(col => col == null);
    }

    /// <summary>
    /// Finds the first inactive collider and sends it through OnTriggerExit as a synthetic exit,
    /// which removes it from the list and runs this cleanup again. It then rescans and recurses
    /// while any inactive one remains. The break is required because the list being indexed has
    /// changed.
    /// </summary>
    private void RemoveInactiveColliders()
    {
        for (int i = 0; i < overlappingColliders.Count; i++)
        {
            var col = overlappingColliders[i];
                var isInvalid = IsInactiveOrNull(col);

                if (isInvalid)
                {
                    this.OnTriggerExit(col);

                    var recheckBool = false;
                    for (int j = 0; j < overlappingColliders.Count; j++)
                    {
                        var col2 = overlappingColliders[j];

                        if (IsInactiveOrNull(col2))
                        {
                            recheckBool = true;
                            break;
                        }
                    }

                    if (recheckBool)
                    {
                        this.RemoveInactiveColliders();
                    }

                    break;
                }
            }
    }

	[ContextMenu("Reset Event")]
	public override void Revert()
	{
		hasPlayerEnteredTrigger = false;
		hasPlayerExitedTrigger = false;
		RevertEvent();
	}

	/// <summary>
	/// Empty hooks for subclasses; the enter and exit hooks run either at once or after eventDelay
	/// seconds.
	/// </summary>
	protected virtual void PlayerEnteredTrigger() { }
	protected virtual void PlayerEnteredTriggerOnce() { }
	protected virtual void OtherEnteredTrigger(Collider collider) { }
	protected virtual void PlayerExitedTrigger() { }
	protected virtual void PlayerExitedTriggerOnce() { }
	protected virtual void OtherExitedTrigger(Collider collider) { }
	protected virtual void InitiateEvent() { }
	protected virtual void RevertEvent() { }

	/// <summary>
	/// True if any overlapping collider belongs to rb, whether or not rb is the player's.
	/// </summary>
	public bool Contains(Rigidbody rb)
	{
		return overlappingColliders.Any(overlap => overlap.attachedRigidbody == rb);
	}
}
