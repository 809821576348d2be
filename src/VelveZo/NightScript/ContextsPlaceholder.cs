namespace VelveZo.NightScript.Contexts {
	/// <summary>
	/// FlipperSaveSaver.cs imports VelveZo.NightScript.Contexts but uses no type from it. C# only
	/// knows a namespace that declares a type, so this empty one keeps that using valid.
	/// </summary>
	internal static class ContextsPlaceholder { }
}
