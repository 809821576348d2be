using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//
// Creates a copy of the given 'FlagToggle' object for every flag found in the GlobalVariableManager DB
//
public class PopulateFlagUI : MonoBehaviour
{
    public FlagToggle first;

    void Start()
    {
        List<string> allKeys = GlobalVariableManager.main.GetVariableNameList(typeof(bool),false);
        if (allKeys.Count == 0)
            return;
        // The template becomes the first row and needs a Text on the same object. An empty list
        // leaves it unchanged.
        first.flag = allKeys[0];
        first.GetComponent<Text>().text = allKeys[0];
        first.GetComponent<Toggle>().isOn = GlobalVariableManager.main.GetFlag(allKeys[0]);

        for (int k = 1; k < allKeys.Count; k++) {
            FlagToggle t = Instantiate<FlagToggle>(first);
            t.transform.SetParent(first.transform.parent);
            // Reparenting keeps world scale, so local scale is reset.
            t.transform.localScale = Vector3.one;
            t.flag = allKeys[k];
            t.GetComponent<Text>().text = allKeys[k];
            // The copy's OnEnable read the first row's flag: it shows its own.
            t.GetComponent<Toggle>().isOn = GlobalVariableManager.main.GetFlag(allKeys[k]);
        }
    }
}
