/*
 * Builds the contact list from the character prefabs under Flipper/Characters and shows one button
 * per contact as children of this object. Start clears each character's stats except on iPhone
 * player builds, refills the static list and sets hasChanges. Update then rebuilds the buttons
 * whenever hasChanges is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContactManager : MonoBehaviour {

	public static List<CharacterInfo> contacts = new List<CharacterInfo>();
	public static bool hasChanges = true;
	// Use this for initialization
	void Start () {
		if (Application.platform != RuntimePlatform.IPhonePlayer) {
			foreach (GameObject go in Resources.LoadAll<GameObject>("Flipper/Characters")) {

				var charComponent = go.GetComponent<CharacterInfo>();
				charComponent.ClearStats();
			}
		}
		contacts.Clear();
		foreach (GameObject go in Resources.LoadAll<GameObject>("Flipper/Characters")) {
			contacts.Add(go.GetComponent<CharacterInfo>());
		}
		hasChanges = true;
	}

	// Update is called once per frame
	void Update () {
		if (hasChanges) {
			UpdateContacts ();
		}
	}

	void UpdateContacts () {
		ResetContacts ();
		foreach (CharacterInfo info in contacts) {
			GameObject buttonGO = Instantiate(Resources.Load ("Flipper/TextPrefabs/ContactMessage") as GameObject);
			// Each button adds 325 to the shared contact height, which ResetContacts zeroes first,
			// so four contacts give 1300.
			DynamicHeight.contactHeight += 325;
			Buttons button = buttonGO.GetComponent<Buttons> ();
			button.character = info;
			buttonGO.transform.SetParent (gameObject.transform, false);
		}
		hasChanges = false;
	}

	void ResetContacts () {
		foreach (Transform child in gameObject.transform)
        {
            Destroy(child.gameObject);
        }
        DynamicHeight.contactHeight = 0;
	}
}
