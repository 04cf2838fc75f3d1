// Stand-in for XInputDotNetPure's native imports (gamepad rumble): there is no device; the calls are recorded.
using System.Collections.Generic;

namespace XInputDotNetPure
{
    public static class Imports
    {
        private static readonly Dictionary<uint, float[]> lastState = new Dictionary<uint, float[]>();

        /// <summary>Number of XInputGamePadSetState calls since the last reset.</summary>
        public static int CallCount { get; private set; }

        public static void XInputGamePadSetState(uint playerIndex, float leftMotor, float rightMotor)
        {
            lastState[playerIndex] = new float[] { leftMotor, rightMotor };
            CallCount++;
        }

        /// <summary>
        /// The last (left, right) motor values sent to the player's pad; false when none were sent since the last reset.
        /// </summary>
        public static bool TryGetLastState(uint playerIndex, out float leftMotor, out float rightMotor)
        {
            float[] state;
            if (lastState.TryGetValue(playerIndex, out state))
            {
                leftMotor = state[0];
                rightMotor = state[1];
                return true;
            }
            leftMotor = 0f;
            rightMotor = 0f;
            return false;
        }

        internal static void ResetStatics()
        {
            lastState.Clear();
            CallCount = 0;
        }
    }
}
