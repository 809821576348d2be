/*
 * Reports the player's presence in this trigger volume by tracking which Player-tagged colliders
 * are inside, so several colliders on one player raise a single Entered and a single Exited.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoxTrigger : Trigger
{
	public override Color handleColor
	{
		get { return new Color(0.25f, 0.8f, 0.25f, 0.75f); }
	}

	List<Collider> _currentCollides = new List<Collider>();

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			// Entered fires only for the first collider, before it is recorded.
			if (_currentCollides.Count == 0)
			{
				TriggerUsed(TriggerState.Entered);
			}
			if (!_currentCollides.Contains(other))
			{
				_currentCollides.Add(other);
			}
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other == null || other.CompareTag("Player"))
		{
			if (_currentCollides.Count > 0)
			{
				// Exited fires only when the leaving collider is the last one recorded.
				if (_currentCollides.Count == 1 && _currentCollides.Contains(other))
				{
					TriggerUsed(TriggerState.Exited);
				}

				if (_currentCollides.Contains(other))
				{
					_currentCollides.Remove(other);
				}
			}
		}
	}

	void OnDisable()
	{
		// The colliders still inside leave at once: Exited fires once and they are forgotten.
		if (_currentCollides.Count > 0) TriggerUsed(TriggerState.Exited);
		_currentCollides.Clear();
	}
}
