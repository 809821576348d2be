using System.Collections.Generic;

/// <summary>
/// The delivered messages of one thread, oldest first, and what the thread waits on. Saved with
/// FlipperGameState, so everything it holds is serializable.
/// </summary>
[System.Serializable]
public class CharacterChatLog
{
    public string characterName = string.Empty;
    public List<RecordedChatMessage> messages = new List<RecordedChatMessage>();
    /// <summary>
    /// The open attachment request of this thread, or null.
    /// </summary>
    public AttachmentRequest currentAttachmentRequest = null;
    /// <summary>
    /// The sender whose typing indicator shows now, or empty. The controller sets it while a
    /// message's typing time runs and clears it before a save (HideTypingIndicator).
    /// </summary>
    public string typingCharacter = string.Empty;

    public CharacterChatLog(string name)
    {
        characterName = name;
    }

    /// <summary>
    /// The last delivered message, or null when nothing was delivered yet.
    /// </summary>
    public RecordedChatMessage mostRecent
    {
        get
        {
            return messages.Count > 0 ? messages[messages.Count - 1] : null;
        }
    }
}
