using UnityEngine;
using System;
using Newtonsoft.Json.Utilities;
using System.Collections.Generic;

public static class ConsoleCompilationHelper
{
    /// <summary>
    /// Constructs a CollectionWrapper so AOT compilation includes this generic Json.NET type.
    /// </summary>
    static ConsoleCompilationHelper()
    {
        //to compile json.net
        var wrapper = new CollectionWrapper<CheckpointIdentifier>(new List<CheckpointIdentifier>());
    }

    /// <summary>
    /// Calling this runs the static constructor.
    /// </summary>
    public static void Init()
    {
    }


    //this is to solve an AOT error when getting enum values in json.net which is as well not referenced anywhere
    public static T[] GetEnumValues<T>()
    {
        var values = Enum.GetValues(typeof(T));
        var copy = new T[values.Length];

        for (int i = 0; i < values.Length; i++)
        {
            copy[i] = (T)values.GetValue(i);
        }
        return copy;
    }
}
