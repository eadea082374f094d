// Stands in for Unity's engine: UnityEngine.Rendering, which the scripts name but use nothing from.
// Being empty, the namespace is compiled with the scripts (src/Game.csproj), where they name it.
namespace UnityEngine.Rendering
{
}
