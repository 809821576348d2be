/// <summary>
/// When a Trigger may fire. Saved as an int in scenes, so append new members at the end.
/// </summary>
public enum TriggerFrequency
{
	Always,
	OnceUntilDone,
	OncePerLoad,
	IfNotFlagSet,
	IfNotFlag,
	IfFlagSet,
	IfFlag,
	OncePerSave
}
