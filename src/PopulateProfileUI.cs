using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//
// Creates a copy of the given 'LoadProfileButton' object for every saved profile found by SaveUtility
//
public class PopulateProfileUI : MonoBehaviour
{
    public LoadProfileButton first;

    // Use this for initialization
    void Start()
    {
        List<string> allNames = SaveUtility.GetProfileNames();
        if (allNames.Count == 0)
            return;
        // The template is reused for the first profile and cloned for the rest. With no profiles
        // it keeps its inspector values.
        first.profileName = allNames[0];
        first.GetComponent<Text>().text = allNames[0];

        for (int k = 1; k < allNames.Count; k++) {
            LoadProfileButton t = Instantiate<LoadProfileButton>(first);
            t.transform.SetParent(first.transform.parent);
            // Reparenting keeps world scale, so local scale is reset.
            t.transform.localScale = Vector3.one;
            t.profileName = allNames[k];
            t.GetComponent<Text>().text = allNames[k];
        }
    }
}
