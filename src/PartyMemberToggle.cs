/*
 * Binds a Toggle to whether a character is in the party: OnEnable reads the membership, and
 * OnToggle adds or removes the character.
 */
using UnityEngine;
using UnityEngine.UI;

public class PartyMemberToggle : MonoBehaviour
{
    [CharacterReference]
    public string characterID = string.Empty;

    void OnEnable()
    {
        GetComponent<Toggle>().isOn = Party.IsInParty(characterID);
    }

    public void OnToggle(bool on)
    {
        if (on)
            Party.AddToParty(characterID);
        else
            Party.RemoveFromParty(characterID);

        // Reads the membership again, so if the party rejects the change the toggle goes back to
        // the real state.
        GetComponent<Toggle>().isOn = Party.IsInParty(characterID);
    }
}
