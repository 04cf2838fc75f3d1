/*
 * Builds named GameObjects, optionally parented, with or without a component, and reads, writes
 * and calls members by name through reflection. Lookups start at the object's runtime type and
 * walk up through its base types, so private and inherited members are found. Set returns its
 * target so calls chain. A name that matches nothing throws instead of returning null.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// Builds objects the way a scene holds them: named GameObjects with components and their
    /// serialized fields set.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// One flag set covers instance and static, public and private members, so GetStatic and
        /// the instance lookups share it.
        /// </summary>
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            return go.AddComponent<T>();
        }

        public static GameObject Object(string name, Transform parent = null)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            return go;
        }

        /// <summary>Sets a field (private or inherited) as the scene's serialized data would.</summary>
        public static T Set<T>(this T target, string field, object value)
        {
            FindField(target.GetType(), field).SetValue(target, value);
            return target;
        }

        public static object Get(this object target, string field)
        {
            return FindField(target.GetType(), field).GetValue(target);
        }

        public static object GetStatic(Type type, string field)
        {
            return FindField(type, field).GetValue(null);
        }

        /// <summary>Calls a method by name, as an animation event or a message would.</summary>
        public static object Call(this object target, string method, params object[] args)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                // DeclaredOnly plus the base-type walk is needed because GetMethods on a derived
                // type does not return a base type's private methods.
                foreach (var m in t.GetMethods(Members | BindingFlags.DeclaredOnly))
                {
                    // The first method with this name and argument count wins, the most derived
                    // first; parameter types are not compared, so Invoke throws if the arguments
                    // do not fit.
                    if (m.Name == method && m.GetParameters().Length == args.Length)
                    {
                        return m.Invoke(target, args);
                    }
                }
            }
            throw new MissingMethodException(target.GetType().Name, method);
        }

        static FieldInfo FindField(Type type, string field)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                // Because the search starts at the runtime type, a derived field hides a base
                // field of the same name.
                var f = t.GetField(field, Members | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    return f;
                }
            }
            throw new MissingFieldException(type.Name, field);
        }
    }
}
