/*
 * List-backed IDatabase that can be serialized inside another object. Entries are matched by
 * string id. Add rerolls an entry's id until no stored entry uses it, then appends it, and removal
 * ignores entries that are not stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[Serializable]
public abstract class SerializableDatabase<T> : IDatabase<T> where T : DatabaseEntry {

	[SerializeField]
	List<T> _entries = new List<T>();

	public IList listRef { get { return _entries; } }



	public T GetEntry(string id) {
		// Returns the first entry with this id, or null when none matches.
		return _entries.Find(e => e.id == id);
	}



	public void Add(T entry) {
		NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");
		int attempts = 0;

		// A collision rerolls the id through ReassignID, and the assertion fires once 100 rerolls
		// are reached.
		while (IDExists(entry.id)) {
			NTDebug.Assert(attempts < 100, "ID Assignment took too long!");

			entry.ReassignID();
			attempts++;
		}
		
		_entries.Add(entry);
	}

	public void RemoveAt(int i) {
		_entries.RemoveAt(i);
	}
	public void Remove(T entry) {
		if (entry != null && _entries.Contains(entry)) {
			_entries.Remove(entry);
		}
	}
	public void Remove(string id) {
		// An unknown id gives null, which Remove(T) ignores.
		Remove(GetEntry(id));
	}

	public bool IDExists(string id) {
		return _entries.Exists(e => e.id == id);
	}

}
