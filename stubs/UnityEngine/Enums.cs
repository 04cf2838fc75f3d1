// Stand-in for UnityEngine's small enums of the core: Space, SendMessageOptions, HideFlags, PrimitiveType,
// RuntimePlatform, DeviceType and LogType.
using System;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    [Flags]
    public enum HideFlags
    {
        HideInHierarchy = 1,
        HideAndDontSave = 61
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        /// <summary>
        /// Unity's PrimitiveType also has Cylinder (2) and Plane (4), which this stub leaves out.
        /// </summary>
        Cube = 3,
        Quad = 5
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        PS4 = 25,
        XboxOne = 27
    }

    public enum DeviceType
    {
        Console = 2,
        Desktop = 3
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
