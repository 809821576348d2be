/*
 * Runs each level load as one coroutine. It marks loading, records the target scene and spawn
 * point, runs the pre-load hook and loads the staging scene. It then autosaves, runs the
 * LoadScreen hooks and loads the target in the background with activation held. After the finish
 * hook it activates the scene, then either spawns the player or shows the main menu, and finally
 * runs the post-load hook and the queued callbacks. The recorded scene and spawn point are also
 * this object's saved state, which SaveUtility writes and reads as JSON. The public flags are read
 * partway through the sequence, so they take effect only if set before that point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using MiniJSON;

public class LevelLoader : SingletonBehaviour, ISaveable
{ // This script is placed in the very first scene, SplashScreen, and remains persistent throughout the entire game.

    /// <summary>
    /// Callbacks queued while a load runs. At the end of LoadSceneSequence they are cleared and
    /// then invoked once.
    /// </summary>
    private static event MessageDelegate onAfterLoad;

    public static LevelLoader _main;

    /// <summary>
    /// Read by FadingLoadSequence to choose a slow fade-in when the scene does not begin; the menu
    /// itself is shown whenever beginSceneOnLoad is false.
    /// </summary>
    public bool showMenuOnLoad = false;

    /// <summary>
    /// When true, the player is spawned once the scene is loaded and play begins. Otherwise the
    /// scene still activates, and the main menu is shown over it instead.
    /// </summary>
    public bool beginSceneOnLoad = true;

    /// <summary>
    /// Enables autosaving when this level next loads.
    /// </summary>
    public bool autosaveEnabled = true;

    /// <summary>
    /// Determines whether a timed 'buffer' should be used when loading a new level (a few frames and 0.15 s after the scene activates)
    /// </summary>
    public static bool useBuffer = true;

    /// <summary>
    /// Handle of the last started load coroutine, kept so StopCurrentLoad can stop it.
    /// </summary>
    Coroutine _currentLoad = null;

    /// <summary>
    /// Static so ExecuteAfterLoad can check it without an instance. It is set at the start of
    /// LoadSceneSequence and cleared after OnPostLoad or by StopCurrentLoad.
    /// </summary>
    private static bool _blockLoadCalls = false;

    
    /// <summary>
    /// Scene and spawn point of the most recent load request, which double as the saved state;
    /// ResetState fills them from the GlobalValueManager defaults.
    /// </summary>
    string _savedScene = string.Empty;
    string _savedSpawnPoint = string.Empty;

    public static LevelLoader main
    {
        get
        {
            
            return getMain<LevelLoader>(ref _main, false, true, false);
        }
    }

    public static bool isInit
    {
        get
        {
            // Reads the field directly, so checking it does not go through getMain.
            return _main != null;
        }
    }

    /// <summary>
    /// True from the start of a load sequence until just before the queued callbacks run, or until
    /// StopCurrentLoad stops it.
    /// </summary>
    public bool isLoading
    {
        get
        {
            return _blockLoadCalls;
        }
    }


    void Awake()
    {
     
        // ResetState runs before registering, so if a profile is already loaded,
        // RegisterSaveable's LoadStateFromJSON overwrites these defaults. If the name is already
        // held by a non-null saveable, registration is skipped.
        ResetState();
        SaveUtility.RegisterSaveable("LevelLoader", this);
        // Keeps this object alive across scene changes; the load coroutine runs on it while scenes
        // are replaced, and a coroutine stops when its object is destroyed.
        DontDestroyOnLoad(gameObject);
    }

    void OnLevelWasLoaded(int level)
    {
        DontDestroyOnLoad(gameObject);
    }

    public Coroutine LoadLevel(string sceneName, string spawnPoint, LevelLoadSequence loadSequence = null)
    {
        // The returned coroutine lets a caller yield until the whole sequence, including the
        // after-load callbacks, has finished.
        _currentLoad = StartCoroutine(LoadSceneSequence(sceneName, spawnPoint, loadSequence));
        return _currentLoad;
    }

    public Coroutine LoadFirstLevel()
    {
        // Loads the last recorded or save-restored scene and spawn point with fades;
        // SaveUtility.LoadProfile calls it after restoring state.
        return LoadLevel(_savedScene, _savedSpawnPoint, new FadingLoadSequence());
    }

    public string savedSpawnPoint
    {
        get
        {
            return _savedSpawnPoint;
        }
    }

    /// <summary>
    /// Loads the staging scene synchronously, replacing the current one. An empty name, as
    /// SeamlessGlitchLoadSequence returns, skips staging, so the current scene stays until the
    /// target activates.
    /// </summary>
    bool LoadPreLevel(string level)
    {
        if (!string.IsNullOrEmpty(level))
        {
            SceneManager.LoadScene(level);
            return true;
        }
        return false;
    }

    public static bool blockLoadCalls
    {
        get { return _blockLoadCalls; }
    }

    public static void ExecuteAfterLoad(MessageDelegate func)
    {
        // Calls func at once when no load is running; during a load it is added to onAfterLoad
        // instead. A null func is ignored either way.
        if (func != null)
        {
            if (blockLoadCalls)
                onAfterLoad += func;
            else
                func();
        }
    }

    IEnumerator LoadSceneSequence(string sceneName, string spawnPoint, LevelLoadSequence loadSequence)
    {
        Debug.Log("BEGIN LOADING SCENE: " + sceneName);

        // Set before the first yield, so ExecuteAfterLoad calls made in the first frame are
        // already queued.
        _blockLoadCalls = true;

        _savedScene = sceneName;
        _savedSpawnPoint = spawnPoint;

        if (loadSequence == null)
        {
            loadSequence = new FadingLoadSequence();
        }

        yield return null;
        yield return StartCoroutine(loadSequence.OnPreLoad());
        yield return null;
        // Restores normal time and unpauses audio after the pre-load hook, so the staging scene
        // and the scaled WaitForSeconds delays below run at normal speed.
        Time.timeScale = 1f;
        AudioListener.pause = false;

        LoadPreLevel(loadSequence.stagingLevel);
        yield return null;
        // This is a real quarter-second, because timeScale was just set to 1.
        yield return new WaitForSeconds(0.25f);
        yield return null;
        yield return StartCoroutine(loadSequence.OnStartLoad());
        yield return new WaitForSeconds(0.1f);
        yield return null;

        // Autosave game
        if (autosaveEnabled && beginSceneOnLoad)
        {
            // Shows the indicator during the wait; SaveGame's own SpawnSaveAnim call does nothing
            // because one already exists, and SaveGame's EndSaveAnim stops it.
            SaveUtility.SpawnSaveAnim();
            yield return WaitForUnscaledSeconds.Wait(0.5f);
            SaveUtility.SaveGame();
        }

        // Found in the staging scene that was just loaded; when there is no staging scene, any
        // LoadScreen still present in the outgoing scene is used.
        LoadScreen loadScreen = FindObjectOfType<LoadScreen>();
        if (loadScreen != null)
        {
            loadScreen.Setup(sceneName);
            yield return StartCoroutine(loadScreen.OnPreLoad());
        }
        else
        {
            Debug.LogWarning("LoadScreen behaviour not found");
        }

        Debug.Log("Preload complete, beginning actual scene load: " + sceneName);

        // Low background priority gives the async load less time per frame, which keeps frames
        // smoother while the load screen runs.
        Application.backgroundLoadingPriority = ThreadPriority.Low;

        AsyncOperation sceneLoad = SceneManager.LoadSceneAsync(sceneName);
        sceneLoad.allowSceneActivation = false;
        // While allowSceneActivation is false, Unity holds the progress at 0.9, so the loop waits
        // for that value rather than for 1.
        while (sceneLoad.progress < 0.9f)
        {
            yield return null;
        }
        // The static flag is polled by SeamlessGlitchLoadSequence.OnFinishLoad, which resets it
        // after use.
        SeamlessGlitchLoadSequence.readyToLoad = true;   // the background load is ready for the switch

        Debug.Log("Beginning Post-Load");

        if (loadScreen != null)
        {
            yield return StartCoroutine(loadScreen.OnPostLoad());
        }

        Debug.Log("Post-Load complete");

        yield return null;
        yield return new WaitForSeconds(0.25f);
        yield return null;
        Debug.Log("OnFinishLoad...");
        yield return StartCoroutine(loadSequence.OnFinishLoad());
        Debug.Log("OnFinishLoad Complete, ACTIVATING SCENE");
        // From here the target scene replaces the staging one; the coroutine keeps running because
        // this object is marked DontDestroyOnLoad.
        sceneLoad.allowSceneActivation = true;
        Debug.Log("SCENE ACTIVATED");

        // With the buffer on, one extra frame is added before and after waiting for progress to
        // reach 1. SeamlessGlitchLoadSequence turns it off in OnFinishLoad, which also skips the
        // later 0.15 s pause.
        if (useBuffer)
        {
            yield return null;
            while (sceneLoad != null && sceneLoad.progress < 1f)
            {
                yield return null;
            }
            yield return null;
        }
        else
        {
            while (sceneLoad != null && sceneLoad.progress < 1f)
            {
                yield return null;
            }
        }

        Debug.Log("Buffer complete");

        // The player spawn uses _savedSpawnPoint through BeginScene. Otherwise the menu prefab is
        // instantiated at (10000, 10000, 0) and a camera rig is picked for the view behind it.
        if (beginSceneOnLoad)
        {
            Debug.Log("Beginning scene");
            BeginScene();
        }
        else
        {
            Debug.Log("Beginning main menu");
            MainMenu menu = Instantiate(GlobalValueManager.main.mainMenu);
            menu.transform.position = new Vector3(10000f, 10000f, 0f);

            // A rig whose useAsMenuBGForSpawn names the saved spawn point is preferred. The
            // fallback to the first rig flagged useAsMenuBG runs only while CameraRig.current is
            // still null. Example: a saved spawn "hall" with a rig tied to "hall" cuts to that
            // rig; otherwise the generic menu rig is used.
            VelveZo.CameraChain.CameraRig[] rigs = FindObjectsOfType<VelveZo.CameraChain.CameraRig>();

            foreach (var rig in rigs)
            {
                if (rig.useAsMenuBGForSpawn != null && rig.useAsMenuBGForSpawn.spawnPointName == LevelLoader.main.savedSpawnPoint)
                {
                    rig.CutTo();
                    break;
                }
            }
            if (VelveZo.CameraChain.CameraRig.current == null)
            {
                foreach (var rig in rigs)
                {
                    if (rig.useAsMenuBG)
                    {
                        rig.CutTo();
                        break;
                    }
                }
            }
        }

        Debug.Log("Scene ready, waiting...");

        if (useBuffer)
        {
            yield return null;
            yield return new WaitForSeconds(0.15f);
            yield return null;
        }

        // Reset here, so a sequence that turned the buffer off affects only this one load.
        useBuffer = true; // true by default

        Debug.Log("OnPostLoad");
        yield return StartCoroutine(loadSequence.OnPostLoad());

        // Cleared before the callbacks run, so ExecuteAfterLoad called from inside a callback runs
        // at once instead of being queued.
        _blockLoadCalls = false;

        Debug.Log("onAfterLoad");

        if (onAfterLoad != null)
        {
            // Cleared before the calls, so a callback queued by a load one of them starts stays queued.
            MessageDelegate afterLoad = onAfterLoad;
            onAfterLoad = null;
            afterLoad();
        }

        Debug.Log("DONE LOADING!");
    }

    public void StopCurrentLoad()
    {
        // Has no effect when no load handle is held.
        if (_currentLoad != null)
        {
            StopCoroutine(_currentLoad);
            _currentLoad = null;
            _blockLoadCalls = false;   // callbacks already queued run after the next load
        }
    }

    public void BeginScene()
    {
        // GetSpawnPoint falls back to the default or first spawn point when the name is not found,
        // so the log below fires only when the scene has no PlayerSpawnPoint at all.
        PlayerSpawnPoint spawn = PlayerSpawnPointManager.main.GetSpawnPoint(_savedSpawnPoint);
        if (spawn != null)
        {
            spawn.Spawn(GlobalValueManager.main.playerCharacterPrefab);
        }
        else
        {
            Debug.Log("SPAWN NOT FOUND: " + _savedSpawnPoint);
        }
        // Persistent characters are spawned and the delayed start triggers fired after the player,
        // whether or not a spawn point was found.
        CharacterPersistance.SpawnPersistantCharacters();
        DelayedStartTrigger.TriggerAll();
    }

    public string SaveStateToJSON()
    {
        DataHelper helper = new DataHelper();
        // Only the scene and spawn point are saved, under the keys "scene" and "spawn".
        helper.SetValue("scene", _savedScene);
        helper.SetValue("spawn", _savedSpawnPoint);
        return Json.Serialize(helper.data);
    }

    public void LoadStateFromJSON(string json)
    {
        object obj = Json.Deserialize(json);
        DataHelper helper = new DataHelper(obj as Dictionary<string, object>);

        // The stored scene is read only when a default scene is configured; otherwise the literal
        // "default" is used and the stored value is ignored.
        if (GlobalValueManager.main.defaultScene != null)
        {
            _savedScene = helper.GetValue("scene", GlobalValueManager.main.defaultScene);
        }
        else
        {
            Debug.LogError("NO DEFAULT SCENE");
            _savedScene = "default";
        }

        _savedSpawnPoint = helper.GetValue("spawn", "default");
    }

    public void ResetState()
    {
        // Called by Awake and by SaveUtility before every profile load and unload.
        _savedScene = GlobalValueManager.main.defaultScene;
        _savedSpawnPoint = GlobalValueManager.main.defaultSpawnPoint;
    }
}
