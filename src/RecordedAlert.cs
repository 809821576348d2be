using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// DateTime is not serialized by Unity, so it is carried as a string.
/// </summary>
[System.Serializable]
public class RecordedAlert : ISerializationCallbackReceiver
{
    public string header = string.Empty;
    public string message = string.Empty;
    
    public DateTime timestamp = DateTime.Now;
    public string datestring = string.Empty;
    
    public RecordedAlert(string hdr, string msg, DateTime time)
    {
        header = hdr;
        message = msg;
        timestamp = time;
    }
    
    public void OnBeforeSerialize()
    {
        datestring = timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public void OnAfterDeserialize()
    {
        // Parse uses the invariant culture, the same one ToString used when saving, whatever the
        // device's regional format.
        timestamp = System.DateTime.Parse(datestring, System.Globalization.CultureInfo.InvariantCulture);
    }
}
