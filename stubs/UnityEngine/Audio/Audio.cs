// Stand-in for UnityEngine.Audio: src/ only imports the namespace, so it holds one internal placeholder.
namespace UnityEngine.Audio
{
    internal static class AudioNamespacePlaceholder
    {
    }
}
