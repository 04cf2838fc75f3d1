// Stand-in for InControl's InputDevice (one gamepad; idle unless the host or a test sets its controls).
using System.Collections.Generic;

namespace InControl
{
    public class InputDevice
    {
        private readonly InputControl[] controls = new InputControl[(int)InputControlType.Count];
        private readonly List<InputControl> buttons = new List<InputControl>();
        private readonly float[] raw = new float[(int)InputControlType.Count];
        private readonly InputControl idle = new InputControl(InputControlType.None, "None", false);

        internal InputDevice()
        {
            for (int i = 1; i < controls.Length; i++)
            {
                var type = (InputControlType)i;
                bool isAxis = type == InputControlType.LeftStickX || type == InputControlType.LeftStickY
                    || type == InputControlType.RightStickX || type == InputControlType.RightStickY;
                controls[i] = new InputControl(type, HandleOf(type), isAxis);
                if (!isAxis)
                {
                    buttons.Add(controls[i]);
                }
            }
            LeftStick = new TwoAxisInputControl(controls[(int)InputControlType.LeftStickX], controls[(int)InputControlType.LeftStickY]);
            RightStick = new TwoAxisInputControl(controls[(int)InputControlType.RightStickX], controls[(int)InputControlType.RightStickY]);
        }

        public InputControl Action1 { get { return controls[(int)InputControlType.Action1]; } }
        public InputControl Action2 { get { return controls[(int)InputControlType.Action2]; } }
        public InputControl Action3 { get { return controls[(int)InputControlType.Action3]; } }
        public InputControl LeftBumper { get { return controls[(int)InputControlType.LeftBumper]; } }
        public InputControl RightBumper { get { return controls[(int)InputControlType.RightBumper]; } }
        public InputControl DPadUp { get { return controls[(int)InputControlType.DPadUp]; } }
        public InputControl DPadDown { get { return controls[(int)InputControlType.DPadDown]; } }
        public InputControl DPadLeft { get { return controls[(int)InputControlType.DPadLeft]; } }
        public InputControl DPadRight { get { return controls[(int)InputControlType.DPadRight]; } }
        public InputControl LeftStickX { get { return controls[(int)InputControlType.LeftStickX]; } }
        public InputControl LeftStickY { get { return controls[(int)InputControlType.LeftStickY]; } }
        public InputControl RightStickY { get { return controls[(int)InputControlType.RightStickY]; } }

        public TwoAxisInputControl LeftStick { get; private set; }
        public TwoAxisInputControl RightStick { get; private set; }

        public bool MenuWasPressed
        {
            get { return controls[(int)InputControlType.Command].WasPressed; }
        }

        // The device's buttons (stick directions included), each with its Target.
        public IEnumerable<InputControl> Controls
        {
            get { return buttons; }
        }

        public InputControl GetControl(InputControlType type)
        {
            int i = (int)type;
            if (i <= 0 || i >= controls.Length)
            {
                return idle;
            }
            return controls[i];
        }

        internal void SetRaw(InputControlType type, float value)
        {
            int i = (int)type;
            if (i > 0 && i < raw.Length)
            {
                raw[i] = value;
            }
        }

        internal void Sample(bool attached)
        {
            for (int i = 1; i < controls.Length; i++)
            {
                // While no pad is attached, every control is fed 0, so the device reports no
                // input, like InControl's null device.
                controls[i].Sample(attached ? ValueOf((InputControlType)i) : 0f);
            }
        }

        // A stick direction follows its axis as well as its own setting; Command is Start or Back.
        private float ValueOf(InputControlType type)
        {
            float own = raw[(int)type];
            switch (type)
            {
                case InputControlType.LeftStickUp: return System.Math.Max(own, raw[(int)InputControlType.LeftStickY]);
                case InputControlType.LeftStickDown: return System.Math.Max(own, -raw[(int)InputControlType.LeftStickY]);
                case InputControlType.LeftStickRight: return System.Math.Max(own, raw[(int)InputControlType.LeftStickX]);
                case InputControlType.LeftStickLeft: return System.Math.Max(own, -raw[(int)InputControlType.LeftStickX]);
                case InputControlType.RightStickUp: return System.Math.Max(own, raw[(int)InputControlType.RightStickY]);
                case InputControlType.RightStickDown: return System.Math.Max(own, -raw[(int)InputControlType.RightStickY]);
                case InputControlType.RightStickRight: return System.Math.Max(own, raw[(int)InputControlType.RightStickX]);
                case InputControlType.RightStickLeft: return System.Math.Max(own, -raw[(int)InputControlType.RightStickX]);
                case InputControlType.Command:
                    return System.Math.Max(own, System.Math.Max(raw[(int)InputControlType.Start], raw[(int)InputControlType.Back]));
                default: return own;
            }
        }

        /// <summary>
        /// Handles are fixed in this stub: A, B, X and Y for the face buttons, the D-pad names, and
        /// otherwise the type name with a space before each capital. InControl takes each handle
        /// from the device's profile instead.
        /// </summary>
        private static string HandleOf(InputControlType type)
        {
            switch (type)
            {
                case InputControlType.Action1: return "A";
                case InputControlType.Action2: return "B";
                case InputControlType.Action3: return "X";
                case InputControlType.Action4: return "Y";
                case InputControlType.DPadUp: return "DPad Up";
                case InputControlType.DPadDown: return "DPad Down";
                case InputControlType.DPadLeft: return "DPad Left";
                case InputControlType.DPadRight: return "DPad Right";
            }
            // "LeftStickButton" -> "Left Stick Button"
            string name = type.ToString();
            var text = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i]))
                {
                    text.Append(' ');
                }
                text.Append(name[i]);
            }
            return text.ToString();
        }
    }
}
