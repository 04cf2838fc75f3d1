// Stand-in for UnityEngine's Camera: main, field of view, aspect and the projection maths; it renders nothing.
// Each frame, after LateUpdate and before OnGUI, the driver runs the cameras' part of rendering (RenderAll):
// - visibility: a Renderer that has a receiver on its GameObject is seen while it is enabled on an active object and
//   its bounds touch the frustum planes (GeometryUtility) of an enabled camera whose cullingMask holds its layer; when
//   that changes, OnBecameVisible or OnBecameInvisible goes to its GameObject's scripts;
// - then every enabled camera, by depth, sends OnPreRender, then OnPostRender, to the enabled scripts on its GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
        Depth = 3
    }

    public enum RenderingPath
    {
        UsePlayerSettings = -1
    }

    public class Camera : Behaviour
    {
        float m_Aspect = -1f;
        bool m_HasProjection;
        Matrix4x4 m_Projection;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public float depth;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public bool useOcclusionCulling = true;
        public bool hdr;

        // The first enabled camera tagged "MainCamera" on an active object.
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                for (int i = 0; i < cameras.Length; i++)
                {
                    if (cameras[i].enabled && cameras[i].CompareTag("MainCamera"))
                    {
                        return cameras[i];
                    }
                }
                return null;
            }
        }

        // Screen width / height (times the viewport rect) unless set.
        public float aspect
        {
            get
            {
                if (m_Aspect > 0f)
                {
                    return m_Aspect;
                }
                float h = Screen.height * rect.height;
                return h > 0f ? Screen.width * rect.width / h : 1f;
            }
            set { m_Aspect = value; }
        }

        public Matrix4x4 projectionMatrix
        {
            get { return m_HasProjection ? m_Projection : Perspective(); }
            set
            {
                m_Projection = value;
                m_HasProjection = true;
            }
        }

        public void Render()
        {
        }

        public bool RenderToCubemap(Cubemap cubemap)
        {
            return true;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float z = local.z == 0f ? 1e-6f : local.z;
            float tanHalf = TanHalfFov();
            float x = local.x / (z * tanHalf * aspect);
            float y = local.y / (z * tanHalf);
            return new Vector3(x * 0.5f + 0.5f, y * 0.5f + 0.5f, local.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            float w = Screen.width * rect.width;
            float h = Screen.height * rect.height;
            float x = w > 0f ? (position.x - Screen.width * rect.x) / w : 0f;
            float y = h > 0f ? (position.y - Screen.height * rect.y) / h : 0f;
            return new Vector3(x, y, position.z);
        }

        // A ray from the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 viewport = ScreenToViewportPoint(position);
            float tanHalf = TanHalfFov();
            Vector3 local = new Vector3((viewport.x * 2f - 1f) * tanHalf * aspect, (viewport.y * 2f - 1f) * tanHalf, 1f);
            Transform t = transform;
            Vector3 direction = t.rotation * local;
            return new Ray(t.position + direction * nearClipPlane, direction);
        }

        float TanHalfFov()
        {
            return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        }

        Matrix4x4 Perspective()
        {
            float tanHalf = TanHalfFov();
            float n = nearClipPlane;
            float f = farClipPlane;
            Matrix4x4 m = Matrix4x4.zero;
            m[0, 0] = 1f / (tanHalf * aspect);
            m[1, 1] = 1f / tanHalf;
            m[2, 2] = -(f + n) / (f - n);
            m[2, 3] = -2f * f * n / (f - n);
            m[3, 2] = -1f;
            return m;
        }

        // The driver's render step (the header says the rules).
        internal static void RenderAll()
        {
            var cameras = new List<Camera>();
            var renderers = new List<Renderer>();
            foreach (Component c in Engine.s_Components.ToArray())
            {
                Camera camera = c as Camera;
                if ((object)camera != null && !camera.m_Destroyed && camera.isActiveAndEnabled)
                {
                    cameras.Add(camera);
                }
                Renderer renderer = c as Renderer;
                if ((object)renderer != null && !renderer.m_Destroyed && HasVisibilityReceiver(renderer.m_GameObject))
                {
                    renderers.Add(renderer);
                }
            }
            // A stable sort, as cameras of the same depth keep their order.
            cameras = new List<Camera>(System.Linq.Enumerable.OrderBy(cameras, c => c.depth));
            var planes = new List<Plane[]>();
            foreach (Camera camera in cameras)
            {
                planes.Add(GeometryUtility.CalculateFrustumPlanes(camera));
            }
            foreach (Renderer renderer in renderers)
            {
                GameObject go = renderer.m_GameObject;
                bool seen = false;
                for (int i = 0; i < cameras.Count && !seen && renderer.enabled && go.activeInHierarchy; i++)
                {
                    seen = (cameras[i].cullingMask & (1 << go.layer)) != 0 && GeometryUtility.TestPlanesAABB(planes[i], renderer.bounds);
                }
                if (seen != renderer.m_Visible)
                {
                    renderer.m_Visible = seen;
                    Messages.Send(go, seen ? "OnBecameVisible" : "OnBecameInvisible", null, false, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach (Camera camera in cameras)
            {
                SendToEnabledScripts(camera, t => t.OnPreRender);
                SendToEnabledScripts(camera, t => t.OnPostRender);
            }
        }

        static bool HasVisibilityReceiver(GameObject go)
        {
            foreach (Component c in go.m_Components)
            {
                MessageTable t = c is MonoBehaviour ? MessageTable.For(c.GetType()) : null;
                if (t != null && (t.OnBecameVisible != null || t.OnBecameInvisible != null))
                {
                    return true;
                }
            }
            return false;
        }

        static void SendToEnabledScripts(Camera camera, Func<MessageTable, System.Reflection.MethodInfo> select)
        {
            foreach (Component c in camera.m_GameObject.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    Messages.Call(mb, select(MessageTable.For(mb.GetType())), null);
                }
            }
        }

        // Called by the driver's Reset: the static state of the rendering and audio stand-ins.
        internal static void ResetStatics()
        {
            AudioListener.ResetStatics();
            AudioSettings.ResetStatics();
            RenderSettings.ResetStatics();
            LightmapSettings.ResetStatics();
            RenderTexture.active = null;
            GL.wireframe = false;
        }
    }
}
