using UnityEngine;
using System;

/// <summary>
/// The reply bar of the open thread: the three replies of a pending choice, staged by a tap and
/// then sent, and the photo picker that sends an attachment (FlipperGameManager.SendAttachment).
/// </summary>
public class TextInputView : MonoBehaviour
{
    /// <summary>
    /// (thread, index) when the player sends a reply; index is 1, 2 or 3 for choice1, choice2 or
    /// choice3, the value CharacterChatController.EnterChoice takes.
    /// </summary>
    public event Action<string, int> onChoiceMade;

    /// <summary>
    /// Whether the text replies are offered.
    /// </summary>
    public bool textEnabled
    {
        get { throw new NotImplementedException("TextInputView.textEnabled: issue 5"); }
        set { throw new NotImplementedException("TextInputView.textEnabled: issue 5"); }
    }

    /// <summary>
    /// Whether the text replies or the photo picker are offered.
    /// </summary>
    public bool textOrPhotosEnabled
    {
        get { throw new NotImplementedException("TextInputView.textOrPhotosEnabled: issue 5"); }
    }

    /// <summary>
    /// Offers the three replies of the thread's pending choice.
    /// </summary>
    public void SetOptions(string thread, string choice1, string choice2, string choice3)
    {
        throw new NotImplementedException("TextInputView.SetOptions: issue 5");
    }

    public void ClearOptions()
    {
        throw new NotImplementedException("TextInputView.ClearOptions: issue 5");
    }

    /// <summary>
    /// Drops the reply staged for sending, if any.
    /// </summary>
    public void UnstageOption()
    {
        throw new NotImplementedException("TextInputView.UnstageOption: issue 5");
    }

    public void HidePhotoOptions()
    {
        throw new NotImplementedException("TextInputView.HidePhotoOptions: issue 5");
    }
}
