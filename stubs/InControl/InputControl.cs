// Stand-in for InControl's InputControl (one button or axis of a gamepad, sampled once a frame).
namespace InControl
{
    /// <summary>
    /// Sample stores one frame's value and derives the pressed state from PressThreshold, and the
    /// properties and the bool conversion only read what the last Sample stored.
    /// </summary>
    public class InputControl
    {
        internal const float PressThreshold = 0.5f;

        private readonly bool isAxis;
        private bool isPressed;
        private bool wasPressed;
        private bool wasReleased;
        private float value;

        internal InputControl(InputControlType target, string handle, bool isAxis)
        {
            Target = target;
            Handle = handle;
            this.isAxis = isAxis;
        }

        public InputControlType Target { get; private set; }

        public string Handle { get; private set; }

        public bool IsPressed
        {
            get { return isPressed; }
        }

        public bool WasPressed
        {
            get { return wasPressed; }
        }

        public bool WasReleased
        {
            get { return wasReleased; }
        }

        public float Value
        {
            get { return value; }
        }

        // Takes this frame's value: pressed and released are true only in the frame the state changed.
        internal void Sample(float newValue)
        {
            bool before = isPressed;
            value = newValue;
            isPressed = !isAxis && newValue > PressThreshold;
            wasPressed = isPressed && !before;
            wasReleased = !isPressed && before;
        }

        public static implicit operator bool(InputControl control)
        {
            return control != null && control.IsPressed;
        }
    }

    // A stick: its two axes together.
    public class TwoAxisInputControl
    {
        private readonly InputControl xAxis;
        private readonly InputControl yAxis;

        internal TwoAxisInputControl(InputControl xAxis, InputControl yAxis)
        {
            this.xAxis = xAxis;
            this.yAxis = yAxis;
        }

        public float X
        {
            get { return xAxis.Value; }
        }

        public float Y
        {
            get { return yAxis.Value; }
        }

        public UnityEngine.Vector2 Vector
        {
            get { return new UnityEngine.Vector2(X, Y); }
        }
    }
}
