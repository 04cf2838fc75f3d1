using UnityEngine;

/// <summary>
/// Added by DoorBehaviour at run time to every door with a HingeJoint, as a quick fix for a
/// HingeJoint bug of some Unity versions. No caller reads anything from it, and it relies on no
/// inspector values.
/// </summary>
public class HingeJointFix : MonoBehaviour
{
}
