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

    [SerializeField] private ScrollRect scrollRect;
    [SerializeField] private ChatMessageView bubblePrefab;
    [SerializeField] private TextingIndicatorView typingPrefab;
    [SerializeField] private Timestamp timestampPrefab;

    private string _thread = null;
    private int _shown = 0;
    private string _typing = string.Empty;
    private TextingIndicatorView _typingView = null;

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
        FlipperGameManager.main.AdjustScreenSizes();
    }

    /// <summary>
    /// Opens the thread: its log is shown from now on.
    /// </summary>
    public void OnEnterScreen(string thread)
    {
        _thread = thread;
        UpdateHeader();
    }

    /// <summary>
    /// Rebuilds the bubbles of the open thread from its log.
    /// </summary>
    public void RefreshContent()
    {
        foreach (Transform child in scrollRect.content)
        {
            Destroy(child.gameObject);
        }
        _shown = 0;
        _typing = string.Empty;
        _typingView = null;
        ShowNewMessages();
    }

    void Update()
    {
        if (_thread != null)
        {
            ShowNewMessages();
        }
    }

    /// <summary>
    /// Adds the log's messages not shown yet, with a timestamp before any that comes an hour or more
    /// after the one before it, and keeps the typing indicator below the last bubble.
    /// </summary>
    void ShowNewMessages()
    {
        CharacterChatLog log = FlipperGameManager.main.GetControllerForCharacter(_thread).log;
        if (log.messages.Count < _shown)
        {
            RefreshContent();
            return;
        }
        bool added = _shown < log.messages.Count;
        for (; _shown < log.messages.Count; _shown++)
        {
            RecordedChatMessage message = log.messages[_shown];
            if (_shown == 0 || (message.timestamp - log.messages[_shown - 1].timestamp).TotalHours >= 1)
            {
                Timestamp stamp = Instantiate(timestampPrefab);
                stamp.transform.SetParent(scrollRect.content, false);
                stamp.SetText(message.timestamp.ToString("ddd h:mm tt"));
            }
            ChatMessageView bubble = Instantiate(bubblePrefab);
            bubble.transform.SetParent(scrollRect.content, false);
            bubble.Setup(message.message, message.character, message.timestamp.ToString("h:mm tt"), message.isPlayer, message.isGroup);
        }
        if (added || log.typingCharacter != _typing)
        {
            if (_typingView != null)
            {
                Destroy(_typingView.gameObject);
                _typingView = null;
            }
            _typing = log.typingCharacter;
            if (!string.IsNullOrEmpty(_typing))
            {
                _typingView = Instantiate(typingPrefab);
                _typingView.transform.SetParent(scrollRect.content, false);
                _typingView.Setup(_typing != _thread, _typing);
            }
            SnapToBottom();
        }
    }

    /// <summary>
    /// Shows the number of unread threads on the messages button.
    /// </summary>
    public void UpdateMessagesButtonText()
    {
        int unread = FlipperGameManager.main.gameState.unreadMessageNames.Count;
        contactsText.text = unread > 0 ? "Messages (" + unread + ")" : "Messages";
    }

    /// <summary>
    /// Scrolls to the newest message.
    /// </summary>
    public void SnapToBottom()
    {
        scrollRect.verticalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Closes the open thread.
    /// </summary>
    public void OnExitScreen()
    {
        _thread = null;
    }
}
