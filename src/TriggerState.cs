/// <summary>
/// What happened to a trigger. The values are saved as ints (OnTriggerTypeEntryNodeContent's
/// entryType, whose default 1 means Entered), so they must not be renumbered. 0 is not used.
/// </summary>
public enum TriggerState
{
	Entered = 1,
	Stayed = 2,
	Exited = 3
}
