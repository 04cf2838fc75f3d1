// Stand-in for UnityEngine's GameObject: components, activation, tag and layer, Find, SendMessage, CreatePrimitive.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroy;
        // A prefab asset (Resources.Load placeholder): not part of the scene, never awoken.
        internal bool m_IsAsset;
        internal Transform m_Transform;
        string m_Tag = "Untagged";
        int m_Layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool asset)
        {
            m_Name = name ?? "";
            m_IsAsset = asset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Engine.RegisterGameObject(this);
            Engine.RegisterComponent(m_Transform);
            if (activeInHierarchy)
            {
                Engine.AwakeAndEnable(m_Transform);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool CompareTag(string tag)
        {
            // An undefined tag just gives false here, while Unity reports an error for a tag that
            // is not defined.
            return m_Tag == tag;
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is kept in this stub; Unity accepts only layers 0 to 31 and reports an error
            // otherwise.
            set { m_Layer = value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset)
                {
                    return false;
                }
                Transform t = m_Transform;
                while ((object)t != null)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                    t = t.m_Parent;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.HierarchyActiveChanged(this, isActive);
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                if (c.m_Destroyed)
                {
                    continue;
                }
                for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                {
                    if (t.Name == type)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                {
                    list.Add((T)(object)c);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), false, list, true);
            return list.Count > 0 ? (T)(object)list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            T[] result = new T[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                result[i] = (T)(object)list[i];
            }
            return result;
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (m_Destroyed || (!includeInactive && !activeInHierarchy))
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
            }
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            Messages.Send(this, methodName, null, false, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            Messages.Send(this, methodName, value, true, options);
        }

        public void BroadcastMessage(string methodName)
        {
            Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }

        // ---- statics ----

        public static GameObject Find(string name)
        {
            return Engine.FindGameObject(name);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // The MeshFilter gets no mesh here, while Unity fills it with the built-in mesh of the
            // shape.
            GameObject go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            switch (type)
            {
                case PrimitiveType.Sphere:
                    go.AddComponent<SphereCollider>();
                    break;
                case PrimitiveType.Capsule:
                    go.AddComponent<CapsuleCollider>();
                    break;
                case PrimitiveType.Cube:
                    go.AddComponent<BoxCollider>();
                    break;
                // Cylinder lands here and gets a MeshCollider in this stub, while Unity gives a
                // cylinder primitive a CapsuleCollider.
                default:
                    go.AddComponent<MeshCollider>();
                    break;
            }
            return go;
        }
    }
}
