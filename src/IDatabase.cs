/*
 * Contract for a store of DatabaseEntry items: lookup by id, add, removal by index, instance or
 * id, and untyped list access.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IDatabase<T> where T : DatabaseEntry {

	IList listRef { get; }

	T GetEntry(string id);

	void Add(T entry);
	void RemoveAt(int i);
	void Remove(T entry);
	void Remove(string id);
	
}
