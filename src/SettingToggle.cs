/*
 * Stores an on/off setting in PlayerPrefs under settingName: Start loads it into a Toggle, using
 * defaultState when nothing is stored, and SetSetting writes 1 or 0. The nested SettingSaver is a
 * lazily created singleton that keeps named booleans in a dictionary and saves and loads them as
 * JSON through ISaveable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;

public class SettingToggle : MonoBehaviour
{
    public bool defaultState;
    public string settingName = string.Empty;

    void Start()
    {
        // Any stored value above 0 reads as on.
        if (GetComponent<Toggle>() != null)
            GetComponent<Toggle>().isOn = PlayerPrefs.GetInt(settingName,defaultState ? 1 : 0) > 0;

    }

    public void SetSetting(bool on)
    {
        PlayerPrefs.SetInt(settingName,on ? 1 : 0);
    }

    public class SettingSaver : ISaveable
    {
        private static SettingSaver _main = null;
        public static SettingSaver main {
            get {
                if (_main == null)
                    _main = new SettingSaver();
                return _main;
            }
        }

        private Dictionary<string,bool> _settings = new Dictionary<string, bool>();

        public string SaveStateToJSON()
        {
            return Json.Serialize(_settings);    
        }

        public void LoadStateFromJSON(string json)
        {
            Dictionary<string,object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null) {
                foreach(string s in dict.Keys) {
                    // Add throws if the key is already in the dictionary, so loading over held
                    // keys needs ResetState first; the cast needs every JSON value to be a
                    // boolean.
                    _settings.Add(s,(bool)dict[s]);
                }
            }
        }

        public void ResetState()
        {
            _settings.Clear();
        }

        public void SetSetting(string setting, bool state)
        {
            // Creates the key if it is missing; either way, the value ends as state.
            if (!_settings.ContainsKey(setting))
                _settings.Add(setting,state);
            _settings[setting] = state;
        }

        public bool GetSetting(string setting, bool def)
        {
            // Reading an unknown setting stores the default, so later reads and saves return it
            // even when a different default is passed.
            if (!_settings.ContainsKey(setting))
                _settings.Add(setting,def);
            return _settings[setting];
        }
    }

    
}
