using UnityEngine;
using UnityEngine.EventSystems;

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
}
