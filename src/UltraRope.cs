/*
 * On each physics step, rebuilds the line renderer's vertices: first the rope's rigidbody
 * positions, then the extra transforms appended after them.
 */
using UnityEngine;

public class UltraRope : MonoBehaviour
{
    private LineRenderer line;
    [HideInInspector]
    public Rigidbody[] rbs;
    [SerializeField]
    private Transform[] additionalLineSegments;

    void Start ()
    {
        line = GetComponent<LineRenderer>();   
    }

    void FixedUpdate ()
    {
        // Example: 5 rigidbodies and 2 extra transforms give 7 vertices, and the extras take
        // indices 5 and 6.
        int totalCount = rbs.Length + additionalLineSegments.Length;
        line.SetVertexCount(totalCount);

        for(int i = 0; i < rbs.Length; ++i)
            line.SetPosition(i, rbs[i].position);

        for(int i = 0; i < totalCount - rbs.Length; i++)
            line.SetPosition(rbs.Length + i, additionalLineSegments[i].position);
    }
}
