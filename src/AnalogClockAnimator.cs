/*
 * Drives clock hands. Enabling starts a Tick once per second that turns each assigned hand by its
 * per-second share of a full turn, and disabling cancels it. SetTime places the hands absolutely
 * by writing their local Z Euler angles.
 */
using System;
using UnityEngine;
using Obvaria;

public class AnalogClockAnimator : MonoBehaviour {
    [SerializeField] private Transform hours;
    [SerializeField] private Transform minutes;
    [SerializeField] private Transform seconds;
    [SerializeField] private Vector3 axis = Vector3.forward;

    void OnEnable() {
        InvokeRepeating("Tick", 0, 1);
    }

    void OnDisable() {
        CancelInvoke("Tick");
    }

    void Tick() {
        // Per second, the hour hand turns 360/43200, about 0.0083 degrees, the minute hand 0.1 and
        // the second hand 6; unassigned hands are skipped.
        if(hours != null) hours.Rotate(axis, 360f / 60/ 60/ 12, Space.Self);
        if(minutes != null) minutes.Rotate(axis, 360f / 60/60, Space.Self);
        if(seconds != null) seconds.Rotate(axis, 360f / 60, Space.Self);
    }

    void SetTime(int hours, int minutes, int seconds) {
        TimeSpan time = new TimeSpan(hours, minutes, seconds);
        // Maps 0-12 hours to 0-360 degrees, so 3:30 gives 3.5 hours and 105 degrees.
        float hoursAngle = MathUtils.ConvertRange(0, 12, 0, 360, (float)time.TotalHours);
        // The minute hand uses whole minutes only, so 3:30:45 gives 180 degrees rather than 184.5.
        float minutesAngle = MathUtils.ConvertRange(0, 60, 0, 360, minutes);
        float secondsAngle = MathUtils.ConvertRange(0, 60, 0, 360, seconds);

        // All three hands share a fixed -90 degree offset, so 0:00:00 sets each one to -90.
        hoursAngle -= 90;
        minutesAngle -= 90;
        secondsAngle -= 90;

        // Unlike Tick, this writes all three hands without null checks, so all of them must be
        // assigned.
        Vector3 tmpAngle = this.hours.localEulerAngles;
        tmpAngle.z = hoursAngle;
        this.hours.localEulerAngles = tmpAngle;

        tmpAngle = this.minutes.localEulerAngles;
        tmpAngle.z = minutesAngle;
        this.minutes.localEulerAngles = tmpAngle;

        tmpAngle = this.seconds.localEulerAngles;
        tmpAngle.z = secondsAngle;
        this.seconds.localEulerAngles = tmpAngle;
    }
}
