// Stand-in for UnityEngine.VR: src/ only imports the namespace, so it holds one internal placeholder.
namespace UnityEngine.VR
{
    internal static class VRNamespacePlaceholder
    {
    }
}
