using UnityEngine;

/// <summary>
/// The prototype chat's screens, on the scene object named "MenuManager": Buttons.SelectCharacter
/// shows messaging and hides contacts.
/// </summary>
public class GlobalManager : MonoBehaviour
{
    public GameObject messaging;
    public GameObject contacts;
}
