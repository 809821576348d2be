/*
 * Serializable record of one pending alert: its header, its message and the time it becomes due.
 */
using System;

[System.Serializable]
public class ScheduledAlerts
{
    public string header = string.Empty;
    public string message = string.Empty;
    public DateTime time = DateTime.Now;
    
    public ScheduledAlerts(string hdr, string msg, DateTime t)
    {
        header = hdr;
        message = msg;
        time = t;
    }
}
