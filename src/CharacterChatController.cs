using UnityEngine;
using System;

/// <summary>
/// Runs one chat thread: moves due messages from the queue into the log, shows the typing
/// indicator, and raises the thread's pending choice and attachment request when they are due.
/// The log and queue are the game state's own objects, so what it does is saved with the game.
/// </summary>
public class CharacterChatController
{
    /// <summary>
    /// The id of the last attachment the player sent, in any thread.
    /// </summary>
    public static string lastAttID = string.Empty;

    /// <summary>
    /// (thread, message, sending character) for each delivered message.
    /// </summary>
    public event Action<string, string, string> onMessageAdded;
    public event Action<ChatChoice> onChoiceTriggered;
    /// <summary>
    /// (request, thread) when an attachment request falls due.
    /// </summary>
    public event Action<AttachmentRequest, string> onAttachmentRequestTriggered;
    /// <summary>
    /// (thread) when the pending choice is cancelled.
    /// </summary>
    public event Action<string> onChoiceCancelled;

    private string _threadName;
    private CharacterChatLog _log;
    private CharacterChatQueue _queue;

    private ChatChoice _currentChoice = null;
    private bool _currentChoiceReached = false;
    private AttachmentRequest _triggeredRequest = null;

    public string threadName { get { return _threadName; } }
    public CharacterChatLog log { get { return _log; } }
    public CharacterChatQueue queue { get { return _queue; } }
    public ChatChoice currentChoice { get { return _currentChoice; } }
    /// <summary>
    /// True once the current choice's trigger time has passed and it was raised.
    /// </summary>
    public bool currentChoiceReached { get { return _currentChoiceReached; } }

    public CharacterChatController(string thread, CharacterChatLog chatLog, CharacterChatQueue chatQueue, bool excludeFromContacts)
    {
        _threadName = thread;
        _log = chatLog;
        _queue = chatQueue;
    }

    public void QueueMessage(string character, string msg, float delay, float typingDuration)
    {
        _queue.QueueMessage(character, msg, delay, typingDuration);
    }

    public void QueueMessage(string character, string msg, DateTime time, float typingDuration)
    {
        _queue.QueueMessage(character, msg, time, typingDuration);
    }

    public void PushMessage(string character, string msg, float delay)
    {
        _queue.PushMessage(character, msg, delay);
    }

    public void PushMessage(string character, string msg, DateTime time)
    {
        _queue.PushMessage(character, msg, time);
    }

    /// <summary>
    /// Drops every pending message; delivered ones stay in the log.
    /// </summary>
    public void ClearQueue()
    {
        _queue.Clear();
        HideTypingIndicator();
    }

    /// <summary>
    /// Clears the typing indicator, which Update sets again while a message is being typed.
    /// </summary>
    public void HideTypingIndicator()
    {
        _log.typingCharacter = string.Empty;
    }

    /// <summary>
    /// Makes this the thread's pending choice; a choice still pending is cancelled first.
    /// </summary>
    public void ScheduleChoice(ChatChoice choice)
    {
        if (_currentChoice != choice)
        {
            CancelPendingChoice();
        }
        _currentChoice = choice;
        _currentChoiceReached = false;
    }

    /// <summary>
    /// index is 1, 2 or 3 for choice1, choice2 or choice3. The player's reply is logged and the
    /// choice is no longer pending; the waiting script node reads choiceMade.
    /// </summary>
    public void EnterChoice(int index)
    {
        ChatChoice choice = _currentChoice;
        if (choice == null || index < 1 || index > 3)
        {
            return;
        }
        string text = index == 1 ? choice.choice1 : (index == 2 ? choice.choice2 : choice.choice3);
        AddPlayerMessage(text);
        _currentChoice = null;
        _currentChoiceReached = false;
        choice.choiceMade = index;
    }

    /// <summary>
    /// Cancels the pending choice and the open attachment request, so the script nodes waiting on
    /// them stop.
    /// </summary>
    public void CancelChoice()
    {
        AttachmentRequest request = _log.currentAttachmentRequest;
        if (request != null)
        {
            request.isCancelled = true;
            _log.currentAttachmentRequest = null;
        }
        _triggeredRequest = null;
        CancelPendingChoice();
    }

    void CancelPendingChoice()
    {
        if (_currentChoice != null)
        {
            _currentChoice.isCancelled = true;
            _currentChoice = null;
            _currentChoiceReached = false;
            if (onChoiceCancelled != null)
            {
                onChoiceCancelled(_threadName);
            }
        }
    }

    /// <summary>
    /// Makes this the thread's open attachment request; a request still open is cancelled first.
    /// </summary>
    public void ScheduleAttachmentRequest(AttachmentRequest request)
    {
        AttachmentRequest old = _log.currentAttachmentRequest;
        if (old != null && old != request)
        {
            old.isCancelled = true;
        }
        _log.currentAttachmentRequest = request;
        _triggeredRequest = null;
    }

    /// <summary>
    /// The player sends an attachment into this thread: it is logged as the player's message, and
    /// the open request, if any, becomes Correct when type and id match, otherwise Incorrect.
    /// </summary>
    public void EnterAttachment(AttachmentButton.AttachmentType type, string id)
    {
        lastAttID = id;
        AddPlayerMessage(AttachmentTag(type, id));

        AttachmentRequest request = _log.currentAttachmentRequest;
        if (request != null && !request.isCancelled)
        {
            bool correct = request.type == type && request.id == id;
            request.state = correct ? AttachmentRequest.AttachmentFulfillmentState.Correct : AttachmentRequest.AttachmentFulfillmentState.Incorrect;
        }
    }

