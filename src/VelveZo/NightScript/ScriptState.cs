namespace VelveZo.NightScript {
	/// <summary>
	/// The run state of a Script. Declared in VelveZo.NightScript so that Script binds to it while
	/// the global-namespace files keep the saved ScriptState class of FlipperGameState.cs. Idle is 0,
	/// the state of a new script.
	/// </summary>
	public enum ScriptState {
		Idle = 0,
		Running,
		Paused,
		Cancelling
	}
}
