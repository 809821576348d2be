using UnityEngine;

/// <summary>
/// The pause menu, instantiated by PlayerCharacter.Pause on a CanvasGroup. Its resume button (and a
/// JumpToSceneButton under it) calls OnResume; PlayerCharacter listens on onResume to fade the menu
/// out, restore time, audio and input, and destroy it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class PauseMenu : MonoBehaviour
{
    public event MessageDelegate onResume;

    public void OnResume()
    {
        if (onResume != null)
        {
            onResume();
        }
    }
}
