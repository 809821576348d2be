/// <summary>
/// One part of a save profile, stored by SaveUtility under the name it was registered with.
/// LoadStateFromJSON gets "{}" when the profile holds no entry for it.
/// </summary>
public interface ISaveable
{
	string SaveStateToJSON();
	void LoadStateFromJSON(string json);
	/// <summary>Back to the state of a new game.</summary>
	void ResetState();
}
