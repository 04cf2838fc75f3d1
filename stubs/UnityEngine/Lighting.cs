// Stand-in for UnityEngine's lights and lighting settings (Light, RenderSettings, LightmapSettings, LightProbes, OcclusionPortal): values are kept, nothing is lit.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }

    public enum LightShadows
    {
        None = 0,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public LightShadows shadows = LightShadows.None;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color ambientLight;

        internal static void ResetStatics()
        {
            fog = false;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }

        static RenderSettings()
        {
            ResetStatics();
        }
    }

    public sealed class LightProbes : Object
    {
        SphericalHarmonicsL2[] m_Probes = new SphericalHarmonicsL2[0];

        internal LightProbes()
        {
        }

        // The probes themselves, so that changes to the elements stay (as on a copy made by Instantiate).
        public SphericalHarmonicsL2[] bakedProbes
        {
            get { return m_Probes; }
            set { m_Probes = value ?? new SphericalHarmonicsL2[0]; }
        }

        public int count
        {
            get { return m_Probes.Length; }
        }

        internal override void EngineObjectCloned(Object original)
        {
            m_Probes = (SphericalHarmonicsL2[])((LightProbes)original).m_Probes.Clone();
        }
    }

    public sealed class LightmapSettings
    {
        static LightProbes s_LightProbes;

        LightmapSettings()
        {
        }

        // A scene without baked probes still has an (empty) set, so Instantiate of it works.
        public static LightProbes lightProbes
        {
            get
            {
                if ((object)s_LightProbes == null)
                {
                    s_LightProbes = new LightProbes();
                }
                return s_LightProbes;
            }
            set { s_LightProbes = value; }
        }

        internal static void ResetStatics()
        {
            s_LightProbes = null;
        }
    }

    public class OcclusionPortal : Component
    {
        public bool open = true;
    }
}
