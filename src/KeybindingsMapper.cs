/*
 * Holds the current keyboard, mouse and gamepad bindings for each action and converts between keys
 * and actions. Keyboard bindings live in two dictionaries that are inverse maps, key to action and
 * action to key, both storing enum values as ints. Gamepad bindings map each action to one
 * InControl control type. Lookups return NumActions, KeyCode.None or a logged default when nothing
 * is bound. The serialization region exports and imports these maps as enum-keyed dictionaries and
 * can build default sets while leaving the live bindings as they were.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/*
 * This class maps keycodes to actions. Keycodes are an enum provided by Unity and they're basically unique identifiers
 * for every key on the keyboard.
*/
public static class KeybindingsMapper {
    
    /// <summary>
    /// The order gives each action its index into InputHandler's arrays. NumActions is the count
    /// and also serves as the "no action" result, so it must stay last.
    /// </summary>
    public enum Action {
        MoveForward,
        MoveBackward,
        MoveLeft,
        MoveRight,
        LeanLeft,
        LeanRight,
        Jump,
        Sprint,
        Throw,
        Crawl,
        ActionKey,
        TeddyLight,
        LeftMouse,
        RightMouse,
        MiddleMouse,
        InventoryMenu,
        Console,
        VRResetOrientation,

        NumActions
    }

    /// <summary>
    /// The key-to-action map feeds GetActionFromKeyCode; the action-to-key map below drives the
    /// keyboard read loop.
    /// </summary>
    private static Dictionary<int, int> keyBindings = new Dictionary<int, int>();
    private static Dictionary<int, int> reverseKeyBindings = new Dictionary<int, int>();
    /// <summary>
    /// Each action maps to one control, but several actions may share a control, as LeftBumper does
    /// by default.
    /// </summary>
    private static Dictionary<KeybindingsMapper.Action, InControl.InputControlType> joystickKeyBindings = new Dictionary<KeybindingsMapper.Action, InControl.InputControlType>();

    public static Action GetActionFromKeyCode(KeyCode key)
    {
        int action;

        if (keyBindings.TryGetValue((int)key, out action))
        {
            return (Action)action;
        }
        else
        {
            return KeybindingsMapper.Action.NumActions;
        }
    }

    public static KeyCode GetKeyCodeFromAction(Action action)
    {
        int key;
        if (reverseKeyBindings.TryGetValue((int)action, out key))
        {
            return (KeyCode)key;
        }
        else
        {
            return KeyCode.None;
        }
    }

    public static bool HasJoystickBindingForAction(KeybindingsMapper.Action action)
    {
        return joystickKeyBindings.ContainsKey(action);
    }

    /// <summary>
    /// When the action is unbound, logs an error, stores the default from
    /// DefaultControlTypeForAction and returns it, so later calls find a binding.
    /// </summary>
    public static InControl.InputControlType GetJoystickButtonForAction(Action action)
    {
        if(!HasJoystickBindingForAction(action))
        {
            Debug.LogError(string.Format("No button bound to '{0}'!!! Setting default", action));
            SetJoystickKeybinding(DefaultControlTypeForAction(action), action);
        }
        return joystickKeyBindings[action];
    }

    /// <summary>
    /// Linear search; when a control is bound to several actions, it returns whichever one the
    /// dictionary enumerates first.
    /// </summary>
    public static Action GetActionForJoystickButton(InControl.InputControlType button)
    {
        foreach(var kvp in joystickKeyBindings)
        {
            if(kvp.Value == button)
            {
                return kvp.Key;
            }
        }
        return KeybindingsMapper.Action.NumActions;
    }

    /// <summary>
    /// Keeps one key per action and one action per key by dropping the action's old key, dropping
    /// the key's old action, then linking both ways. Example: binding Mouse1 to Throw after
    /// RightMouse removes RightMouse's action-to-key entry, so after the defaults load, RightMouse
    /// has no key.
    /// </summary>
    public static void SetKeybinding(KeyCode key, Action action)
    {
        keyBindings.Remove((int)GetKeyCodeFromAction(action));

        // Remove the key from being bound to other actions (unity doesn't allow you to change the layouts through things like xkbmap so this is practically the same thing).
        reverseKeyBindings.Remove((int)GetActionFromKeyCode(key));        

        keyBindings[(int)key] = (int)action;
        reverseKeyBindings[(int)action] = (int)key;
    }

