/*
 * Drives the game's dialog, choice, menu, audio, visual-helper and chat-generation features end to
 * end through Host: each test builds scripts in code, runs them, advances the host by set amounts
 * of time and then checks screen text, audio sources, components and global variables. The
 * constructor registers and loads a small scene with an orthographic camera and the character
 * level before every test, and the explicit Dispose fails the test if the game logged any
 * exception while it ran. NewScript and Cmd build a command graph node by node, chaining each
 * node's Last port to the previous node's Next port; nodes made without a predecessor are wired by
 * hand to branch ports such as Next_1 or Next_Left. The chat tests share Phone, OpenBen, Reply and
 * Until, which write a save, open Ben's conversation, send replies and poll frames until a
 * condition holds or five seconds pass.
 */
using System.Collections.Generic;
using System.Linq;
using Google2u;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelveZo.NightScript;
using Xunit;

/// <summary>
/// xUnit makes a new instance for every test, so the constructor's scene load and the Dispose check
/// run once per test, not once for the class.
/// </summary>
public class DialogTests : World, System.IDisposable
{
    // Every run also ends with no exception thrown by the game.
    void System.IDisposable.Dispose()
    {
        // The exceptions are turned into strings before the inherited Dispose tears the world
        // down, and the assert comes last, so teardown still runs when this check fails.
        var bad = Host.Exceptions.Select(e => e.ToString()).ToList();
        Dispose();
        Assert.Empty(bad);
    }

    /// <summary>
    /// Runs before each test: the scene builder makes a main camera with orthographic size 10 and
    /// lets Characters.BuildLevel fill a "Level" object, which is where the Companion speaker used
    /// in D2 comes from.
    /// </summary>
    public DialogTests()
    {
        Host.RegisterScene("DialogTest", () =>
        {
            var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
            cam.orthographic = true;
            cam.orthographicSize = 10;
            Characters.BuildLevel(new GameObject("Level"));
        });
        Host.LoadScene("DialogTest");
    }

    /// <summary>
    /// A script with only its entry node, ready to have command nodes chained after s.entryNode.
    /// </summary>
    static Script NewScript(string name)
    {
        var s = new GameObject(name).AddComponent<Script>();
        s.CreateEntryNode();
        return s;
    }
    /// <summary>
    /// The args come in name/value pairs: Cmd(s, s.entryNode, "LoadDlgPack", "packageName",
    /// "Intro") sets the parameter "packageName" to "Intro". An odd count makes args[i + 1] go out
    /// of range, and a name that is not a string makes the cast throw.
    /// </summary>
    static GraphNode Cmd(Script s, GraphNode after, string cmd, params object[] args)
    {
        var c = new ScriptCommandNodeContent();
        c.InitWithCommand(cmd, s.serializedObjects);
        // Parameters are set after InitWithCommand, since the command and its parameter list only
        // exist once the command is initialised.
        for (int i = 0; i < args.Length; i += 2) c.command.GetParameter((string)args[i]).value = args[i + 1];
        var n = new GraphNode(s.graph, c);
        s.graph.AddNode(n);
        // With a null predecessor the node stays unconnected, so the caller can hang it off a
        // branch port instead of a Next port.
        if (after != null) n.GetPort("Last").AddConnection(after.GetPort("Next"));
        return n;
    }
    /// <summary>
    /// The AudioSource is added before the Speaker so it is already on the object when the Speaker
    /// component arrives; both bubble prefabs are loaded for every speaker made here.
    /// </summary>
    static Speaker NewSpeaker(string name, Color color)
    {
        var go = new GameObject(name);
        go.AddComponent<AudioSource>();
        var sp = go.AddComponent<Speaker>();
        sp.characterName = name;
        sp.bubbleColor = color;
        sp.speakerBubblePrefab = Host.Prefab("Prefabs/SpeakerBubble").GetComponent<SpeakerBubble>();
        sp.thoughtBubblePrefab = Host.Prefab("Prefabs/ThoughtBubble").GetComponent<ThoughtBubble>();
        return sp;
    }
    static PlayerCharacter NewPlayer()
    {
        // Spawned at (1, 0, 1); the single frame afterwards lets the new instance start up before
        // the test uses it.
        var p = Object.Instantiate(Host.Prefab("Prefabs/PlayerCharacter"), new Vector3(1, 0, 1), Quaternion.identity).GetComponent<PlayerCharacter>();
        Host.Frame();
        return p;
    }
    /// <summary>
    /// All text currently visible, as Host reports it; tests use it to check what the player would
    /// read.
    /// </summary>
    static List<string> Screen() => Host.ScreenText();

    [Fact]
    public void D1_Dialog_package_loads_lines_in_the_language_and_unloads()
    {
        // Loads the "Intro" package through a script node, with German chosen before the run so
        // lines are loaded in that language.
        var s = NewScript("Loader");
        Cmd(s, s.entryNode, "LoadDlgPack", "packageName", "Intro");
        Dialog.SetLanguage(SystemLanguage.German);
        s.Run();
        Host.Run(0.2f);
        // After 0.2 s the load node has finished and the script is no longer busy, so the package
        // state can be read straight away.
        Assert.False(s.isBusy);
        var dp = Resources.Load<DialogPackage>("DialogPackages/Intro");
        Assert.Equal(LoadingState.Loaded, dp.loadingState);
        var l1 = Dialog.GetLine("Intro", "intro_1");
        Assert.Equal(SystemLanguage.German, l1.loadedLanguage);
        Assert.Equal("Wo sind wir?", l1.text);
        Assert.Equal("intro_1", l1.audioClip.name);
        var l3 = Dialog.GetLine("Intro", "intro_3");
        Assert.Equal(SystemLanguage.English, l3.loadedLanguage);   // no German: falls back to English
        Assert.Null(Dialog.GetLine("Intro", "intro_2").audioClip);
        // Only intro_1 and intro_3 bring clips: intro_2's clip is null, which leaves 2 of the 3
        // lines counted.
        Assert.Equal(2, Dialog.totalLoadedClips);

        var u = NewScript("Unloader");
        Cmd(u, u.entryNode, "UnloadDlgPack", "packageName", "Intro");
        u.Run();
        Host.Run(0.2f);
        // Unloading resets the package state to None and marks the lines as not loaded, bringing
        // the clip count back to 0.
        Assert.Equal(LoadingState.None, dp.loadingState);
        Assert.False(l1.isLoaded);
        Assert.Equal(0, Dialog.totalLoadedClips);
        // An unload while the lines still load ends that load: the package stays unloaded.
        foreach (var unload in new System.Action[] { () => dp.Unload(), () => dp.UnloadAsync() })
        {
            // The same check runs twice, once for the synchronous Unload and once for UnloadAsync,
            // each started right after LoadAsync so the unload lands while the lines are still
            // loading.
            dp.LoadAsync(SystemLanguage.English);
            unload();
            Host.Run(0.2f);
            Assert.Equal((LoadingState.None, 0), (dp.loadingState, dp.loadedLineCount));
        }

        // A missing package does not leave the script stuck: the node ends and only an error is
        // logged.
        var m = NewScript("Missing");
        Cmd(m, m.entryNode, "LoadDlgPack", "packageName", "Nope");
        m.Run();
        Host.Run(0.1f);
        Assert.False(m.isBusy);
        Assert.Contains(Host.Log, e => e.message.Contains("Dialog package 'Nope' was not found!"));
    }

