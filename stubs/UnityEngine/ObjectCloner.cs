// Stand-in engine core (internal): Instantiate. Copies a GameObject with its children and components; references to
// objects inside the copied hierarchy point to their copies. Game classes copy what Unity serializes (public or
// [SerializeField] fields of serializable types); the engine stand-in's own components copy all their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if ((object)go == null && (object)comp == null)
            {
                return CloneAsset(original);
            }
            GameObject source = (object)go != null ? go : comp.m_GameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<Component[]> pairs = new List<Component[]>();
            List<GameObject> clones = new List<GameObject>();
            GameObject root = Shell(source, map, pairs, clones);
            root.m_Name = source.m_Name + "(Clone)";
            foreach (Component[] pair in pairs)
            {
                if (!(pair[0] is Transform))
                {
                    CopyFields(pair[0], pair[1], map);
                }
            }
            foreach (Component[] pair in pairs)
            {
                try
                {
                    pair[1].EngineCloned(pair[0]);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            if ((object)parent != null && Object.IsAlive(parent))
            {
                root.m_Transform.m_Parent = parent;
                parent.m_Children.Add(root.m_Transform);
            }
            if (setPose)
            {
                root.m_Transform.position = position;
                root.m_Transform.rotation = rotation;
            }
            foreach (GameObject clone in clones)
            {
                clone.m_IsAsset = false;
            }
            if (root.activeInHierarchy)
            {
                Engine.HierarchyActiveChanged(root, true);
            }
            return (object)go != null ? (Object)root : (Object)map[comp];
        }

        // The copy's objects and components, not yet awake (marked as assets while being built).
        static GameObject Shell(GameObject src, Dictionary<object, object> map, List<Component[]> pairs, List<GameObject> clones)
        {
            GameObject dst = new GameObject(src.m_Name, true);
            clones.Add(dst);
            map[src] = dst;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.hideFlags = src.hideFlags;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                Transform st = c as Transform;
                if ((object)st != null)
                {
                    Transform dt = dst.m_Transform;
                    dt.m_LocalPosition = st.m_LocalPosition;
                    dt.m_LocalRotation = st.m_LocalRotation;
                    dt.m_LocalScale = st.m_LocalScale;
                    map[st] = dt;
                    pairs.Add(new Component[] { st, dt });
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                copy.hideFlags = c.hideFlags;
                Behaviour sb = c as Behaviour;
                if ((object)sb != null)
                {
                    ((Behaviour)copy).m_Enabled = sb.m_Enabled;
                }
                dst.m_Components.Add(copy);
                Engine.RegisterComponent(copy);
                map[c] = copy;
                pairs.Add(new Component[] { c, copy });
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                if (child.m_Destroyed)
                {
                    continue;
                }
                GameObject childCopy = Shell(child.m_GameObject, map, pairs, clones);
                childCopy.m_Transform.m_Parent = dst.m_Transform;
                dst.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return dst;
        }

        static Object CloneAsset(Object original)
        {
            Type type = original.GetType();
            Object copy = null;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { type }, null);
            if (ctor != null)
            {
                copy = (Object)ctor.Invoke(new object[] { original });
            }
            else
            {
                // A shallow copy of every field; Unity copies a ScriptableObject's serialized
                // fields only, so the others start at their defaults there.
                copy = original.CloneMemberwise();
                copy.m_InstanceId = Object.NewInstanceId();
            }
            copy.m_Destroyed = false;
            copy.m_Name = original.m_Name + "(Clone)";
            try
            {
                copy.EngineObjectCloned(original);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return copy;
        }

        static bool IsEngineType(Type t)
        {
            return t.Assembly == s_EngineAssembly;
        }

        // The fields Instantiate copies for a declaring type: all of them for the engine's own types (but its core
        // classes, whose state is the engine's), and what Unity serializes for the game's types.
        static FieldInfo[] FieldsOf(Type t)
        {
            FieldInfo[] result;
            if (s_Fields.TryGetValue(t, out result))
            {
                return result;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type cur = t; cur != null && cur != typeof(object); cur = cur.BaseType)
            {
                if (cur == typeof(Object) || cur == typeof(Component) || cur == typeof(Behaviour) || cur == typeof(MonoBehaviour) || cur == typeof(Transform))
                {
                    break;
                }
                bool engine = IsEngineType(cur);
                foreach (FieldInfo f in cur.GetFields(Flags))
                {
                    if (f.IsLiteral)
                    {
                        continue;
                    }
                    if (engine || IsSerialized(f))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            s_Fields[t] = result;
            return result;
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || ((int)f.Attributes & 0x80) != 0) // 0x80: [NonSerialized]
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, 0);
        }

        static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t == typeof(object) || t.IsPointer || t.IsAbstract)
            {
                return false;
            }
            if (t.IsArray)
            {
                return depth == 0 && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), depth + 1);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], depth + 1);
            }
            if (IsEngineType(t))
            {
                return true;
            }
            if (t.IsGenericType)
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // As a scene's data holds a script: no serialized field of a game script is null. Strings are "", arrays and
        // Lists empty, [Serializable] classes blank instances (filled the same way, to the serializer's depth).
        internal static void FillSerializedDefaults(object target, int depth)
        {
            if (depth > 7 || IsEngineType(target.GetType()))
            {
                return;
            }
            foreach (FieldInfo f in FieldsOf(target.GetType()))
            {
                if (f.GetValue(target) != null)
                {
                    continue;
                }
                Type t = f.FieldType;
                object blank = null;
                if (t == typeof(string))
                {
                    blank = "";
                }
                else if (t.IsArray)
                {
                    blank = Array.CreateInstance(t.GetElementType(), 0);
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    blank = Activator.CreateInstance(t);
                }
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && !IsEngineType(t) && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    blank = Activator.CreateInstance(t);
                    FillSerializedDefaults(blank, depth + 1);
                }
                if (blank != null)
                {
                    f.SetValue(target, blank);
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null)
            {
                return null;
            }
            Object o = v as Object;
            if ((object)o != null)
            {
                object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > MaxDepth)
            {
                return v;
            }
            Array arr = v as Array;
            if (arr != null)
            {
                if (arr.Rank != 1)
                {
                    return arr.Clone();
                }
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            if (t.IsValueType)
            {
                return v;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || typeof(Delegate).IsAssignableFrom(t))
            {
                return v;
            }
            object inst;
            try
            {
                inst = Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                inst = RuntimeHelpers.GetUninitializedObject(t);
            }
            CopyFields(v, inst, map);
            return inst;
        }
    }
}
