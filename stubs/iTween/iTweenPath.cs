// Stand-in for iTween's path component: a named list of points laid out in the editor, looked up by name.
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    private static readonly List<iTweenPath> active = new List<iTweenPath>();

    private void OnEnable()
    {
        if (!active.Contains(this))
        {
            active.Add(this);
        }
    }

    private void OnDisable()
    {
        active.Remove(this);
    }

    // The nodes of the enabled path of that name (names match in any case); null and an error for an unknown one.
    public static Vector3[] GetPath(string requestedName)
    {
        foreach (iTweenPath path in active)
        {
            if (path != null && string.Equals(path.pathName, requestedName, System.StringComparison.OrdinalIgnoreCase))
            {
                return path.nodes.ToArray();
            }
        }
        Debug.LogError("iTweenPath: no path named \"" + requestedName + "\"");
        return null;
    }

    internal static void ResetStatics()
    {
        active.Clear();
    }
}
