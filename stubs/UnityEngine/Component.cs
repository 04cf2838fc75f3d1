// Stand-in for UnityEngine's Component: the owner GameObject, component lookups, SendMessage and the engine hooks.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_EngineAwoken;

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return (object)m_GameObject != null ? m_GameObject.m_Transform : null; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_GameObject.CompareTag(tag);
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public Component GetComponent(string type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>();
        }

        public void SendMessage(string methodName)
        {
            m_GameObject.SendMessage(methodName);
        }

        public void SendMessage(string methodName, object value)
        {
            m_GameObject.SendMessage(methodName, value);
        }

        // ---- hooks for the other stand-ins (called by the frame loop) ----

        // Once, when the component is created on an active object or its object first becomes active.
        internal virtual void EngineAwake()
        {
        }

        // Frame step 5, for components on active objects (Behaviours only while enabled).
        internal virtual void EngineUpdate(float deltaTime)
        {
        }

        // Each fixed step, before Physics.Step, for components on active objects (Behaviours only while enabled).
        internal virtual void EngineFixedUpdate(float fixedDeltaTime)
        {
        }

        // After Instantiate copied the fields of original onto this copy.
        internal virtual void EngineCloned(Component original)
        {
        }

        // When the component is destroyed (also with its GameObject).
        internal virtual void EngineDestroyed()
        {
        }
    }
}
