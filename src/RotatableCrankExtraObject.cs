/*
 * Turns a second transform in step with a crank's rotation, each frame, in one of two modes. In
 * extended-limits mode the target's rotation is set directly from the limits angle, scaled per
 * axis by rotationSpeed. Otherwise the crank's frame-to-frame Euler change is wrapped, scaled and
 * added to a running total, which is applied on top of the crank's starting angles. OnEnable must
 * run first.
 */
using UnityEngine;

[RequireComponent(typeof(RotatableCrank))]
public class RotatableCrankExtraObject : MonoBehaviour
{
    [SerializeField] private bool useExtendedLimitsAngles;
    [SerializeField] private bool useAblsolute;
    [SerializeField] private HingeJointExtendedLimits extendedLimits;
    [SerializeField] private Vector3 rotationSpeed = Vector3.one;
    private RotatableCrank crank;
    [SerializeField] private Transform extraObjectToRotate;
    private Quaternion crankRotation;
    private Transform crankTransform;
    private Vector3 origRotation;
    private Vector3 prevRotation;
    private Vector3 deltaAngles;
    private Vector3 totalChangeAngles;

    private void OnEnable()
    {
        crank = GetComponent<RotatableCrank>();
        crankTransform = crank.crank.transform;
        // The crank's Euler angles when enabled become the base of the target's rotation and the
        // first reference for deltas.
        origRotation = crankTransform.localRotation.eulerAngles;
        prevRotation = origRotation;
    }

    private void Update()
    {
        if(this.useExtendedLimitsAngles)
        {
            if(this.useAblsolute)
            {
                // The same angle is put on all three axes and then scaled, so an angle of -30 with
                // rotationSpeed (0, 2, 0) gives Euler(0, 60, 0).
                extraObjectToRotate.localRotation = Quaternion.Euler(Vector3.Scale((Vector3.one * Mathf.Abs(this.extendedLimits.CurrentAngle)), this.rotationSpeed));
            }
            else
            {
                extraObjectToRotate.localRotation = Quaternion.Euler(Vector3.Scale((Vector3.one * this.extendedLimits.CurrentAngle), this.rotationSpeed));
            }
        }
        else
        {
            // The delta is read before prevRotation is updated, so it covers exactly one frame.
            deltaAngles = crankTransform.localRotation.eulerAngles - prevRotation;
            prevRotation = crankTransform.localRotation.eulerAngles;
            // eulerAngles stay between 0 and 360, so a crank moving from 359 to 1 degrees on x
            // gives a raw delta of -358, and the wrap turns that into 2.
            FixAngels();
            deltaAngles = Vector3.Scale(deltaAngles, rotationSpeed);
            totalChangeAngles += deltaAngles;
            extraObjectToRotate.localRotation = Quaternion.Euler(totalChangeAngles + origRotation);
        }
    }

    private void FixAngels()
    {
        if(deltaAngles.x > 180)
        {
            deltaAngles.x -= 360;
        }
        if(deltaAngles.y > 180)
        {
            deltaAngles.y -= 360;
        }
        if(deltaAngles.z > 300)
        {
            deltaAngles.z -= 360;
        }
        if(deltaAngles.x < -180)
        {
            deltaAngles.x += 360;
        }
        if(deltaAngles.y < -180)
        {
            deltaAngles.y += 360;
        }
        if(deltaAngles.z < -180)
        {
            deltaAngles.z += 360;
        }
    }
}