    [Fact]
    public void D2_Lines_play_through_their_speakers_with_subtitle_bubble_and_clip()
    {
        // A fixed seed makes any random draws during the conversation repeat the same way on every
        // run.
        Random.InitState(2);
        var player = NewPlayer().GetComponent<Speaker>();
        var companion = Host.FindAll<Speaker>().Single(sp => sp.characterName == "Companion");     // the level's NPC
        companion.bubbleColor = new Color(0.5f, 0f, 1f);
        // The companion borrows the player's speaker bubble prefab so both speakers spawn the same
        // kind of bubble that the test later searches for.
        companion.speakerBubblePrefab = player.speakerBubblePrefab;
        var s = NewScript("Talk");
        // "async" false loads the package in place, so PlayLines finds its lines ready when it
        // runs.
        var load = Cmd(s, s.entryNode, "LoadDlgPack", "packageName", "Intro", "async", false);
        var lines = Cmd(s, load, "PlayLines", "package", "Intro", "lineKeys", new List<string> { "intro_1", "intro_2" });
        var afterFirst = Cmd(s, null, "SetFlagNoQueue", "key", "door_open");
        // Next_1 fires once the first of the two lines is done, so the door_open flag shows when
        // the script has moved past intro_1 but not yet how far it is into intro_2.
        afterFirst.GetPort("Last").AddConnection(lines.GetPort("Next_1"));
        s.Run();
        Host.Run(0.8f);     // one frame, plus 0.5 s: a thought bubble "was spawned" in the first second
        // Player's line has a clip: it plays at half volume, with no subtitle unless asked.
        var src = player.GetComponent<AudioSource>();
        Assert.True(player.isPlaying && src.isPlaying);
        Assert.Equal("intro_1", src.clip.name);
        Assert.Equal(0.5f, src.volume, 3);
        Assert.Same(player, Speaker.latestSpeaker);
        Assert.Single(Host.FindAll<SpeakerBubble>());
        Assert.DoesNotContain(Screen(), t => t.Contains("Where are we?"));
        // The flag is still false: the first line is still playing, so Next_1 has not fired yet.
        Assert.False(GlobalVariableManager.main.GetFlag("door_open"));
        Host.Run(1.3f);     // the clip (1 s) ends; the second line (no clip) shows its subtitle
        Assert.False(player.isPlaying);
        Assert.True(companion.isPlaying);
        Assert.True(GlobalVariableManager.main.GetFlag("door_open"));
        Assert.Contains("Companion: Somewhere quiet.", Screen());
        // The subtitle's rich text tints the speaker's name with the speaker's bubble colour; the
        // screen text above shows the same line without the tag.
        Assert.Equal("<color=#9F20FF>Companion</color>: Somewhere quiet.", Host.FindAll<Subtitle>().Single().text.text);
        // Only the bubble spawned under the companion's transform is checked, since the player's
        // bubble from the first line may still exist.
        Assert.Equal(new Color(0.5f, 0f, 1f), Host.FindAll<SpeakerBubble>().Last(b => b.pivotPoint.IsChildOf(companion.transform)).bubbleImage.color);
        Host.Run(1f);     // the player's actor has turned its head to the speaker's (IK look-at)
        var look = Host.AnimatorLookAt(player.GetComponent<Animator>());
        // The look-at target must sit within 1 cm of the companion's head bone, while the weight,
        // still blending in, lies between 0.01 and 0.2.
        Assert.InRange(Vector3.Distance(companion.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Head).position, look.position), 0f, 0.01f);
        Assert.InRange(look.weight, 0.01f, 0.2f);
        Host.Run(2f);     // max(1 + 16/15, 1.5) s, then 1 s for the subtitle to go
        Assert.False(s.isBusy);
        Assert.DoesNotContain(Screen(), t => t.Contains("Somewhere quiet."));

        // The one-off line: a multiplier of 0 counts as full volume.
        var one = NewScript("One");
        // A duration of 0 is passed so the clip alone sets how long the line lasts.
        Cmd(one, one.entryNode, "PlayLine", "speaker", player, "packageName", "Intro", "lineID", "intro_3", "duration", 0f);
        one.Run();
        Host.Frame();
        Assert.Equal("intro_3", src.clip.name);
        // A zero multiplier gives exactly 1, not 0 and not the 0.5 used for the player's earlier
        // line.
        Assert.Equal(1f, src.volume);
        Host.Run(1.4f);
        Assert.False(one.isBusy);

