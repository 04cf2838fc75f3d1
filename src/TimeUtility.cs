/*
 * Measures frame time against a 60 fps frame, and compares the render frame time with the fixed
 * physics step in both directions.
 */
using UnityEngine;

public static class TimeUtility {
    /// <summary>
    /// Equals 1 at 60 fps: a deltaTime of 1/60 gives 1, and 1/30 gives 2.
    /// </summary>
    public static float DeltaTimeRatio { get { return Time.deltaTime * 60f; } }
    public static float PhysicsTimeStepToDeltaTimeRatio {
        get {
            float fixedDelta = Time.fixedDeltaTime;
            float delta = Time.deltaTime;
            // Returns 1 when deltaTime is 0, such as when timeScale is 0, which avoids dividing by
            // zero.
            if (delta == 0) return 1f;
            Debug.Log(string.Format("{0} / {1} = {2}", fixedDelta.ToString("N5"), delta.ToString("N5"), fixedDelta / delta));
            // With fixedDeltaTime 0.02 and deltaTime 0.01, this returns 2.
            return fixedDelta / delta;
        }
    }
    public static float DeltaTimeRatioToPhysicsTimeStep {
        get {
            float fixedDelta = Time.fixedDeltaTime;
            float delta = Time.deltaTime;
            if (fixedDelta == 0) return 1f;
            return delta / fixedDelta;
        }
    }
    public static float UnscaledDeltaTime { get { return Time.unscaledDeltaTime; } }
}
