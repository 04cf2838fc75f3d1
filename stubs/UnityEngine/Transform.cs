// Stand-in for UnityEngine's Transform: the hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = new Vector3(0f, 0f, 0f);
        internal Quaternion m_LocalRotation = new Quaternion(0f, 0f, 0f, 1f);
        internal Vector3 m_LocalScale = new Vector3(1f, 1f, 1f);

        internal Transform()
        {
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParentInternal(value, true); }
        }

        internal void SetParentInternal(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent))
            {
                return;
            }
            for (Transform t = p; (object)t != null; t = t.m_Parent)
            {
                if (ReferenceEquals(t, this))
                {
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;
            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = p;
            if ((object)p != null)
            {
                p.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = (object)m_Parent != null ? m_Parent.lossyScale : new Vector3(1f, 1f, 1f);
                m_LocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
            }
            bool isActive = m_GameObject.activeInHierarchy;
            if (wasActive != isActive)
            {
                Engine.HierarchyActiveChanged(m_GameObject, isActive);
            }
        }

        static float Div(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        /// <summary>
        /// Internal here, whereas Unity's Transform.root is public.
        /// </summary>
        internal Transform root
        {
            get
            {
                Transform t = this;
                while ((object)t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return m_Children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToArray().GetEnumerator();
        }

        public Transform Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_Children)
                {
                    if (!c.m_Destroyed && c.m_GameObject.m_Name == part)
                    {
                        found = c;
                        break;
                    }
                }
                if ((object)found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        // ---- local ----

        public Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = Norm(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return m_LocalRotation.eulerAngles; }
            set { m_LocalRotation = Quaternion.Euler(value); }
        }

        static Quaternion Norm(Quaternion q)
        {
            float m = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-12f)
            {
                return new Quaternion(0f, 0f, 0f, 1f);
            }
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        // ---- world ----

        public Vector3 position
        {
            get { return (object)m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = (object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set
            {
                m_LocalRotation = Norm((object)m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value);
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                // This stub multiplies the local scales component by component up the chain and
                // ignores parent rotation. Unity derives lossyScale from the world matrix, so
                // under rotated, non-uniformly scaled parents the two give different values.
                Vector3 s = m_LocalScale;
                for (Transform t = m_Parent; (object)t != null; t = t.m_Parent)
                {
                    s = Vector3.Scale(s, t.m_LocalScale);
                }
                return s;
            }
        }

        public Vector3 forward
        {
            get { return rotation * new Vector3(0f, 0f, 1f); }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 right
        {
            get { return rotation * new Vector3(1f, 0f, 0f); }
            set { rotation = FromToRotation(new Vector3(1f, 0f, 0f), value); }
        }

        public Vector3 up
        {
            get { return rotation * new Vector3(0f, 1f, 0f); }
            set { rotation = FromToRotation(new Vector3(0f, 1f, 0f), value); }
        }

        static Quaternion FromToRotation(Vector3 from, Vector3 to)
        {
            Vector3 f = from.normalized;
            Vector3 t = to.normalized;
            float d = Vector3.Dot(f, t);
            if (d < -0.999999f)
            {
                Vector3 axis = Vector3.Cross(new Vector3(1f, 0f, 0f), f);
                if (axis.sqrMagnitude < 1e-6f)
                {
                    axis = Vector3.Cross(new Vector3(0f, 1f, 0f), f);
                }
                return Quaternion.AngleAxis(180f, axis.normalized);
            }
            Vector3 c = Vector3.Cross(f, t);
            return Norm(new Quaternion(c.x, c.y, c.z, 1f + d));
        }

        // ---- conversions ----

        public Vector3 TransformPoint(Vector3 p)
        {
            Transform t = this;
            while ((object)t != null)
            {
                p = t.m_LocalRotation * Vector3.Scale(p, t.m_LocalScale) + t.m_LocalPosition;
                t = t.m_Parent;
            }
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if ((object)m_Parent != null)
            {
                p = m_Parent.InverseTransformPoint(p);
            }
            p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
        }

        public Vector3 TransformDirection(Vector3 d)
        {
            return rotation * d;
        }

        public Vector3 InverseTransformDirection(Vector3 d)
        {
            return Quaternion.Inverse(rotation) * d;
        }

        // A vector from world to local space: turned and scaled, not moved.
        public Vector3 InverseTransformVector(Vector3 v)
        {
            return InverseTransformPoint(v) - InverseTransformPoint(Vector3.zero);
        }

        // ---- motion ----

        public void Translate(Vector3 translation)
        {
            Translate(translation, Space.Self);
        }

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World)
            {
                position = position + translation;
            }
            else
            {
                position = position + TransformDirection(translation);
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            Rotate(axis, angle, Space.Self);
        }

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void LookAt(Transform target)
        {
            if ((object)target != null)
            {
                LookAt(target.position, new Vector3(0f, 1f, 0f));
            }
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, new Vector3(0f, 1f, 0f));
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir.sqrMagnitude < 1e-10f)
            {
                return;
            }
            rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
