/*
 * Helpers for Unity objects: tag lookup through a MultiTag component, hierarchy path strings,
 * center points of object groups, bulk activation, and child lists either one level deep or across
 * the whole subtree.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public static class GameObjectExtension
{
    /// <summary>
    /// Returns false when the GameObject has no MultiTag component.
    /// </summary>
    public static bool HasTag(this Component component, Tag tag)
    {
        MultiTag multiTag = component.GetComponent<MultiTag>();
        return multiTag != null && multiTag.HasTag(tag);
    }

    public static string GetFullPath(this Transform trans)
    {
        // Walking upward pushes names leaf-first, and the stack gives them back root-first, so
        // Hand under Arm under Root yields "Root/Arm/Hand".
        var stack = new Stack<string>();
        while (trans != null)
        {
            stack.Push(trans.name);
            trans = trans.parent;
        }

        return string.Join("/", stack.ToArray());
    }

    public static Vector3 GetAverageBounds(this GameObject[] gameObjects)
    {
        if (gameObjects == null || gameObjects.Length == 0)
        {
            return Vector3.zero;
        }

        // Starting with a zero-size box at the first object's position keeps that point inside the
        // result even when no renderer is found; the return value is the combined box's center,
        // not a mean of positions.
        var bounds = new Bounds(gameObjects[0].transform.position, Vector3.zero);
        foreach (var item in gameObjects)
        {
            var renderers = item.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                bounds.Encapsulate(renderer.bounds);
            }
        }

        return bounds.center;
    }

    public static Vector3 GetAveragePosition(this GameObject[] gameObjects)
    {
        if (gameObjects == null || gameObjects.Length == 0)
        {
            return Vector3.zero;
        }

        var center = Vector3.zero;
        foreach (var item in gameObjects)
        {
            center += item.transform.position;
        }

        // A plain mean of transform positions; renderers play no part here.
        center /= gameObjects.Length;
        return center;
    }

    public static void Toggle(this IEnumerable<GameObject> enumerable, bool enable)
    {
        foreach (var item in enumerable)
        {
            // Skips null entries, including destroyed objects, which Unity compares equal to null.
            if (item != null)
            {
                item.SetActive(enable);
            }
        }
    }

    public static List<Transform> GetAllChildren(this Transform t)
    {
        List<Transform> children = new List<Transform>(t.childCount);
        for (int i = 0; i < t.childCount; i++)
        {
            children.Add(t.GetChild(i));
        }
        return children;
    }

    public static List<Transform> GetAllChildrenRecursively(this Transform t)
    {
        var children = new List<Transform>();
        AddChildrenRecursively(t, ref children);
        return children;
    }

    static void AddChildrenRecursively(Transform parent, ref List<Transform> list)
    {
        // Depth-first and pre-order: each child is added before its own descendants.
        foreach (Transform t in parent)
        {
            list.Add(t);
            AddChildrenRecursively(t, ref list);
        }
    }
}
