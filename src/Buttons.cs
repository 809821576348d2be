/*
 * Drives one contact button. On start it caches the menu manager and its child Text labels and
 * shows the character's name in the first label, then shows the character's last text in the
 * second label every frame. Selecting it loads the character prefab named by the first label,
 * points the shared ChatLog state at that prefab's logs, and swaps the contacts view for
 * messaging.
 */
using UnityEngine;

public class Buttons : MonoBehaviour {
	public CharacterInfo character;

	private GlobalManager manager;

	private UnityEngine.UI.Text[] texts;
	// Use this for initialization
	void Start () {
		manager = GameObject.Find("MenuManager").GetComponent<GlobalManager>();
		texts = gameObject.GetComponentsInChildren<UnityEngine.UI.Text>();
		texts[0].text = character.saveData.charName;
	}

	// Update is called once per frame
	void Update () {
		texts[1].text = character.saveData.lastText;
	}

	public void SelectCharacter () {
		UnityEngine.UI.Text[] texts = gameObject.GetComponentsInChildren<UnityEngine.UI.Text>();
		GameObject contactPrefab = Resources.Load ("Flipper/Characters/" + texts[0].text) as GameObject;
		ChatLog.character = contactPrefab.GetComponent<CharacterInfo> ();
		ChatLog.userLog = ChatLog.character.saveData.charUserLog;
		ChatLog.cpuLog = ChatLog.character.saveData.charCpuLog;
		// Setting both flags makes ChatLog rebuild both of its columns on its next Update.
		ChatLog.hasUserChanged = ChatLog.hasCpuChanged = true;
		manager.messaging.SetActive (true);
		manager.contacts.SetActive (false);
	}

	public void Attachments () {
	}
}
