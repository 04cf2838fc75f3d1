// Stand-in for UnityEngine's Physics: queries against collider bounds (ray and sphere vs box), honouring layer
// masks; the fixed step that moves rigidbodies, lets the joints hold, break and measure (Joints.cs says how), and
// sends trigger and collision messages for overlapping bounds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        // Every layer but "Ignore Raycast" (2), as in Unity.
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly Vector3 DefaultGravity = new Vector3(0f, -9.81f, 0f);

        private static Vector3 s_Gravity = DefaultGravity;
        private static readonly bool[] s_IgnoredLayers = new bool[32 * 32];
        private static readonly List<Collider> s_Colliders = new List<Collider>();
        private static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        private static readonly List<Joint> s_Joints = new List<Joint>();
        private static readonly HashSet<object> s_Known = new HashSet<object>(ReferenceEqualityComparer.Instance);
        private static List<Contact> s_Contacts = new List<Contact>();

        public static Vector3 gravity
        {
            get { return s_Gravity; }
            set { s_Gravity = value; }
        }

        public static float bounceThreshold { get; set; } = 2f;

        public static float sleepThreshold { get; set; } = 0.005f;

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            s_IgnoredLayers[layer1 * 32 + layer2] = ignore;
            s_IgnoredLayers[layer2 * 32 + layer1] = ignore;
        }

        // ---- Raycasts ----

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Cast(origin, direction, 0f, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(origin, direction, 0f, maxDistance, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, 0f, maxDistance, layerMask, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Cast(ray.origin, ray.direction, 0f, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Linecast(start, end, out hitInfo, DefaultRaycastLayers);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 d = end - start;
            return Cast(start, d, 0f, d.magnitude, layerMask, out hitInfo);
        }

        // ---- Sphere casts: a ray against the boxes grown by the radius ----

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, radius, maxDistance, layerMask, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(ray.origin, ray.direction, radius, maxDistance, layerMask, out hitInfo);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return CastAll(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }

        // ---- Overlaps ----

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, ~0);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in s_Colliders.ToArray())
            {
                if (!Queryable(c, layerMask))
                {
                    continue;
                }
                Vector3 min, max;
                c.GetMinMax(out min, out max);
                // Measures from the centre to the nearest point of the collider's axis-aligned
                // box. For example, a centre at (3, 0, 0) and a box spanning 0..1 on each axis
                // give a nearest point of (1, 0, 0), 2 away, so a radius of 2 counts the collider.
                // Unity measures to the collider's real shape, so a sphere collider can count here
                // through its box corner where Unity would not count it.
                if ((Clamp(position, min, max) - position).sqrMagnitude <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // ---- Internals for the other stand-ins and the driver ----

        internal static void Register(Collider collider)
        {
            if (s_Known.Add(collider))
            {
                s_Colliders.Add(collider);
            }
        }

        internal static void Register(Rigidbody body)
        {
            if (s_Known.Add(body))
            {
                s_Bodies.Add(body);
            }
        }

        internal static void Register(Joint joint)
        {
            if (s_Known.Add(joint))
            {
                s_Joints.Add(joint);
            }
        }

        internal static void ResetStatics()
        {
            s_Gravity = DefaultGravity;
            bounceThreshold = 2f;
            sleepThreshold = 0.005f;
            Array.Clear(s_IgnoredLayers, 0, s_IgnoredLayers.Length);
            s_Colliders.Clear();
            s_Bodies.Clear();
            s_Joints.Clear();
            s_Known.Clear();
            s_Contacts.Clear();
        }

        // One fixed step: move the bodies, let the joints hold them, then send the trigger and collision messages of
        // the overlaps.
        internal static void Step(float dt)
        {
            Prune();
            foreach (Rigidbody body in s_Bodies.ToArray())
            {
                if (body != null && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt, s_Gravity);
                }
            }
            foreach (Joint joint in s_Joints.ToArray())
            {
                if (joint != null && joint.gameObject.activeInHierarchy)
                {
                    joint.Step(dt);
                }
            }
            UpdateContacts();
        }

        internal static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max)
        {
            return new Vector3(Math.Min(Math.Max(p.x, min.x), max.x), Math.Min(Math.Max(p.y, min.y), max.y),
                Math.Min(Math.Max(p.z, min.z), max.z));
        }

        // The box around all of a body's colliders.
        internal static bool BodyBounds(Rigidbody body, out Vector3 min, out Vector3 max)
        {
            min = max = Vector3.zero;
            bool any = false;
            foreach (Collider c in body.gameObject.GetComponentsInChildren<Collider>())
            {
                if (!ReferenceEquals(c.attachedRigidbody, body))
                {
                    continue;
                }
                Vector3 cmin, cmax;
                c.GetMinMax(out cmin, out cmax);
                if (!any)
                {
                    min = cmin;
                    max = cmax;
                    any = true;
                }
                else
                {
                    min = new Vector3(Math.Min(min.x, cmin.x), Math.Min(min.y, cmin.y), Math.Min(min.z, cmin.z));
                    max = new Vector3(Math.Max(max.x, cmax.x), Math.Max(max.y, cmax.y), Math.Max(max.z, cmax.z));
                }
            }
            return any;
        }

        // A ray (grown by radius) against one collider's box. A start inside the box is no hit, as in Unity.
        internal static bool CastAgainst(Collider c, Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 min, max;
            // Each query in this stub tests the collider's axis-aligned box from GetMinMax, not
            // the real shape that Unity tests. A sphere cast widens that box by radius on every
            // axis, which gives square corners where Unity's swept sphere has rounded ones. Near a
            // corner, a sphere cast can therefore report a hit sooner or where Unity reports none.
            c.GetMinMax(out min, out max);
            Vector3 grow = new Vector3(radius, radius, radius);
            float distance;
            Vector3 normal;
            if (!RayBox(origin, direction, min - grow, max + grow, maxDistance, out distance, out normal))
            {
                return false;
            }
            Vector3 dir = direction.normalized;
            hit.m_Point = Clamp(origin + dir * distance - normal * radius, min, max);
            hit.m_Normal = normal;
            hit.m_Distance = distance;
            hit.m_Collider = c;
            return true;
        }

        // The body's solid colliders swept as boxes along direction against the other colliders.
        internal static List<RaycastHit> Sweep(Rigidbody body, Vector3 direction, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Collider[] all = s_Colliders.ToArray();
            List<Collider> own = new List<Collider>();
            foreach (Collider c in all)
            {
                if (Queryable(c, ~0) && ReferenceEquals(c.attachedRigidbody, body))
                {
                    own.Add(c);
                }
            }
            Vector3 dir = direction.normalized;
            foreach (Collider other in all)
            {
                if (!Queryable(other, DefaultRaycastLayers) || own.Contains(other) || ReferenceEquals(other.attachedRigidbody, body))
                {
                    continue;
                }
                Vector3 omin, omax;
                other.GetMinMax(out omin, out omax);
                bool found = false;
                RaycastHit best = default(RaycastHit);
                foreach (Collider mine in own)
                {
                    if (mine.isTrigger)
                    {
                        continue;
                    }
                    Vector3 min, max;
                    mine.GetMinMax(out min, out max);
                    Vector3 center = (min + max) * 0.5f;
                    Vector3 ext = (max - min) * 0.5f;
                    float distance;
                    Vector3 normal;
                    if (RayBox(center, dir, omin - ext, omax + ext, maxDistance, out distance, out normal)
                        && (!found || distance < best.m_Distance))
                    {
                        found = true;
                        best.m_Point = Clamp(center + dir * distance, omin, omax);
                        best.m_Normal = normal;
                        best.m_Distance = distance;
                        best.m_Collider = other;
                    }
                }
                if (found)
                {
                    hits.Add(best);
                }
            }
            return hits;
        }

        // ---- Private ----

        private static bool Queryable(Collider c, int layerMask)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0;
        }

        private static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in s_Colliders.ToArray())
            {
                RaycastHit hit;
                if (Queryable(c, layerMask) && CastAgainst(c, origin, direction, radius, maxDistance, out hit)
                    && (!found || hit.m_Distance < hitInfo.m_Distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        private static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in s_Colliders.ToArray())
            {
                RaycastHit hit;
                if (Queryable(c, layerMask) && CastAgainst(c, origin, direction, radius, maxDistance, out hit))
                {
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        // Slab test. Hits only when the ray starts outside the box and enters it within maxDistance.
        private static bool RayBox(Vector3 origin, Vector3 direction, Vector3 min, Vector3 max, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float length = direction.magnitude;
            if (length < 1e-12f || float.IsNaN(length))
            {
                return false;
            }
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { direction.x / length, direction.y / length, direction.z / length };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float s = t1;
                    t1 = t2;
                    t2 = s;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    axis = i;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
            }
            if (axis < 0 || tEnter > tExit || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            distance = tEnter;
            float[] n = { 0f, 0f, 0f };
            n[axis] = d[axis] > 0f ? -1f : 1f;
            normal = new Vector3(n[0], n[1], n[2]);
            return true;
        }

        private static void Prune()
        {
            s_Colliders.RemoveAll(c => { if (c == null) { s_Known.Remove(c); return true; } return false; });
            s_Bodies.RemoveAll(b => { if (b == null) { s_Known.Remove(b); return true; } return false; });
            s_Joints.RemoveAll(j => { if (j == null) { s_Known.Remove(j); return true; } return false; });
        }

        // A touching pair of colliders as of the last step.
        private sealed class Contact
        {
            public Collider a;
            public Collider b;
            public Rigidbody bodyA;
            public Rigidbody bodyB;
            public bool trigger;
            public Vector3 point;
            public Vector3 normal; // from b toward a
        }

        private static bool Alive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        private static void UpdateContacts()
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in s_Colliders)
            {
                if (Alive(c))
                {
                    live.Add(c);
                }
            }
            int n = live.Count;
            Rigidbody[] bodies = new Rigidbody[n];
            Vector3[] mins = new Vector3[n];
            Vector3[] maxs = new Vector3[n];
            bool[] moving = new bool[n];
            for (int i = 0; i < n; i++)
            {
                Rigidbody body = live[i].attachedRigidbody;
                if (body != null && !body.detectCollisions)
                {
                    moving[i] = false;
                    bodies[i] = null;
                    mins[i] = maxs[i] = Vector3.zero;
                    live[i] = null;
                    continue;
                }
                bodies[i] = body;
                moving[i] = body != null || live[i] is CharacterController;
                live[i].GetMinMax(out mins[i], out maxs[i]);
            }

            List<Contact> current = new List<Contact>();
            for (int i = 0; i < n; i++)
            {
                if (live[i] == null)
                {
                    continue;
                }
                for (int j = i + 1; j < n; j++)
                {
                    if (live[j] == null || (!moving[i] && !moving[j]))
                    {
                        continue;
                    }
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    if (s_IgnoredLayers[live[i].gameObject.layer * 32 + live[j].gameObject.layer])
                    {
                        continue;
                    }
                    bool trigger = live[i].isTrigger || live[j].isTrigger;
                    if (!trigger && !((bodies[i] != null && !bodies[i].isKinematic) || (bodies[j] != null && !bodies[j].isKinematic)))
                    {
                        continue;
                    }
                    Vector3 lo = new Vector3(Math.Max(mins[i].x, mins[j].x), Math.Max(mins[i].y, mins[j].y), Math.Max(mins[i].z, mins[j].z));
                    Vector3 hi = new Vector3(Math.Min(maxs[i].x, maxs[j].x), Math.Min(maxs[i].y, maxs[j].y), Math.Min(maxs[i].z, maxs[j].z));
                    // Overlap is tested on the boxes, and boxes that only touch (lo equals hi on
                    // an axis) still count. Unity tests the real shapes instead, so two sphere
                    // colliders whose boxes overlap only at the corners get trigger or collision
                    // messages here that Unity would not send.
                    if (lo.x > hi.x || lo.y > hi.y || lo.z > hi.z)
                    {
                        continue;
                    }
                    Contact contact = new Contact();
                    contact.a = live[i];
                    contact.b = live[j];
                    contact.bodyA = bodies[i];
                    contact.bodyB = bodies[j];
                    contact.trigger = trigger;
                    contact.point = (lo + hi) * 0.5f;
                    contact.normal = SeparationNormal(mins[i], maxs[i], mins[j], maxs[j], hi - lo);
                    current.Add(contact);
                }
            }

            List<Contact> previous = s_Contacts;
            s_Contacts = current;
            List<Contact> stayed = new List<Contact>();
            foreach (Contact old in previous)
            {
                Contact now = current.Find(c => Same(c, old));
                if (now == null)
                {
                    Send(old, old.trigger ? "OnTriggerExit" : "OnCollisionExit", false);
                }
                else
                {
                    stayed.Add(now);
                }
            }
            foreach (Contact now in current)
            {
                bool stay = stayed.Contains(now);
                if (now.trigger)
                {
                    Send(now, stay ? "OnTriggerStay" : "OnTriggerEnter", true);
                }
                else
                {
                    Send(now, stay ? "OnCollisionStay" : "OnCollisionEnter", true);
                }
            }
        }

        private static bool Same(Contact x, Contact y)
        {
            if (x.trigger != y.trigger)
            {
                return false;
            }
            return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b)) || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
        }

        // The axis of least overlap, pointing from the second box toward the first.
        private static Vector3 SeparationNormal(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB, Vector3 overlap)
        {
            Vector3 delta = (minA + maxA) * 0.5f - (minB + maxB) * 0.5f;
            if (overlap.y <= overlap.x && overlap.y <= overlap.z)
            {
                return new Vector3(0f, delta.y < 0f ? -1f : 1f, 0f);
            }
            if (overlap.x <= overlap.z)
            {
                return new Vector3(delta.x < 0f ? -1f : 1f, 0f, 0f);
            }
            return new Vector3(0f, 0f, delta.z < 0f ? -1f : 1f);
        }

        private static void Send(Contact contact, string message, bool withContacts)
        {
            if (contact.trigger)
            {
                SendTo(contact.a, contact.bodyA, message, contact.b);
                SendTo(contact.b, contact.bodyB, message, contact.a);
            }
            else
            {
                SendTo(contact.a, contact.bodyA, message, MakeCollision(contact, true, withContacts));
                SendTo(contact.b, contact.bodyB, message, MakeCollision(contact, false, withContacts));
            }
        }

        // To the collider's object and, when the body sits on another object, to the body's object too.
        private static void SendTo(Collider self, Rigidbody body, string message, object argument)
        {
            // A destroyed collider gets nothing, but its body (if still there) does.
            GameObject go = self != null ? self.gameObject : null;
            if (go != null && go.activeInHierarchy)
            {
                go.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
            if (body != null && !ReferenceEquals(body.gameObject, go) && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static Collision MakeCollision(Contact contact, bool forA, bool withContacts)
        {
            Collider self = forA ? contact.a : contact.b;
            Collider other = forA ? contact.b : contact.a;
            Rigidbody selfBody = forA ? contact.bodyA : contact.bodyB;
            Rigidbody otherBody = forA ? contact.bodyB : contact.bodyA;
            Collision collision = new Collision();
            collision.m_Collider = other;
            collision.m_Rigidbody = otherBody;
            Vector3 otherVelocity = otherBody != null ? otherBody.velocity : Vector3.zero;
            Vector3 selfVelocity = selfBody != null ? selfBody.velocity : Vector3.zero;
            collision.m_RelativeVelocity = otherVelocity - selfVelocity;
            if (withContacts)
            {
                // The stub reports one contact, at the centre of the overlap box, with a normal
                // along the axis of least overlap. Unity instead reports the points where the
                // shapes actually touch.
                ContactPoint point = new ContactPoint();
                point.m_Point = contact.point;
                point.m_Normal = forA ? contact.normal : Vector3.zero - contact.normal;
                point.m_ThisCollider = self;
                collision.m_Contacts = new ContactPoint[] { point };
            }
            else
            {
                collision.m_Contacts = new ContactPoint[0];
            }
            return collision;
        }
    }
}
