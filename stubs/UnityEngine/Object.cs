// Stand-in for UnityEngine's Object: Unity's null rules, names, ids, Instantiate, Destroy and the Find* queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        static int s_nextId = 1;

        internal string m_Name = "";
        internal bool m_Destroyed;
        internal int m_InstanceId;

        public HideFlags hideFlags { get; set; }

        public Object()
        {
            m_InstanceId = s_nextId++;
        }

        internal Object CloneMemberwise()
        {
            return (Object)MemberwiseClone();
        }

        internal static int NewInstanceId()
        {
            return s_nextId++;
        }

        public string name
        {
            get
            {
                Component c = this as Component;
                if (c != null && (object)c.m_GameObject != null)
                {
                    return c.m_GameObject.m_Name;
                }
                return m_Name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && (object)c.m_GameObject != null)
                {
                    c.m_GameObject.m_Name = value ?? "";
                }
                else
                {
                    m_Name = value ?? "";
                }
            }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        internal static bool IsAlive(Object o)
        {
            return (object)o != null && !o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a);
            bool bNull = !IsAlive(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        // Called on a copy made by Instantiate of an Object that is neither a GameObject nor a Component.
        internal virtual void EngineObjectCloned(Object original)
        {
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            Engine.DestroyDeferred(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Engine.DestroyDeferred(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).m_GameObject;
            }
            if (IsAlive(go))
            {
                go.transform.root.gameObject.m_DontDestroy = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = Engine.FindObjects(type, false);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return (T[])Engine.FindObjects(typeof(T), false);
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.FindObjects(type, false);
        }
    }
}
