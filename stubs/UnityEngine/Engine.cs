// Stand-in engine core (internal): the registry of live objects, activation, Awake/OnEnable/Start/OnDisable/OnDestroy,
// deferred destroys and the Find queries.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();

        internal static void ResetStatics()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                go.m_Destroyed = true;
            }
            foreach (Component c in s_Components.ToArray())
            {
                c.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Components.Clear();
            s_PendingDestroys.Clear();
        }

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            s_Components.Add(c);
        }

        // ---- components ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (!Object.IsAlive(go) || type == null)
            {
                return null;
            }
            if (type == typeof(MonoBehaviour))
            {
                Debug.LogError("AddComponent with MonoBehaviour is not allowed. Create a class that derives from MonoBehaviour and add it instead.");
                return null;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                Debug.LogError("AddComponent asking for invalid type '" + type + "' on '" + go.name + "'");
                return null;
            }
            // Unity's AddComponent also refuses a second component of a type marked
            // DisallowMultipleComponent; no such check is made here, so a duplicate is always
            // added.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                AddRequired(go, req.m_Type0);
                AddRequired(go, req.m_Type1);
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            ObjectCloner.FillSerializedDefaults(c, 0);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            RegisterComponent(c);
            if (go.activeInHierarchy)
            {
                AwakeAndEnable(c);
            }
            return c;
        }

        static void AddRequired(GameObject go, Type t)
        {
            if (t == null || t.IsAbstract || t == typeof(Transform) || (object)go.GetComponent(t) != null)
            {
                return;
            }
            AddComponent(go, t);
        }

        // Awake (once) and OnEnable for one component of an active object.
        internal static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.m_EngineAwoken)
            {
                c.m_EngineAwoken = true;
                try
                {
                    c.EngineAwake();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null)
            {
                return;
            }
            MessageTable table = MessageTable.For(mb.GetType());
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Call(mb, table.Awake, null);
            }
            if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_OnEnableCalled = true;
                Messages.Call(mb, table.OnEnable, null);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.m_OnEnableCalled)
            {
                mb.m_OnEnableCalled = false;
                Messages.Call(mb, MessageTable.For(mb.GetType()).OnDisable, null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if ((object)mb == null || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                AwakeAndEnable(mb);
            }
            else
            {
                Disable(mb);
            }
        }

        // The object's activeInHierarchy changed (SetActive, reparenting): wake/enable or disable its subtree.
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectSelfActive(go, subtree);
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (active)
                    {
                        if (g.activeInHierarchy)
                        {
                            AwakeAndEnable(c);
                        }
                    }
                    else
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if ((object)mb != null && !g.activeInHierarchy)
                        {
                            Disable(mb);
                            Coroutines.StopAll(mb);
                        }
                    }
                }
            }
        }

        static void CollectSelfActive(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                if (t.m_GameObject.m_ActiveSelf)
                {
                    CollectSelfActive(t.m_GameObject, list);
                }
            }
        }

        internal static void CallStart(MonoBehaviour mb)
        {
            if (mb.m_Started || mb.m_Destroyed || !mb.isActiveAndEnabled)
            {
                return;
            }
            mb.m_Started = true;
            Messages.Call(mb, MessageTable.For(mb.GetType()).Start, null);
        }

        // ---- destroying ----

        internal static void DestroyDeferred(Object obj, float delay)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + (delay > 0f ? delay : 0f)));
        }

        // Frame step 9.
        internal static void RunPendingDestroys()
        {
            if (s_PendingDestroys.Count == 0)
            {
                return;
            }
            List<Object> due = new List<Object>();
            for (int i = 0; i < s_PendingDestroys.Count; i++)
            {
                if (s_PendingDestroys[i].Value <= Time.s_Time)
                {
                    due.Add(s_PendingDestroys[i].Key);
                    s_PendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj))
            {
                return;
            }
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                DisableComponent(c);
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DisableComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                Disable(mb);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed)
            {
                return;
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                Coroutines.StopAll(mb);
                if (mb.m_Awoken)
                {
                    Messages.Call(mb, MessageTable.For(mb.GetType()).OnDestroy, null);
                }
                Coroutines.StopAll(mb);
                Coroutines.CancelInvokes(mb);
            }
            try
            {
                c.EngineDestroyed();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            c.m_Destroyed = true;
            if ((object)c.m_GameObject != null && !(c is Transform))
            {
                c.m_GameObject.m_Components.Remove(c);
            }
            s_Components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> subtree = new List<GameObject>();
            CollectAll(go, subtree);
            foreach (GameObject g in subtree)
            {
                if (g.activeInHierarchy)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        DisableComponent(c);
                    }
                }
            }
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is Transform))
                    {
                        DestroyComponent(c);
                    }
                }
                DestroyComponent(g.m_Transform);
                g.m_Destroyed = true;
                s_GameObjects.Remove(g);
            }
            Transform parent = go.m_Transform.m_Parent;
            if ((object)parent != null)
            {
                parent.m_Children.Remove(go.m_Transform);
            }
        }

        static void CollectAll(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.m_Transform.m_Children.ToArray())
            {
                CollectAll(t.m_GameObject, list);
            }
        }

        // ---- queries ----

        internal static Object[] FindObjects(Type type, bool includeInactive)
        {
            List<Object> found = new List<Object>();
            if (type.IsAssignableFrom(typeof(GameObject)))
            {
                foreach (GameObject go in s_GameObjects)
                {
                    if (!go.m_Destroyed && (includeInactive || go.activeInHierarchy))
                    {
                        found.Add(go);
                    }
                }
            }
            if (type.IsInterface || typeof(Component).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Component)))
            {
                foreach (Component c in s_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || c.m_GameObject.activeInHierarchy))
                    {
                        found.Add(c);
                    }
                }
            }
            Type elem = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Array a = Array.CreateInstance(elem, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                a.SetValue(found[i], i);
            }
            return (Object[])a;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null)
            {
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            if (rootOnly)
            {
                name = name.Substring(1);
            }
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.m_IsAsset || go.m_Name != first || (rootOnly && (object)go.m_Transform.m_Parent != null))
                {
                    continue;
                }
                if (slash < 0)
                {
                    if (go.activeInHierarchy)
                    {
                        return go;
                    }
                    continue;
                }
                Transform t = go.m_Transform.Find(name.Substring(slash + 1));
                if ((object)t != null && t.m_GameObject.activeInHierarchy)
                {
                    return t.m_GameObject;
                }
            }
            return null;
        }
    }
}
