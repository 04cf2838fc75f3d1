// Stand-in for InControl's InputManager (the gamepads; no pad is attached unless the host or a test attaches one).
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
    public static class InputManager
    {
        private static readonly List<InputDevice> devices = new List<InputDevice>();
        private static readonly ReadOnlyCollection<InputDevice> readOnlyDevices = devices.AsReadOnly();
        private static InputDevice pad = new InputDevice();

        // Never null: with no pad attached it is an idle device.
        public static InputDevice ActiveDevice
        {
            get { return pad; }
        }

        public static ReadOnlyCollection<InputDevice> Devices
        {
            get { return readOnlyDevices; }
        }

        public static bool MenuWasPressed
        {
            get { return ActiveDevice.MenuWasPressed; }
        }

        internal static bool Attached
        {
            get { return devices.Count > 0; }
        }

        // Called by the driver at the start of each frame, before the Updates.
        internal static void Sample()
        {
            pad.Sample(Attached);
        }

        internal static void Attach()
        {
            if (!Attached)
            {
                devices.Add(pad);
            }
        }

        internal static void ResetStatics()
        {
            devices.Clear();
            pad = new InputDevice();
        }
    }
}
