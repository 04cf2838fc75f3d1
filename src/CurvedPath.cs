/*
 * Holds path points in local space and converts them to world space through the object's
 * transform. Positions along the path are sampled with iTween. The world-space path and its length
 * are cached only in OnEnable, so edits to the points or moves of the object after that do not
 * change Sample or PathLength until the component is re-enabled.
 */
using System.Linq;
using UnityEngine;

public class CurvedPath : MonoBehaviour
{
    private Vector3[] worldSpacePath;

    [SerializeField]
    public Vector3[] path = new Vector3[]{};

    [SerializeField]
    public Color pathColor = Color.cyan;

    public float PathLength { get; private set; }

    public Vector3[] CalculateWorldSpacePath()
    {
        var t = transform;
        return path.Select(p => t.TransformPoint(p)).ToArray();
    }

    public void SetPointInLocalSpace(int index, Vector3 position)
    {
        path[index] = position;
    }

    public void SetPointInWorldSpace(int index, Vector3 position)
    {
        var localPosition = transform.InverseTransformPoint(position);
        SetPointInLocalSpace(index, localPosition);
    }

    void OnEnable()
    {
        worldSpacePath = CalculateWorldSpacePath();
        PathLength = iTween.PathLength(worldSpacePath);
    }

    void OnDrawGizmosSelected()
    {
        if (path.Length > 1)
        {
            iTween.DrawPath(CalculateWorldSpacePath(), pathColor);
        }
    }

    // Point on the path at the given ratio
    public Vector3 Sample(float ratio)
    {
       return iTween.PointOnPath(worldSpacePath, ratio);
    }
}
