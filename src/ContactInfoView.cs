/*
 * Fills a contact detail panel from a ContactInfo entry. The number is always shown; name,
 * address, company and job appear only when the player's knowledge flags for that name allow it,
 * and otherwise show "???" or "Unknown Caller". HeaderPrep shows one of two header objects
 * depending on whether the panel is used for messaging.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContactInfoView : MonoBehaviour {
	private const string UNKNOWN = "???";
	public Sprite defaultImage;
	public Image image;
	public Text nameText;
	public Text number;
	public Text address;
	public Text company;
	public Text job;


	public GameObject Header;
	public GameObject HeaderAlt;

	public void UpdateInfo (ContactInfo info) {
		var flags = FlipperGameManager.main.contactKnowledge.GetCharacterFlags(info.name);
		var dbEntry = ContactDatabase.main.GetEntryByName(info.name);
		number.text = info.number;
		image.sprite = FlipperGameManager.main.contactKnowledge.CheckForImage(info.name);

		// Entries excluded from contacts always show their name, using displayName when it is set
		// and the entry name otherwise.
		if (flags.nameKnown || dbEntry.excludeFromContacts) {
			nameText.text = string.IsNullOrEmpty(info.displayName) ? info.name : info.displayName;
		} else {
			nameText.text = "Unknown Caller";
		}

		if (flags.addressKnown) { address.text = info.address; } else { address.text = UNKNOWN; }
		if (flags.companyKnown) { company.text = info.company; } else { company.text = UNKNOWN; }
		if (flags.jobKnown) { job.text = info.job; } else { job.text = UNKNOWN; }
	}
	public void HeaderPrep(bool isMessaging)
	{
		if (isMessaging)
		{
			Header.SetActive(true);
			HeaderAlt.SetActive(false);
		}
		else {
			Header.SetActive(false);
			HeaderAlt.SetActive(true);
		}
	}
}
