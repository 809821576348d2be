using System;

/// <summary>
/// A thread asks the player to send one attachment. From time on the request is open; each
/// attachment the player sends sets state to Correct (the asked type and id) or Incorrect.
/// Held by CharacterChatLog.currentAttachmentRequest, so it is saved with FlipperGameState.
/// </summary>
[System.Serializable]
public class AttachmentRequest
{
    public enum AttachmentFulfillmentState
    {
        None,
        Correct,
        Incorrect
    }

    public AttachmentButton.AttachmentType type = AttachmentButton.AttachmentType.Photo;
    public string id = string.Empty;
    public DateTime time = DateTime.Now;
    public AttachmentFulfillmentState state = AttachmentFulfillmentState.None;
    public bool isCancelled = false;

    public AttachmentRequest(AttachmentButton.AttachmentType attachmentType, string attachmentID, DateTime requestTime)
    {
        type = attachmentType;
        id = attachmentID;
        time = requestTime;
    }
}
