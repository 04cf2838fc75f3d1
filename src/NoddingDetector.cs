/*
 * Turns averaged mouse movement into nod gestures. Each call, a delta past the threshold stamps
 * the current time for that direction. When both opposite directions of one axis were stamped
 * within nodDuration seconds, the matching callback fires and both stamps return to
 * DateTime.MinValue. Sideways is checked first, so one call fires at most one gesture, and the
 * owner must call Update every frame.
 */
using System;

[Serializable]
public class NoddingDetector {
    
    public Action NoddedUpDown;
    public Action NoddedSideways;

    public float minNodPowerUpDown = 0.5f;
    public float minNodPowerSideways = 0.5f;
    
    public float nodDuration = 0.2f;

    DateTime nodUpCompletedTime = DateTime.MinValue;
    DateTime nodDownCompletedTime = DateTime.MinValue;
    DateTime nodLeftCompletedTime = DateTime.MinValue;
    DateTime nodRightCompletedTime = DateTime.MinValue;

    public void Update() {
        var deltaX = InputHandler.AverageMouseDelta.x;
        var deltaY = InputHandler.AverageMouseDelta.y;

        var now = DateTime.Now;

        if (deltaX > minNodPowerSideways) {
            nodRightCompletedTime = now;
        }
        else if (deltaX < -minNodPowerSideways) {
            nodLeftCompletedTime = now;
        }
        if (deltaY > minNodPowerUpDown) {
            nodUpCompletedTime = now;
        }
        else if (deltaY < -minNodPowerUpDown) {
            nodDownCompletedTime = now;
        }

        // With the default 0.2 s, a right flick at t and a left flick at t + 0.15 s fire
        // NoddedSideways; a MinValue stamp gives a huge elapsed time and never counts.
        var timeSinceUp = (float) (now - nodUpCompletedTime).TotalSeconds;
        var timeSinceDown = (float) (now - nodDownCompletedTime).TotalSeconds;
        var timeSinceRight = (float) (now - nodRightCompletedTime).TotalSeconds;
        var timeSinceLeft = (float)(now - nodLeftCompletedTime).TotalSeconds;

        if (timeSinceRight < nodDuration && timeSinceLeft < nodDuration) {
            if (NoddedSideways != null) {
                NoddedSideways();
            }
            nodRightCompletedTime = DateTime.MinValue;
            nodLeftCompletedTime = DateTime.MinValue;
        }
        else if (timeSinceUp < nodDuration && timeSinceDown < nodDuration) {
            if (NoddedUpDown != null) {
                NoddedUpDown();
            }
            nodUpCompletedTime = DateTime.MinValue;
            nodDownCompletedTime = DateTime.MinValue;
        }
    }
}
