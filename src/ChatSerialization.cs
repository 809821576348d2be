/*
 * Serializable records for chat: one holds a message already logged, the other a message due at a
 * set time, with a typing duration. Unity's serializer does not store DateTime fields, so
 * RecordedChatMessage mirrors its timestamp into the datestring field around serialization.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RecordedChatMessage : ISerializationCallbackReceiver
{
    public bool isPlayer;
    public bool isGroup = false;
    public string userName = string.Empty;
    public string message = string.Empty;
    public string character = string.Empty;
    public DateTime timestamp = DateTime.Now;
    public string datestring = string.Empty;

    public RecordedChatMessage(string msg, string user, bool isPlyr, string c, bool isGrp, DateTime time)
    {
        character = c;
        isGroup = isGrp;
        userName = user;
        message = msg;
        isPlayer = isPlyr;
        timestamp = time;
    }

    //sets values we can't serialize directly
    public void OnBeforeSerialize()
    {
        // The invariant culture makes the written string parse the same way on any device locale.
        datestring = timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    //DeSerializes what we need
    public void OnAfterDeserialize()
    {
        // An empty or malformed datestring makes DateTime.Parse throw during deserialization.
        timestamp = DateTime.Parse(datestring, System.Globalization.CultureInfo.InvariantCulture);
    }
}

[System.Serializable]
public class ScheduledChatMessage
{
    public string character = string.Empty;
    public string message = string.Empty;
    public DateTime time = DateTime.Now;
    public float typingDuration = 1.0f;

    public ScheduledChatMessage(string c, string msg, DateTime t, float typeDur)
    {
        character = c;
        message = msg;
        time = t;
        typingDuration = typeDur;
    }
}
