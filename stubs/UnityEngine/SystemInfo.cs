// Stand-in for UnityEngine's SystemInfo: fixed, plausible desktop values (read for a diagnostics report); a console
// device on the console platforms.
namespace UnityEngine
{
    /// <summary>
    /// These values are fixed, unlike Unity, which reports the running device's hardware.
    /// operatingSystem and processorCount read the machine through System.Environment, and
    /// deviceType follows Application.platform.
    /// </summary>
    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in PC"; } }
        public static DeviceType deviceType { get { return Application.platform == RuntimePlatform.PS4 || Application.platform == RuntimePlatform.XboxOne ? DeviceType.Console : DeviceType.Desktop; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static string graphicsDeviceName { get { return "Stand-in graphics"; } }
        public static UnityEngine.Rendering.GraphicsDeviceType graphicsDeviceType { get { return default(UnityEngine.Rendering.GraphicsDeviceType); } }
        public static string graphicsDeviceVendor { get { return "Stand-in"; } }
        public static string graphicsDeviceVersion { get { return "1.0"; } }
        public static int graphicsMemorySize { get { return 4096; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static string operatingSystem { get { return System.Environment.OSVersion.ToString(); } }
        public static int processorCount { get { return System.Environment.ProcessorCount; } }
        public static int processorFrequency { get { return 3000; } }
        public static string processorType { get { return "Stand-in CPU"; } }
        public static int systemMemorySize { get { return 16384; } }
        public static string npotSupport { get { return "Full"; } }
        public static int supportedRenderTargetCount { get { return 8; } }
        public static bool supports2DArrayTextures { get { return true; } }
        public static bool supports3DRenderTextures { get { return true; } }
        public static bool supports3DTextures { get { return true; } }
        public static bool supportsComputeShaders { get { return true; } }
        public static bool supportsCubemapArrayTextures { get { return true; } }
        public static bool supportsInstancing { get { return true; } }
        public static bool supportsRawShadowDepthSampling { get { return true; } }
        public static bool supportsShadows { get { return true; } }
        public static bool supportsSparseTextures { get { return false; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsRenderToCubemap { get { return true; } }
        public static int supportsStencil { get { return 1; } }

        /// <summary>
        /// This stub answers true for any format, unlike Unity, which answers according to the
        /// graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
        {
            return true;
        }
    }
}
