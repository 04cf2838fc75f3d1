// Stand-in for UnityEngine.Rendering: the enums and the light probe type src/ names.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1
    }

    public enum GraphicsDeviceType
    {
    }

    // A light probe's coefficients; only ambient light is ever added.
    public struct SphericalHarmonicsL2
    {
        internal float r;
        internal float g;
        internal float b;

        public void AddAmbientLight(Color color)
        {
            r += color.r;
            g += color.g;
            b += color.b;
        }
    }
}
