// Stand-in for the Sougaku and SlidingBlocksProject plug-ins. StaticScriptCommands.cs imports both
// namespaces (`using Sougaku; using SlidingBlocksProject;`) but uses nothing from them, and the
// imports only compile if the namespaces exist. C# has no empty namespace declaration that a
// `using` can see, so each holds one internal placeholder type that no code uses.

namespace Sougaku
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace SlidingBlocksProject
{
	internal static class NamespacePlaceholder
	{
	}
}