    /// <summary>
    /// Overwrites any earlier control for the action; unlike the keyboard maps, it does not unbind
    /// other actions on the same control.
    /// </summary>
    public static void SetJoystickKeybinding(InControl.InputControlType button, Action action)
    {
        joystickKeyBindings[action] = button;
    }

    /// <summary>
    /// Both loaders clear their maps before filling them.
    /// </summary>
    public static void LoadDefaultConfig()
    {
        LoadDefaultKeyboardBindings();
        LoadDefaultJoystickBindings();
    }

    private static void LoadDefaultKeyboardBindings()
    {
        keyBindings.Clear();
        reverseKeyBindings.Clear();
        SetKeybinding(KeyCode.W, Action.MoveForward);
        SetKeybinding(KeyCode.S, Action.MoveBackward);
        SetKeybinding(KeyCode.A, Action.MoveLeft);
        SetKeybinding(KeyCode.D, Action.MoveRight);
        SetKeybinding(KeyCode.Q, Action.LeanLeft);
        SetKeybinding(KeyCode.E, Action.LeanRight);
        SetKeybinding(KeyCode.Space, Action.Jump);
        SetKeybinding(KeyCode.LeftShift, Action.Sprint);
        SetKeybinding(KeyCode.LeftControl, Action.Crawl);
        SetKeybinding(KeyCode.R, Action.ActionKey);
        SetKeybinding(KeyCode.F, Action.TeddyLight);
        SetKeybinding(KeyCode.Tab, Action.InventoryMenu);
        SetKeybinding(KeyCode.Mouse0, Action.LeftMouse);
        SetKeybinding(KeyCode.Mouse1, Action.RightMouse);
        SetKeybinding(KeyCode.Mouse1, Action.Throw);
        SetKeybinding(KeyCode.Mouse2, Action.MiddleMouse);
        // Console is stored with KeyCode.None, so the keyboard read loop skips it.
        SetKeybinding(KeyCode.None, Action.Console);
        SetKeybinding(KeyCode.T, Action.VRResetOrientation);
    }

    private static void LoadDefaultJoystickBindings()
    {
        joystickKeyBindings.Clear();
        SetJoystickKeybinding(InControl.InputControlType.Action1, Action.Jump);
        SetJoystickKeybinding(InControl.InputControlType.Action2, Action.Crawl);
        SetJoystickKeybinding(InControl.InputControlType.Action3, Action.TeddyLight);
        SetJoystickKeybinding(InControl.InputControlType.Action4, Action.InventoryMenu);

        SetJoystickKeybinding(InControl.InputControlType.LeftBumper, Action.Sprint);
        // Sprint and Throw both read LeftBumper. The movement actions get no button here, so the
        // gamepad read loop skips them.
        SetJoystickKeybinding(InControl.InputControlType.LeftBumper, Action.Throw);
        SetJoystickKeybinding(InControl.InputControlType.RightBumper, Action.LeftMouse);
        SetJoystickKeybinding(InControl.InputControlType.LeftStickButton, Action.ActionKey);
        SetJoystickKeybinding(InControl.InputControlType.LeftTrigger, Action.LeanLeft);
        SetJoystickKeybinding(InControl.InputControlType.RightTrigger, Action.LeanRight);
    }

    /// <summary>
    /// Matches the defaults above. Any action without a default, such as the movement or
    /// MiddleMouse actions, logs an error and gets Action1.
    /// </summary>
    private static InControl.InputControlType DefaultControlTypeForAction(KeybindingsMapper.Action action)
    {
        switch (action)
        {
            case Action.Jump:
                return InControl.InputControlType.Action1;
            case Action.Crawl:
                return InControl.InputControlType.Action2;
            case Action.TeddyLight:
                return InControl.InputControlType.Action3;
            case Action.InventoryMenu:
                return InControl.InputControlType.Action4;
            case Action.Sprint:
                return InControl.InputControlType.LeftBumper;
            case Action.Throw:
                return InControl.InputControlType.LeftBumper;
            case Action.LeftMouse:
                return InControl.InputControlType.RightBumper;
            case Action.ActionKey:
                return InControl.InputControlType.LeftStickButton;
            case Action.LeanLeft:
                return InControl.InputControlType.LeftTrigger;
            case Action.LeanRight:
                return InControl.InputControlType.RightTrigger;
            default:
                Debug.LogError("Shouldn't reach this line");
                return InControl.InputControlType.Action1;
        }
    }
    #region Serialized bindings

