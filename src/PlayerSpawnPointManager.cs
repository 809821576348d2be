/*
 * Asset-based singleton that finds spawn points among the loaded scene objects and keeps a
 * serialized list of spawn point names per scene. Lookups by name or by default search every
 * loaded PlayerSpawnPoint. The stored lists are read only through GetSpawnNamesForScene, as
 * copies.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerSpawnPointManager : SingletonAsset
{
    static PlayerSpawnPointManager _main = null;

    [SerializeField]
    List<SceneSpawns> _spawns = new List<SceneSpawns>();

    public static PlayerSpawnPointManager main
    {
        get
        {
            return getMain<PlayerSpawnPointManager>(ref _main);
        }
    }

    static string currentSceneName
    {
        get
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        }
    }


    SceneSpawns FindSpawnList(string scene)
    {
        foreach (var spawns in _spawns)
        {
            // Returns the first entry whose name matches; entries with a null name never match,
            // and null means no entry was found.
            if (spawns.sceneName != null && spawns.sceneName == scene)
            {
                return spawns;
            }
        }
        return null;
    }

    public PlayerSpawnPoint GetSpawnPoint(string spawnName)
    {
        // Matching is exact and case-sensitive, and FindObjectsOfType returns objects in no set
        // order, so duplicate names may resolve to either object. When no name matches, the lookup
        // falls back to FindMainSpawnPoint instead of returning null.
        PlayerSpawnPoint[] spawns = FindObjectsOfType<PlayerSpawnPoint>();
        for (int i = 0; i < spawns.Length; i++)
        {
            PlayerSpawnPoint spawn = spawns[i];
            if (spawn.spawnPointName == spawnName)
            {
                return spawn;
            }
        }
        return FindMainSpawnPoint();
    }

    /// <summary>
    /// Prefers the first spawn point flagged isDefault, then any spawn point, and returns null only
    /// when none exist. Example: A (not default) and B (default) gives B; only A gives A.
    /// </summary>
    public PlayerSpawnPoint FindMainSpawnPoint()
    {
        PlayerSpawnPoint[] spawns = FindObjectsOfType<PlayerSpawnPoint>();
        for (int i = 0; i < spawns.Length; i++)
        {
            PlayerSpawnPoint spawn = spawns[i];
            if (spawn.isDefault)
            {
                return spawn;
            }
        }
        if (spawns.Length > 0)
            return spawns[0];

        return null;
    }

    public List<string> GetSpawnNamesForScene(string scene)
    {
        SceneSpawns spawns = FindSpawnList(scene);
        // Returns a new list each time, empty for an unknown scene, so callers can change it
        // without touching the asset.
        return spawns != null ? new List<string>(spawns.spawnPoints) : new List<string>();
    }

    /// <summary>
    /// Serializable so Unity stores these entries in the asset.
    /// </summary>
    [System.Serializable]
    private class SceneSpawns
    {
        public string sceneName;
        public List<string> spawnPoints = new List<string>();
    }
}
