// The host's part: see Scenes.cs. The adventure's scenes (splash, staging scenes, the level) and the world's prefabs.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using VelveZo.CameraChain;
using VelveZo.NightScript;
using static Blocks;

/// <summary>
/// Builds every scene and prefab of the adventure in code and hands the builders to Host by name.
/// Scene builders return nothing and only create objects, while prefab builders return the root
/// object they made.
/// </summary>
public static class Adventure
{
    public static void Register()
    {
        // Both loading scene names share the Staging builder and differ only in the label text
        // they pass.
        Host.RegisterScene("SplashScreen", Splash);
        Host.RegisterScene("LoadingScene", () => Staging("Loading"));
        Host.RegisterScene("LoadingScene-Glitch", () => Staging("Glitch"));
        Host.RegisterScene("Level1", Level1);
        Host.RegisterPrefab("Prefabs/MainMenu", MainMenuPrefab);
        Host.RegisterPrefab("Prefabs/PauseMenu", PauseMenuPrefab);
        // Flagged returns the Letterbox component, so .gameObject is taken to hand Host the
        // object, which carries a bool "Engaged" Animator parameter.
        Host.RegisterPrefab("Prefabs/Letterbox", () => Flagged<Letterbox>("Letterbox", "Engaged").gameObject);
        Host.RegisterPrefab("Prefabs/SaveCanvas", () => Indicator("SaveCanvas", "Saving..."));
        Host.RegisterPrefab("Prefabs/LoadCanvas", () => Indicator("LoadCanvas", "Loading..."));
        Host.RegisterPrefab("Prefabs/ButtonPrompt", Prompt);
    }

    /// <summary>
    /// Adds component T and declares flag as a bool parameter on the object's Animator. The
    /// Animator is looked up first because adding T can already have put one on the object, and a
    /// second one must not be added.
    /// </summary>
    static T Flagged<T>(string name, string flag) where T : Component
    {
        var go = Go(name);
        var c = go.AddComponent<T>();
        var anim = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
        anim.AddParameter(flag, AnimatorControllerParameterType.Bool);
        return c;
    }

    // ---- scenes ----
    static void Splash()
    {
        // Each splash entry is a label under the root canvas whose name and text are the same
        // string, shown for one second.
        var canvas = Root("Canvas");
        var splash = Go("Splash").AddComponent<SplashScreens>();
        foreach (var text in new[] { "Studio logo", "Game title placeholder" })
            splash.screens.Add(new SplashScreens.SplashScreenImage { splashObject = Label(canvas, text, text).gameObject, duration = 1f });
    }

    /// <summary>
    /// The fading screen gets the CanvasGroup of its own canvas to fade and a label showing the
    /// text passed in ("Loading" or "Glitch").
    /// </summary>
    static void Staging(string text)
    {
        var canvas = Root("LoadScreen");
        var screen = canvas.AddComponent<FadingLoadScreen>();
        screen.group = canvas.AddComponent<CanvasGroup>();
        screen.label = Label(canvas, "Label", text);
    }