        // The one-off untranslated speech under the first canvas scaler.
        Object.Instantiate(Host.Prefab("Prefabs/MainCanvas"));
        var u = NewScript("Untranslated");
        // The doubled backslash hands the node a literal backslash-n, which must show on screen as
        // a real line break.
        Cmd(u, u.entryNode, "UntranslatedDialog", "speaker", companion, "text", "Hi\\nthere", "duration", 1f);
        u.Run();
        Host.Run(0.5f);
        Assert.Contains("Hi\nthere", Screen());
        // 0.5 s plus 1.8 s goes past the 1 s duration, so both the script and the text are gone by
        // now.
        Host.Run(1.8f);
        Assert.False(u.isBusy);
        Assert.DoesNotContain("Hi\nthere", Screen());
    }

    [Fact]
    public void D3_Timed_choice_over_the_player_continues_on_the_picked_port()
    {
        var player = NewPlayer();
        var s = NewScript("Choice");
        // Left and right get labels while top is empty, which leaves the top button hidden; the
        // time limit is 5 s.
        var choice = Cmd(s, s.entryNode, "InitiateChoice", "left", "Run", "right", "Hide", "top", "", "timeLimit", 5f);
        // Left leads to door_open and the Else port leads to global_isdemo, so the flags show
        // which port the choice left by.
        var left = Cmd(s, null, "SetFlagNoQueue", "key", "door_open");
        left.GetPort("Last").AddConnection(choice.GetPort("Next_Left"));
        var other = Cmd(s, null, "SetFlagNoQueue", "key", "global_isdemo");
        other.GetPort("Last").AddConnection(choice.GetPort("Next_Else"));
        s.Run();
        Host.Run(0.1f);
        var sel = Host.FindAll<TalkSelection>().Single();
        Assert.False(sel.topButton.gameObject.activeSelf);
        // JoystickButton2 picks the left option, but 0.1 s in the button is still appearing and
        // the press is ignored.
        Host.Key(KeyCode.JoystickButton2);     // too early: the button is not ready
        Assert.Equal(SelectedChoice.None, sel.selected);
        Host.Run(0.6f);
        Assert.Contains("Run", Screen());
        Assert.Contains("Hide", Screen());
        Assert.True(sel.leftButton.isReady);
        Host.Key(KeyCode.JoystickButton2);
        Host.Run(0.1f);
        Assert.Equal(SelectedChoice.Left, sel.selected);
        Assert.True(GlobalVariableManager.main.GetFlag("door_open"));
        Assert.False(GlobalVariableManager.main.GetFlag("global_isdemo"));
        // About 4.5 s more lets the menu finish and destroy itself, which Unity's overloaded ==
        // reports as null.
        Host.Run(4.5f);
        Assert.True(sel == null);

        // A menu used again: a button hidden at once comes back, a dropped one rises to its own spot.
        var again = Object.Instantiate(Host.Prefab("Prefabs/TalkSelection")).GetComponent<TalkSelection>();
        // Reuses a fresh menu with its top button left empty, picks left, then turns right and top
        // on again with no delay.
        again.InitiateChoice("Run", "Hide", "");
        Host.Run(0.8f);
        again.SelectLeft();
        Host.Run(1.2f);
        again.rightButton.EnableWithText("Wait", 0f);
        again.topButton.EnableWithText("Climb", 0f);
        Host.Run(0.8f);
        // After 0.8 s the right button has moved back to its own local spot at x = 80, and the top
        // button, hidden from the start, becomes ready.
        Assert.InRange(Vector3.Distance(new Vector3(80, 0, 0), again.rightButton.transform.localPosition), 0f, 0.01f);
        Assert.True(again.topButton.isReady);
        Assert.Contains("Climb", Screen());
        Object.Destroy(again.gameObject);

        // Time runs out: Else, the group fading as it goes.
        s.Run();
        Host.Run(4f);
        sel = Host.FindAll<TalkSelection>().Single();
        Assert.InRange(sel.GetComponent<CanvasGroup>().alpha, 0.01f, 0.6f);
        Host.Run(1.2f);
        Assert.Equal(SelectedChoice.Else, sel.selected);
        Assert.True(GlobalVariableManager.main.GetFlag("global_isdemo"));

        // CancelChoice ends a pending choice on Else.
        GlobalVariableManager.main.SetFlag("global_isdemo", false);
        var c = NewScript("Cancel");
        Cmd(c, c.entryNode, "CancelChoice");
        // The choice script is started and given 1 s to show its menu before the cancelling script
        // runs.
        s.Run();
        Host.Run(1f);
        c.Run();
        Host.Run(0.1f);
        Assert.False(s.isBusy);
        Assert.True(GlobalVariableManager.main.GetFlag("global_isdemo"));

        // Right (B) and top (Y) continue on their ports, then on Any.
        var rt = NewScript("RightTop");
        // An empty left label leaves only right and top; each branch writes its name to
        // global_progress, and the Any port bumps "visits" on every pick.
        var pick = Cmd(rt, rt.entryNode, "InitiateChoice", "left", "", "right", "Hide", "top", "Climb", "timeLimit", 0f);
        foreach (var path in new[] { "Right", "Top" })
            Cmd(rt, null, "SetString", "key", "global_progress", "value", path).GetPort("Last").AddConnection(pick.GetPort("Next_" + path));
        Cmd(rt, null, "IncrementInteger", "key", "visits").GetPort("Last").AddConnection(pick.GetPort("Next_Any"));
        // JoystickButton1 picks right and JoystickButton3 picks top; each pick has to end the
        // script within the same frame as the key press.
        foreach (var (key, path) in new[] { (KeyCode.JoystickButton1, "Right"), (KeyCode.JoystickButton3, "Top") })
        {
            rt.Run();
            Host.Run(0.8f);
            Host.Key(key);
            Assert.False(rt.isBusy);
            Assert.Equal(path, GlobalVariableManager.main.GetString("global_progress"));
        }
        // Two picks went through Next_Any, so the counter went up once for each.
        Assert.Equal(2, GlobalVariableManager.main.GetInt("visits"));
    }

    [Fact]
    public void D4_Conversation_flag_follows_its_script_and_thought_bubble_shows_and_hides()
    {
        var player = NewPlayer();
        var s = NewScript("Talk");
        // ConversationMode on the script's object raises the global conversation flag while the
        // script runs and lowers it once the script ends.
        s.gameObject.AddComponent<ConversationMode>();
        Cmd(s, s.entryNode, "Wait", "time", 1f);
        // Before the run the player's current max speed is its running speed; during the
        // conversation it drops to the initial max speed.
        Assert.Equal(player.runMaxSpeed, player.curMaxSpeed);
        s.Run();
        Host.Frame();
        Assert.True(ConversationMode.isConversationHappening);
        Assert.Equal(player.initMaxSpeed, player.curMaxSpeed);
        // The 1 s wait has ended by now, so the conversation flag is down again.
        Host.Run(1.2f);
        Assert.False(ConversationMode.isConversationHappening);

        var sp = NewSpeaker("Companion", Color.white);
        // Placed at x = 3 and turned to face -x, so the bubble takes the speaker's x and is
        // mirrored.
        sp.transform.position = new Vector3(3, 0, 0);
        sp.transform.rotation = Quaternion.LookRotation(Vector3.left);
        var sprite = Resources.Load<Sprite>("Art/White");
        sp.ShowThoughtBubble(sprite);
        Host.Frame();
        var tb = Host.FindAll<ThoughtBubble>().Single();
        Assert.True(ThoughtBubble.wasSpawnedRecently);
        Assert.Same(sprite, tb.characterImage.sprite);
        // The sign of the x scale tells which way the bubble is mirrored; this one, for a speaker
        // facing left, is positive.
        Assert.True(tb.transform.localScale.x > 0);     // mirrored by facing left
        Assert.Equal(3f, tb.transform.position.x, 3);
        // Hiding removes the bubble object itself, not just its image, so none is left to find.
        sp.HideThoughtBubble();
        Host.Frame();
        Assert.Empty(Host.FindAll<ThoughtBubble>());
    }

    [Fact]
    public void D5_Tutorial_prompt_shows_the_control_modes_animation_over_the_player()
    {
        // Level1's welcome script shows the interact tutorial a second after the start; reading the sign ends it.
        Host.LoadScene("Level1");
        Host.Run(4.6f);
        var player = PlayerCharacter.main;
        var ui = Host.FindAll<Animator>().Single(a => a.name.StartsWith("TutorialPrompt"));
        Assert.True(ui.gameObject.activeSelf && ui.GetBool("on"));
        // The prompt animator shows the keyboard version of the interact animation, matching the
        // "Space" text.
        Assert.True(ui.GetCurrentAnimatorStateInfo(0).IsName("Interact_Keyboard"));
        Assert.Contains("Space: interact", Screen());
        // The prompt hangs 2.5 units above the player's position.
        Assert.Equal(player.transform.position.y + 2.5f, ui.transform.position.y, 2);
        // Moving the player next to the sign is what lets the Space press read it and close the
        // tutorial.
        player.agentRef.Place(new Vector3(3.5f, 0, 1), VelveZo.Navigation2D.NavMeshSurfaceType.Any, false);
        Host.Run(0.2f);
        Host.Key(KeyCode.Space);
        Assert.False(ui.GetBool("on"));
        Assert.DoesNotContain("Space: interact", Screen());
    }

    [Fact]
    public void D6_Menu_panel_fades_in_selects_its_default_and_takes_submit()
    {
        // Enable(true) starts a fade from alpha 0; 0.4 s later the group is fully shown and its
        // default button selected.
        var menu = Object.Instantiate(Host.Prefab("Prefabs/Settings"));
        var group = menu.GetComponentInChildren<UIGroup>(true);
        group.Enable(true);
        Assert.Equal(0f, group.GetComponent<CanvasGroup>().alpha);
        Host.Run(0.4f);
        Assert.Equal(1f, group.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(group.defaultButton, EventSystem.current.currentSelectedGameObject);
        var audio = group.defaultButton.GetComponent<ButtonAudio>();
        // Selecting the default when the panel opens makes no select sound, while a later move to
        // it does.
        Assert.False(audio.onSelect.isPlaying);    // the default is selected silently
        Host.Button("Submit", true);
        Host.Frame();
        Host.Button("Submit", false);
        Assert.True(audio.onSubmit.isPlaying);
        // The submit sound ignores listener pause, so it still plays while the game's audio is
        // paused.
        Assert.True(audio.onSubmit.ignoreListenerPause);
        Host.Button("Cancel", true);
        Host.Frame();
        Host.Button("Cancel", false);
        Assert.True(audio.onCancel.isPlaying);
        // The stick moves the selection once per push past the dead zone; a moved-to button sounds.
        Host.Axis("Vertical", 1f);
        Host.Run(0.1f);
        Assert.Equal("Resolution", EventSystem.current.currentSelectedGameObject.name);
        Host.Axis("Vertical", 0f);
        Host.Frame();
        Host.Axis("Vertical", -1f);
        Host.Frame();
        Host.Axis("Vertical", 0f);
        Assert.Equal(group.defaultButton, EventSystem.current.currentSelectedGameObject);
        Assert.True(audio.onSelect.isPlaying);
        group.Enable(false);
        Host.Run(0.1f);
        // Enabling during the fade-out cancels it: the group stays active and returns to alpha 1.
        group.Enable(true);     // opened again while it fades out: it stays open
        Host.Run(0.4f);
        Assert.True(group.gameObject.activeSelf);
        Assert.Equal(1f, group.GetComponent<CanvasGroup>().alpha);
        group.Enable(false);
        Host.Run(0.4f);
        Assert.False(group.gameObject.activeSelf);
        // A button prompt follows its target, sized by the camera.
        var prompt = Object.Instantiate(Host.Prefab("Prefabs/ButtonPrompt")).GetComponent<ButtonPrompt>();
        var target = new GameObject("Sign").transform;
        target.position = new Vector3(4, 2, 0);
        prompt.SetTargetObject(target);
        Host.Frame();
        // The prompt keeps the target's x and y and sits at z = -3.
        Assert.Equal(new Vector3(4, 2, -3), prompt.transform.position);
        // The scale of 0.0125 comes from the camera set up by the constructor.
        Assert.Equal(0.0125f, prompt.transform.localScale.x, 4);
        Object.Destroy(prompt.gameObject);     // a destroyed prompt no longer hears the camera rigs
        Host.Frame();
        // Reads the camera rig's private static event by reflection to list the handlers still
        // attached; a null event counts as no handlers.
        var rigEvent = (System.Delegate)typeof(VelveZo.CameraChain.CameraRig).GetField("onAfterCameraUpdate", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
        Assert.DoesNotContain(prompt, rigEvent?.GetInvocationList().Select(d => d.Target) ?? new object[0]);
        // The main canvas comes from its prefab and holds UI made under it.
        var box = (GameObject)MainCanvas.main.InstantiateUI(Host.Prefab("Prefabs/DialogueBox"));
        // InstantiateUI parents the new box under the main canvas, whose reference size is 1280 by
        // 720.
        Assert.Same(MainCanvas.main.transform, box.transform.parent);
        Assert.Equal(new Vector2(1280, 720), MainCanvas.main.screenSize);
        box.GetComponent<DialogueBox>().Show("Press any key");
        Assert.Contains("Press any key", Screen());
        // A second event system disables the others.
        var other = new GameObject("Other").AddComponent<EventSystem>();
        Object.Instantiate(Host.Prefab("Prefabs/Settings"));
        Assert.False(other.enabled);
    }

    [Fact]
    public void D8_Debug_menu_lists_items_flags_and_profiles()
    {
        // Two saved profiles are created first so their names show in the debug menu.
        SaveUtility.SaveGameAs("alpha");
        SaveUtility.SaveGameAs("beta");
        var menu = Object.Instantiate(Host.Prefab("Prefabs/DebugMenu"));
        Host.Frame();
        DebugMenu.main.AddDebugItem(new DebugItem("Skip day"));
        DebugMenu.main.Build();
        Assert.Contains("Skip day", Screen());
        // A flag's toggle row shows "[ ]" for false and "[x]" for true in front of the flag name.
        Assert.Contains("[ ] global_isdemo", Screen());   // a toggle's label shows its check mark
        Assert.Contains("[ ] door_open", Screen());
        Assert.Contains("alpha", Screen());
        Assert.Contains("beta", Screen());
        var door = menu.GetComponentsInChildren<FlagToggle>().Single(f => f.flag == "door_open");
        Assert.True(Host.Tap(door.gameObject));
        Assert.True(GlobalVariableManager.main.GetFlag("door_open"));
        // Opened again with the flag true, each row shows its own flag, and one tap turns it off.
        Object.Destroy(menu);
        Host.Frame();
        var shown = Object.Instantiate(Host.Prefab("Prefabs/DebugMenu"));
        Host.Frame();
        var row = shown.GetComponentsInChildren<FlagToggle>().Single(f => f.flag == "door_open");
        Assert.Contains("[x] door_open", Screen());
        Assert.True(Host.Tap(row.gameObject));
        Assert.False(GlobalVariableManager.main.GetFlag("door_open"));
    }

    [Fact]
    public void D9_Display_settings_are_chosen_applied_and_remembered()
    {
        // A 1920 by 1080 screen at 96 dpi; the resolution slider starts at 1, the largest size,
        // and at 0 offers 1280 by 720.
        Host.SetScreen(1920, 1080, 96);
        var menu = Object.Instantiate(Host.Prefab("Prefabs/Settings"));
        Host.Frame();
        var slider = menu.GetComponentInChildren<Slider>();
        var rs = menu.GetComponentInChildren<ResolutionSetting>();
        Assert.Equal(1f, slider.value);
        Assert.Contains("1920 x 1080", Screen());
        slider.value = 0;
        Assert.Contains("1280 x 720", Screen());
        // Once a resolution is picked, the Apply text shows until the new size is applied.
        Assert.True(rs.applyText.gameObject.activeSelf);
        Assert.True(Host.Tap(menu.transform.Find("Apply").gameObject));
        Assert.Equal(1280, UnityEngine.Screen.width);
        // Applying both changes the screen and stores the size in PlayerPrefs; the windowed and
        // subtitles toggles each store a 1.
        Assert.Equal(720, PlayerPrefs.GetInt("resolution_height"));
        Assert.True(Host.Tap(menu.transform.Find("Windowed").gameObject));
        Assert.False(UnityEngine.Screen.fullScreen);
        Assert.Equal(1, PlayerPrefs.GetInt("is_windowed"));
        Assert.True(Host.Tap(menu.transform.Find("Subtitles").gameObject));
        Assert.Equal(1, PlayerPrefs.GetInt("subtitles_on"));
        // After the restart the 1280 width and the windowed and subtitle toggles all come back
        // from PlayerPrefs.
        Restart();   // the next start has the screen's mode and resolution back
        Assert.Equal(1280, UnityEngine.Screen.width);
        var again = Object.Instantiate(Host.Prefab("Prefabs/Settings"));
        Host.Frame();
        Assert.True(again.transform.Find("Subtitles").GetComponent<Toggle>().isOn);
        Assert.True(again.transform.Find("Windowed").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void D10_Audio_nodes_play_fade_and_stop_sources()
    {
        var go = new GameObject("Music");
        var src = go.AddComponent<AudioSource>();
        src.clip = Resources.Load<AudioClip>("Audio/Placeholder");
        var clip = Resources.Load<AudioClip>("DialogClips/English/Intro/intro_1");
        var quiet = Resources.Load<UnityEngine.Audio.AudioMixerSnapshot>("Audio/Mixer/Conversation");
        var group = Resources.Load<UnityEngine.Audio.AudioMixerGroup>("Audio/Mixer/Master");
        var s = NewScript("Audio");
        // Chain: play the clip on src from 0.5 s, play a one-shot sound through the Master group
        // at volume 0.3, fade src to 0 over 0.2 s, then fade the mix to the Conversation snapshot
        // over 0.5 s.
        var a = Cmd(s, s.entryNode, "PlayClipOnSource", "source", src, "clip", clip, "startTime", 0.5f, "loop", false);
        var b = Cmd(s, a, "PlaySoundOnce", "clip", clip, "mixerGroup", group, "volume", 0.3f);
        Cmd(s, Cmd(s, b, "FadeSource", "source", src, "volume", 0f, "time", 0.2f), "FadeLevels", "snapshot", quiet, "fadeTime", 0.5f);
        s.Run();
        Host.Frame();
        Assert.True(src.isPlaying);
        Assert.Same(clip, src.clip);
        // Start time 0.5 s plus one frame puts the playhead between 0.5 and 0.6.
        Assert.InRange(src.time, 0.5f, 0.6f);
        // The one-shot sound lives on its own object named "Sound", routed to the given mixer
        // group, and that object is gone 1.8 s later.
        Assert.True(GameObject.Find("Sound").GetComponent<AudioSource>().isPlaying);
        Assert.Same(group, GameObject.Find("Sound").GetComponent<AudioSource>().outputAudioMixerGroup);
        Host.Run(0.6f);
        Assert.False(src.isPlaying);     // the clip's end stops a non-looping source
        Host.Run(1.2f);
        Assert.Null(GameObject.Find("Sound"));
        Assert.Same(quiet, Resources.Load<UnityEngine.Audio.AudioMixer>("Audio/Mixer").currentSnapshot);     // the mix faded

        // The mouth opens with a loud clip and closes when it stops.
        var speech = AudioClip.Create("Speech", 44100, 1, 44100, false);
        speech.SetData(Enumerable.Repeat(0.5f, 44100).ToArray(), 0);
        var mouth = new GameObject("Mouth");
        var voice = mouth.AddComponent<AudioSource>();
        mouth.AddComponent<Animator>().AddParameter("MouthOpen", AnimatorControllerParameterType.Float);
        mouth.AddComponent<SampleAnalyzer>();
        mouth.AddComponent<TalkingMouth>();
        voice.clip = speech;
        voice.Play();
        Host.Run(0.5f);
        // Mid-clip the mouth opening follows the 0.5 level; after the clip ends it has dropped to
        // between 0.1 and 0.15.
        Assert.InRange(mouth.GetComponent<Animator>().GetFloat("MouthOpen"), 0.45f, 0.55f);
        Host.Run(1f);
        Assert.InRange(mouth.GetComponent<Animator>().GetFloat("MouthOpen"), 0.1f, 0.15f);
        // A stereo clip is read at its playhead: loud for its first half second, then quiet.
        var stereo = AudioClip.Create("Stereo", 44100, 2, 44100, false);
        // 88200 values for two channels: the first 44100, half a second of both channels, are 0.5,
        // the rest 0, so at 0.8 s the playhead is in silence.
        stereo.SetData(Enumerable.Range(0, 88200).Select(i => i < 44100 ? 0.5f : 0f).ToArray(), 0);
        voice.clip = stereo;
        voice.Play();
        Host.Run(0.8f);
        Assert.InRange(mouth.GetComponent<Animator>().GetFloat("MouthOpen"), 0.1f, 0.2f);

        // Music kept across levels fades out and goes when a menu level loads.
        var music = new GameObject("Music");
        music.AddComponent<AudioSource>().loop = true;
        music.GetComponent<AudioSource>().clip = clip;
        // SimpleMusic gets a 1 s fade, and SetAudioPitch sets the source's pitch to 1.5 within a
        // frame.
        music.AddComponent<SimpleMusic>().fadeTime = 1f;
        music.AddComponent<SetAudioPitch>().pitch = 1.5f;
        music.GetComponent<AudioSource>().Play();
        Host.Frame();
        Assert.Equal(1.5f, music.GetComponent<AudioSource>().pitch);
        // Loading the Phone scene, a menu level, starts the fade: halfway through the volume is
        // near 0.5, and after it ends the object is destroyed.
        Host.LoadScene("Phone");
        Host.Run(0.5f);
        Assert.InRange(music.GetComponent<AudioSource>().volume, 0.3f, 0.7f);
        Host.Run(1.6f);
        Assert.True(music == null);
    }

    sealed class SignIn : UnityEngine.SocialPlatforms.ISocialPlatform
    {
        public bool accepts; public int asked; public string reported;
        public UnityEngine.SocialPlatforms.ILocalUser localUser => null;
        public void Authenticate(UnityEngine.SocialPlatforms.ILocalUser user, System.Action<bool> callback) { asked++; callback(accepts); }
        public void ReportProgress(string id, double progress, System.Action<bool> callback) { reported = id + " " + progress; callback(true); }
    }

    [Fact]
    public void D11_Achievement_is_reported_only_when_the_sign_in_succeeds()
    {
        var s = NewScript("Ach");
        Cmd(s, s.entryNode, "SetAchievement", "key", "ACH_FIRST");
        var refusing = new SignIn();
        // The first run signs in with a refusing platform, so one sign-in is tried and nothing is
        // reported.
        Social.Active = refusing;
        s.Run();
        Host.Frame();
        Assert.Equal((1, null), (refusing.asked, refusing.reported));
        var signedIn = new SignIn { accepts = true };
        Social.Active = signedIn;
        s.Run();
        Host.Frame();
        // With sign-in accepted, the achievement goes out at progress 100, and the outcome is
        // logged.
        Assert.Equal("ACH_FIRST 100", signedIn.reported);
        Assert.Contains(Host.Log, e => e.message == "Achievment 'ACH_FIRST' success? True");
    }

    [Fact]
    public void D12_Visual_helpers_fade_and_follow_the_camera()
    {
        var cam = Camera.main;
        // The light leak keeps its quad 40 units from the main camera, measured after one frame.
        var leak = new GameObject("Leak").AddComponent<LightLeak>();
        leak._leakObject = new GameObject("LeakQuad").AddComponent<MeshRenderer>();
        leak.transform.position = new Vector3(0, 0, 10);
        Host.Frame();
        Assert.Equal(40f, Vector3.Distance(cam.transform.position, leak._leakObject.transform.position), 2);

        var screenGo = new GameObject("Screen");
        var screenR = screenGo.AddComponent<MeshRenderer>();
        screenR.sharedMaterial = new Material(Shader.Find("Characters/Toon"));
        var rtCam = new GameObject("RTCam");
        rtCam.AddComponent<Camera>();
        // RenderToMaterial gives its camera a render texture and sets that texture as the
        // destination renderer's main texture.
        var rtm = rtCam.AddComponent<RenderToMaterial>();
        rtm.destination = screenR;
        Host.Frame();
        Assert.Same(rtCam.GetComponent<Camera>().targetTexture, screenR.material.mainTexture);

        var group = new GameObject("G").AddComponent<CanvasGroup>();
        // Fade is a coroutine on the canvas group, started here through YieldHelper; 0.25 s into a
        // 0.5 s fade the alpha is near the middle.
        YieldHelper.StartCoroutine(group.Fade(0f, 0.5f));
        Host.Run(0.25f);
        Assert.InRange(group.alpha, 0.3f, 0.7f);
        Host.Run(0.4f);
        Assert.Equal(0f, group.alpha);
        // A group destroyed mid-fade while time stands still ends its fade: the next frame comes.
        var paused = new GameObject("G2").AddComponent<CanvasGroup>();
        YieldHelper.StartCoroutine(paused.Fade(0f, 0.5f));
        // With time scale 0 the fade never advances on its own, so only the group's destruction
        // can end it.
        Time.timeScale = 0f;
        Object.Destroy(paused.gameObject);
        Host.Frame();
        // The frame runs on a worker task with a 5 s limit, so an endless loop fails the test
        // instead of hanging the run.
        Assert.True(System.Threading.Tasks.Task.Run(() => Host.Frame()).Wait(5000), "the fade loops without end");
        Time.timeScale = 1f;

        var ps = new GameObject("Smoke").AddComponent<ParticleSystem>();
        var em = ps.emission;
        // Emission 20 faded to 25 percent over 0.5 s ends at 20 × 0.25 = 5.
        em.rateOverTimeMultiplier = 20f;
        var fade = ps.gameObject.AddComponent<FadeParticle>();
        var s = NewScript("Fade");
        Cmd(s, s.entryNode, "FadeParticle", "particle", fade, "targetPercent", 0.25f, "time", 0.5f);
        s.Run();
        Host.Run(0.7f);
        Assert.Equal(5f, ps.emission.rateOverTimeMultiplier, 3);
        Assert.False(s.isBusy);

        var sr = new GameObject("S").AddComponent<SpriteRenderer>();
        sr.Fade(0f, 0.5f);
        Host.Run(0.7f);
        Assert.Equal(0f, sr.GetAlpha(), 3);
        // A time of 0 applies the value at once, so the colour and the material alpha are right
        // without a frame in between.
        sr.Fade(Color.red, 0f);     // a time of 0 sets the colour at once
        screenR.Fade(0.5f, 0f);
        Assert.Equal(Color.red, sr.color);
        Assert.Equal(0.5f, screenR.material.color.a);
    }

    // The phone, signed up, with chat wait times skipped (each message lands a second after the one before).
    void Phone()
    {
        // Writes a save with sign-up done and one message from Ben, timestamped a minute in the
        // past, to savedata.mr in dataPath before the Phone scene loads and reads it.
        var save = FlipperGameState.Empty();
        save.finishedSignUp = true;
        save.GetOrCreateChatLog("Ben").messages.Add(new RecordedChatMessage("Yo", "Ben", false, "Ben", false, System.DateTime.Now.AddMinutes(-1)));
        using (var f = System.IO.File.Create(System.IO.Path.Combine(dataPath, "savedata.mr")))
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(f, save);
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        // Set only after the scene has run for 1.1 s, so chat messages then follow each other
        // without their usual waits.
        FlipperGameManager.main.skipWaitTimes = true;
    }
    /// <summary>
    /// Polls by wall-clock time: one frame every 2 ms until done() is true, failing the test with
    /// "timed out" after 5 s.
    /// </summary>
    static void Until(System.Func<bool> done)
    {
        var end = System.DateTime.Now.AddSeconds(5);
        while (!done()) { Assert.True(System.DateTime.Now < end, "timed out"); Host.Frame(); System.Threading.Thread.Sleep(2); }
    }
    /// <summary>
    /// True when Ben's chat log holds a message with exactly this text.
    /// </summary>
    static bool Logged(string text) => FlipperGameManager.main.GetControllerForCharacter("Ben").log.messages.Any(m => m.message == text);
    /// <summary>
    /// option names a reply button such as "Option1"; Send is tapped right after picking it.
    /// </summary>
    static void Reply(string option)
    {
        Assert.True(Host.Tap("Canvas/Messaging/Input/Replies/" + option));
        Assert.True(Host.Tap("Canvas/Messaging/Input/Replies/Send"));
    }
    /// <summary>
    /// Opens the message list, then Ben's contact, giving each screen 0.3 s to open.
    /// </summary>
    static void OpenBen()
    {
        Assert.True(Host.Tap("Canvas/MainMenu/Messages"));
        Host.Run(0.3f);
        Assert.True(Host.Tap(FlipperGameManager.main.contactsView.GetContactButton("Ben").gameObject));
        Host.Run(0.3f);
    }

    [Fact]
    public void S8_Sheet_builds_a_dialog_graph_that_runs()
    {
        Phone();
        var go = new GameObject("Chat");
        // The graph is generated from the BenChat sheet into this script; the parts are counted
        // first, then the script is run against the phone UI.
        var script = go.AddComponent<Script>();
        script.CreateEntryNode();
        var sheet = go.AddComponent<Google2uCsvSheet>();
        sheet.csv = Resources.Load<TextAsset>("Sheets/BenChat");
        DialogGen.CharacterName = "Ben";
        go.AddComponent<DialogGen>().CreateScript();
        var cmds = script.graph.Cast<GraphNode>().Select(n => n.content).OfType<ScriptCommandNodeContent>().ToList();
        Assert.Equal(4, cmds.Count(c => c.commandName == "QueueNode"));
        Assert.Single(cmds, c => c.commandName == "QueueChoiceAndWait");
        Assert.Single(cmds, c => c.commandName == "SetFlag");
        OpenBen();
        script.Run();
        // The first line reaches the log and the reply options, including "Maybe", are on screen
        // before the first reply is sent.
        Until(() => Logged("Hey, you up?") && Screen().Contains("Maybe"));
        Reply("Option1");
        // Option1 leads to "Great!" and sets Ben-said_yes, while the "Oh." branch never runs.
        Until(() => Logged("Great!") && GlobalVariableManager.main.GetFlag("Ben-said_yes"));
        Assert.False(Logged("Oh."));
        Until(() => !script.isBusy);
    }

    [Fact]
    public void DialogGen_keeps_a_flag_on_its_columns_choice()
    {
        var go = new GameObject("Chat");
        var script = go.AddComponent<Script>();
        script.CreateEntryNode();
        // A one-row choice (Hi, Bye, Hm) followed by a SetFlag row whose only flag sits in the
        // middle column.
        go.AddComponent<Google2uCsvSheet>().csv = new TextAsset("Name,Set_1,Set_2,Set_3\nResponse_1,Hi,,\nJump_1,X,,\nChoice_1,Hi,Bye,Hm\nSetFlag_1,X,said_bye,X\n");
        DialogGen.CharacterName = "Ben";
        go.AddComponent<DialogGen>().CreateScript();
        var flag = script.graph.Cast<GraphNode>().Select(n => n.content).OfType<ScriptCommandNodeContent>().Single(c => c.commandName == "SetFlag");
        // The flag node hangs off the choice's Next_B, the port of the middle column that holds
        // said_bye.
        Assert.Equal("Next_B", flag.nodeRef.GetPort("Last").mainConnection.name);

        // Rows filling every column (the plug-in gives null past the last) and a Response row without a Choice row.
        var full = new GameObject("Full");
        full.AddComponent<Script>().CreateEntryNode();
        // Response_2 and Jump_2 split into three branches, Choice_2 offers three answers,
        // SetFlag_2 and Response_3 add a flag and a line for each.
        full.AddComponent<NarrowSheet>().csv = new TextAsset("Name,Set_1,Set_2,Set_3\nResponse_1,Hi,,\nJump_1,X,,\nResponse_2,A,B,C\nJump_2,X,X,X\n"
            + "Choice_2,Yes,No,Maybe\nSetFlag_2,a,b,c\nResponse_3,Great!,Oh.,Hmm.\nJump_3,X,X,X\n");
        full.AddComponent<DialogGen>().CreateScript();
        var nodes = full.GetComponent<Script>().graph.Cast<GraphNode>().Select(n => n.content).OfType<ScriptCommandNodeContent>().ToList();
        var choice = nodes.Single(c => c.commandName == "QueueChoiceAndWait").nodeRef;
        // The "Hmm." line and the "Ben-c" flag both belong to the third answer; the flag key is
        // the character name, a dash and the cell text.
        var hmm = nodes.Single(c => c.command.GetParameter("message")?.value as string == "Hmm.").nodeRef;
        var flagC = nodes.Single(c => c.command.GetParameter("key")?.value as string == "Ben-c").nodeRef;
        // QueueNode count: 1 from Response_1 plus 3 from Response_2 plus 3 from Response_3 is 7;
        // SetFlag_2 gives 3 flags; and the choice has 3 incoming links, one from each Response_2
        // branch.
        Assert.Equal((7, 3, 3), (nodes.Count(c => c.commandName == "QueueNode"), nodes.Count(c => c.commandName == "SetFlag"), choice.GetPort("Last").connectionCount));
        Assert.Equal((choice, "Next_C", "Next_C"), (hmm.GetPort("Last").mainConnection.selfNode, hmm.GetPort("Last").mainConnection.name, flagC.GetPort("Last").mainConnection.name));
    }

    // A sheet as the plug-in reads it: a column past Set_3 does not exist.
    class NarrowSheet : MonoBehaviour, IGoogle2uDB
    {
        public TextAsset csv;
        Google2uCsvSheet sheet;
        public IGoogle2uRow GetGenRow(string name)
        {
            // One hidden CSV sheet is made on first use and reused; its csv is reassigned on every
            // call so it always reads this component's text.
            if (sheet == null) sheet = new GameObject("Csv").AddComponent<Google2uCsvSheet>();
            sheet.csv = csv;
            var row = sheet.GetGenRow(name);
            return row == null ? null : new Row { row = row };
        }
        class Row : IGoogle2uRow
        {
            public IGoogle2uRow row;
            /// <summary>
            /// The column number is read from the fifth character on: "Set_4" gives 4, which is
            /// above 3 and returns null, while "Set_2" is passed through. A name whose tail is not
            /// a number makes int.Parse throw.
            /// </summary>
            public List<string> GetStringList(string col) => int.Parse(col.Substring(4)) > 3 ? null : row.GetStringList(col);
        }
    }

    [Fact]
    public void S9_Screenplay_builds_chat_graphs()
    {
        Phone();
        var go = new GameObject("Thread");
        // Numbered lines are answers: each answer's following BEN line is its branch, the second
        // block of answers has no lines of its own, and REMEMBER-met_ben sets a flag at the end.
        go.AddComponent<DialogScript>().ParseLines("BEN: Hi there\n1) Hello\nBEN: Hello!\n2) Go away\nBEN: Fine.\n3) ...\nBEN: Hm.\n1) Bye\n2) Later\n3) Never\nREMEMBER-met_ben\n");
        var gen = go.AddComponent<DialogScriptGen>();
        gen.ThreadName = "Ben";
        gen.CreateScript(go);
        var opening = go.GetComponentsInChildren<Script>().Single();
        var cmds = opening.graph.Cast<GraphNode>().Select(n => n.content).OfType<ScriptCommandNodeContent>().ToList();
        // Four BEN lines become four QueueNode commands.
        Assert.Equal(4, cmds.Count(c => c.commandName == "QueueNode"));
        var second = cmds.Where(c => c.commandName == "QueueChoiceAndWait").Last().nodeRef;
        Assert.Equal(3, second.GetPort("Last").connectionCount);     // the three branches join the next choice
        OpenBen();
        opening.Run();
        Until(() => Logged("Hi there") && Screen().Contains("Go away"));
        // Option2 takes the "Go away" branch, so "Fine." is logged and "Hello!" is not.
        Reply("Option2");
        Until(() => Logged("Fine.") && Screen().Contains("Never"));
        Assert.False(Logged("Hello!"));
        // Option3 answers the second choice; the script then sets met_ben and ends.
        Reply("Option3");
        Until(() => GlobalVariableManager.main.GetFlag("met_ben") && !opening.isBusy);

        // After an idle section, a jump-in line moves the choice that follows into the jumped-in script.
        go.GetComponent<DialogScript>().ParseLines("BEN: Hi\nIDLE-\nBEN: Still there?\nJUMP IN-Later\n1) Yes\n2) No\n3) Hm\n");
        gen.CreateScript(go);
        var later = go.transform.Find("Ben_Later").GetComponent<Script>().graph.Cast<GraphNode>().Select(n => n.content);
        Assert.Single(later.OfType<ScriptCommandNodeContent>(), c => c.commandName == "QueueChoiceAndWait");
    }
}
