using System;

using UnityEngine;

[Serializable]
public abstract class DatabaseEntry {
	public string name = "";

	public string id { get { return _id; } }

	[SerializeField, HideInInspector]
	private string _id;

	// Unity runs the constructor while it deserializes, where its own Random may not be called.
	static readonly System.Random _random = new System.Random();

	public DatabaseEntry() {
		if (_id == null || _id == "") {
			_id = ReassignID();
		}
	}

	public string ReassignID() {
		// The id has nine random digits. Uniqueness within a database is enforced by its Add, not
		// here.
		lock (_random) _id = _random.Next(100000000, 999999999).ToString();

		return _id;
	}

}
