/*
 * Moves an object to a target point when the player enters the trigger, either instantly (zero
 * duration) or by a timed lerp in a coroutine. An entry counts again only after the player has
 * exited. The stop flag is static, so an entry on any instance halts a move running on any
 * instance before its own move begins.
 */
using UnityEngine;
using System.Collections;

public class Level01MotherHum : EventBase {
    [SerializeField]
    GameObject objectToMove;

    [SerializeField]
    Transform moveToPoint;

    [SerializeField]
    float moveDuration;

    [SerializeField]
    bool setOnEnabled;

    bool enteredOnce = false;

    bool isTranslating               = false;                           
    /// <summary>
    /// Static, so it is shared by every instance of this class.
    /// </summary>
    private static bool stop         = false;

    protected override void OnEnable()
    {
        base.OnEnable();

        if (setOnEnabled) {
            // Places the object at the target at once when enabled, without waiting for an entry.
            objectToMove.transform.position = moveToPoint.position;
        }
    }

    protected override void PlayerEnteredTrigger() {

        if (enteredOnce) {
            return;
        }
        enteredOnce = true;
        // Cuts short any move in progress. The new coroutine then waits until that move clears
        // isTranslating before starting.
        stop = true;

        if (moveDuration == 0) {
            objectToMove.transform.position = moveToPoint.position;
        } else {
            StartCoroutine(CoroutineMove());
        }
    }
    
    protected override void PlayerExitedTrigger() {
        if (!enteredOnce) {
            return;
        }

        enteredOnce = false;
    }

    private System.Collections.IEnumerator CoroutineMove() {
        // Let a move that this entry cancelled finish its exit before starting again.
        while (isTranslating)
            yield return null;
        if (isTranslating || moveToPoint == null)                                 
            yield break;
 
        isTranslating = true;
        // Cleared so this new move can run until the next entry sets it again.
        stop = false;
 
        Vector3 startPosition = objectToMove.transform.position;
        float startTime = Time.time;
        float endTime = startTime + moveDuration;
 
        while (Time.time < endTime && !stop)
        {
            // The fraction is elapsed time over duration; with a duration of 2, after 1 s the
            // object is halfway. The target position is read each frame, so a moving target is
            // tracked.
            objectToMove.transform.position = Vector3.Lerp(startPosition, moveToPoint.position, (Time.time - startTime) / moveDuration); 
            yield return new WaitForEndOfFrame();
        }

        // A stopped move leaves the object where it was; only a move that runs to the end snaps
        // exactly onto the target.
        if (!stop)
            objectToMove.transform.position = moveToPoint.position;

        isTranslating = false;
    }
}