    static void Level1()
    {
        var level = Go("Level");
        // Puts the nav mesh, waypoints and companion under the level object before the cameras and
        // triggers that refer to that space.
        Characters.BuildLevel(level);

        // The camera sits 50 units in front of the level at z -50; an orthographic size of 10
        // shows 20 world units from top to bottom.
        var camGo = Go("Main Camera", null, 0, 0, -50);
        camGo.tag = "MainCamera";
        var cam = camGo.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 10;
        var anim = camGo.AddComponent<Animator>();
        // Shake is a 0.5 s clip that does not loop, and it returns to Idle with no condition
        // parameter.
        anim.AddState("Idle");
        anim.AddState("Shake", 0, 0.5f, false);
        anim.AddTransition("Shake", "Idle", null, 0, 0f, 1f);
        // The Glitch layer is layer 1, so the next two states pass 1 as their layer to land on it
        // rather than on the base layer.
        anim.AddLayer("Glitch");
        anim.AddState("None", 1);
        anim.AddState("VCRGlitchEnd", 1, 1f, false);

        // The spawn name "Ledge" and the id "100000002" are the values the pause menu's chapter
        // button uses to jump here.
        var spawn = Spawn(level, "Spawn_Default", "default", true, 1, 0, 1, "100000001");
        var ledge = Spawn(level, "Spawn_Ledge", "Ledge", false, 18, 0, 1, "100000002");

        // The main rig (zoom 10) follows the player, limits its speed, stays inside x -10..30 and
        // y -10..15, and zooms for the letterbox. The nodes are appended in that order.
        var main = Rig(level, "Rig_Main", 10, 0, 0);
        main.useAsMenuBG = true;
        AddNode(main, new CameraNodeFollowPlayer());
        AddNode(main, new CameraNodeVelocity { maxSpeed = 40, acceleration = 40, decelerationFactor = 5 });
        AddNode(main, new CameraNodeBounds { minX = -10, maxX = 30, minY = -10, maxY = 15 });
        AddNode(main, new CameraNodeLetterboxZoom { amount = 2, speed = 4 });
        // The ledge rig (zoom 6) centers on an anchor 3 units up at x 18. It is the menu
        // background when play starts from the ledge spawn.
        var anchor = Go("LedgeAnchor", level, 18, 3, 0);
        var room = Rig(level, "Rig_Ledge", 6, 18, 0);
        room.useAsMenuBGForSpawn = ledge;
        AddNode(room, new CameraNodeFollowObject { target = anchor.transform });
        AddNode(room, new CameraNodeParallax { centerPoint = anchor.transform, scaleX = 0.5f, scaleY = 0.5f });
        AddNode(room, new CameraNodeOffset { offsetY = 1 });
        AddNode(room, new CameraNodeSetOrtho { orthoSize = 6 });

        // FollowParallax is centered on its own object and scaled by half in x and y, with z
        // unchanged.
        var chain = Go("LegacyChain", level, 30, 2).AddComponent<CameraMovementChain>();
        var follow = chain.gameObject.AddComponent<FollowParallax>();
        follow.centerPoint = chain.transform;
        follow.scaleFromCenter = new Vector3(0.5f, 0.5f, 1);

        // Trigger stores w and h as the object's scale. The ledge area hands the camera to the
        // ledge rig, and the start and near-gap areas give it back to the main rig.
        Trigger<AreaTrigger>(level, "Area_Ledge", "100000003", TriggerFrequency.Always, 18, 0, 6, 4).triggerable = room;
        Trigger<AreaTrigger>(level, "Area_Start", "100000004", TriggerFrequency.Always, 2, 0, 8, 4).triggerable = main;
        Trigger<AreaTrigger>(level, "Area_NearGap", "100000012", TriggerFrequency.Always, 9, 0, 6, 4).triggerable = main;
        var door = Trigger<BoxTrigger>(level, "Box_Door", "100000005", TriggerFrequency.OncePerSave, 9, 0, 1, 1);
        // The scale of 2 overrides the 1×1 that Trigger set, so the unit box collider covers
        // 2×2×2. Passing the door sets door_passed once per save.
        door.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        door.transform.localScale = new Vector3(2, 2, 2);
        door.triggerable = FlagScript(level, "DoorScript", "door_passed");
        var compound = Trigger<CompoundTrigger>(level, "Compound", "100000006", TriggerFrequency.OncePerLoad, 0, 0, 1, 1);
        compound.triggerable = FlagScript(level, "CompoundScript", "compound_entered");
        // PartA and PartB are children of the compound and have no triggerable of their own. Only
        // the compound's script runs, once per load.
        Trigger<AreaTrigger>(compound.gameObject, "PartA", "100000007", TriggerFrequency.Always, 12, 0, 4, 4);
        Trigger<AreaTrigger>(compound.gameObject, "PartB", "100000008", TriggerFrequency.Always, 15, 0, 4, 4);
        Trigger<StartTrigger>(level, "Start", "100000009", TriggerFrequency.OncePerLoad, 0, 0, 1, 1).triggerable = FlagScript(level, "IntroScript", "intro_seen");
        // Runs while "welcomed" is unset. The tutorial waits 1 s and then activates "interact",
        // the lower-case id a character's OverheadTutorial gives its Interact entry.
        var welcome = Trigger<DelayedStartTrigger>(level, "DelayedStart", "100000010", TriggerFrequency.IfNotFlagSet, 0, 0, 1, 1);
        welcome.conditionalFlag = "welcomed";
        var tutorial = NewScript(level, "TutorialScript");
        Then(Then(tutorial.entryNode, "Next", "Wait", 1f), "Next", "ActivateTutorial", "interact");
        welcome.triggerable = tutorial;
        var sign = Trigger<Interactable>(level, "Sign", "100000011", TriggerFrequency.OnceUntilDone, 4, 0, 1, 1);
        sign.label = "Read sign";
        // The prompt prefab's root carries the ButtonPrompt component that Prompt adds.
        sign.buttonPromptPrefab = Host.Prefab("Prefabs/ButtonPrompt").GetComponent<ButtonPrompt>();
        sign.triggerable = SignScript(level);

        var group = Go("DoorOpenGroup", level).AddComponent<ConditionalTriggerGroup>();
        // The group's only child, OpenDoor, is tied to the door_open flag.
        group.condition.flagName = "door_open";
        Go("OpenDoor", group.gameObject);

        // These are the VelveZo.Triggers types, not the BoxTrigger used for the door. The sender's
        // OnEnter event is connected to the receiver asset "In", which is written into the
        // receiver's "In" field by reflection.
        var sender = Go("EventBox", level).AddComponent<VelveZo.Triggers.BoxTrigger>();
        var receiver = Go("Receiver", level).AddComponent<VelveZo.Triggers.TestReceiver>();
        var input = ScriptableObject.CreateInstance<VelveZo.Triggers.MessageReceiver>();
        input.name = "In";
        Set(receiver, "In", input);
        var onEnter = new VelveZo.Triggers.MessageEvent();
        onEnter.Connect(input);
        Set(sender, "OnEnter", onEnter);

        // The backdrop is 20 units behind the level and moves at half rate in x and y.
        Go("Backdrop", level, 0, 0, 20).AddComponent<Parallax>().parallaxMultiplier = new Vector3(0.5f, 0.5f, 0);
        Go("Billboard", level, 4, 2, 1).AddComponent<FaceCamera>();
    }

