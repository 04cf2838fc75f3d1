// Stand-in for UnityEngine.Profiling: src/ only imports the namespace, so it holds one internal placeholder.
namespace UnityEngine.Profiling
{
    internal static class ProfilingNamespacePlaceholder
    {
    }
}
