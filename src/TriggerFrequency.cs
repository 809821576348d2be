/// <summary>
/// When a Trigger may fire. Saved as an int in scenes, so append new members at the end.
/// </summary>
public enum TriggerFrequency
{
	/// <summary>Every time.</summary>
	Always,
	/// <summary>Not while the main triggerable is busy.</summary>
	OnceUntilDone,
	/// <summary>Once until the next level load.</summary>
	OncePerLoad,
	/// <summary>Only while the conditional flag is false.</summary>
	IfNotFlagSet,
	/// <summary>Only while the conditional flag is false.</summary>
	IfNotFlag,
	/// <summary>Only while the conditional flag is true.</summary>
	IfFlagSet,
	/// <summary>Only while the conditional flag is true.</summary>
	IfFlag,
	/// <summary>Once per save profile, kept by the TriggerDatabase.</summary>
	OncePerSave
}
