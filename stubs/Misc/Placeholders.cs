// Stand-in for libraries src/ only names in a using line (DarkTonic.MasterAudio, Rewired, Pathfinding.Serialization.JsonFx,
// MoreMountains.Tools, SampleClassLibrary, UnityEngineExtension, Assets.Resources.Scripts.Obvaria.JsonDotNet.Runtime_Script):
// one internal type makes each namespace exist for the game's assembly.
namespace DarkTonic.MasterAudio
{
    internal static class MasterAudioNamespacePlaceholder
    {
    }
}

namespace Rewired
{
    internal static class RewiredNamespacePlaceholder
    {
    }
}

namespace Pathfinding.Serialization.JsonFx
{
    internal static class JsonFxNamespacePlaceholder
    {
    }
}

namespace MoreMountains.Tools
{
    internal static class MoreMountainsToolsNamespacePlaceholder
    {
    }
}

namespace SampleClassLibrary
{
    internal static class SampleClassLibraryNamespacePlaceholder
    {
    }
}

namespace UnityEngineExtension
{
    internal static class UnityEngineExtensionNamespacePlaceholder
    {
    }
}

namespace Assets.Resources.Scripts.Obvaria.JsonDotNet.Runtime_Script
{
    internal static class RuntimeScriptNamespacePlaceholder
    {
    }
}
