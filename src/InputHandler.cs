/*
 * Turns each frame's keyboard, mouse or gamepad input into per-action flag bytes and passes them
 * to listeners in priority order. It also samples the look and movement sticks and keeps a time
 * window of look deltas for smoothing. Update first reads input through either the keyboard or the
 * joystick path into the shared keyStates array, asking KeybindingsMapper which key or button
 * belongs to each action. InvokeCallbacks then walks every action and calls the listeners
 * registered for each set bit. OnEnable must run before any dispatch, because it builds
 * allCallbacks and registers the listeners. Other code polls the static state through
 * IsActionPressed, IsActionHeld, IsMovingInDirection and the average-delta properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

using Object = UnityEngine.Object;


public class InputHandler : MonoBehaviour {
    
    /// <summary>
    /// One byte of KeyState flags per action, indexed by the action's integer value and overwritten
    /// by the read step each frame. Because it is static, every reader sees the last frame's
    /// values.
    /// </summary>
    private static readonly byte[] keyStates = new byte[(int)KeybindingsMapper.Action.NumActions];

    /// <summary>
    /// Returning true stops the later listeners in the same dispatch pass for that action.
    /// </summary>
    public delegate bool ActionCallback();
    /// <summary>
    /// Pairs a listener with the KeyState flags it reacts to. The fields are readonly, so a
    /// registration cannot change after it is made.
    /// </summary>
    public class Callback
    {
        public readonly ActionCallback callbackFunction;
        public readonly KeyState keyStateToListenFor;
        public Callback(ActionCallback callbackFunc,KeyState keyState)
        {
            callbackFunction = callbackFunc;
            keyStateToListenFor = keyState;
        }
    }
    /// <summary>
    /// One list per action, kept sorted by ascending priority. It is built in OnEnable and is null
    /// until then.
    /// </summary>
    private static List<CallbackAndPrio>[] allCallbacks;

    /// <summary>
    /// While false, the read step stops sampling buttons and reports keys that were held as
    /// released. A level load sets it back to true.
    /// </summary>
    public static bool acceptMovementInput = true;
    /// <summary>
    /// While false, Update records a zero look delta each frame instead of reading the mouse or the
    /// right stick.
    /// </summary>
    public static bool acceptRotationInput = true;
    // MouseDeltas
    private static readonly Queue<MouseDelta> mouseHistory = new Queue<MouseDelta>();
    /// <summary>
    /// Receives the same per-frame delta as mouseHistory and is pruned with the same cut-off.
    /// </summary>
    private static readonly Queue<MouseDelta> joystickHistory = new Queue<MouseDelta>();
    /// <summary>
    /// One look sample with the wall-clock time it was recorded, which is used for age-based
    /// pruning.
    /// </summary>
    public struct MouseDelta {
        public Vector2 mouseDelta;
        public DateTime time;
    }
    public static Vector2 CurrentMouseDelta { get; private set; }
    /// <summary>
    /// Arithmetic mean of the queued deltas; an empty queue returns the fallback instead of
    /// dividing by zero. Example: deltas (2,0) and (4,2) give (3,1).
    /// </summary>
    static Vector2 CalculateAverage(Queue<MouseDelta> deltas, Vector2 fallback)
    {
        Vector2 sum = Vector2.zero;
        foreach (MouseDelta delta in deltas)
        {
            sum += delta.mouseDelta;
        }
        if (deltas.Count == 0)
        {
            return fallback;
        }
        return sum/deltas.Count;
    }
    /// <summary>
    /// Smoothed look input: the mean of the recent window, or this frame's delta when the window is
    /// empty.
    /// </summary>
    public static Vector2 AverageMouseDelta
    {
        get
        {
            return CalculateAverage(mouseHistory, CurrentMouseDelta);
        }
    }
    // Gamepad sticks
    public static Vector2 CurrentLookJoystick { get; private set; }
    public static Vector2 CurrentMovementJoystick { get; private set; }
    /// <summary>
    /// Same averaging over joystickHistory, falling back to the current right-stick value when the
    /// window is empty.
    /// </summary>
    public static Vector2 AverageLookJoystick
    {
        get
        {
            return CalculateAverage(joystickHistory, CurrentLookJoystick);
        }
    }
    /// <summary>
    /// A stick axis must go past this value before IsMovingInDirection reports movement. At x =
    /// -0.05 neither left nor right is reported; at x = -0.3, left is.
    /// </summary>
    private const float joystickMovementDeadZone = .1f;

    /// <summary>
    /// Listeners run in ascending priority, so MinPriority runs first for its action and
    /// MaxPriority runs last.
    /// </summary>
    public const int MaxPriority = int.MaxValue;
    public const int MinPriority = int.MinValue;

    /// <summary>
    /// Frame number of the last refresh; it starts at -1 so the first call on any frame passes the
    /// check.
    /// </summary>
    private static int lastGamepadRefreshFrame = -1;
    public static void RefreshGamepads()
    {
        if (Time.frameCount > lastGamepadRefreshFrame)
        {
            lastGamepadRefreshFrame = Time.frameCount;
        }
    }
    /// <summary>
    /// Flags, so one frame's state can combine bits: the frame a key goes down usually carries
    /// KeyPressed | KeyHeld = 0x5.
    /// </summary>
    [FlagsAttribute]
    public enum KeyState
    {
        KeyPressed = 0x1,
        KeyReleased = 0x2,
        KeyHeld = 0x4
    };
    /// <summary>
    /// Wraps the delegate and re-sorts the action's list after every add, so order follows priority
    /// rather than registration order. Listeners with equal priority have no guaranteed relative
    /// order, because List.Sort is not stable.
    /// </summary>
    private static void AddListener(ActionCallback callback, KeybindingsMapper.Action actionToListenFor, int priority, KeyState keyState)
    {
        Callback callbackPointer = new Callback(callback, keyState);
        List<CallbackAndPrio> callbacksForAction = allCallbacks[(int)actionToListenFor];
        callbacksForAction.Add(new CallbackAndPrio() { priority = priority, callback = callbackPointer });
        callbacksForAction.Sort((CallbackAndPrio lhs,CallbackAndPrio rhs) => { return lhs.priority.CompareTo(rhs.priority); } );
    }
    /// <summary>
    /// Removes the first listener on the action whose priority equals the given value, so priority
    /// works as the key. If nothing matches, RemoveAt(-1) throws, and the catch logs the exception
    /// instead of letting it propagate.
    /// </summary>
    public static void RemoveListener(KeybindingsMapper.Action action, int priority)
    {
        try
        {
            int removeAtIndex = -1;
            List<CallbackAndPrio> callbacksForAction = allCallbacks[(int)action];
            for (int i = 0; i < callbacksForAction.Count; ++i)
            {
                CallbackAndPrio callbackAndPrio = callbacksForAction[i];
                if (callbackAndPrio.priority == priority)
                {
                    removeAtIndex = i;
                    break;
                }
            }
            callbacksForAction.RemoveAt(removeAtIndex);
        }
        catch(Exception exception)
        {
            Debug.LogError(string.Format("InputHandler.RemoveListener failed: {0}", exception.Message));
        }
    }
    /// <summary>
    /// Returns the raw flags from the last read. An action with no binding stays at 0, because the
    /// read step never writes its slot.
    /// </summary>
    public static KeyState GetKeyStateForAction(KeybindingsMapper.Action action)
    {
        byte keyState = keyStates[(int)action];
        return (KeyState)keyState;
    }

    public static bool IsActionPressed(KeybindingsMapper.Action action)
    {
        return (GetKeyStateForAction(action) & KeyState.KeyPressed) != 0;
    }
    public static bool IsActionReleased(KeybindingsMapper.Action action)
    {
        return (GetKeyStateForAction(action) & KeyState.KeyReleased) != 0;
    }
    public static bool IsActionHeld(KeybindingsMapper.Action action)
    {
        return (GetKeyStateForAction(action) & KeyState.KeyHeld) != 0;
    }

    /// <summary>
    /// In joystick mode the answer comes from the left stick compared against the dead zone;
    /// otherwise it comes from the movement key's held bit. Any other action falls through both
    /// switches to the exception, in either mode.
    /// </summary>
    public static bool IsMovingInDirection(KeybindingsMapper.Action action)
    {
        if (Settings.UseJoystick)
        {
            switch (action)
            {
                case KeybindingsMapper.Action.MoveLeft:
                    return CurrentMovementJoystick.x < -joystickMovementDeadZone;
                case KeybindingsMapper.Action.MoveRight:
                    return CurrentMovementJoystick.x > joystickMovementDeadZone;
                case KeybindingsMapper.Action.MoveForward:
                    return CurrentMovementJoystick.y > joystickMovementDeadZone;
                case KeybindingsMapper.Action.MoveBackward:
                    return CurrentMovementJoystick.y < -joystickMovementDeadZone;
            }
        }
        else
        {
            switch (action)
            {
                case KeybindingsMapper.Action.MoveForward:
                case KeybindingsMapper.Action.MoveBackward:
                case KeybindingsMapper.Action.MoveLeft:
                case KeybindingsMapper.Action.MoveRight:
                    return IsActionHeld(action);
            }
        }
        throw new ArgumentOutOfRangeException(
            "action", 
            string.Format(
                "You called InputHandler.IsMoving with an action which does not correspond to movement. Use IsActionHeld instead. Action={0}",
                action
                )
            );
    }

    /// <summary>
    /// Unity calls this after a scene load. Turning both input kinds back on keeps a lock set in
    /// the previous level from carrying over.
    /// </summary>
    void OnLevelWasLoaded(int levelID)
    {
        acceptMovementInput = true;
        acceptRotationInput = true;
    }

    /// <summary>
    /// Builds fresh empty lists for every action before registering, so enabling again replaces
    /// earlier registrations instead of adding duplicates.
    /// </summary>
    void OnEnable()
    {
        allCallbacks = new List<CallbackAndPrio>[(int)KeybindingsMapper.Action.NumActions];
        for (int i = 0; i < (int)KeybindingsMapper.Action.NumActions; ++i)
        {
            allCallbacks[i] = new List<CallbackAndPrio>(0);
        }
        RegisterListeners();
    }

    /// <summary>
    /// Looks up the player's components and the scene's GravityGunSingular, then registers their
    /// handlers, so these objects must exist when OnEnable runs.
    /// </summary>
    void RegisterListeners()
    {
        var player = AssetManager.Player;

        var kidScript = player.GetComponent<KidController>();
        var gun = (GravityGunSingular)FindObjectOfType(typeof(GravityGunSingular));
        var climbScript = player.GetComponent<Climbing>();
        var doorOpener = player.GetComponent<DoorOpener>();
        var drawerOpener = player.GetComponent<DrawerOpener>();
        var pushScript = player.GetComponent<Pushing>();
        var teddyScript = player.GetComponent<TeddyLight3>();

        // Jump's press listener and the climb check (held, priority 20) react to different states.
        // They therefore run in separate dispatch passes, and a true return from one does not stop
        // the other.
        AddListener(kidScript.OnCrawlKeyPressed, KeybindingsMapper.Action.Crawl, MaxPriority, KeyState.KeyPressed);
        AddListener(kidScript.OnJumpPressed, KeybindingsMapper.Action.Jump, MinPriority, KeyState.KeyPressed);

        // LeftMouse presses run teddy light (20), gun (30), pushing (41), drawer (50), then door
        // (60), and the first to return true stops the rest. Releases run gun (32), pushing (43),
        // drawer (52), then door (62).
        AddListener(gun.MousePressed, KeybindingsMapper.Action.LeftMouse, 30, KeyState.KeyPressed);
        AddListener(gun.OnLeftMouseReleased, KeybindingsMapper.Action.LeftMouse, 32, KeyState.KeyReleased);
        AddListener(gun.OnRightMousePressed, KeybindingsMapper.Action.RightMouse, 33, KeyState.KeyPressed);
        // The same handler is registered on Throw; Throw and RightMouse have separate lists, so
        // sharing priority 33 causes no conflict.
        AddListener(gun.OnRightMousePressed, KeybindingsMapper.Action.Throw, 33, KeyState.KeyPressed);
        AddListener(climbScript.TryStartClimbing, KeybindingsMapper.Action.Jump, 20, KeyState.KeyHeld);

        AddListener(doorOpener.OnMousePressed, KeybindingsMapper.Action.LeftMouse, 60, KeyState.KeyPressed);
        AddListener(doorOpener.OnMouseReleased, KeybindingsMapper.Action.LeftMouse, 62, KeyState.KeyReleased);

        AddListener(drawerOpener.OnMousePressed, KeybindingsMapper.Action.LeftMouse, 50, KeyState.KeyPressed);
        AddListener(drawerOpener.OnMouseReleased, KeybindingsMapper.Action.LeftMouse, 52, KeyState.KeyReleased);

        AddListener(pushScript.OnMousePressed, KeybindingsMapper.Action.LeftMouse, 41, KeyState.KeyPressed);
        AddListener(pushScript.OnMouseReleaseed, KeybindingsMapper.Action.LeftMouse, 43, KeyState.KeyReleased);

        AddListener(teddyScript.OnKeyPressed, KeybindingsMapper.Action.TeddyLight, 1, KeyState.KeyPressed);
        AddListener(teddyScript.OnLeftMousePressed, KeybindingsMapper.Action.LeftMouse, 20, KeyState.KeyPressed);

        AddListener(Inventory.OnKeyPressed, KeybindingsMapper.Action.InventoryMenu, 1, KeyState.KeyPressed);
        AddListener(VRInterface.ResetDevicePose, KeybindingsMapper.Action.VRResetOrientation, 1, KeyState.KeyPressed);
    }

    /// <summary>
    /// Key states are read and listeners dispatched before the sticks and mouse are sampled, so
    /// listeners in this frame still see last frame's CurrentMouseDelta and stick values.
    /// </summary>
    void Update()
    {
        if (Settings.UseJoystick)
        {
            RefreshGamepads();
            HandleJoystickInput();
        }
        else
        {
            HandleKeyboardInput();
        }
        InvokeCallbacks();


        Vector2 mouseDelta = Vector2.zero;
        // When rotation is locked, a zero sample is still queued, so the averages fall to zero
        // over one smoothing window.
        if (acceptRotationInput)
        {
            if (Settings.UseJoystick)
            {
                InControl.InputDevice inputDevice = InControl.InputManager.ActiveDevice;

                CurrentLookJoystick = inputDevice.RightStick.Vector;

                mouseDelta = CurrentLookJoystick;
            }
            else
            {
                mouseDelta = new Vector2(Input.GetAxis("mouse x"), Input.GetAxis("mouse y"));
            }
        }

        if(acceptMovementInput && Settings.UseJoystick)
        {
            InControl.InputDevice inputDevice = InControl.InputManager.ActiveDevice;
            CurrentMovementJoystick = inputDevice.LeftStick.Vector;
        }
        CurrentMouseDelta = mouseDelta;
        // Each new sample is stamped with the current time, so it survives the pruning that
        // follows whenever the smoothing time is not negative.
        mouseHistory.Enqueue(new MouseDelta() { mouseDelta = mouseDelta, time = DateTime.Now });
        joystickHistory.Enqueue(new MouseDelta() { mouseDelta = mouseDelta, time = DateTime.Now });
        RemoveOldMouseDeltas();
    }

    /// <summary>
    /// Rebuilds each bound action's flags from Unity's Input for this frame. Actions whose key is
    /// KeyCode.None are skipped and keep their old bits.
    /// </summary>
    private void ReadKeyboardStates()
    {
        for (int i = 0; i < (int)KeybindingsMapper.Action.NumActions; ++i)
        {
            KeyCode key = KeybindingsMapper.GetKeyCodeFromAction((KeybindingsMapper.Action)i);
            if (key == KeyCode.None)
            {
                continue;
            }
            bool keyDown, keyUp, keyHeld;
            // With input locked, a key held last frame is reported as released for exactly one
            // frame, so release listeners still run. On the next frame no held bit is present, and
            // the state drops to 0.
            if (!acceptMovementInput)
            {
                byte last = keyStates[i];
                bool held = (last & (byte)KeyState.KeyHeld) == (byte)KeyState.KeyHeld;
                keyDown = false;
                keyUp = false;
                keyHeld = false;
                if (held)
                {
                    keyUp = true;
                }
            }
            else
            {
                // Mouse buttons are read by index instead of key code: Mouse2 gives index 2.
                if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
                {
                    int mouseIndex = (int)key - (int)KeyCode.Mouse0;
                    keyDown = Input.GetMouseButtonDown(mouseIndex);
                    keyUp = Input.GetMouseButtonUp(mouseIndex);
                    keyHeld = Input.GetMouseButton(mouseIndex);
                }
                else
                {
                    keyDown = Input.GetKeyDown(key);
                    keyUp = Input.GetKeyUp(key);
                    keyHeld = Input.GetKey(key);
                }
            }
            byte newBits = 0;
            if (keyDown)
            {
                newBits |= (byte)KeyState.KeyPressed;

            }
            if (keyUp)
            {
                newBits |= (byte)KeyState.KeyReleased;
            }
            if (keyHeld)
            {
                newBits |= (byte)KeyState.KeyHeld;
            }
            keyStates[i] = newBits;
        }
    }


    /// <summary>
    /// Follows the same rules as the keyboard path, but reads the button bound in KeybindingsMapper
    /// from the active InControl device. InputControlType.Count counts as no binding.
    /// </summary>
    private void ReadJoystickState(InControl.InputDevice gamepad)
    {
        for (int i = 0; i < (int)KeybindingsMapper.Action.NumActions; ++i)
        {
            var action = (KeybindingsMapper.Action)i;
            if(!KeybindingsMapper.HasJoystickBindingForAction(action))
            {
                continue;
            }
            InControl.InputControlType button = KeybindingsMapper.GetJoystickButtonForAction(action);
            if (button == InControl.InputControlType.Count)
            {
                continue;
            }
            if (acceptMovementInput)
            {
                InControl.InputControl control = gamepad.GetControl(button);
                byte newBits = 0;
                if (control.WasPressed)
                {
                    newBits |= (byte)KeyState.KeyPressed;
                }
                if (control.WasReleased)
                {
                    newBits |= (byte)KeyState.KeyReleased;
                }
                if (control.IsPressed)
                {
                    newBits |= (byte)KeyState.KeyHeld;
                }
                keyStates[i] = newBits;
            }
            else
            {
                // With input locked, a previously held button gives one frame of KeyReleased and
                // then 0, matching the keyboard path.
                byte last = keyStates[i];
                bool held = (last & (byte)KeyState.KeyHeld) == (byte)KeyState.KeyHeld;

                keyStates[i] = held ? (byte)KeyState.KeyReleased : (byte)0;
            }
        }
    }

    void HandleKeyboardInput()
    {
        ReadKeyboardStates();
    }

    void HandleJoystickInput()
    {
        InControl.InputDevice gamepad = InControl.InputManager.ActiveDevice;
        ReadJoystickState(gamepad);
    }

    /// <summary>
    /// For each action, dispatches pressed, then released, then held as three separate passes; a
    /// true return ends only the current pass.
    /// </summary>
    void InvokeCallbacks()
    {
        for (int i = 0; i < (int)KeybindingsMapper.Action.NumActions; ++i)
        {
            KeybindingsMapper.Action action = (KeybindingsMapper.Action)i;
            byte state = keyStates[i];
            if ((state & (byte)KeyState.KeyPressed) != 0)
            {
                InvokeCallbacksForAction(action, KeyState.KeyPressed);
            }
            if ((state & (byte)KeyState.KeyReleased) != 0)
            {
                InvokeCallbacksForAction(action, KeyState.KeyReleased);
            }
            if ((state & (byte)KeyState.KeyHeld) != 0)
            {
                InvokeCallbacksForAction(action, KeyState.KeyHeld);
            }
        }
    }

    /// <summary>
    /// Time-ordered queues, so pruning only has to look at the front. Example: a smoothing time of
    /// 0.1 s at about 60 frames per second keeps roughly six samples.
    /// </summary>
    void RemoveOldMouseDeltas()
    {
        DateTime now = DateTime.Now;
        DateTime cutOffPoint = now - TimeSpan.FromSeconds((double)Settings.MouseSmoothing);
        while (mouseHistory.Count != 0 && mouseHistory.Peek().time < cutOffPoint)
        {
            mouseHistory.Dequeue();
        }
        while (joystickHistory.Count != 0 && joystickHistory.Peek().time < cutOffPoint)
        {
            joystickHistory.Dequeue();
        }
    }
    /// <summary>
    /// Walks the action's list in priority order and calls only the listeners whose flags overlap
    /// the state being dispatched.
    /// </summary>
    private static void InvokeCallbacksForAction(KeybindingsMapper.Action action, KeyState keyState)
    {
        foreach (CallbackAndPrio prioAndCallback in allCallbacks[(int)action])
        {
            bool shouldInvoke = (prioAndCallback.callback.keyStateToListenFor & keyState) != 0;
            if (shouldInvoke)
            {
                InputHandler.ActionCallback actionCallback = prioAndCallback.callback.callbackFunction;
                bool stopPropagation = actionCallback();
                if (stopPropagation)
                {
                    break;
                }
            }
        }
    }
}   // Input Handler
