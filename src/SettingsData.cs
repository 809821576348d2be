/*
 * Persisted user preferences, stored as JSON through JsonUtility; the field initializers are the
 * defaults. Load always replaces FlipperGameManager.settings with either parsed data or defaults,
 * then reports through the callback whether a file was actually read. Save writes this instance
 * and reports whether the file exists afterwards.
 */
using System.IO;
using System;
using UnityEngine;

[System.Serializable]
public class SettingsData
{
    // Display
    public bool useDarkTheme = false;
    public bool lowPowerMode = false;
    public bool bigFont = false;
    
    // Sound
    public bool alertSfx = true;
    public bool typingSfx = true;
    public bool music = true;

    public static void Load(string path, Action<bool> callback)
    {
        bool result = false;
        SettingsData loadedData = null;
        if (File.Exists(path))
        {
            string json = File.ReadAllText(path);
            if (json.Length > 0)
            {
                try
                {
                    loadedData = JsonUtility.FromJson<SettingsData>(json);
                }
                catch (ArgumentException)
                {
                    loadedData = null;
                }
                // The result is true only when the file existed, was non-empty and parsed; a
                // missing, empty or malformed file yields defaults and false.
                result = loadedData != null;
            }
            else
            {
                Debug.LogError("Settings file not found at " + path + " ! Returning default settings");
            }
            
            if (loadedData == null)
            {
                loadedData = Default();
            }
            
            FlipperGameManager.settings = loadedData;
        }
        else
        {
            FlipperGameManager.settings = Default();
        }

        callback.Invoke(result);
    }
    
    
    public bool Save(string path, Action<bool> callback)
    {
        File.WriteAllText(path, JsonUtility.ToJson(this));
        // Exceptions from WriteAllText propagate, so the callback runs only when the write
        // returned.
        bool result = File.Exists(path);
        
        callback.Invoke(result);
        return result;
    }
    
    private static SettingsData Default()
    {
        return new SettingsData();
    }
}
