using System.Collections.Generic;
using System;

/// <summary>
/// The messages of one thread waiting for their due time.
/// Saved with FlipperGameState.
/// </summary>
[System.Serializable]
public class CharacterChatQueue
{
    /// <summary>
    /// The thread of the latest queue or push call, in any thread. SetFlag falls back to it.
    /// </summary>
    public static string lastQueuedThread = string.Empty;

    public string contactName = string.Empty;
    public List<ScheduledChatMessage> queue = new List<ScheduledChatMessage>();

    public CharacterChatQueue(string name)
    {
        contactName = name;
    }

    /// <summary>
    /// Time of the last entry, or now when empty; queued messages are spaced from this.
    /// </summary>
    public DateTime latest
    {
        get
        {
            DateTime lastTime = DateTime.Now;
            if (queue.Count > 0)
            {
                lastTime = queue[queue.Count - 1].time;
            }
            return lastTime;
        }
    }

    /// <summary>
    /// Delay is counted from the last queued message, not from now.
    /// </summary>
    public void QueueMessage(string character, string message, float delay, float typingDuration)
    {
        QueueMessage(character, message, latest.AddSeconds(delay), typingDuration);
    }

    public void QueueMessage(string character, string message, DateTime time, float typingDuration)
    {
        lastQueuedThread = contactName;
        // Keeps the queue ascending: a time at or before the last entry, or any time when waits
        // are skipped, becomes one second after it.
        if (time <= latest || (FlipperGameManager.main != null && FlipperGameManager.main.skipWaitTimes))
        {
            time = latest.AddSeconds(1);
        }
        queue.Add(new ScheduledChatMessage(character, message, time, typingDuration));
    }

    public void PushMessage(string character, string message, float delay)
    {
        PushMessage(character, message, DateTime.Now.AddSeconds(delay));
    }

    /// <summary>
    /// Inserted at the front regardless of its time, so the list may stop being in time order.
    /// A pushed message has no typing time.
    /// </summary>
    public void PushMessage(string character, string message, DateTime time)
    {
        lastQueuedThread = contactName;
        queue.Insert(0, new ScheduledChatMessage(character, message, time, 0f));
    }

    public ScheduledChatMessage first
    {
        get
        {
            return queue.Count > 0 ? queue[0] : null;
        }
    }

    public ScheduledChatMessage last
    {
        get
        {
            return queue.Count > 0 ? queue[queue.Count - 1] : null;
        }
    }

    /// <summary>
    /// Returns null on an empty queue.
    /// </summary>
    public ScheduledChatMessage PopFirst()
    {
        if (queue.Count > 0)
        {
            ScheduledChatMessage scm = queue[0];
            queue.RemoveAt(0);
            return scm;
        }
        return null;
    }

    public void Clear()
    {
        queue.Clear();
    }
}
