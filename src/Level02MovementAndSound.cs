/*
 * Moves this object through stopPositions one leg per Activate call, or through all remaining legs
 * when continuousMove is set. Each leg faces the next stop and interpolates toward it over
 * moveDuration while a loop sound plays. arrayPoint remembers the next stop between calls and
 * wraps to 0 after the last one. The intermediate sound plays at a middle stop and the end sound
 * plays at the last one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level02MovementAndSound : MonoBehaviour {
    [SerializeField]
    private bool debugActivate;
    [SerializeField]
    private bool debugResetPosition;

    [SerializeField]
    private GameObject[] stopPositions;
    public bool continuousMove;
    public float waitTimeBetweenpoints;
    public float moveDuration = 5.0f;

    [SerializeField]
    private PlayerAudioSource moveSource, intermediateSource, endSource;

    public bool isMoving = false;
    private int arrayPoint = 0;
    private Vector3 initialPosition;

    void Start() {
        if (moveSource == null) {
            moveSource = GetComponent<PlayerAudioSource>();
        }
    }

    void Update() {
        // Ticking debugActivate in the inspector fires a single Activate, then the flag clears
        // itself.
        if (!debugActivate) {
            return;
        }

        debugActivate = false;
        Activate();
    }

    public void Activate() {
        Debug.Log("Activate move");
        StartCoroutine("Move");
    }

    private IEnumerator Move() {
        // The guard drops a call made while a leg is running, and a call made when there are no
        // stops.
        if (isMoving || stopPositions.Length == 0) {
            yield break;
        }

        isMoving = true;

        if (moveSource != null) {
            moveSource.LoopAll(true);
            moveSource.PlayAll();
        }

        Vector3 startPosition = transform.position;
        float startTime = Time.time, endTime = startTime + moveDuration;

        transform.rotation = Quaternion.LookRotation(stopPositions[arrayPoint].transform.position - startPosition);
        // The position at the start of the first leg is kept for debugResetPosition, and
        // footprints start there.
        if (arrayPoint == 0) {
            initialPosition = startPosition;
            if (GetComponent<FootprintGenerator>()) {
                GetComponent<FootprintGenerator>().Activate();
            }
        }

        while (Time.time < endTime) {
            transform.position = Vector3.Lerp(startPosition, stopPositions[arrayPoint].transform.position, (Time.time - startTime) / moveDuration);
            yield return new WaitForEndOfFrame();
        }

        if (stopPositions.Length > arrayPoint + 1) {
            arrayPoint++;

            // Continuous mode chains a new coroutine per leg and keeps the loop sound playing until
            // the last stop; the new one sets isMoving again as it starts.
            if (continuousMove) {
                yield return new WaitForSeconds(waitTimeBetweenpoints);
                isMoving = false;
                StartCoroutine("Move");
                yield break; // break the loop as this coroutine is a new instance
            }
        } else {
            arrayPoint = 0;
        }

        if (moveSource != null) {
            moveSource.StopAll();
        }

        isMoving = false;

        if (GetComponent<FootprintGenerator>()) {
            GetComponent<FootprintGenerator>().Deactivate();
        }

        // A non-zero arrayPoint means stops remain, so the intermediate sound plays. After the
        // wrap to 0, the end sound plays.
        AudioManager.CheckAndPlay(arrayPoint != 0 ? intermediateSource : endSource);

        if (debugResetPosition && arrayPoint == 0) {
            transform.position = initialPosition;
        }
    }

    /// <summary>
    /// The next Activate will start again from the first stop, moving from wherever the object is
    /// now.
    /// </summary>
    public void ResetMove() {
        arrayPoint = 0;
    }
}
