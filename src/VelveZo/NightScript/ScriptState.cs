namespace VelveZo.NightScript {
	/// <summary>
	/// The run state of a Script. Idle is 0, the state of a new script.
	/// </summary>
	public enum ScriptState {
		Idle = 0,
		Running,
		Paused,
		Cancelling
	}
}
