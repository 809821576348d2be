using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// An attachment shown on a chat bubble, in the gallery or in the reply picker. A tap previews it;
/// in the reply picker a tap sends it into the open thread.
/// </summary>
public class AttachmentButton : MonoBehaviour, IPointerClickHandler
{
    public enum AttachmentType
    {
        Photo,
        Video,
        Audio
    }

    public AttachmentType attachmentType = AttachmentType.Photo;
    public string id = string.Empty;
    /// <summary>
    /// Set on the reply picker's buttons.
    /// </summary>
    public bool sendOnTap = false;

    public void OnPointerClick(PointerEventData eventData)
    {
        FlipperGameManager manager = FlipperGameManager.main;
        if (manager == null)
        {
            return;
        }
        if (sendOnTap && manager.currentCharacterController != null)
        {
            manager.SendAttachment(manager.currentCharacterController.threadName, this);
        }
        else
        {
            manager.OnAttachmentPressed(this);
        }
    }

    /// <summary>
    /// Shows the entry with this id: its image on the button's Image, its name on the label.
    /// </summary>
    public void SetAttachment(AttachmentType type, string id)
    {
        attachmentType = type;
        this.id = id;
        DatabaseEntry entry = GetEntry(type, id);
        Image image = GetComponent<Image>();
        if (image != null)
        {
            image.sprite = GetImage(entry);
        }
        Text label = GetComponentInChildren<Text>(true);
        if (label != null && entry != null)
        {
            label.text = entry.name;
        }
    }

    public static DatabaseEntry GetEntry(AttachmentType type, string id)
    {
        if (type == AttachmentType.Photo) return PhotoDatabase.main.GetEntry(id);
        if (type == AttachmentType.Video) return VideoDatabase.main.GetEntry(id);
        return AudioDatabase.main.GetEntry(id);
    }

    public static Sprite GetImage(DatabaseEntry entry)
    {
        if (entry is PhotoEntry) return ((PhotoEntry)entry).image;
        if (entry is VideoEntry) return ((VideoEntry)entry).previewImage;
        return null;
    }
}
