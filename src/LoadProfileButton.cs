/*
 * Loads the saved game for this button's profile name when Activate is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadProfileButton : MonoBehaviour
{
    public string profileName = string.Empty;

    public void Activate()
    {
        SaveUtility.LoadGame(profileName);
    }
}
