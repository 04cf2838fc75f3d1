// Stand-in for RAIN namespaces src/ only imports (RAIN.Representation, RAIN.Animation): one internal type makes each exist.
namespace RAIN.Representation
{
    internal static class RepresentationNamespacePlaceholder
    {
    }
}

namespace RAIN.Animation
{
    internal static class AnimationNamespacePlaceholder
    {
    }
}
