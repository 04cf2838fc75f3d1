/*
 * List helpers for constant-time removal, inline AddRange and picking a random element.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ListExtension
{
    /// <summary>
    /// Moves the last element into index and then drops the tail, so order changes: removing index
    /// 1 from [a,b,c,d] gives [a,d,c].
    /// </summary>
    public static void UnstableRemoveAt<T>(this List<T> list, int index)
    {
        var lastIndex = list.Count - 1;
        list[index] = list[lastIndex];
        RemoveLast(list);
    }

    public static void RemoveLast<T>(this List<T> list)
    {
        list.RemoveAt(list.Count - 1);
    }

    public static void AddRange<T>(this List<T> list, params T[] objects)
    {
        list.AddRange(objects);
    }

    public static T GetRandomElement<T>(this List<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }

        // The integer Random.Range excludes its upper bound, so the index stays within 0..Count-1.
        return list[Random.Range(0, list.Count)];
    }
}
