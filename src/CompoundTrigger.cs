/*
 * Merges the events of every child Trigger into one by counting entered children: Entered on the
 * first, Exited on the last, Stayed while any is in.
 */
using UnityEngine;

public class CompoundTrigger : Trigger
{
	int _score = 0;

	void Start()
	{
		var children = GetComponentsInChildren<Trigger>();
		foreach (var child in children)
		{
			// GetComponentsInChildren also returns this component; skipping it keeps its own
			// events from feeding back.
			if (child != this)
			{
				child.onTriggered += OnChildTriggered;
			}
		}
	}

	void OnChildTriggered(TriggerState state)
	{
		switch (state)
		{
			case TriggerState.Entered:
				if (_score == 0)
				{
					TriggerUsed(state);
				}
				_score++;
				break;
			case TriggerState.Exited:
				if (_score > 0)
				{
					if (_score == 1)
					{
						TriggerUsed(state);
					}
					_score--;
				}
				break;
			case TriggerState.Stayed:
				if (_score > 0)
				{
					TriggerUsed(state);
				}
				break;
		}
	}
}
