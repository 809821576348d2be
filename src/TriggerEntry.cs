/*
 * A database entry with a used flag that only SetUsed and Reset change.
 */
using UnityEngine;

[System.Serializable]
public class TriggerEntry : DatabaseEntry
{
	bool _used;
	public bool used
	{
		get { return _used; }
	}

	public void SetUsed()
	{
		_used = true;
	}

	public void Reset()
	{
		_used = false;
	}
}
