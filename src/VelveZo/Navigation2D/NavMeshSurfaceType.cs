namespace VelveZo.Navigation2D
{
	/// <summary>
	/// Kind of a nav mesh link or face. Saved as an int in the nav data ("nodeLinkType",
	/// "surfaceType"). Walk and Street are other names for Normal ground, used as defaults.
	/// Any is not a surface but the filter that matches every kind.
	/// </summary>
	public enum NavMeshSurfaceType
	{
		Normal = 0,
		Climb,
		RootAnimation,
		AIOnly,
		Blocked,
		Any,

		Walk = Normal,
		Street = Normal
	}
}
