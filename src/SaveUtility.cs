/*
 * Static save system. Components register under a name as ISaveable; saving asks each one for its
 * JSON, stores it in the current SaveProfile, and writes the profile map as one JSON file per
 * profile in a save folder under the persistent data path. Loading reads such a file into a new
 * profile, resets every saveable, gives each its entry, and starts the saved level through
 * LevelLoader with the menu shown. Unloading clears the profile and returns to the SplashScreen
 * scene. A saveable registered while a profile is loaded gets its entry at once.
 */
using MiniJSON;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SaveUtility
{
    const string DEFAULT_PROFILE = "_velvezo_default";
    const string GAME_SAVE_SUFFIX = "nts";

    static byte[] saveBytes;
    static byte[] settingBytes;

    static SaveProfile _currentProfile = null;

    static Dictionary<string, ISaveable> _saveables = new Dictionary<string, ISaveable>();

    /// <summary>
    /// One indicator at a time: the spawn calls do nothing while one is held, and EndSaveAnim tells
    /// it to stop and drops the reference, so the next spawn creates a new one.
    /// </summary>
    static Animator _saveAnim = null;

    public static bool isGameLoaded
    {
        get
        {
            return _currentProfile != null;
        }
    }

    public static string saveDirectory
    {
        get
        {
            // Example: persistentDataPath plus "/save"; a profile named "slot1" maps to
            // ".../save/slot1.nts".
            return Application.persistentDataPath + Path.DirectorySeparatorChar + "save";
        }
    }

    public static string currentProfile
    {
        get
        {
            return isGameLoaded ? _currentProfile.profileName : string.Empty;
        }
    }

    public static bool IsCurrentGameSaved()
    {
        // True only when a profile is loaded and its file exists; a profile that is in use but was
        // never written gives false.
        return _currentProfile != null && DoesHaveSave(_currentProfile.profileName);
    }

    public static bool DoesHaveSave(string profileName)
    {
        return File.Exists(GetSaveFilePath(profileName));
    }

    public static string GetSaveFilePath(string profileName)
    {
        return saveDirectory + Path.DirectorySeparatorChar + profileName + "." + GAME_SAVE_SUFFIX;
    }

    private static void TouchDirectory()
    {
        if (!Directory.Exists(saveDirectory))
        {
            Directory.CreateDirectory(saveDirectory);
        }
    }

    /// <summary>
    /// Creates the save directory first, since Directory.GetFiles throws otherwise. Every file in it
    /// becomes a profile name, whatever its extension.
    /// </summary>
    public static List<string> GetProfileNames()
    {
        TouchDirectory();
        List<string> filenames = new List<string>();
        string[] files = Directory.GetFiles(saveDirectory);
        foreach (var filePath in files)
        {
            filenames.Add(Path.GetFileNameWithoutExtension(filePath));
        }
        return filenames;
    }

    public static void SpawnSaveAnim()
    {
        if (_saveAnim == null)
        {
            _saveAnim = GameObject.Instantiate(GlobalValueManager.main.defaultSaveCanvas);
            _saveAnim.SetBool("saving", true);
            GameObject.DontDestroyOnLoad(_saveAnim.gameObject);
        }
    }

    public static void SpawnLoadAnim()
    {
        // Shares the save indicator's field, so an existing load indicator stops a save indicator
        // from spawning, and the reverse.
        if (_saveAnim == null)
        {
            _saveAnim = GameObject.Instantiate(GlobalValueManager.main.defaultLoadCanvas);
            _saveAnim.SetBool("saving", true);
            GameObject.DontDestroyOnLoad(_saveAnim.gameObject);
        }
    }

    public static void EndSaveAnim()
    {
        if (_saveAnim != null)
        {
            _saveAnim.SetBool("saving", false);
            _saveAnim = null;
        }
    }

    public static void SaveGame()
    {
        // SaveGameAs runs synchronously between these calls, so the indicator is told to stop in
        // the same frame; LevelLoader spawns it earlier so it shows during its wait.
        SpawnSaveAnim();

        if (_currentProfile != null)
        {
            SaveGameAs(_currentProfile.profileName);
        }
        else
        {
            // With no profile loaded, SaveGameAs creates one named DEFAULT_PROFILE, which then
            // stays current.
            Debug.LogError("No save profile is loaded! Saving as a new profile ('" + DEFAULT_PROFILE + "')");
            SaveGameAs(DEFAULT_PROFILE);
        }

        EndSaveAnim();
    }

    public static void LoadGame(string profileName)
    {
        // Clearing resets every saveable once; LoadProfile resets them again before applying the
        // file's entries.
        ClearCurrentProfile();
        LoadProfile(OpenProfile(profileName));
    }

    public static void SaveGameAs(string profileName)
    {
        // Saving under a new name renames the current profile, so later SaveGame calls write to
        // the new file; the old file is left on disk.
        if (_currentProfile == null)
        {
            _currentProfile = new SaveProfile(profileName);
        }
        else
        {
            _currentProfile.SetProfileName(profileName);
        }

        // Every registered saveable is asked for fresh state; entries for names not registered now
        // keep the values loaded from the file.
        foreach (var key in _saveables.Keys)
        {
            _currentProfile.UpdateEntry(key, _saveables[key].SaveStateToJSON());
        }

        TouchDirectory();
        // FileMode.Create truncates an existing file before writing.
        FileStream file = File.Open(GetSaveFilePath(profileName), FileMode.Create);
        StreamWriter writer = new StreamWriter(file);
        string output = MiniJSON.Json.Serialize(_currentProfile.saveDictionary);
        writer.Write(output);
        writer.Close();
        file.Close();
    }

    public static SaveProfile OpenProfile(string profileName)
    {
        SaveProfile profile = new SaveProfile(profileName);

        TouchDirectory();
        Dictionary<string, object> savedEntries = new Dictionary<string, object>();

        // A missing or empty file, or one whose JSON is not an object, gives an empty profile.
        if (File.Exists(GetSaveFilePath(profileName)))
        {
            FileStream file = File.Open(GetSaveFilePath(profileName), FileMode.Open);
            StreamReader reader = new StreamReader(file);
            if (file.Length > 0)
            {
                string json = reader.ReadToEnd();
                object parsedData = Json.Deserialize(json);
                if (parsedData != null)
                {
                    Dictionary<string, object> parsedDictionary = parsedData as Dictionary<string, object>;
                    if (parsedDictionary != null)
                        savedEntries = parsedDictionary;
                }
            }
            reader.Close();
            file.Close();

        }

        foreach (var key in savedEntries.Keys)
        {
            // Each value is cast to string, so a non-string value in the JSON throws an
            // InvalidCastException here.
            profile.UpdateEntry(key, (string)savedEntries[key]);
        }

        return profile;
    }

    public static void DeleteProfile(string profileName)
    {
        TouchDirectory();

        if (File.Exists(GetSaveFilePath(profileName)))
        {
            File.Delete(GetSaveFilePath(profileName));
        }
    }

    public static void DeleteAllProfiles()
    {
        if (Directory.Exists(saveDirectory))
        {
            // Deletes the folder recursively, including any files in it that are not profiles.
            Directory.Delete(saveDirectory, true);
        }
    }

    private static void LoadProfile(SaveProfile profile)
    {
        _currentProfile = profile;

        // Every saveable is reset before any of them loads, so a saveable with no entry ends at
        // its defaults after receiving "{}".
        foreach (var subscriberName in _saveables.Keys)
        {
            _saveables[subscriberName].ResetState();
        }

        foreach (var subscriberName in _saveables.Keys)
        {
            _saveables[subscriberName].LoadStateFromJSON(_currentProfile.GetEntry(subscriberName));
        }

        // Loading always opens the saved scene with the menu over it instead of spawning the
        // player; autosave is re-enabled, but LevelLoader runs it only when beginSceneOnLoad is
        // true.
        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
        LevelLoader.main.autosaveEnabled = true;
        LevelLoader.main.LoadFirstLevel();

    }

    private static void ClearCurrentProfile()
    {
        _currentProfile = null;
        foreach (var subscriberName in _saveables.Keys)
        {
            _saveables[subscriberName].ResetState();
        }
    }

    public static void UnloadGame()
    {
        ClearCurrentProfile();

        LevelLoader.main.beginSceneOnLoad = false;
        LevelLoader.main.showMenuOnLoad = true;
        LevelLoader.main.autosaveEnabled = true;
        // StopCurrentLoad also clears the loading flag, so ExecuteAfterLoad calls made after this
        // run at once.
        LevelLoader.main.StopCurrentLoad();
        UnityEngine.Time.timeScale = 1f;
        UnityEngine.SceneManagement.SceneManager.LoadScene("SplashScreen");

    }

    public static void RegisterSaveable(string name, ISaveable saveable)
    {
        // A name already held by a non-null saveable keeps its first registrant, and a later one
        // with the same name is ignored; a null slot is replaced.
        if (!_saveables.ContainsKey(name) || _saveables[name] == null)
        {
            _saveables[name] = saveable;

            if (_currentProfile != null)
            {
                saveable.LoadStateFromJSON(_currentProfile.GetEntry(name));
            }
        }

    }
}
