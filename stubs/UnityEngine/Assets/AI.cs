// Stand-in for the Unity engine (UnityEngine.AI): the navigation namespace. The game imports it
// (StaticScriptCommands.cs) but walks its own 2D navigation mesh and uses nothing from it; an import compiles only
// when the namespace exists, so it holds one internal placeholder that no code uses.
namespace UnityEngine.AI
{
    internal static class NamespacePlaceholder
    {
    }
}
