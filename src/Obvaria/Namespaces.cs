// Namespaces that using directives in src/ name but from which nothing is used. They live in
// this assembly, so an empty block is enough for the directives to compile.

namespace Obvaria.BehaviourTree { }

namespace Obvaria.InputManager { }

namespace Obvaria.Rain.unityScripts { }

namespace Obvaria.Steam.Lobby { }

namespace Obvaria.TextTools { }

namespace Assets.Resources.Scripts.Obvaria.JsonDotNet.Runtime_Script { }

// The target of the alias `using Random = _Project.Code._Common.Random;`.
namespace _Project.Code._Common.Random { }
