/*
 * Extension helpers for the transform hierarchy. They search up through parents with a depth
 * limit, search self and then children, visit every descendant depth-first, test ancestry, and
 * check for uniform world scale.
 */
using Obvaria;
using UnityEngine;

public static class TransformUtils {
    public static T FindComponentInParents<T>(this Component comp, int maxRecursionCount = 10) where T : Component {
        // With the default of 10, at most ten ancestors above comp are checked before returning
        // null. A negative limit never reaches 0, so the search runs up to the root.
        if (maxRecursionCount == 0) return null;
        Transform t = comp.transform.parent;
        if (t == null) return null;
        if ((t.GetComponent<T>() != null)) {
            return t.GetComponent<T>();
        }
        // Recurses on the parent transform, spending one unit of the depth limit per level.
        return t.FindComponentInParents<T>(maxRecursionCount - 1);
    }

    public static T FindComponentInParentsAndSelf<T>(this Component comp, int maxRecursionCount = 10) where T : Component {
        T thisComp = comp.GetComponent<T>();
        if (thisComp != null) return thisComp;
        return comp.FindComponentInParents<T>(maxRecursionCount);
    }

    public static void ForEachChild(this Transform baseTransform, System.Action<Transform> function) {
        // Visits in pre-order, so each child is passed to function before its own children.
        // childCount is read once before the loop.
        int childCount = baseTransform.childCount;
        for (int i = 0; i < childCount; i++) {
            Transform child = baseTransform.GetChild(i);
            function(child);
            ForEachChild(child, function);
        }
    }

    /// <summary>
    /// Only strict ancestors are tested, so IsParentOf(t, t) returns false.
    /// </summary>
    public static bool IsParentOf(Transform parent, Transform maybeChild) {
        Transform t = maybeChild.parent;
        while (t != null) {
            if (t == parent) return true;
            t = t.parent;
        }
        return false;
    }

    public static T FindComponentInChildrenAndSelf<T>(this Component comp, int maxRecursion = 10) where T : Component {
        T thisC = comp.GetComponent<T>();
        if ( thisC != null) {
            return thisC;
        }
        return comp.GetComponentInChildren<T>();
    }

    public static bool IsUniformlyScaled(this Transform trans) {
        Vector3 scale = trans.lossyScale;
        // lossyScale is world scale, so parent scaling counts too. ApproximatelyEqual lets tiny
        // float error still count as uniform.
        return scale.x.ApproximatelyEqual(scale.y) && scale.x.ApproximatelyEqual(scale.z);
    }
}
