/*
 * Runs recovery scripts when the current save matches configured profiles. SaveSave writes a
 * PlayerPrefs marker from the thread name and list index before it checks a profile, so each
 * profile is evaluated at most once per PlayerPrefs store, even when it does not apply.
 * IsProfileApplicable first requires the listed flags to match, then checks the thread
 * controller's queue, pending choice, message count, and required or forbidden texts.
 */
using System.Collections.Generic;
using UnityEngine;
using VelveZo.NightScript;
using VelveZo.NightScript.Contexts;

public class FlipperSaveSaver : MonoBehaviour {
	[System.Serializable]
	public class RecoveryProfile {
		public string thread = string.Empty;
		public bool queueMustBeEmpty = true;
		public bool choiceMustBeEmpty = true;
		[GlobalVariableBool]
		public List<string> flagsMustBeTrue = new List<string>();
		[GlobalVariableBool]
		public List<string> flagsMustBeFalse = new List<string>();
		public int mustBeMoreMsgsThan = -1;
		public int mustBeFewerMsgsThan = -1;
		public List<string> mustHaveTexts = new List<string>();
		public List<string> mustNotHaveTexts = new List<string>();
		public Script scriptToStart;
	}
	public List<RecoveryProfile> profiles = new List<RecoveryProfile>();

	public bool IsProfileApplicable(RecoveryProfile profile) {
		foreach (var flag in profile.flagsMustBeTrue) {
			if (!GlobalVariableManager.main.GetFlag(flag)) {
				return false;
			}
		}
		foreach (var flag in profile.flagsMustBeFalse) {
			if (GlobalVariableManager.main.GetFlag(flag)) {
				return false;
			}
		}

		var charController = FlipperGameManager.main.GetControllerForCharacter(profile.thread);
		if (charController != null) {

			if (profile.queueMustBeEmpty && charController.queue.queue.Count > 0) { return false; }
			if (profile.choiceMustBeEmpty && charController.currentChoice != null) { return false; }
			// The default of -1 lets any count pass, even zero; a value of 3 requires at least 4
			// messages.
			if (charController.log.messages.Count <= profile.mustBeMoreMsgsThan) { return false; }
			// A value of 0 or below turns this bound off; 10 allows at most 9 messages.
			if (profile.mustBeFewerMsgsThan > 0 && charController.log.messages.Count >= profile.mustBeFewerMsgsThan) { return false; }
			foreach (var text in profile.mustHaveTexts) {
				bool foundMessage = false;
				foreach (var message in charController.log.messages) {
					if (message.message == text) {
						foundMessage = true;
						break;
					}
				}
				if (!foundMessage) { return false; }
			}
			foreach (var text in profile.mustNotHaveTexts) {
				foreach (var message in charController.log.messages) {
					if (message.message == text) {
						return false;
					}
				}
			}
			return true;
		}
		// A thread with no controller never matches.
		return false;
	}

	public void SaveSave() {
		foreach (var profile in profiles) {
			string marker = "savesaver_" + profile.thread + profiles.IndexOf(profile);
			if (PlayerPrefs.GetInt(marker, 0) > 0) { continue; }
			PlayerPrefs.SetInt(marker, 1);

			if (IsProfileApplicable(profile) && profile.scriptToStart != null) {
				profile.scriptToStart.Run();
			}
		}
	}
}