    /// <summary>
    /// At most one message is delivered per call, so several due at once come out on successive
    /// calls. A choice or request due at the same time as queued messages waits until the
    /// messages before it are delivered.
    /// </summary>
    public void Update()
    {
        DateTime now = DateTime.Now;
        ScheduledChatMessage next = _queue.first;

        if (next != null && now >= next.time)
        {
            _log.typingCharacter = string.Empty;
            ProcessMessage(_queue.PopFirst());
            next = _queue.first;
        }
        else if (next != null && next.typingDuration > 0f && now >= next.time.AddSeconds(-next.typingDuration))
        {
            _log.typingCharacter = next.character;
        }
        else
        {
            _log.typingCharacter = string.Empty;
        }

        if (_currentChoice != null && !_currentChoiceReached && now >= _currentChoice.triggerTime
            && (next == null || next.time > _currentChoice.triggerTime))
        {
            _currentChoiceReached = true;
            if (onChoiceTriggered != null)
            {
                onChoiceTriggered(_currentChoice);
            }
        }

        AttachmentRequest request = _log.currentAttachmentRequest;
        if (request != null && !request.isCancelled && request != _triggeredRequest && now >= request.time
            && (next == null || next.time > request.time))
        {
            _triggeredRequest = request;
            if (onAttachmentRequestTriggered != null)
            {
                onAttachmentRequestTriggered(request, _threadName);
            }
        }
    }

    public void DrawDebugGUI()
    {
        GUILayout.Label("CURRENT TIME: " + DateTime.Now.ToString());
        GUILayout.Label("THREAD: " + _threadName);

        foreach (ScheduledChatMessage scm in _queue.queue)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(scm.time.ToString(), GUILayout.Width(120));
            GUILayout.Label(scm.character + ": " + scm.message);
            GUILayout.EndHorizontal();
        }

        if (_currentChoice != null)
        {
            GUILayout.Label("CHOICE " + _currentChoice.triggerTime.ToString() + (_currentChoiceReached ? " (shown)" : "") + ": "
                + _currentChoice.choice1 + " / " + _currentChoice.choice2 + " / " + _currentChoice.choice3);
        }
        AttachmentRequest request = _log.currentAttachmentRequest;
        if (request != null)
        {
            GUILayout.Label("REQUEST " + request.time.ToString() + ": " + request.type + " " + request.id + " (" + request.state + ")");
        }
    }

    /// <summary>
    /// A tag message takes effect here and is not logged; any other message is logged and raised.
    /// A message from another sender than the thread itself is a group message.
    /// </summary>
    void ProcessMessage(ScheduledChatMessage scm)
    {
        if (ApplyTag(scm))
        {
            return;
        }
        bool isGroup = scm.character != _threadName;
        _log.messages.Add(new RecordedChatMessage(scm.message, scm.character, false, scm.character, isGroup, scm.time));
        if (onMessageAdded != null)
        {
            onMessageAdded(_threadName, scm.message, scm.character);
        }
    }

    /// <summary>
    /// Applies [UnlockCharKnowledge=type][isOn=b] to the message's character, or
    /// [SetFlag=key][isOn=b] to the global flag. Returns false for any other message.
    /// </summary>
    bool ApplyTag(ScheduledChatMessage scm)
    {
        string msg = scm.message.TrimStart();
        string tag = msg.StartsWith("[SetFlag=") ? "[SetFlag=" : (msg.StartsWith("[UnlockCharKnowledge=") ? "[UnlockCharKnowledge=" : null);
        int closeIndex = tag == null ? -1 : msg.IndexOf("]", tag.Length);
        if (closeIndex < 0 || !msg.Substring(closeIndex + 1).StartsWith("[isOn="))
        {
            return false;
        }
        int isOnClose = msg.IndexOf("]", closeIndex + 1);
        if (isOnClose < 0)
        {
            return false;
        }
        bool on;
        if (!bool.TryParse(msg.Substring(closeIndex + 7, isOnClose - closeIndex - 7).Trim(), out on))
        {
            Debug.LogError("Bad isOn value in tag message: " + scm.message);
            return true;
        }
        string value = msg.Substring(tag.Length, closeIndex - tag.Length);
        if (tag == "[SetFlag=")
        {
            GlobalVariableManager.main.SetFlag(value, on);
        }
        else
        {
            ContactFlagType type;
            if (Enum.TryParse<ContactFlagType>(value, out type))
            {
                FlipperGameManager.main.contactKnowledge.UnlockVariable(scm.character, type, on);
            }
            else
            {
                Debug.LogError("Unknown contact flag in tag message: " + scm.message);
            }
        }
        return true;
    }

    /// <summary>
    /// The player's lines go into the log under the thread's name, never as group messages.
    /// </summary>
    void AddPlayerMessage(string text)
    {
        string user = FlipperGameManager.main != null && FlipperGameManager.main.gameState != null ? FlipperGameManager.main.gameState.userName : string.Empty;
        _log.messages.Add(new RecordedChatMessage(text, user, true, _threadName, false, DateTime.Now));
    }

    /// <summary>
    /// The inline tag ChatMessageView turns back into an attachment.
    /// </summary>
    static string AttachmentTag(AttachmentButton.AttachmentType type, string id)
    {
        switch (type)
        {
            case AttachmentButton.AttachmentType.Video:
                return "[vid=" + id + "]";
            case AttachmentButton.AttachmentType.Audio:
                return "[snd=" + id + "]";
            default:
                return "[img=" + id + "]";
        }
    }
}