    static PlayerSpawnPoint Spawn(GameObject level, string name, string spawnName, bool isDefault, float x, float y, float z, string id)
    {
        // A spawn point is itself a trigger that always fires. Its private _triggerID is written
        // through Set, which also searches base classes.
        var p = Go(name, level, x, y, z).AddComponent<PlayerSpawnPoint>();
        p.spawnPointName = spawnName;
        p.isDefault = isDefault;
        p.triggerFrequency = TriggerFrequency.Always;
        Set(p, "_triggerID", id);
        return p;
    }

    /// <summary>
    /// The trigger's area comes from scale, (w, h, 1), not from a collider size. The id is a string
    /// written to a non-public field by reflection.
    /// </summary>
    static T Trigger<T>(GameObject parent, string name, string id, TriggerFrequency frequency, float x, float y, float w, float h) where T : Trigger
    {
        var go = Go(name, parent, x, y);
        go.transform.localScale = new Vector3(w, h, 1);
        var t = go.AddComponent<T>();
        t.triggerFrequency = frequency;
        Set(t, "_triggerID", id);
        return t;
    }

    static CameraRig Rig(GameObject parent, string name, float zoom, float x, float y)
    {
        var rig = Go(name, parent, x, y).AddComponent<CameraRig>();
        rig.zoom = zoom;
        return rig;
    }
    /// <summary>
    /// The node gets its back-reference to the rig before it joins the rig's list.
    /// </summary>
    static void AddNode(CameraRig rig, CameraNode node) { node.SetObjectReference(rig); rig.nodes.Add(node); }

    /// <summary>A script whose entry sets a flag.</summary>
    static Script FlagScript(Object parent, string name, string flag) => NewScript(parent, name, 0, "SetFlagNoQueue", flag, true);

    /// <summary>The sign's conversation: it ends the interact tutorial, quiets the mix, plays the Intro package's sign
    /// lines and asks; Left answers with a line, Right or no answer sets a flag, and the mix comes back.</summary>
    static Script SignScript(GameObject parent)
    {
        // FlagScript's entry already leads to the sign_read node. Connecting EndTutorial to the
        // same Next port gives the entry a second outgoing connection.
        var s = FlagScript(parent, "SignScript", "sign_read");
        s.gameObject.AddComponent<ConversationMode>();
        var end = Then(s.entryNode, "Next", "EndTutorial");
        // Fades to the Conversation snapshot over 0.5 s. The last step fades back to Default over
        // the same time.
        var quiet = Then(end, "Next", "FadeLevels", Resources.Load<AudioMixerSnapshot>("Audio/Mixer/Conversation"), 0.5f);
        // Loads the Intro package before PlayLines names it.
        var load = Then(quiet, "Next", "LoadDlgPack", "Intro");
        var lines = Then(load, "Next", "PlayLines", "Intro", new List<string> { "sign_1", "sign_2" });
        var choice = Then(lines, "Next", "InitiateChoice", "Climb", "Stay", "", 10f);
        Then(choice, "Next_Left", "PlayLines", "Intro", new List<string> { "sign_3" });
        var stay = Then(choice, "Next_Right", "SetFlagNoQueue", "stayed_below", true);
        // The Else port connects to the existing stayed_below node instead of a second flag node,
        // so Right and no answer share it.
        choice.GetPort("Next_Else").AddConnection(stay.GetPort("Last"));
        Then(choice, "Next_Any", "FadeLevels", Resources.Load<AudioMixerSnapshot>("Audio/Mixer/Default"), 0.5f);
        return s;
    }

