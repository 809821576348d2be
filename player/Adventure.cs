// The host's part: see Scenes.cs. The adventure's scenes (splash, staging scenes, the level) and the world's prefabs.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using VelveZo.CameraChain;
using VelveZo.NightScript;

public static partial class Adventure
{
    public static void Register()
    {
        Host.RegisterScene("SplashScreen", Splash);
        Host.RegisterScene("LoadingScene", () => Staging("Loading"));
        Host.RegisterScene("LoadingScene-Glitch", () => Staging("Glitch"));
        Host.RegisterScene("Level1", Level1);
        Host.RegisterPrefab("Prefabs/MainMenu", MainMenuPrefab);
        Host.RegisterPrefab("Prefabs/PauseMenu", PauseMenuPrefab);
        Host.RegisterPrefab("Prefabs/Letterbox", () => Flagged<Letterbox>("Letterbox", "Engaged").gameObject);
        Host.RegisterPrefab("Prefabs/SaveCanvas", () => Indicator("SaveCanvas", "Saving..."));
        Host.RegisterPrefab("Prefabs/LoadCanvas", () => Indicator("LoadCanvas", "Loading..."));
        Host.RegisterPrefab("Prefabs/ButtonPrompt", Prompt);
    }

    /// <summary>Sets a serialized field, also a non-public one of a base class, as the scene data would.</summary>
    public static void Set(object o, string field, object value)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(o, value); return; }
        }
        throw new System.MissingFieldException(o.GetType().Name, field);
    }

    static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }
    static GameObject Canvas(string name) { var go = Go(name); go.AddComponent<Canvas>(); return go; }
    static Text Label(GameObject parent, string name, string text) { var t = Go(name, parent).AddComponent<Text>(); t.text = text; return t; }
    static Button Button(GameObject parent, string name, string text, Object target, string method, object argument = null)
    {
        var b = Go(name, parent).AddComponent<Button>();
        Label(b.gameObject, "Text", text);
        if (argument == null) Host.AddPersistentListener(b.onClick, target, method);
        else Host.AddPersistentListener(b.onClick, target, method, argument);
        return b;
    }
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
        var canvas = Canvas("Canvas");
        var splash = Go("Splash").AddComponent<SplashScreens>();
        foreach (var text in new[] { "Studio logo", "Game title placeholder" })
            splash.screens.Add(new SplashScreens.SplashScreenImage { splashObject = Label(canvas, text, text).gameObject, duration = 1f });
    }

    static void Staging(string text)
    {
        var canvas = Canvas("LoadScreen");
        var screen = canvas.AddComponent<FadingLoadScreen>();
        screen.group = canvas.AddComponent<CanvasGroup>();
        screen.label = Label(canvas, "Label", text);
    }

    static void Level1()
    {
        var level = Go("Level");
        Characters.BuildLevel(level);

        var camGo = Go("Main Camera", null, 0, 0, -50);
        camGo.tag = "MainCamera";
        var cam = camGo.AddComponent<Camera>();
        cam.orthographic = true;
        cam.orthographicSize = 10;
        var anim = camGo.AddComponent<Animator>();
        anim.AddState("Idle");
        anim.AddState("Shake", 0, 0.5f, false);
        anim.AddTransition("Shake", "Idle", null, 0, 0f, 1f);
        anim.AddLayer("Glitch");
        anim.AddState("None", 1);
        anim.AddState("VCRGlitchEnd", 1, 1f, false);

        var spawn = Spawn(level, "Spawn_Default", "default", true, 1, 0, 1, "100000001");
        var ledge = Spawn(level, "Spawn_Ledge", "Ledge", false, 18, 0, 1, "100000002");

        var main = Rig(level, "Rig_Main", 10, 0, 0);
        main.useAsMenuBG = true;
        Node(main, new CameraNodeFollowPlayer());
        Node(main, new CameraNodeVelocity { maxSpeed = 40, acceleration = 40, decelerationFactor = 5 });
        Node(main, new CameraNodeBounds { minX = -10, maxX = 30, minY = -10, maxY = 15 });
        Node(main, new CameraNodeLetterboxZoom { amount = 2, speed = 4 });
        var anchor = Go("LedgeAnchor", level, 18, 3, 0);
        var room = Rig(level, "Rig_Ledge", 6, 18, 0);
        room.useAsMenuBGForSpawn = ledge;
        Node(room, new CameraNodeFollowObject { target = anchor.transform });
        Node(room, new CameraNodeParallax { centerPoint = anchor.transform, scaleX = 0.5f, scaleY = 0.5f });
        Node(room, new CameraNodeOffset { offsetY = 1 });
        Node(room, new CameraNodeSetOrtho { orthoSize = 6 });

        var chain = Go("LegacyChain", level, 30, 2).AddComponent<CameraMovementChain>();
        var follow = chain.gameObject.AddComponent<FollowParallax>();
        follow.centerPoint = chain.transform;
        follow.scaleFromCenter = new Vector3(0.5f, 0.5f, 1);

        Trigger<AreaTrigger>(level, "Area_Ledge", "100000003", TriggerFrequency.Always, 18, 0, 6, 4).triggerable = room;
        Trigger<AreaTrigger>(level, "Area_Start", "100000004", TriggerFrequency.Always, 2, 0, 8, 4).triggerable = main;
        var door = Trigger<BoxTrigger>(level, "Box_Door", "100000005", TriggerFrequency.OncePerSave, 9, 0, 1, 1);
        door.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        door.transform.localScale = new Vector3(2, 2, 2);
        door.triggerable = Script(level, "DoorScript", "door_passed");
        var compound = Trigger<CompoundTrigger>(level, "Compound", "100000006", TriggerFrequency.OncePerLoad, 0, 0, 1, 1);
        compound.triggerable = Script(level, "CompoundScript", "compound_entered");
        Trigger<AreaTrigger>(compound.gameObject, "PartA", "100000007", TriggerFrequency.Always, 12, 0, 4, 4);
        Trigger<AreaTrigger>(compound.gameObject, "PartB", "100000008", TriggerFrequency.Always, 15, 0, 4, 4);
        Trigger<StartTrigger>(level, "Start", "100000009", TriggerFrequency.OncePerLoad, 0, 0, 1, 1).triggerable = Script(level, "IntroScript", "intro_seen");
        var welcome = Trigger<DelayedStartTrigger>(level, "DelayedStart", "100000010", TriggerFrequency.IfNotFlagSet, 0, 0, 1, 1);
        welcome.conditionalFlag = "welcomed";
        var tutorial = Script(level, "TutorialScript");
        Cmd(tutorial, Cmd(tutorial, tutorial.entryNode, "Next", "Wait", 1f), "Next", "ActivateTutorial", "interact");
        welcome.triggerable = tutorial;
        var sign = Trigger<Interactable>(level, "Sign", "100000011", TriggerFrequency.OnceUntilDone, 4, 0, 1, 1);
        sign.label = "Read sign";
        sign.buttonPromptPrefab = Host.Prefab("Prefabs/ButtonPrompt").GetComponent<ButtonPrompt>();
        sign.triggerable = SignScript(level);

        var group = Go("DoorOpenGroup", level).AddComponent<ConditionalTriggerGroup>();
        group.condition.flagName = "door_open";
        Go("OpenDoor", group.gameObject);

        var sender = Go("EventBox", level).AddComponent<VelveZo.Triggers.BoxTrigger>();
        var receiver = Go("Receiver", level).AddComponent<VelveZo.Triggers.TestReceiver>();
        var input = ScriptableObject.CreateInstance<VelveZo.Triggers.MessageReceiver>();
        input.name = "In";
        Set(receiver, "In", input);
        var onEnter = new VelveZo.Triggers.MessageEvent();
        onEnter.Connect(input);
        Set(sender, "OnEnter", onEnter);

        Go("Backdrop", level, 0, 0, 20).AddComponent<Parallax>().parallaxMultiplier = new Vector3(0.5f, 0.5f, 0);
        Go("Billboard", level, 4, 2, 1).AddComponent<FaceCamera>();
    }

    static PlayerSpawnPoint Spawn(GameObject level, string name, string spawnName, bool isDefault, float x, float y, float z, string id)
    {
        var p = Go(name, level, x, y, z).AddComponent<PlayerSpawnPoint>();
        p.spawnPointName = spawnName;
        p.isDefault = isDefault;
        p.triggerFrequency = TriggerFrequency.Always;
        Set(p, "_triggerID", id);
        return p;
    }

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
    static void Node(CameraRig rig, CameraNode node) { node.SetObjectReference(rig); rig.nodes.Add(node); }

    /// <summary>A script with its entry node; with a flag, its entry sets that flag.</summary>
    static Script Script(GameObject parent, string name, string flag = null)
    {
        var s = Go(name, parent).AddComponent<Script>();
        s.CreateEntryNode();
        if (flag != null) Cmd(s, s.entryNode, "Next", "SetFlagNoQueue", flag, true);
        return s;
    }

    /// <summary>A command node with its parameter values in order, run from that port of another node.</summary>
    static GraphNode Cmd(Script s, GraphNode after, string port, string command, params object[] values)
    {
        var c = new ScriptCommandNodeContent();
        c.InitWithCommand(command, s.serializedObjects);
        var ps = Enumerable.Range(0, c.command.parameterCount).Select(c.command.GetParameter).Where(p => !(p is MetaDataParameter)).ToList();
        for (int i = 0; i < values.Length; i++) ps[i].value = values[i];
        var n = new GraphNode(s.graph, c);
        s.graph.AddNode(n);
        after.GetPort(port).AddConnection(n.GetPort("Last"));
        return n;
    }

    /// <summary>The sign's conversation: it ends the interact tutorial, quiets the mix, plays the Intro package's sign
    /// lines and asks; Left answers with a line, Right or no answer sets a flag, and the mix comes back.</summary>
    static Script SignScript(GameObject parent)
    {
        var s = Script(parent, "SignScript", "sign_read");
        s.gameObject.AddComponent<ConversationMode>();
        var end = Cmd(s, s.entryNode, "Next", "EndTutorial");
        var quiet = Cmd(s, end, "Next", "FadeLevels", Resources.Load<AudioMixerSnapshot>("Audio/Mixer/Conversation"), 0.5f);
        var load = Cmd(s, quiet, "Next", "LoadDlgPack", "Intro");
        var lines = Cmd(s, load, "Next", "PlayLines", "Intro", new List<string> { "sign_1", "sign_2" });
        var choice = Cmd(s, lines, "Next", "InitiateChoice", "Climb", "Stay", "", 10f);
        Cmd(s, choice, "Next_Left", "PlayLines", "Intro", new List<string> { "sign_3" });
        var stay = Cmd(s, choice, "Next_Right", "SetFlagNoQueue", "stayed_below", true);
        choice.GetPort("Next_Else").AddConnection(stay.GetPort("Last"));
        Cmd(s, choice, "Next_Any", "FadeLevels", Resources.Load<AudioMixerSnapshot>("Audio/Mixer/Default"), 0.5f);
        return s;
    }

    // ---- prefabs ----
    static GameObject MainMenuPrefab()
    {
        var go = Canvas("MainMenu");
        var menu = go.AddComponent<MainMenu>();
        Label(go, "Title", "Game title placeholder");
        Button(go, "Continue", "Continue", menu, "Continue");
        var list = Go("Profiles", go).AddComponent<PopulateProfileUI>();
        var first = Go("Profile", list.gameObject).AddComponent<LoadProfileButton>();
        first.gameObject.AddComponent<Text>();
        Host.AddPersistentListener(first.gameObject.AddComponent<Button>().onClick, first, "Activate");
        list.first = first;
        return go;
    }

    static GameObject PauseMenuPrefab()
    {
        var go = Canvas("PauseMenu");
        var menu = go.AddComponent<PauseMenu>();
        Label(go, "Title", "Paused");
        Button(go, "Resume", "Resume", menu, "OnResume");
        // The settings panel (a menu group) and the debug menu, closed under the menu until their buttons open them.
        var settings = DialogUI.Settings();
        var debug = DialogUI.DebugUI();
        foreach (var panel in new[] { settings, debug }) { panel.transform.SetParent(go.transform, false); panel.SetActive(false); }
        Button(go, "OpenSettings", "Settings", settings.GetComponent<UIGroup>(), "Enable", true);
        Button(go, "OpenDebug", "Debug menu", debug, "SetActive", true);
        var jump = Go("Chapter", go).AddComponent<JumpToSceneButton>();
        jump.sceneName = "Level1";
        jump.spawnPoint = "Ledge";
        jump.timeOfDay = "night";
        jump.sceneState = 2;
        jump.member1 = "100000002";
        Button(jump.gameObject, "Go", "Chapter: the ledge", jump, "Activate");
        return go;
    }

    /// <summary>The save or load indicator: shown while "saving" is set (at least one second), then it removes itself.</summary>
    static GameObject Indicator(string name, string text)
    {
        var go = Canvas(name);
        Label(go, "Text", text);
        var anim = go.AddComponent<Animator>();
        anim.AddParameter("saving", AnimatorControllerParameterType.Bool);
        anim.AddState("Saving", 0, 1f, true, ScriptableObject.CreateInstance<DestroyOnExitState>());
        anim.AddState("Done");
        anim.AddTransition("Saving", "Done", "!saving", 0, 0f, 1f);
        return go;
    }

    static GameObject Prompt()
    {
        var go = Go("ButtonPrompt");
        go.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
        go.AddComponent<CanvasGroup>();
        var anim = go.AddComponent<Animator>();
        anim.AddParameter("ProximityRank", AnimatorControllerParameterType.Int);
        // Its clips show the prompt while the player is close (rank 2) and hide it otherwise.
        anim.AddState("Hidden");
        anim.AddState("Shown");
        anim.SetStateValue("Hidden", "", typeof(CanvasGroup), "alpha", 0f);
        anim.SetStateValue("Shown", "", typeof(CanvasGroup), "alpha", 1f);
        anim.AddTransition("Hidden", "Shown").Greater("ProximityRank", 1);
        anim.AddTransition("Shown", "Hidden").Less("ProximityRank", 2);
        go.AddComponent<ButtonPrompt>();
        Label(go, "Label", "");
        return go;
    }
}
