/*
 * Each instance registers in Awake; TriggerAll raises Entered on those still alive and active in
 * the hierarchy, then empties the list, skipped ones included.
 */
using UnityEngine;
using System.Collections.Generic;

public class DelayedStartTrigger : Trigger
{
	static List<DelayedStartTrigger> _allTriggers = new List<DelayedStartTrigger>();
	public static void TriggerAll()
	{
		foreach (var t in _allTriggers)
		{
			if (t != null)
			{
				if (t.gameObject.activeInHierarchy)
				{
					t.TriggerUsed(TriggerState.Entered);
				}
			}
		}
		_allTriggers.Clear();
	}
	
	void Awake()
	{
		_allTriggers.Add(this);
	}
}
