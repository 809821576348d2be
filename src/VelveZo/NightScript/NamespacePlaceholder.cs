/*
 * An empty class, so that using directives naming this namespace compile.
 */
namespace VelveZo.NightScript.Contexts {
	internal static class NamespacePlaceholder { }
}
