/*
 * Asset-based database with one shared instance, storing DatabaseEntry items in a serialized list.
 * Besides id lookup, it finds entries by name or by index and lists all names or ids in list
 * order. Add rerolls an entry's id until no stored entry shares it, and removal by entry or id
 * ignores anything not stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public abstract class SingletonDatabase<T> : SingletonAsset, IDatabase<T> where T : DatabaseEntry {

	[SerializeField]
	protected List<T> _entries = new List<T>();

	public IList listRef { get { return _entries; } }


	public T GetEntry(string id) {
		return _entries.Find(e => e.id == id);
	}
	public T GetEntryByName(string name) {
		// Names need not be unique, so this returns the first match in list order, or null.
		return _entries.Find(e => e.name == name);
	}
	public T GetEntryAt(int index) {
		// Indexes the list directly, so an index out of range throws.
		return _entries[index];
	}
	public string[] GetEntryNames() {
		List<string> ret = new List<string>();

		foreach (var obj in _entries) {
			ret.Add(obj.name);
		}

		return ret.ToArray();
	}
	public List<string> GetEntryIDs() {
		List<string> ret = new List<string>();

		foreach (var obj in _entries) {
			ret.Add(obj.id);
		}

		return ret;
	}



	public void Add(T entry) {
		NTDebug.Assert(_entries.Count <= 10000, "Entry list is too large! SingletonDatabase should have less than 10,000 items.");
		int attempts = 0;

		// The assertion is checked after each reroll and fires at 1000 rerolls.
		while (IDExists(entry.id)) {
			entry.ReassignID();
			attempts++;
			NTDebug.Assert(attempts < 1000, "ID Assignment took too long!");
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
		Remove(GetEntry(id));
	}



	public bool IDExists(string id) {
		return _entries.Exists(e => e.id == id);
	}
}
