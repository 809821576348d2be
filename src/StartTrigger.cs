using UnityEngine;

public class StartTrigger : Trigger
{
	/// <summary>
	/// Fires Entered once in Start, with the same frequency and condition gating as any trigger.
	/// </summary>
	void Start()
	{
		TriggerUsed(TriggerState.Entered);
	}
}
