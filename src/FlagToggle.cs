/*
 * Binds a UI Toggle to a global boolean flag: OnEnable loads the flag's value into the toggle, and
 * OnToggle writes the toggle's value back.
 */
using UnityEngine;
using UnityEngine.UI;

public class FlagToggle : MonoBehaviour
{
    [GlobalVariableBool]
    public string flag = string.Empty;

    void OnEnable()
    {
        GetComponent<Toggle>().isOn = GlobalVariableManager.main.GetFlag(flag);
    }

    public void OnToggle(bool on)
    {
        GlobalVariableManager.main.SetFlag(flag,on);
    }
}
