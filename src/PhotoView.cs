using UnityEngine;
using System;

/// <summary>
/// The gallery of unlocked photos, videos and sounds. Whether it holds something the player has
/// not seen is kept in the game state (unreadAttachments), so it survives a restart.
/// </summary>
public class PhotoView : MonoBehaviour
{
    [SerializeField] private Transform content;
    [SerializeField] private AttachmentButton itemPrefab;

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
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Adds the PhotoDatabase entry with this id.
    /// </summary>
    public void AddToView(string id)
    {
        Add(AttachmentButton.AttachmentType.Photo, id);
    }

    /// <summary>
    /// Adds the AudioDatabase entry with this id.
    /// </summary>
    public void AddAudioToView(string id)
    {
        Add(AttachmentButton.AttachmentType.Audio, id);
    }

    /// <summary>
    /// Adds the VideoDatabase entry with this id.
    /// </summary>
    public void AddVideoToView(string id)
    {
        Add(AttachmentButton.AttachmentType.Video, id);
    }

    void Add(AttachmentButton.AttachmentType type, string id)
    {
        AttachmentButton item = Instantiate(itemPrefab);
        item.transform.SetParent(content, false);
        item.SetAttachment(type, id);
    }
}
