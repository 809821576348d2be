/*
 * Target of triggers: Trigger and PreTrigger call overridable hooks, and isBusy, false here, keeps
 * OnceUntilDone triggers disabled while true.
 */
using UnityEngine;

public class Triggerable : MonoBehaviour
{
	public virtual bool isBusy
	{
		get { return false; }
	}

	public void Trigger(TriggerState state)
	{
		OnTriggered(state);
	}

	public void PreTrigger()
	{
		OnPreTriggered();
	}

	protected virtual void OnTriggered(TriggerState state)
	{
	}

	protected virtual void OnPreTriggered()
	{
	}
}
