/*
 * Declares the contact database as a singleton asset reached through the static main property, and
 * the entry type it stores: display name, image, number, address, job, company, notes and two
 * flags.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactDatabase : SingletonDatabase<ContactInfo> {
	private static ContactDatabase _main = null;
	public static ContactDatabase main {
		get { return SingletonAsset.getMain(ref _main); }
	}
}

[System.Serializable]
public class ContactInfo : DatabaseEntry {
	public string displayName;
	public Sprite image;
	public string number;
	public string address;
	public string job;
	public string company;
	public string notes;
	public bool excludeFromContacts = false;
	public bool typesMessages = false;
}
