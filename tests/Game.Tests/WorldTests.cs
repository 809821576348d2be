/*
 * Drives whole gameplay scenarios through Host, each test on a fresh World: it loads scenes,
 * advances simulated time with Host.Run or Host.Frame, moves the player with Place, and asserts on
 * cameras, triggers, prompts, loading, saves, zones and the boot flow. The helpers at the top are
 * shared by every test, and Play is the usual entry, loading Level1 and waiting until the player
 * exists. Paths, positions and timings in the asserts depend on the contents of the registered
 * scenes and resources, so moving or renaming an object there changes what these tests expect.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using VelveZo.CameraChain;
using VelveZo.Navigation2D;
using Xunit;

public class WorldTests : World
{
    /// <summary>
    /// Host.Find returns null for a missing path, as the pause-menu check below relies on, so a
    /// wrong path here throws NullReferenceException from GetComponent rather than returning null.
    /// </summary>
    static T Get<T>(string path) where T : Component => Host.Find(path).GetComponent<T>();
    static bool Flag(string name) => GlobalVariableManager.main.GetFlag(name);
    /// <summary>
    /// Teleports the player's agent and then runs half a second, so triggers, rigs and prompts
    /// react to the new position before the caller asserts; every Place therefore also advances
    /// time by 0.5 s.
    /// </summary>
    static void Place(Vector3 p) { PlayerCharacter.main.agentRef.Place(p, NavMeshSurfaceType.Any, false); Host.Run(0.5f); }
    static Vector3 Pos(string path) => Host.Find(path).transform.position;

    // The level started as a gameplay load leaves it: the player at the default spawn after its 3 s wait.
    static void Play()
    {
        Host.LoadScene("Level1");
        // 3.5 s covers the 3 s spawn wait with half a second to spare.
        Host.Run(3.5f);
        // On failure the message lists every logged line and caught exception, so a missing player
        // can be traced from the test output alone.
        Assert.True(PlayerCharacter.main != null, string.Join("\n", Host.Log.Select(l => l.type + " " + l.message).Concat(Host.Exceptions.Select(e => e.ToString()))));
    }

    [Fact]
    public void W1_Rigs_follow_hand_off_cut_and_lock()
    {
        Play();
        // Rig_Main is current at spawn; the camera is parented to the current rig and takes its
        // orthographic size, 10 here.
        var main = Get<CameraRig>("Level/Rig_Main");
        Assert.Same(main, CameraRig.current);
        Assert.Same(main.transform, Camera.main.transform.parent);
        Assert.Equal(10f, Camera.main.orthographicSize, 2);

        // Standing at x=18 hands control to Rig_Ledge; the extra 3 s lets the hand-off settle
        // before its size 6 and position (18,4,-50) are checked.
        Place(new Vector3(18, 0, 1));
        Host.Run(3);
        var ledge = Get<CameraRig>("Level/Rig_Ledge");
        Assert.Same(ledge, CameraRig.current);
        Assert.Same(ledge.transform, Camera.main.transform.parent);
        Assert.Equal(6f, Camera.main.orthographicSize, 2);
        Assert.Equal(new Vector3(18, 4, -50), Camera.main.transform.position);

        // While locked, walking back to x=1 must not return control to Rig_Main; after unlocking,
        // a single frame is enough for the switch.
        StaticScriptCommands.LockCamera(true);
        Place(new Vector3(1, 0, 1));
        Assert.Same(ledge, CameraRig.current);
        StaticScriptCommands.LockCamera(false);
        Host.Frame();
        Assert.Same(main, CameraRig.current);

        // Cutting to a legacy CameraMovementChain reparents the camera to the chain one frame
        // later, at the chain's own position.
        var chain = Get<CameraMovementChain>("Level/LegacyChain");
        StaticScriptCommands.CutTo(chain);
        Host.Frame();
        Assert.Same(chain.transform, Camera.main.transform.parent);
        Assert.Equal(new Vector3(30, 2, -100), Camera.main.transform.position);

        // CutToCam takes effect with no frame run, and the size passed, 7, overrides the rig's own
        // 6.
        StaticScriptCommands.CutToCam(ledge, true, Host.Find("Level/Spawn_Default").transform, 7);
        Assert.Same(ledge, CameraRig.current);
        Assert.Equal(7f, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void W2_Letterbox_mode_locks_the_rig_and_zooms_in()
    {
        Play();
        var main = Get<CameraRig>("Level/Rig_Main");
        // Letterbox mode on Rig_Main enables the bars, locks rig switching and zooms from 10 to 8
        // within one second.
        StaticScriptCommands.LetterboxMode(true, main);
        Host.Run(1);
        Assert.True(Letterbox.main.isEnabled);
        Assert.True(CameraRig.isLocked);
        Assert.Equal(8f, Camera.main.orthographicSize, 2);

        // Turning it off undoes all three; 2 s lets the zoom back to 10 finish.
        StaticScriptCommands.LetterboxMode(false, main);
        Host.Run(2);
        Assert.False(Letterbox.main.isEnabled);
        Assert.False(CameraRig.isLocked);
        Assert.Equal(10f, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void W3_Triggers_fire_as_their_frequency_allows()
    {
        Play();
        // Both flags are already set by the end of Play, before the player has moved.
        Assert.True(Flag("intro_seen"));
        Assert.True(Flag("welcomed"));
        Assert.False(Host.Find("Level/DoorOpenGroup").activeSelf);

        // x=9 enters the door trigger, entry 100000005, which sets door_passed and marks its entry
        // used.
        Place(new Vector3(9, 0, 1));
        Assert.True(Flag("door_passed"));
        Assert.True(TriggerDatabase.main.GetEntry("100000005").used);
        // Clearing the flag and walking out and back in shows the entry's frequency stops it from
        // setting the flag a second time.
        GlobalVariableManager.main.SetFlag("door_passed", false);
        Place(new Vector3(1, 0, 1));
        Place(new Vector3(9, 0, 1));
        Assert.False(Flag("door_passed"));

        Place(new Vector3(11.5f, 0, 1));
        Assert.True(Flag("compound_entered"));

        // Reading an entry back draws nothing from the engine's generator, which the engine forbids there.
        UnityEngine.Random.InitState(3);
        float next = UnityEngine.Random.value;
        // Any draw made inside FromJson would shift the value after the second seeding, so
        // equality proves none happened; the JSON key _id maps to id.
        UnityEngine.Random.InitState(3);
        Assert.Equal("7", JsonUtility.FromJson<TriggerEntry>("{\"_id\":\"7\"}").id);
        Assert.Equal(next, UnityEngine.Random.value);
    }

    [Fact]
    public void W4_Prompt_follows_range_and_examining_fires_once()
    {
        Play();
        var sign = Get<Interactable>("Level/Sign");
        // The scene has exactly one ButtonPrompt; its Animator's ProximityRank is 1 at spawn with
        // no text, 2 in range with the sign as currentClose, and 0 while hidden.
        var rank = Host.FindAll<ButtonPrompt>().Single().GetComponent<Animator>();
        Assert.Equal(1, rank.GetInteger("ProximityRank"));
        Assert.DoesNotContain("Read sign", Host.ScreenText());
        // x=3.5 puts the player within the sign's range.
        Place(new Vector3(3.5f, 0, 1));
        Assert.Equal(2, rank.GetInteger("ProximityRank"));
        Assert.Same(sign, Interactable.currentClose);
        Assert.Contains("Read sign", Host.ScreenText());

        // Space examines the sign, and half a second later its flag is set.
        Host.Key(KeyCode.Space);
        Host.Run(0.5f);
        Assert.True(Flag("sign_read"));
        Assert.Equal(0, rank.GetInteger("ProximityRank"));     // hidden while its conversation runs
        Host.Run(16f);                                          // the lines, then the choice runs out of time
        Assert.Equal(2, rank.GetInteger("ProximityRank"));
        // Taking away player control hides the prompt even in range, and giving it back restores
        // rank 2.
        StaticScriptCommands.EnablePlayerControl(false);
        Host.Run(0.5f);
        Assert.Equal(0, rank.GetInteger("ProximityRank"));
        StaticScriptCommands.EnablePlayerControl(true);
        Host.Run(0.5f);
        Assert.Equal(2, rank.GetInteger("ProximityRank"));
        // Disabling use on the sign hides the prompt the same way.
        sign.EnableUse(false);
        Host.Run(0.5f);
        Assert.Equal(0, rank.GetInteger("ProximityRank"));
    }

    [Fact]
    public void W5_LoadScene_command_stages_loads_autosaves_and_spawns()
    {
        Play();
        // LoadScene is a coroutine, so it needs a MonoBehaviour to run on; LevelLoader.main hosts
        // it here.
        LevelLoader.main.StartCoroutine(StaticScriptCommands.LoadScene("Level1", "Ledge", "GlitchLoadSequence"));
        Host.Run(1.5f);
        // The glitch sequence passes through LoadingScene-Glitch with a screengrab taken, showing
        // the loading and saving texts together.
        Assert.Equal("LoadingScene-Glitch", SceneManager.GetActiveScene().name);
        Assert.NotNull(GlitchLoadSequence.screengrab);
        Assert.Equal(new[] { "Loading Level1...", "Saving..." }, Host.ScreenText());
        // Six seconds later the texts are gone, Level1 is active again and the player stands at
        // the Ledge spawn, (18,0,1).
        Host.Run(6);
        Assert.Empty(Host.ScreenText());
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.False(LevelLoader.main.isLoading);
        Assert.True(Vector3.Distance(new Vector3(18, 0, 1), PlayerCharacter.main.transform.position) < 0.01f);
        // The autosave is written to the default profile's file and records the spawn name Ledge.
        var save = File.ReadAllText(SaveUtility.GetSaveFilePath("_velvezo_default"));
        Assert.Contains("Ledge", save);

        // A load stopped halfway is no longer loading: pause works, and later after-load calls run at once.
        LevelLoader.main.LoadLevel("Level1", "default");
        // One second in, the plain LoadLevel is still running, so StopCurrentLoad has a load to
        // stop.
        Host.Run(1);
        Assert.True(LevelLoader.main.isLoading);
        LevelLoader.main.StopCurrentLoad();
        Assert.False(LevelLoader.main.isLoading);
        bool ran = false;
        LevelLoader.ExecuteAfterLoad(() => ran = true);
        Assert.True(ran);
    }

    [Fact]
    public void W6_Profile_saves_loads_back_lists_and_deletes()
    {
        // No Play here: the scene is loaded but no profile exists yet.
        Host.LoadScene("Level1");
        Assert.Empty(SaveUtility.GetProfileNames());
        // slot1 has no file yet; after the 5 s load the menu's Continue button enters play.
        SaveUtility.LoadGame("slot1");
        Host.Run(5);
        Assert.True(Host.Tap("MainMenu(Clone)/Continue"));
        Host.Run(0.5f);
        // Five kinds of state are set before saving: an int, a used trigger, a party member, a
        // script bookmark and a persisted NPC; each is read back after reload.
        GlobalVariableManager.main.SetInt("visits", 3);
        Place(new Vector3(9, 0, 1));
        Party.AddToParty("100000002");
        ScriptChannel.ScriptChannelManager.main.SaveState("Level1", "DoorScript", Get<VelveZo.NightScript.Script>("Level/DoorScript"), "knock");
        CharacterPersistance.main.SetPersistance(Get<NonPlayerCharacter>("Level/Companion"));
        SaveUtility.SaveGame();
        Assert.Equal(new[] { "slot1" }, SaveUtility.GetProfileNames());

        // Unloading returns to SplashScreen and resets the globals and trigger use, so the values
        // read after LoadGame can only come from the save file.
        SaveUtility.UnloadGame();
        Host.Frame();
        Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(0, GlobalVariableManager.main.GetInt("visits"));
        Assert.False(TriggerDatabase.main.GetEntry("100000005").used);

        SaveUtility.LoadGame("slot1");
        Host.Run(5);
        Assert.Equal(3, GlobalVariableManager.main.GetInt("visits"));
        Assert.True(TriggerDatabase.main.GetEntry("100000005").used);
        Assert.Equal("slot1", SaveUtility.currentProfile);
        Assert.Equal(new[] { "100000002" }, Party.GetPartyMembers());
        Assert.Equal("knock", ScriptChannel.ScriptChannelManager.main.RetrieveBookmark("Level1", "DoorScript").entryPoint);
        Assert.Contains("100000002", CharacterPersistance.main.SaveStateToJSON());
        // After slot1 is deleted, no profile is listed after StartOver, even though SaveGameAs
        // named slot2 in between.
        SaveUtility.DeleteProfile("slot1");
        Assert.Empty(SaveUtility.GetProfileNames());
        SaveUtility.SaveGameAs("slot2");
        StaticScriptCommands.StartOver();
        Host.Frame();
        Assert.Empty(SaveUtility.GetProfileNames());
        Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void W7_Zone_transition_swaps_the_scenes_and_calls_back()
    {
        // ZoneLoader is built with new, not added as a component; the Staging zone loads first,
        // then Level1, through the same transition asset.
        var loader = new VelveZo.ZoneManagement.ZoneLoader();
        var seq = Resources.Load<VelveZo.ZoneManagement.ZoneTransitionSequence>("Zones/Transition");
        bool done = false;
        loader.TransitionToZone(Resources.Load<VelveZo.ZoneManagement.Zone>("Zones/Staging"), seq, ok => done = ok);
        Host.Run(0.5f);
        // The callback receives true once the swap completes within half a second.
        Assert.True(done);
        done = false;
        loader.TransitionToZone(Resources.Load<VelveZo.ZoneManagement.Zone>("Zones/Level1"), seq, ok => done = ok);
        Host.Run(0.5f);
        Assert.True(done);
        Assert.Equal("Level1", loader.currentZone);
        Assert.True(SceneManager.GetSceneByName("Level1").isLoaded);
        // After the move to Level1, the earlier LoadingScene is no longer loaded.
        Assert.False(SceneManager.GetSceneByName("LoadingScene").isLoaded);

        // Every scene of a zone stays loaded; a scene the build lacks is logged and skipped.
        var two = ScriptableObject.CreateInstance<VelveZo.ZoneManagement.Zone>();
        two.sceneList.AddRange(new[] { "LoadingScene", "LoadingScene-Glitch" });
        loader.TransitionToZone(two, seq, ok => done = ok);
        Host.Run(0.5f);
        Assert.True(SceneManager.GetSceneByName("LoadingScene").isLoaded && SceneManager.GetSceneByName("LoadingScene-Glitch").isLoaded);
        var unknown = ScriptableObject.CreateInstance<VelveZo.ZoneManagement.Zone>();
        unknown.sceneList.Add("Nowhere");
        done = false;
        // A zone listing only an unknown scene still reports success, and the previous zone's two
        // scenes are unloaded.
        loader.TransitionToZone(unknown, seq, ok => done = ok);
        Host.Run(0.5f);
        Assert.True(done);
        Assert.False(SceneManager.GetSceneByName("LoadingScene").isLoaded || SceneManager.GetSceneByName("LoadingScene-Glitch").isLoaded);
        Assert.Contains(Host.Log, l => l.type == LogType.Error && l.message.Contains("Nowhere"));
    }

    [Fact]
    public void W8_GameManager_loads_the_first_scene_and_begins_one_session()
    {
        // GameManager, added at runtime, loads its firstScene, looked up by the zone's name, next
        // to LoadingScene, which stays active.
        Host.LoadScene("LoadingScene");
        var gm = new GameObject("Game").AddComponent<VelveZo.Core.GameManager>();
        var first = ScriptableObject.CreateInstance<VelveZo.ZoneManagement.Zone>();
        first.name = "Level1";
        gm.firstScene = first;
        Host.Run(0.1f);
        Assert.True(SceneManager.GetSceneByName("Level1").isLoaded);
        Assert.Equal("LoadingScene", SceneManager.GetActiveScene().name);

        // A GameUser wrapping Social.localUser counts as the primary user.
        var user = new VelveZo.Core.GameUser(Social.localUser);
        Assert.True(user.isPrimary);
        // Of these two calls, exactly one error starting "Cannot start session" may appear in the
        // log.
        gm.BeginSession(user, new SaveProfile("p"));
        gm.BeginSession(user, null);
        Assert.Single(Host.Log, l => l.type == LogType.Error && l.message.StartsWith("Cannot start session"));
    }

    [Fact]
    public void W9_EventSender_runs_the_bound_receiver()
    {
        // One frame after Level1 loads, an EventSender in it has run its bound receiver, which
        // logs "Trigger called!".
        Host.LoadScene("Level1");
        Host.Frame();
        Assert.Contains((LogType.Log, "Trigger called!"), Host.Log);
    }

    [Fact]
    public void W10_Parallax_billboard_build_data_and_singletons()
    {
        Play();
        // At the ledge rig the camera is well away from the origin, so the backdrop's half-speed x
        // and y at fixed z 20 are measurable.
        Place(new Vector3(18, 0, 1));
        Host.Run(2);
        var cam = Camera.main.transform.position;
        Assert.Equal(new Vector3(cam.x * 0.5f, cam.y * 0.5f, 20), Pos("Level/Backdrop"));
        Assert.Equal(Vector3.back, Host.Find("Level/Billboard").transform.forward);

        // The build data is compared as exact strings: version name, scheme and one of the custom
        // defines.
        Assert.Equal("1.2.0a20261214_007", BuildManager.main.fullVersionName);
        Assert.Equal("Desktop", BuildManager.main.schemeName);
        Assert.Contains("DEMO", BuildManager.main.customDefines);
        // The Legacy SceneManager knows Level1, LevelLoader.main is the one instance found by
        // type, and TriggerDatabase.main is the asset under SingletonAssets.
        Assert.True(VelveZo.Legacy.SceneManager.main.IsScene("Level1"));
        Assert.Same(LevelLoader.main, UnityEngine.Object.FindObjectOfType<LevelLoader>());
        Assert.Same(TriggerDatabase.main, Resources.Load<TriggerDatabase>("SingletonAssets/TriggerDatabase"));
    }

    [Fact]
    public void D7_Splash_boots_to_the_menu_and_sign_out_restarts()
    {
        // Booting from SplashScreen shows the logo within the first second, and by 9 s has loaded
        // Level1 with its menu, Rig_Main current and the default profile.
        Host.LoadScene("SplashScreen");
        Host.Run(1);
        Assert.Contains("Studio logo", Host.ScreenText());
        Host.Run(8);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.Contains("Continue", Host.ScreenText());
        Assert.Same(Get<CameraRig>("Level/Rig_Main"), CameraRig.current);
        Assert.Equal("default", SaveUtility.currentProfile);

        // Continue spawns the player and removes the menu.
        Assert.True(Host.Tap("MainMenu(Clone)/Continue"));
        Host.Run(0.5f);
        Assert.NotNull(PlayerCharacter.main);
        Assert.DoesNotContain("Continue", Host.ScreenText());

        // Signing out freezes time at scale 0 and shows a message; tapping Yes after 1.1 s, then
        // one frame, returns to SplashScreen with time restored and no game loaded.
        SplashScreens.UserSignOut();
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("User Signed Out", Host.ScreenText());
        Host.Run(1.1f);
        Assert.True(Host.Tap("OKMessage(Clone)/Yes"));
        Host.Frame();
        Assert.Equal("SplashScreen", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(SaveUtility.isGameLoaded);
        // A splash with no object only takes its time; the game starts after it.
        Host.FindAll<SplashScreens>().Single().screens.Add(new SplashScreens.SplashScreenImage { duration = 0.5f });
        // 10 s covers the splash screens plus the added 0.5 s one; afterwards the menu is back and
        // no exception was thrown.
        Host.Run(10);
        Assert.Contains("Continue", Host.ScreenText());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void Load_rules_chapter_jump_seamless_hold_and_level_reset()
    {
        Play();
        // The camera lock set here must be cleared by the chapter jump.
        CameraRig.LockCamera(true);
        // Escape opens the pause menu; Resume closes it and brings the time scale back to 1.
        Host.Key(KeyCode.Escape);
        Assert.True(Host.Tap("PauseMenu(Clone)/Resume"));
        Host.Run(1);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Host.Find("PauseMenu(Clone)"));
        // Pausing again stops time, and Chapter/Go is tapped while the menu holds time at 0.
        Host.Key(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Host.Tap("PauseMenu(Clone)/Chapter/Go"));
        // After the jump, progress and scene state are set, the party holds one member, time runs,
        // the lock is gone and the player stands at the Ledge spawn.
        Host.Run(8);
        Assert.Equal("night", GlobalVariableManager.main.GetString("global_progress"));
        Assert.Equal(2, GlobalVariableManager.main.GetInt("global_scenestate"));
        Assert.Equal(new[] { "100000002" }, Party.GetPartyMembers());
        Assert.Equal(1f, Time.timeScale);
        Assert.False(CameraRig.isLocked);
        Assert.True(Vector3.Distance(new Vector3(18, 0, 1), PlayerCharacter.main.transform.position) < 0.01f);

        // The seamless sequence keeps Level1 active while loading and plays VCRGlitchEnd on layer
        // 1 of the camera's Animator.
        LevelLoader.main.StartCoroutine(StaticScriptCommands.LoadScene("Level1", "default", "SeamlessGlitchLoadSequence"));
        Host.Run(1.5f);
        Assert.True(LevelLoader.main.isLoading);
        Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        Assert.True(Camera.main.GetComponent<Animator>().GetCurrentAnimatorStateInfo(1).IsName("VCRGlitchEnd"));
        Host.Run(3);
        Assert.False(LevelLoader.main.isLoading);
        // Once it finishes, LevelLoader.useBuffer is set and the player is at the default spawn,
        // (1,0,1).
        Assert.True(LevelLoader.useBuffer);
        Assert.True(Vector3.Distance(new Vector3(1, 0, 1), PlayerCharacter.main.transform.position) < 0.01f);
        Assert.Empty(Host.Exceptions);
    }
}
