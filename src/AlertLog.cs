using System;
using System.Collections.Generic;

/// <summary>
/// Every alert delivered so far, oldest first. Saved with FlipperGameState.
/// </summary>
[System.Serializable]
public class AlertLog
{
    public List<RecordedAlert> messages = new List<RecordedAlert>();

    public void Add(string header, string message, DateTime time)
    {
        messages.Add(new RecordedAlert(header, message, time));
    }
}
