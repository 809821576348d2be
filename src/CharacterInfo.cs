/*
 * Component that holds a character's per-save state in a CharacterSave record, plus a check table
 * and two database references. ClearStats resets the record to start values: it empties the last
 * text, the user and CPU logs and the waiting queue, and restarts both trackers at 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInfo : MonoBehaviour {
    public Google2u.IGoogle2uDB db;
    public Google2u.IGoogle2uDB dbChoice;

	public CharacterSave saveData = new CharacterSave();

    static Dictionary<string, int> fo;
    static Dictionary<string, int> fq;


    public Dictionary<string, bool> checks = new Dictionary<string, bool>();

    public void ClearStats() {
        saveData.lastText = string.Empty;
        saveData.charChoiceReady = false;
        // After a reset a response is ready and no choice is; charFlags, charJumps, charChoices
        // and charShowChoice are left as they are.
        saveData.charResponseReady = true;
        saveData.charChoiceTraker = 1;
        saveData.charSetTraker = 1;
        saveData.charUserLog.Clear();
        saveData.charCpuLog.Clear();
        saveData.dialogWaiting.Clear();
	}

    
    public void GetResponseData() {
        switch (saveData.charName) {
            case "Jerry":
                break;
            case "Mike":
                break;
            case "Jenny":
                break;
        }
    }

    public void GetChoiceData() {
        switch (saveData.charName) {
            case "Jerry":
                break;
            case "Mike":
                break;
            case "Jenny":
                break;
        }
    }
}
