/*
 * Tracks the running conversation scripts in a static list, so isConversationHappening is true
 * while any script has started and not yet completed. Each instance hooks its Script's start and
 * complete events in Awake.
 */
using UnityEngine;
using System.Collections.Generic;
using VelveZo.NightScript;

[RequireComponent(typeof(Script))]
public class ConversationMode : MonoBehaviour
{
    static List<ConversationMode> _conversationStack = new List<ConversationMode>();
    public static bool isConversationHappening { get { return _conversationStack.Count > 0; } }

    void Awake()
    {
        // Destroyed components compare equal to null in Unity, and pruning them here stops a
        // destroyed conversation that never completed from keeping the flag true.
        CleanRecords();

        GetComponent<Script>().onStarted += OnScriptStart;
        GetComponent<Script>().onComplete += OnScriptEnd;
    }

    void OnScriptStart()
    {
        // The Contains guard keeps at most one entry per instance, even if its script starts
        // twice.
        if (!_conversationStack.Contains(this))
        {
            _conversationStack.Add(this);
        }
    }

    void OnScriptEnd()
    {
        if (_conversationStack.Contains(this))
        {
            _conversationStack.Remove(this);
        }
    }

    void CleanRecords()
    {
        for (int i = 0; i < _conversationStack.Count; i++)
        {
            if (_conversationStack[i] == null)
            {
                _conversationStack.RemoveAt(i);
                // Stepping back one index makes up for the shift after RemoveAt, so the element
                // that moved into this slot is still checked.
                i--;
            }
        }
    }
}
