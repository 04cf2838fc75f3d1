// Stand-in for UnityEngine's GeometryUtility: a camera's frustum planes and the planes-vs-bounds test.
using System;

namespace UnityEngine
{
    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; the normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Vector3 position = t.position;
            Vector3 forward = t.forward;
            Vector3 up = t.up;
            Vector3 right = t.right;
            // Builds only a perspective frustum from the field of view and aspect, while Unity
            // derives the planes from the camera's projection, so orthographic cameras differ.
            float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
            float tanH = tanV * camera.aspect;
            Vector3 leftEdge = forward - right * tanH;
            Vector3 rightEdge = forward + right * tanH;
            Vector3 bottomEdge = forward - up * tanV;
            Vector3 topEdge = forward + up * tanV;
            return new Plane[]
            {
                new Plane(Vector3.Cross(up, leftEdge).normalized, position),
                new Plane(Vector3.Cross(rightEdge, up).normalized, position),
                new Plane(Vector3.Cross(bottomEdge, right).normalized, position),
                new Plane(Vector3.Cross(right, topEdge).normalized, position),
                new Plane(forward, position + forward * camera.nearClipPlane),
                new Plane(-forward, position + forward * camera.farClipPlane)
            };
        }

        // False when the bounds lie wholly behind any plane.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                Vector3 farthest = new Vector3(c.x + (n.x >= 0f ? e.x : -e.x), c.y + (n.y >= 0f ? e.y : -e.y),
                    c.z + (n.z >= 0f ? e.z : -e.z));
                if (plane.GetDistanceToPoint(farthest) < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
