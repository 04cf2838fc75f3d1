// Stand-in for UnityEngine's colliders (Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider,
// CharacterController): shapes reduced to world-space bounds, which the physics queries and overlaps test.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        public Collider()
        {
            Physics.Register(this);
        }

        internal override void EngineAwake()
        {
            Physics.Register(this);
        }

        internal override void EngineCloned(Component original)
        {
            Physics.Register(this);
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public PhysicMaterial material
        {
            // Hands back the shared material itself; Unity's getter makes and keeps an instance of
            // it on first use, so editing it here changes every collider that shares it.
            get { return sharedMaterial; }
            set { sharedMaterial = value; }
        }

        // The Rigidbody on this object or the nearest one up the hierarchy.
        public Rigidbody attachedRigidbody
        {
            get
            {
                Transform t = transform;
                while (t != null)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                    t = t.parent;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                Vector3 min, max;
                GetMinMax(out min, out max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Vector3 min, max;
            GetMinMax(out min, out max);
            return Physics.Clamp(position, min, max);
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Physics.CastAgainst(this, ray.origin, ray.direction, 0f, maxDistance, out hitInfo);
        }

        // World-space box around the shape. The base (and a MeshCollider) is a unit box around the transform.
        internal virtual void GetMinMax(out Vector3 min, out Vector3 max)
        {
            BoxCorners(Vector3.zero, Vector3.one, out min, out max);
        }

        // Box of the given local center and size, through the transform's position, rotation and scale.
        internal void BoxCorners(Vector3 localCenter, Vector3 localSize, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 h = localSize * 0.5f;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3(
                    localCenter.x + ((i & 1) != 0 ? h.x : -h.x),
                    localCenter.y + ((i & 2) != 0 ? h.y : -h.y),
                    localCenter.z + ((i & 4) != 0 ? h.z : -h.z));
                Vector3 p = t.TransformPoint(corner);
                min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
                max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
            }
        }

        // Capsule of the given local center, radius, height and axis (0 x, 1 y, 2 z), scaled as Unity scales it.
        internal void CapsuleBox(Vector3 localCenter, float radius, float height, int direction, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            Vector3 axis;
            float axisScale, radiusScale;
            if (direction == 0)
            {
                axis = new Vector3(1f, 0f, 0f);
                axisScale = sx;
                radiusScale = Math.Max(sy, sz);
            }
            else if (direction == 2)
            {
                axis = new Vector3(0f, 0f, 1f);
                axisScale = sz;
                radiusScale = Math.Max(sx, sy);
            }
            else
            {
                axis = new Vector3(0f, 1f, 0f);
                axisScale = sy;
                radiusScale = Math.Max(sx, sz);
            }
            float r = Math.Abs(radius) * radiusScale;
            float half = Math.Max(Math.Abs(height) * axisScale * 0.5f - r, 0f);
            Vector3 c = t.TransformPoint(localCenter);
            Vector3 d = t.TransformDirection(axis) * half;
            Vector3 a = c + d;
            Vector3 b = c - d;
            min = new Vector3(Math.Min(a.x, b.x) - r, Math.Min(a.y, b.y) - r, Math.Min(a.z, b.z) - r);
            max = new Vector3(Math.Max(a.x, b.x) + r, Math.Max(a.y, b.y) + r, Math.Max(a.z, b.z) + r);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override void GetMinMax(out Vector3 min, out Vector3 max)
        {
            BoxCorners(center, size, out min, out max);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override void GetMinMax(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = Math.Abs(radius) * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override void GetMinMax(out Vector3 min, out Vector3 max)
        {
            CapsuleBox(center, radius, height, direction, out min, out max);
        }
    }

    public class MeshCollider : Collider
    {
    }

    // An upright capsule (Unity's defaults: height 2, radius 0.5) that Move slides without collision.
    public class CharacterController : Collider
    {
        /// <summary>
        /// Internal here, whereas Unity exposes center, radius and height as public properties, so
        /// scripts in this build cannot set them and get the defaults.
        /// </summary>
        internal Vector3 center;
        internal float radius = 0.5f;
        internal float height = 2f;

        /// <summary>
        /// Returns void here; Unity's Move returns CollisionFlags telling which sides touched
        /// something.
        /// </summary>
        public void Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
        }

        internal override void GetMinMax(out Vector3 min, out Vector3 max)
        {
            CapsuleBox(center, radius, height, 1, out min, out max);
        }
    }
}
