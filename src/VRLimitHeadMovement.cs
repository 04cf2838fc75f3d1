/*
 * Holds a position scale and an ipd value, and its update hooks do nothing.
 */
using UnityEngine;

public class VRLimitHeadMovement : MonoBehaviour
{
    public Vector3 PositionScale = Vector3.one;
    public float ipd = 0.6f;
    
    void Start()
    {
        
    }
    
    void Update()
    {
        
    }
}
