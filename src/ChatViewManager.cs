using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// The messaging screen: the open thread's bubbles (ChatMessageView), typing indicator and
/// timestamps, its header, and the messages button that counts unread threads.
/// </summary>
public class ChatViewManager : MonoBehaviour
{
    /// <summary>
    /// The header bar; its HorizontalLayoutGroup is switched on for small screens.
    /// </summary>
    public RectTransform header;
    [SerializeField] private Text headerNameText;
    [SerializeField] private Image headerImage;

    /// <summary>
    /// The label of the button back to the thread list; tablets hide its parent.
    /// </summary>
    public Text contactsText;

    /// <summary>
    /// Counts the thread as unread in the game state, so the mark survives a restart.
    /// </summary>
    public void MarkThreadAsUnread(string thread)
    {
        FlipperGameState state = FlipperGameManager.main.gameState;
        if (!state.unreadMessageNames.Contains(thread))
        {
            state.unreadMessageNames.Add(thread);
        }
    }

    /// <summary>
    /// Shows the open thread's name and image as far as the player knows them.
    /// </summary>
    public void UpdateHeader()
    {
        CharacterChatController controller = FlipperGameManager.main.currentCharacterController;
        if (controller == null)
        {
            return;
        }
        ContactKnowledgeManager knowledge = FlipperGameManager.main.contactKnowledge;
        if (headerNameText != null)
        {
            headerNameText.text = knowledge.CheckForName(controller.threadName);
        }
        if (headerImage != null)
        {
            headerImage.sprite = knowledge.CheckForImage(controller.threadName);
        }
    }

    /// <summary>
    /// Lays the screen out beside the always visible thread list of a tablet.
    /// </summary>
    public void SetToTablet()
    {
        throw new NotImplementedException("ChatViewManager.SetToTablet: issue 5");
    }

    /// <summary>
    /// Opens the thread: its log is shown from now on.
    /// </summary>
    public void OnEnterScreen(string thread)
    {
        throw new NotImplementedException("ChatViewManager.OnEnterScreen: issue 5");
    }

    /// <summary>
    /// Rebuilds the bubbles of the open thread from its log.
    /// </summary>
    public void RefreshContent()
    {
        throw new NotImplementedException("ChatViewManager.RefreshContent: issue 5");
    }

    /// <summary>
    /// Shows the number of unread threads on the messages button.
    /// </summary>
    public void UpdateMessagesButtonText()
    {
        throw new NotImplementedException("ChatViewManager.UpdateMessagesButtonText: issue 5");
    }

    /// <summary>
    /// Scrolls to the newest message.
    /// </summary>
    public void SnapToBottom()
    {
        throw new NotImplementedException("ChatViewManager.SnapToBottom: issue 5");
    }

    /// <summary>
    /// Closes the open thread.
    /// </summary>
    public void OnExitScreen()
    {
        throw new NotImplementedException("ChatViewManager.OnExitScreen: issue 5");
    }
}
