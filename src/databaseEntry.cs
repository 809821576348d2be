using System;

using UnityEngine;

[Serializable]
public abstract class DatabaseEntry {
	public string name = "";

	public string id { get { return _id; } }

	[SerializeField, HideInInspector]
	private string _id;

	public DatabaseEntry() {
		if (_id == null || _id == "") {
			_id = ReassignID();
		}
	}

	public string ReassignID() {
		// The id has nine random digits. Uniqueness within a database is enforced by its Add, not
		// here.
		_id = UnityEngine.Random.Range(100000000, 999999999).ToString();

		return _id;
	}

}