    /// <summary>
    /// Builds the defaults and then puts the user's keyboard maps back. The joystick variant below
    /// builds its defaults in a separate map and leaves the live bindings untouched.
    /// </summary>
    public static Dictionary<KeybindingsMapper.Action, KeyCode> GetSerializableDefaultKeybindings()
    {
        // LoadDefaultKeyboardBindings clears and refills the shared fields, so they are copied
        // first and the copies are put back as the fields afterwards.
        var oldKeybindings = new Dictionary<int, int>(keyBindings);
        var oldReverseKeybindings = new Dictionary<int, int>(reverseKeyBindings);
        LoadDefaultKeyboardBindings();
        Dictionary<KeybindingsMapper.Action, KeyCode> serializableKeyBindings = reverseKeyBindings.ToDictionary(p => (Action)p.Key, p => (KeyCode)p.Value);
        keyBindings = oldKeybindings;
        reverseKeyBindings = oldReverseKeybindings;
        return serializableKeyBindings;
    }

    public static Dictionary<KeybindingsMapper.Action, InControl.InputControlType> GetSerializableDefaultJoystickBindings()
    {
        // Swaps in a new dictionary for the load and then swaps the old reference back; the
        // returned map is the one the load filled.
        var oldJoystickBindings = joystickKeyBindings;
        joystickKeyBindings = new Dictionary<KeybindingsMapper.Action, InControl.InputControlType>();
        LoadDefaultJoystickBindings();
        var defaultJoystickBindings = joystickKeyBindings;
        joystickKeyBindings = oldJoystickBindings;
        return defaultJoystickBindings;
    }

    public static Dictionary<KeybindingsMapper.Action, KeyCode> GetSerializableKeybindings()
    {
        // An empty action-to-key map is treated as not yet loaded. The result is a new dictionary,
        // so callers can change it without affecting the live bindings.
        if (reverseKeyBindings.Count == 0)
        {
            LoadDefaultKeyboardBindings();
        }
        Dictionary<KeybindingsMapper.Action, KeyCode> serializableKeyBindings = reverseKeyBindings.ToDictionary(p => (Action)p.Key, p => (KeyCode)p.Value);

        return serializableKeyBindings;
    }

    public static Dictionary<KeybindingsMapper.Action, InControl.InputControlType> GetSerializableJoystickBindings()
    {
        if(joystickKeyBindings == null || joystickKeyBindings.Count == 0)
        {
            LoadDefaultJoystickBindings();
        }
        // Returns the live dictionary itself, so a caller's changes alter the bindings.
        return joystickKeyBindings;
    }

    /// <summary>
    /// Rebuilds action-to-key from the saved map, then derives key-to-action from it.
    /// VRResetOrientation always gets an entry: T if it is missing, or T in place of 0
    /// (KeyCode.None) only when no action already uses T.
    /// </summary>
    public static void RestoreSerializedKeybindings(Dictionary<KeybindingsMapper.Action, KeyCode> keybindings)
    {
        reverseKeyBindings = keybindings.ToDictionary(pair => (int)pair.Key, pair => (int)pair.Value);
        if (!reverseKeyBindings.ContainsKey((int)Action.VRResetOrientation))
        {
            reverseKeyBindings.Add((int)Action.VRResetOrientation, (int)KeyCode.T);
        }
        if (reverseKeyBindings[(int)Action.VRResetOrientation] == 0)
        {
            // Only bind 'KeyCode.T' if no other action already uses it
            bool anyOtherActionMappedToT = reverseKeyBindings.Any(p => p.Value == (int)KeyCode.T);
            if (!anyOtherActionMappedToT)
            {
                reverseKeyBindings[(int)Action.VRResetOrientation] = (int)KeyCode.T;
            }
        }
        // Each saved pair is written over whatever keyBindings already holds.
        foreach(KeyValuePair<int, int> pair in reverseKeyBindings)
        {
            keyBindings[pair.Value] = pair.Key;
        }
    }

    public static void RestoreSerializedJoystickBindings(Dictionary<KeybindingsMapper.Action, InControl.InputControlType> joystickBindings)
    {
        // A null map falls back to the defaults. An empty map is logged and stored as is, which
        // leaves every action without a gamepad button.
        if(joystickBindings == null)
        {
            LoadDefaultJoystickBindings();
            return;
        }
        else if(joystickBindings.Count == 0)
        {
            Debug.Log("OMFG^2");
        }
        joystickKeyBindings = joystickBindings;
    }
    #endregion
}
