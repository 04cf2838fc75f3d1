// Stand-in for InControl's InputControlType (the names of a gamepad's controls; saved by name in the key bindings).
namespace InControl
{
    public enum InputControlType
    {
        None,
        LeftStickUp,
        LeftStickDown,
        LeftStickLeft,
        LeftStickRight,
        LeftStickButton,
        RightStickUp,
        RightStickDown,
        RightStickLeft,
        RightStickRight,
        RightStickButton,
        DPadUp,
        DPadDown,
        DPadLeft,
        DPadRight,
        LeftTrigger,
        RightTrigger,
        LeftBumper,
        RightBumper,
        Action1,
        Action2,
        Action3,
        Action4,
        Back,
        Start,
        Command,
        LeftStickX,
        LeftStickY,
        RightStickX,
        RightStickY,
        Count
    }
}
