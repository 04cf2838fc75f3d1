/*
 * Holds one current action state and one movement state for the character, and decides which
 * transitions are allowed through a table of flags for each action. MovementState values equal the
 * matching Supports bits in ActionStateFlags, so a movement state casts straight into a flag that
 * can be tested against the table. An action can start only when no other action is active, the
 * current movement state is supported and the character is grounded or the action allows flying. A
 * movement change is allowed only if the current action supports it. Static properties forward to
 * the singleton instance's fields, and the table is filled in OnEnable, so lookups made before
 * that throw KeyNotFoundException.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;


public class AnimationStateMachine : Singleton<AnimationStateMachine>
{
    public enum ActionState
    {
        None,
        Powers,
        Climb,
        DoorOpen,
        DrawerOpen,
        GravityGun,
        HandIKInteraction,
        Leaning,
        CrawlingPush,
        CustomAnimation,
        TeddyLight,
        Pushing,
        Inventory,
        RespawnAnimation,
    }

    [Flags]
    enum ActionStateFlags
    {
        None = 0,

        FlyingAllowed = 1,

        /// <summary>
        /// These Supports values are the MovementState numbers (1024, 2048, 4096, 8192, 32768);
        /// SupportsCurl takes 16384, the gap between Crawl and CrawlIdle, and has no movement state
        /// of its own. FlyingAllowed at 1 sits below all of them.
        /// </summary>
        SupportsIdle = (int)MovementState.Idle,
        SupportsWalk = (int)MovementState.Walk,
        SupportsRun = (int)MovementState.Run,
        SupportsCrawl = (int)MovementState.Crawl,
        SupportsCurl = 1 << 14,
        SupportsCrawlIdle = (int)MovementState.CrawlIdle,

        SupportsAnyStanding = SupportsIdle | SupportsWalk | SupportsRun,
        SupportsAnyCrawling = SupportsCrawl | SupportsCrawlIdle,
        SupportsAllMoving = SupportsIdle | SupportsWalk | SupportsRun | SupportsCrawl,
    }

    [Flags]
    public enum MovementState
    {
        /// <summary>
        /// Powers of two starting at 1024 keep each state a single bit that clashes neither with
        /// FlyingAllowed nor with SupportsCurl.
        /// </summary>
        Idle = 1024,
        Walk = 2048,
        Run = 4096,
        Crawl = 8192,
        CrawlIdle = 32768,
    }

    ActionState currentActionState;
    bool isCharacterGrounded;
    MovementState currentMovementState = MovementState.Idle;
    /// <summary>
    /// The table is static and OnEnable writes through the indexer rather than Add, so enabling
    /// again overwrites entries instead of throwing on duplicate keys.
    /// </summary>
    private static readonly Dictionary<ActionState, ActionStateFlags> actionFlags = new Dictionary<ActionState, ActionStateFlags>();
    ErrorReporter errorReporter = new ErrorReporter();

    /// <summary>
    /// The static event forwards to the instance's private event, so subscribing touches Instance.
    /// </summary>
    public static event Action<MovementState, MovementState> MovementStateChanged
    {
        add { Instance.movementStateChanged += value; }
        remove { Instance.movementStateChanged -= value; }
    }

    public static bool IsStanding
    {
        get { return !CrawlingController.IsCrawling; }
    }

    public static MovementState CurrentMovementState
    {
        get { return Instance.currentMovementState; }
        private set { Instance.currentMovementState = value; }
    }

    public static ActionState CurrentActionState
    {
        get { return Instance.currentActionState; }
        private set { Instance.currentActionState = value; }
    }
    
    /// <summary>
    /// OnEnable gives every ActionState member an entry, so this lookup only fails before the table
    /// is filled.
    /// </summary>
    static ActionStateFlags CurrentActionStateFlags
    {
        get { return actionFlags[CurrentActionState]; }
    }

    public static bool IsCharacterGrounded
    {
        get { return Instance.isCharacterGrounded; }
        set { Instance.isCharacterGrounded = value; }
    }

    private static ErrorReporter ErrorReporter
    {
        get { return Instance.errorReporter; }
        set { Instance.errorReporter = value; }
    }

    event Action<MovementState, MovementState> movementStateChanged;

    void OnEnable()
    {
        currentMovementState = MovementState.Idle;
        currentActionState = ActionState.None;

        // Only None allows every movement state, curling included; the other actions narrow the
        // set, and some of them also drop FlyingAllowed.
        actionFlags[ActionState.None] = ActionStateFlags.FlyingAllowed
            | ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCurl
            | ActionStateFlags.SupportsCrawlIdle;

        actionFlags[ActionState.Powers] = ActionStateFlags.FlyingAllowed
            | ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun;

        actionFlags[ActionState.Climb] = ActionStateFlags.FlyingAllowed
            | ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun;

        actionFlags[ActionState.DoorOpen] = ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCrawlIdle;

        actionFlags[ActionState.DrawerOpen] = ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCrawlIdle;

        actionFlags[ActionState.GravityGun] = ActionStateFlags.FlyingAllowed
            | ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCrawlIdle;

        actionFlags[ActionState.HandIKInteraction] = ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk;

        actionFlags[ActionState.Leaning] = ActionStateFlags.SupportsAnyStanding;

        actionFlags[ActionState.CrawlingPush] = ActionStateFlags.SupportsAnyCrawling;

        actionFlags[ActionState.CustomAnimation] = ActionStateFlags.SupportsAnyStanding;

        actionFlags[ActionState.TeddyLight] = ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCrawlIdle;

        actionFlags[ActionState.Pushing] = ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk;

        actionFlags[ActionState.Inventory] = ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCrawlIdle;

        actionFlags[ActionState.RespawnAnimation] = ActionStateFlags.FlyingAllowed
            | ActionStateFlags.SupportsIdle
            | ActionStateFlags.SupportsWalk
            | ActionStateFlags.SupportsRun
            | ActionStateFlags.SupportsCrawl
            | ActionStateFlags.SupportsCrawlIdle;

        isCharacterGrounded = true;
    }

    [Conditional("UNITY_EDITOR")]
    private static void ErrorCheck()
    {
        var uniqueHandlers = new HashSet<Delegate>();
        foreach (var handler in Instance.movementStateChanged.GetInvocationList())
        {
            if (uniqueHandlers.Contains(handler))
            {
                var component = (UnityEngine.Component) handler.Target;
                ErrorReporter.ErrorOnce(String.Format("Found duplicate event listener for MovementStateChanged: {0}/{1}", component.GetType().Name, handler.Method), null);
            }

            uniqueHandlers.Add(handler);
        }
    }

    private static ActionStateFlags MovementStateToFlag(MovementState movementState)
    {
        // A direct cast is enough because each MovementState value equals its Supports bit.
        return (ActionStateFlags) movementState;
    }

    public static bool CanEnterMovementState(MovementState movementStateToEnter)
    {
        var flag = MovementStateToFlag(movementStateToEnter);

        // Example: during Leaning (standing flags only), asking for Crawl (8192) gives zero after
        // the AND, so the change is refused.
        if ((CurrentActionStateFlags & flag) == ActionStateFlags.None)
        {
            return false;
        }

        return true;
    }

    public static bool TryEnterMovementState(MovementState movementStateToEnter)
    {
        // Asking for the current state succeeds without raising the event.
        if (CurrentMovementState == movementStateToEnter)
        {
            return true;
        }

        if (CanEnterMovementState(movementStateToEnter))
        {
            if (Instance.movementStateChanged != null)
            {
                // Handlers receive (new, old) before the field is written, so during the callback
                // CurrentMovementState still reads the old value.
                Instance.movementStateChanged(movementStateToEnter, CurrentMovementState);
            }
            CurrentMovementState = movementStateToEnter;
            return true;
        }

        return false;
    }

    public static bool CanEnterActionState(ActionState state)
    {
        // Only one action may be active at a time.
        if (CurrentActionState != ActionState.None)
        {
            return false;
        }

        var movementFlag = MovementStateToFlag(CurrentMovementState);
        var flags = actionFlags[state];
        // Example: while crawling, Powers is refused because its flags hold no Crawl bit.
        if ((movementFlag & flags) == 0)
        {
            return false;
        }
        // In the air only actions with FlyingAllowed may start; DoorOpen, for instance, lacks it.
        if (!IsCharacterGrounded && (flags & ActionStateFlags.FlyingAllowed) == 0)
        {
            return false;
        }
        return true;
    }

    public static bool TryEnterActionState(ActionState stateToEnter)
    {
        // Re-requesting the active action skips all checks and succeeds, so callers can ask
        // repeatedly.
        if (stateToEnter == CurrentActionState || CanEnterActionState(stateToEnter))
        {
            EnterActionState(stateToEnter);
            return true;
        }
        return false;
    }


    static void EnterActionState(ActionState stateToEnter)
    {
        CurrentActionState = stateToEnter;
    }

    public static void LeaveActionState(ActionState stateToLeave)
    {
        CurrentActionState = ActionState.None;
    }

}
