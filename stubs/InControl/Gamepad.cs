// The host's and the tests' handle on the InControl stand-in: attach a pad and set its buttons and axes.
using InControl;

namespace StandIn
{
    public static class Gamepad
    {
        // The pad then counts in InputManager.Devices and is the active device.
        public static void Attach()
        {
            InputManager.Attach();
        }

        // Held from the next frame on until released; WasPressed is true in that first frame only.
        public static void Set(InputControlType control, bool pressed)
        {
            InputManager.ActiveDevice.SetRaw(control, pressed ? 1f : 0f);
        }

        // An axis in -1..1 (LeftStickX, LeftStickY, RightStickX, RightStickY; up and right positive) or a trigger in 0..1.
        public static void SetAxis(InputControlType control, float value)
        {
            InputManager.ActiveDevice.SetRaw(control, value);
        }
    }
}
