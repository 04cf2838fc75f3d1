/*
 * While isActive is set, picks a new look point every one to three seconds. The point lies
 * lookAtDistanceFromFace along the object's negative forward axis, with a random offset. Each
 * frame, both eyes' forward vectors ease toward that point.
 */
using UnityEngine;

public class EyeWiggleRandomizer : MonoBehaviour {
    [SerializeField] private Transform leftEye;
    [SerializeField] private Transform rightEye;

    [SerializeField] private bool isActive = false;

    [SerializeField] float lookAtDistanceFromFace = 1.0f;

    [SerializeField] float reTargetDelayMin = 1.0f;
    [SerializeField] float reTargetDelayMax = 3.0f;

    [SerializeField] float randomOffsetDegree = 0.5f;

    [SerializeField] float changeTargetSpeed = 1.0f;

    private float nextRetarget;
    private Vector3 lookAtPoint;
    private Vector3 newLeftEyeForward;
    private Vector3 newRightEyeForward;

    void Start() {
    }

    void Update() {
        if(isActive) {
            if(Time.time > nextRetarget) {
                // The offset is a random point inside a sphere of radius randomOffsetDegree in
                // world units, up to 0.5 by default. nextRetarget starts at 0, so the first active
                // frame picks a target.
                lookAtPoint = transform.position + (-transform.forward * lookAtDistanceFromFace) + UnityEngine.Random.insideUnitSphere * randomOffsetDegree;
                newLeftEyeForward = (lookAtPoint - leftEye.position);
                newRightEyeForward = (lookAtPoint - rightEye.position);
                nextRetarget = Time.time + UnityEngine.Random.Range(reTargetDelayMin, reTargetDelayMax);
            }

            var adjustedSpeed = Time.deltaTime * changeTargetSpeed;
            // Each frame moves deltaTime times speed of the remaining gap, about 1.7 percent at 60
            // fps with speed 1, so the eyes approach the target ever more slowly.
            leftEye.forward = Vector3.Lerp(leftEye.forward, newLeftEyeForward, adjustedSpeed);
            rightEye.forward = Vector3.Lerp(rightEye.forward, newRightEyeForward, adjustedSpeed);

            // Draws the gaze lines in the Scene view only.
            Debug.DrawLine(leftEye.position, lookAtPoint);
            Debug.DrawLine(rightEye.position, lookAtPoint);
        }
    }
}
