/*
 * Checks the assigned pins a few times per second from FixedUpdate. Once every pin's configured
 * local up axis has tilted far enough from world up, it unlocks the Strike trophy and disables
 * itself.
 */
using System.Linq;
using UnityEngine;

public class AchievementLevel00BowlingStrike : MonoBehaviour {
    [SerializeField]
    private Transform[] bowlingPins;

    private int updateCounter;

    [SerializeField]
    private Vector3 up = Vector3.forward;

    [SerializeField, Range(0, 1)]
    private float uprightThreshold = 0.6f;

    [SerializeField, Range(1, 60)]
    private int updatesPerSecond = 2;

    void FixedUpdate() {
        // Integer division: the default 2 gives a check every 30 FixedUpdate calls, and 7 rounds
        // down to 8.
        int updateInterval = 60 / updatesPerSecond;
        updateCounter++;
        if(updateCounter < updateInterval) {
            return;
        }
        updateCounter = 0;

        // All is true for an empty array, so with no pins assigned the trophy unlocks on the first
        // check.
        if (bowlingPins.All(IsPinKnockedOver)) {
            AllPinsKnockedOver();
        }
    }

    bool IsPinKnockedOver(Transform pin) {
        Vector3 worldUp = pin.TransformDirection(up);
        float dot = Vector3.Dot(worldUp, Vector3.up);
        // For a unit up vector the dot is the cosine of the tilt, so 0.6 counts a pin as down
        // beyond about 53 degrees.
        bool knockedOver = dot < uprightThreshold;
        return knockedOver;
    }

    void AllPinsKnockedOver() {
        TrophiesPS4.Instance.UnlockTrophy(TrophiesPS4.TrophyIndex.Strike);
        // Disabling stops FixedUpdate, so the trophy is requested only once per enable.
        enabled = false;
    }

    void OnDrawGizmosSelected() {
        foreach(Transform pin in bowlingPins) {
            // Green marks a pin already counted as knocked over, yellow one still standing.
            Gizmos.color = IsPinKnockedOver(pin) ? Color.green : Color.yellow;
            Vector3 pos = pin.position;
            Vector3 up = pos + pin.TransformDirection(this.up);
            Gizmos.DrawLine(pos, up);
        }
    }
}