    // ---- prefabs ----
    static GameObject MainMenuPrefab()
    {
        // The profile entry is a template: a LoadProfileButton with a text and a button whose
        // click calls its own Activate, stored as list.first.
        var go = Root("MainMenu");
        var menu = go.AddComponent<MainMenu>();
        Label(go, "Title", "Game title placeholder");
        Btn(go, "Continue", menu, "Continue");
        var list = Go("Profiles", go).AddComponent<PopulateProfileUI>();
        var first = Go("Profile", list.gameObject).AddComponent<LoadProfileButton>();
        first.gameObject.AddComponent<Text>();
        Host.AddPersistentListener(first.gameObject.AddComponent<Button>().onClick, first, "Activate");
        list.first = first;
        return go;
    }

    static GameObject PauseMenuPrefab()
    {
        var go = Root("PauseMenu");
        var menu = go.AddComponent<PauseMenu>();
        Label(go, "Title", "Paused");
        Btn(go, "Resume", menu, "OnResume");
        // The settings panel (a menu group) and the debug menu, closed under the menu until their buttons open them.
        var settings = DialogUI.Settings();
        var debug = DialogUI.DebugUI();
        // SetParent with false keeps each panel's local layout. Both start inactive.
        foreach (var panel in new[] { settings, debug }) { panel.transform.SetParent(go.transform, false); panel.SetActive(false); }
        // The argument true is passed on the click, so settings calls Enable(true) on its UIGroup
        // and debug calls SetActive(true).
        Btn(go, "OpenSettings", settings.GetComponent<UIGroup>(), "Enable", true, "Settings");
        Btn(go, "OpenDebug", debug, "SetActive", true, "Debug menu");
        var jump = Go("Chapter", go).AddComponent<JumpToSceneButton>();
        // Jumps to Level1 at the "Ledge" spawn; member1 equals that spawn's trigger id.
        jump.sceneName = "Level1";
        jump.spawnPoint = "Ledge";
        jump.timeOfDay = "night";
        jump.sceneState = 2;
        jump.member1 = "100000002";
        // A null argument makes Btn add a listener with no argument, calling Activate().
        Btn(jump.gameObject, "Go", jump, "Activate", null, "Chapter: the ledge");
        return go;
    }

    /// <summary>The save or load indicator: shown while "saving" is set (at least one second), then it removes itself.</summary>
    static GameObject Indicator(string name, string text)
    {
        var go = Root(name);
        Label(go, "Text", text);
        var anim = go.AddComponent<Animator>();
        anim.AddParameter("saving", AnimatorControllerParameterType.Bool);
        // The looping 1 s Saving state carries DestroyOnExitState, and it moves to Done only once
        // "saving" is false.
        anim.AddState("Saving", 0, 1f, true, ScriptableObject.CreateInstance<DestroyOnExitState>());
        anim.AddState("Done");
        anim.AddTransition("Saving", "Done", "!saving", 0, 0f, 1f);
        return go;
    }

    static GameObject Prompt()
    {
        var go = Go("ButtonPrompt");
        // The prompt is a world-space canvas whose alpha the Animator drives through the
        // CanvasGroup.
        go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        go.AddComponent<CanvasGroup>();
        var anim = go.AddComponent<Animator>();
        anim.AddParameter("ProximityRank", AnimatorControllerParameterType.Int);
        // Its clips show the prompt while the player is close (rank 2) and hide it otherwise.
        anim.AddState("Hidden");
        anim.AddState("Shown");
        anim.SetStateValue("Hidden", "", typeof(CanvasGroup), "alpha", 0f);
        anim.SetStateValue("Shown", "", typeof(CanvasGroup), "alpha", 1f);
        // On an int, Greater 1 and Less 2 split every rank between the two transitions. Rank 2 or
        // higher shows the prompt and rank 1 or lower hides it, so rank 1 stays hidden.
        anim.AddTransition("Hidden", "Shown").Greater("ProximityRank", 1);
        anim.AddTransition("Shown", "Hidden").Less("ProximityRank", 2);
        go.AddComponent<ButtonPrompt>();
        // The label starts empty.
        Label(go, "Label", "");
        return go;
    }
}
