/// <summary>
/// Load state of a DialogPackage. None (0) is the state of a package that was never loaded or has
/// been unloaded.
/// </summary>
public enum LoadingState
{
	None,
	Loading,
	Loaded,
	Unloading
}
