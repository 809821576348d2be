using UnityEngine;
using System;

/// <summary>
/// The gallery of unlocked photos, videos and sounds. Whether it holds something the player has
/// not seen is kept in the game state (unreadAttachments), so it survives a restart.
/// </summary>
public class PhotoView : MonoBehaviour
{
    public bool hasUnreadAttachments
    {
        set
        {
            if (FlipperGameManager.main != null && FlipperGameManager.main.gameState != null)
            {
                FlipperGameManager.main.gameState.unreadAttachments = value;
            }
        }
    }

    public void MarkAsUnread(bool unread)
    {
        hasUnreadAttachments = unread;
    }

    /// <summary>
    /// Removes every entry from the gallery.
    /// </summary>
    public void ClearView()
    {
        throw new NotImplementedException("PhotoView.ClearView: issue 5");
    }

    /// <summary>
    /// Adds the PhotoDatabase entry with this id.
    /// </summary>
    public void AddToView(string id)
    {
        throw new NotImplementedException("PhotoView.AddToView: issue 5");
    }

    /// <summary>
    /// Adds the AudioDatabase entry with this id.
    /// </summary>
    public void AddAudioToView(string id)
    {
        throw new NotImplementedException("PhotoView.AddAudioToView: issue 5");
    }

    /// <summary>
    /// Adds the VideoDatabase entry with this id.
    /// </summary>
    public void AddVideoToView(string id)
    {
        throw new NotImplementedException("PhotoView.AddVideoToView: issue 5");
    }
}
