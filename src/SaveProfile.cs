/*
 * Holds the save data of one named profile in memory, as a map from saveable name to that
 * saveable's JSON text. SaveUtility fills and reads it and writes the whole map as one JSON
 * object.
 */
using MiniJSON;
using System.Collections.Generic;

public class SaveProfile
{

    private string _profileName = string.Empty;
    private Dictionary<string, string> _saveEntries = new Dictionary<string, string>();

    public SaveProfile(string name)
    {
        _profileName = name;
    }

    public string profileName
    {
        get { return _profileName; }
    }

    public Dictionary<string, string> saveDictionary
    {
        get
        {
            // Returns a copy, so changes to it do not reach the profile.
            return new Dictionary<string, string>(_saveEntries);
        }
    }

    public void SetProfileName(string name)
    {
        _profileName = name;
    }

    public void Clear()
    {
        _saveEntries.Clear();
    }

    public void UpdateEntry(string key, string json)
    {
        // Adds or overwrites, so a key never appears twice.
        if (_saveEntries.ContainsKey(key))
            _saveEntries[key] = json;
        else
            _saveEntries.Add(key, json);
    }

    public string GetEntry(string key)
    {
        if (_saveEntries.ContainsKey(key))
        {
            return _saveEntries[key];
        }
        // An unknown key gives an empty JSON object, so a saveable always receives parseable text.
        return "{}";
    }
}
