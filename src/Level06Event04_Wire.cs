/*
 * On each enable, sets the plug's joint-break callback to a handler that logs a message when the
 * joint breaks.
 */
using UnityEngine;

public class Level06Event04_Wire : MonoBehaviour 
{
    [SerializeField] JointBreakReporter plug;

    void OnEnable()
    {
        plug.OnJointBreakCallback = OnWireJointBreak;
    }

    void OnWireJointBreak( float breakForce )
    {
        Debug.Log( "YOU'RE WINNER" );
    }
}
