// Stand-in engine core (internal): Unity's messages found by reflection once per type, and SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageTable
    {
        static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();

        internal MethodInfo Awake;
        internal MethodInfo OnEnable;
        internal MethodInfo Start;
        internal MethodInfo FixedUpdate;
        internal MethodInfo Update;
        internal MethodInfo LateUpdate;
        internal MethodInfo OnGUI;
        internal MethodInfo OnDisable;
        internal MethodInfo OnDestroy;
        internal MethodInfo OnApplicationQuit;
        internal MethodInfo OnLevelWasLoaded;
        internal MethodInfo OnPreRender;
        internal MethodInfo OnPostRender;
        internal MethodInfo OnBecameVisible;
        internal MethodInfo OnBecameInvisible;

        internal static MessageTable For(Type type)
        {
            MessageTable t;
            if (!s_Tables.TryGetValue(type, out t))
            {
                t = new MessageTable();
                t.Awake = Messages.Find(type, "Awake", null);
                t.OnEnable = Messages.Find(type, "OnEnable", null);
                t.Start = Messages.Find(type, "Start", null);
                t.FixedUpdate = Messages.Find(type, "FixedUpdate", null);
                t.Update = Messages.Find(type, "Update", null);
                t.LateUpdate = Messages.Find(type, "LateUpdate", null);
                t.OnGUI = Messages.Find(type, "OnGUI", null);
                t.OnDisable = Messages.Find(type, "OnDisable", null);
                t.OnDestroy = Messages.Find(type, "OnDestroy", null);
                t.OnApplicationQuit = Messages.Find(type, "OnApplicationQuit", null);
                t.OnLevelWasLoaded = Messages.Find(type, "OnLevelWasLoaded", typeof(int));
                t.OnPreRender = Messages.Find(type, "OnPreRender", null);
                t.OnPostRender = Messages.Find(type, "OnPostRender", null);
                t.OnBecameVisible = Messages.Find(type, "OnBecameVisible", null);
                t.OnBecameInvisible = Messages.Find(type, "OnBecameInvisible", null);
                s_Tables[type] = t;
            }
            return t;
        }
    }

    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> s_ByName = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        // The most derived method of that name with no parameter (or one of paramType), below the engine's classes.
        internal static MethodInfo Find(Type type, string name, Type paramType)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (paramType == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType == paramType)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        // All methods of that name with 0 or 1 parameter, the most derived first.
        static MethodInfo[] FindAll(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            if (!s_ByName.TryGetValue(key, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                s_ByName[key] = found;
            }
            return found;
        }

        // Calls a message; exceptions are logged as Unity does; an IEnumerator result runs as a coroutine.
        internal static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null || mb.m_Destroyed)
            {
                return;
            }
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return;
            }
            // Any message whose method returns an IEnumerator is started as a coroutine here, even
            // Update. Unity runs a coroutine Start, but reports an error for a coroutine Update
            // and does not run it.
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.m_Destroyed)
            {
                Coroutines.Start(mb, routine, null);
            }
        }

        // OnGUI goes through the GUI stand-in, which resets the GUI state and swallows GUIUtility.ExitGUI.
        internal static void CallOnGUI(MonoBehaviour mb, MethodInfo m)
        {
            if (m == null || mb.m_Destroyed)
            {
                return;
            }
            GUIFrame.CallOnGUI(() =>
            {
                try
                {
                    m.Invoke(mb, null);
                }
                catch (TargetInvocationException e) when (!GUIFrame.IsExitGUI(e))
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            });
        }

        // Picks the method that SendMessage would call for this argument, or null.
        static MethodInfo Pick(MonoBehaviour mb, string name, object value, bool hasValue, out object[] args)
        {
            args = null;
            MethodInfo noParam = null;
            foreach (MethodInfo m in FindAll(mb.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (noParam == null)
                    {
                        noParam = m;
                    }
                }
                else if (hasValue)
                {
                    Type pt = ps[0].ParameterType;
                    if (value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value))
                    {
                        args = new object[] { value };
                        return m;
                    }
                    object converted;
                    if (value != null && TryConvert(value, pt, out converted))
                    {
                        args = new object[] { converted };
                        return m;
                    }
                }
            }
            return noParam;
        }

        static bool TryConvert(object value, Type pt, out object converted)
        {
            converted = null;
            if (!(value is IConvertible) || !(pt.IsPrimitive || pt.IsEnum))
            {
                return false;
            }
            try
            {
                converted = pt.IsEnum ? Enum.ToObject(pt, value) : Convert.ChangeType(value, pt);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        static bool SendTo(GameObject go, string name, object value, bool hasValue)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed)
                {
                    continue;
                }
                object[] args;
                MethodInfo m = Pick(mb, name, value, hasValue, out args);
                if (m == null)
                {
                    continue;
                }
                received = true;
                Call(mb, m, args);
            }
            return received;
        }

        internal static void Send(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (!Object.IsAlive(go) || !go.activeInHierarchy)
            {
                return;
            }
            if (!SendTo(go, name, value, hasValue) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }

        internal static void Broadcast(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
        {
            if (!Object.IsAlive(go) || !go.activeInHierarchy)
            {
                return;
            }
            if (!BroadcastTo(go, name, value, hasValue) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("BroadcastMessage " + name + " has no receiver!");
            }
        }

        static bool BroadcastTo(GameObject go, string name, object value, bool hasValue)
        {
            if (go.m_Destroyed || !go.activeInHierarchy)
            {
                return false;
            }
            bool received = SendTo(go, name, value, hasValue);
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                received |= BroadcastTo(child.m_GameObject, name, value, hasValue);
            }
            return received;
        }

        // StartCoroutine(string[, object]): the IEnumerator the named method returns.
        internal static IEnumerator CallForEnumerator(MonoBehaviour mb, string name, object value)
        {
            object[] args;
            MethodInfo m = Pick(mb, name, value, value != null, out args);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                return null;
            }
            try
            {
                return (IEnumerator)m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // Invoke/InvokeRepeating: a method without parameters.
        internal static void CallByName(MonoBehaviour mb, string name)
        {
            MethodInfo m = Find(mb.GetType(), name, null);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            Call(mb, m, null);
        }
    }
}
