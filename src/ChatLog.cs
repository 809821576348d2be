/*
 * Renders the static chat logs into two child columns of this object: child 0 holds user lines and
 * child 1 holds CPU lines. The static fields are shared with other components, such as Buttons,
 * which swap in a character's lists and set the changed flags. Update then rebuilds each flagged
 * column by destroying its entries and instantiating one prefab per log entry. OnEnable empties
 * both columns.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatLog : MonoBehaviour {
	public static CharacterInfo character;
	public static List<string> userLog = new List<string>();
	public static List<string> cpuLog = new List<string>();
    public static bool hasUserChanged = false;
    public static bool hasCpuChanged = false;
    public static int conversationTracker = 1;
    public static int userChoiceTracker = 1;

    public static GameObject responses;
    public static GameObject choices;
    
    // Use this for initialization
	void OnEnable () {
		ResetCPUText ();
		ResetUserText ();

    }

    // Update is called once per frame
    void Update () {
		if (hasCpuChanged) {
			CheckCPUText ();
		}
		if (hasUserChanged){
			CheckUserText ();
		}
	}

	void CheckCPUText () {
		ResetCPUText ();

		for (int i = 0; i < cpuLog.Count; i ++) {

			GameObject dialogCPU;
			// A "_spacer" CPU entry shows a spacer carrying the user line at the same index, so
			// userLog needs an entry at every index where cpuLog has a spacer.
			if (cpuLog [i] == "_spacer") {
				dialogCPU = Instantiate (Resources.Load ("Flipper/TextPrefabs/Spacer_DialogText") as GameObject);
                dialogCPU.GetComponentInChildren<UnityEngine.UI.Text>().text = userLog[i];
			}
			else {
				dialogCPU = Instantiate (Resources.Load ("Flipper/TextPrefabs/CPU_DialogText") as GameObject);
                dialogCPU.GetComponentInChildren<UnityEngine.UI.Text>().text = cpuLog[i];
				}

			// Every entry in either column adds 130 to the shared message height; rebuilding both
			// columns with three entries each adds 780.
			DynamicHeight.messageHeight += 130;


			// Passing false keeps the prefab's local layout values instead of its world position.
			dialogCPU.transform.SetParent (transform.GetChild (1), false);
		}
		hasCpuChanged = false;
	}

	void CheckUserText () {
		ResetUserText ();

        for (int i = 0; i < userLog.Count; i++) {
			GameObject dialogUser;

            // Mirrors the CPU side: a user spacer shows the CPU line at the same index, so cpuLog
            // must be at least that long.
            if (userLog[i] == "_spacer") {
                dialogUser = Instantiate(Resources.Load("Flipper/TextPrefabs/Spacer_DialogText") as GameObject);
                dialogUser.GetComponentInChildren<UnityEngine.UI.Text>().text = cpuLog[i];
            }
            else {
                dialogUser = Instantiate(Resources.Load("Flipper/TextPrefabs/User_DialogText") as GameObject);
                dialogUser.GetComponentInChildren<UnityEngine.UI.Text>().text = userLog[i];
            }

            DynamicHeight.messageHeight += 130;


            dialogUser.transform.SetParent (transform.GetChild (0), false);
		}
		hasUserChanged = false;
	}

	void ResetCPUText () {
		var cpuT = gameObject.transform.GetChild (1).gameObject;
        foreach (var child in cpuT.transform)
        {
            var childTransform = child as Transform;
            // Destroy takes effect at the end of the frame, so old entries still sit beside the
            // new ones until then.
            Destroy(childTransform.gameObject);
        }
    }

	void ResetUserText () {
		var userT = gameObject.transform.GetChild (0).gameObject;
        foreach (var child in userT.transform)
        {
            var childTransform = child as Transform;
            Destroy(childTransform.gameObject);
        }
    }
}
