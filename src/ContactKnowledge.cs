/*
 * Tracks which details of each contact the player has learned and answers lookups against the
 * contact database. ContactKnowledge is the serializable flag set for one name. The manager gets
 * or creates that set from the game state, reads the database entry with the same name, and pushes
 * results to the view. UnlockVariable is the write path: it sets flags, refreshes the view only
 * when that character's thread is open, then refreshes the chat header.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ContactKnowledge {
	public string charName;
	public bool imageKnown;
	public bool nameKnown;
	public bool numberKnown;
	public bool addressKnown;
	public bool companyKnown;
	public bool jobKnown;

	public ContactKnowledge(string name) {
		charName = name;
	}

}

public class ContactKnowledgeManager {
	private FlipperGameState _state;

	private ContactInfoView _view;
	private ContactDatabase _database;

	public ContactKnowledgeManager(ContactInfoView view, ContactDatabase database, FlipperGameState state) {
		_view = view;
		_database = database;
		_state = state;
	}


	/// <summary>
	/// Updates the view for each database name that matches exactly; a name that isn't in the
	/// database leaves the view untouched.
	/// </summary>
	public void UpdateContactInfo(string character) {
		string[] nameList = _database.GetEntryNames();

		foreach (var name in nameList) {
			if (name == character) {
				_view.UpdateInfo(_database.GetEntryByName(name));
			}
		}
	}

	/// <summary>
	/// Returns the display or entry name once the name is known, the phone number before then, and
	/// "???" for a name that isn't in the database.
	/// </summary>
	public string CheckForName(string character) {
		string[] nameList = _database.GetEntryNames();

		foreach (var name in nameList) {
			if (name == character) {
				ContactKnowledge know = _state.GetOrCreateKnowledge(character);
				ContactInfo info = _database.GetEntryByName(name);
				if (know.nameKnown) {
					return string.IsNullOrEmpty(info.displayName) ? info.name : info.displayName;
				} else {
					return info.number;
				}

			}
		}
		return "???";
	}

	public Sprite CheckForImage (string character) {
		string[] nameList = _database.GetEntryNames();

		foreach (var name in nameList) {
			if (name == character) {
				ContactKnowledge know = _state.GetOrCreateKnowledge(character);

				if (name == know.charName && know.imageKnown == true && _database.GetEntryByName(name).image != null) {
					return _database.GetEntryByName(name).image;
				}
			}
		}
		// An unmatched name, an unknown image or an entry without an image all fall back to the
		// "Party" entry's image.
		return _database.GetEntryByName("Party").image;

	}

	public void UnlockVariable(string character, ContactFlagType type, bool on) {

		var know = GetCharacterFlags(character);
		SetEnumFlag(type, know, on);
		
		if (FlipperGameManager.main.currentCharacterController != null &&
			character == FlipperGameManager.main.currentCharacterController.threadName) {
			UpdateContactInfo(character);
		}
		FlipperGameManager.main.chatViewManager.UpdateHeader();
	}

	/// <summary>
	/// When the stored knowledge's charName matches, that object is returned and changes to it
	/// reach the state. Otherwise a fresh ContactKnowledge is returned that this method never hands
	/// to the state.
	/// </summary>
	public ContactKnowledge GetCharacterFlags(string character) {

		var know = _state.GetOrCreateKnowledge(character);

		if (character == know.charName) {
			return know;
		}

		var newKnow = new ContactKnowledge(character);
		newKnow.charName = character;

		_state.GetOrCreateKnowledge(newKnow.charName);
		return newKnow;
	}

	/// <summary>
	/// ContactFlagType.All and any unlisted value read as false.
	/// </summary>
	private bool GetEnumFlag(ContactFlagType type, ContactKnowledge know) {
		switch (type) {
			case ContactFlagType.Address:
				return know.addressKnown;
			case ContactFlagType.Company:
				return know.companyKnown;
			case ContactFlagType.Image:
				return know.imageKnown;
			case ContactFlagType.Job:
				return know.jobKnown;
			case ContactFlagType.Name:
				return know.nameKnown;
			case ContactFlagType.Number:
				return know.numberKnown;
		}

		return false;
	}

	private void SetEnumFlag(ContactFlagType type, ContactKnowledge know, bool on)
	{
		switch (type)
		{
			// All sets every flag to the same value, so UnlockVariable(name, All, false) hides
			// every field again.
			case ContactFlagType.All:
				know.addressKnown = on;
				know.companyKnown = on;
				know.imageKnown = on;
				know.jobKnown = on;
				know.nameKnown = on;
				know.numberKnown = on;
				break;
			case ContactFlagType.Address:
				know.addressKnown = on;
				break;
			case ContactFlagType.Company:
				know.companyKnown = on;
				break;
			case ContactFlagType.Image:
				know.imageKnown = on;
				break;
			case ContactFlagType.Job:
				know.jobKnown = on;
				break;
			case ContactFlagType.Name:
				know.nameKnown = on;
				break;
			case ContactFlagType.Number:
				know.numberKnown = on;
				break;
		}
	}

}
