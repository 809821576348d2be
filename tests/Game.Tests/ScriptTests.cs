// NightScript: scripts built in code from the game's own nodes (entry, command nodes of StaticScriptCommands, value
// nodes, links), run through Script.Run, triggers and commands, with host frames.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelveZo.CameraChain;
using VelveZo.NightScript;
using Xunit;

/// <summary>
/// Builds NightScript graphs in code and runs them through the host's frames to check how scripts
/// walk their nodes, pass values, react to triggers, channels and bookmarks, stop and resume, save
/// and load, and report errors. NewScript makes a script with an entry node; Cmd adds a command
/// node and fills its parameters; Flow and Chain link the Next and Last ports; Value links a value
/// node's Return port to a named input. Results are read from global variables and from the host's
/// log, which Logged searches by message and log type. Global variables and saves persist between
/// the steps of a test, so each step reads values the earlier ones left.
/// </summary>
public class ScriptTests : World
{
    /// <summary>
    /// Global variables shared by scripts, saves and assertions.
    /// </summary>
    static GlobalVariableManager Vars => GlobalVariableManager.main;

    /// <summary>
    /// The entry node is created here, so Run has a start node; a null channel leaves the script
    /// off any channel.
    /// </summary>
    static Script NewScript(string name, ScriptChannel channel = null)
    {
        var s = new GameObject(name).AddComponent<Script>();
        s.channel = channel;
        s.CreateEntryNode();
        return s;
    }

    // A command node; the values fill its parameters in order, the metadata argument left out.
    static GraphNode Cmd(Script s, string command, params object[] values)
    {
        var c = new ScriptCommandNodeContent();
        c.InitWithCommand(command, s.serializedObjects);
        // Only the parameters that take a value are kept, so the values match the command's
        // visible parameters by position; extra parameters keep their defaults.
        var ps = Enumerable.Range(0, c.command.parameterCount).Select(c.command.GetParameter).Where(p => !(p is MetaDataParameter)).ToList();
        for (int i = 0; i < values.Length; i++) ps[i].value = values[i];
        return Add(s, c);
    }

    static GraphNode Add(Script s, GraphNodeContent content)
    {
        // The node is made for this script's graph and added to it, so ports and ids come from the
        // graph.
        var n = new GraphNode(s.graph, content);
        s.graph.AddNode(n);
        return n;
    }

    /// <summary>
    /// Control flow goes from a named out port, Next unless given, into the target's Last port.
    /// </summary>
    static void Flow(GraphNode from, GraphNode to, string port = "Next") => from.GetPort(port).AddConnection(to.GetPort("Last"));
    /// <summary>
    /// Links each node to the next in order; with fewer than two nodes it does nothing.
    /// </summary>
    static void Chain(params GraphNode[] nodes) { for (int i = 1; i < nodes.Length; i++) Flow(nodes[i - 1], nodes[i]); }
    static void Value(GraphNode from, GraphNode to, string input) => from.GetPort("Return").AddConnection(to.GetPort(input));
    /// <summary>
    /// Matches the exact message and log type.
    /// </summary>
    static bool Logged(string message, LogType type = LogType.Log) => Host.Log.Contains((type, message));

    [Fact]
    public void S1_Run_walks_the_graph_and_waits_for_coroutine_commands()
    {
        var s = NewScript("Story");
        int started = 0, completed = 0;
        s.onStarted += () => started++;
        s.onComplete += () => completed++;
        var a = Cmd(s, "DebugLog", "a");
        var off = Cmd(s, "DebugLog", "off");
        ((ScriptCommandNodeContent)off.content).active = false;
        // Node a fans out three ways: Wait then c, b, and the inactive off then d. An inactive
        // node is skipped but its Next still runs, so d logs and off does not.
        Chain(s.entryNode, a, Cmd(s, "Wait", 1f), Cmd(s, "DebugLog", "c"));
        Flow(a, Cmd(s, "DebugLog", "b"));
        Chain(a, off, Cmd(s, "DebugLog", "d"));

        s.Run();
        // b and d run in the same call as a; only c waits behind the one-second Wait.
        Assert.True(Logged("a") && Logged("b") && Logged("d"));
        Assert.False(Logged("c") || Logged("off"));
        // The script stays busy while any branch waits, and started and completed each fire once.
        Assert.True(s.isBusy);
        Host.Run(0.9f);
        Assert.False(Logged("c"));
        Host.Run(0.2f);
        Assert.True(Logged("c"));
        Assert.False(s.isBusy);
        Assert.Equal((1, 1), (started, completed));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S2_Values_flow_from_value_nodes_into_commands()
    {
        // With visits 4: 4 > 2.5 is true, so the branch sets nickname to 3 + 4 = "7".
        Vars.SetInt("visits", 4);
        var s = NewScript("Values");
        var more = Add(s, new ComparisonNodeContent(ComparisonType.Greater));
        Value(Cmd(s, "GetInteger", "visits"), more, "LeftInput");
        Value(Cmd(s, "Float", 2.5f), more, "RightInput");
        var branch = Add(s, new IfNodeContent());
        Value(more, branch, "Input");
        var sum = Add(s, new ArithmeticNodeContent(ArithmeticType.Sum));
        Value(Cmd(s, "Integer", 3), sum, "LeftInput");
        Value(Cmd(s, "GetInteger", "visits"), sum, "RightInput");
        // IntToString gets its value only from the sum node, so it has no literal argument.
        var text = Cmd(s, "IntToString");
        Value(sum, text, "val");
        var setName = Cmd(s, "SetString", "nickname");
        Value(text, setName, "value");
        // Xor of true with door_open, still false here, gives true and sets the flag.
        var xor = Add(s, new BooleanOpNodeContent(BooleanOperationType.Xor));
        Value(Cmd(s, "Flag", true), xor, "LeftInput");
        Value(Cmd(s, "GetFlag", "door_open"), xor, "RightInput");
        var setFlag = Cmd(s, "SetFlagNoQueue", "door_open");
        Value(xor, setFlag, "value");
        // An integer fed into a float variable: 4 becomes 4.0.
        var half = Cmd(s, "SetFloat", "mood");
        Value(Cmd(s, "GetInteger", "visits"), half, "value");
        Chain(s.entryNode, branch);
        Flow(branch, setName, "NextIfTrue");
        Chain(setName, setFlag, half);
        Flow(branch, Cmd(s, "SetString", "nickname", "low"), "NextIfFalse");

        s.Run();
        Assert.Equal("7", Vars.GetString("nickname"));
        Assert.True(Vars.GetFlag("door_open"));
        Assert.Equal(4f, Vars.GetFloat("mood"));
        // With visits 2, 2 > 2.5 is false and the other branch writes "low".
        Vars.SetInt("visits", 2);
        s.Run();
        Assert.Equal("low", Vars.GetString("nickname"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S3_Triggers_run_the_entry_of_their_state()
    {
        var s = NewScript("Gate");
        // With no Entered entry node, the plain entry runs when the player enters.
        Chain(s.entryNode, Cmd(s, "SetInteger", "visits", 1));
        Chain(Add(s, new OnTriggerTypeEntryNodeContent { entryType = (int)TriggerState.Exited }), Cmd(s, "IncrementInteger", "visits", 10));
        var zone = new GameObject("Zone");
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<BoxTrigger>().triggerable = s;
        var player = new GameObject("Player") { tag = "Player" };
        // Without gravity the body stays where the test places it; only the position set by the
        // test moves it.
        player.AddComponent<Rigidbody>().useGravity = false;
        player.AddComponent<BoxCollider>();
        player.transform.position = new Vector3(5, 0, 0);
        // Placed at x = 5, the player starts outside the zone, so the first frame triggers
        // nothing.
        Host.Frame();
        Assert.Equal(0, Vars.GetInt("visits"));

        player.transform.position = Vector3.zero;
        Host.Frame();
        // Moving into the zone runs the plain entry: visits becomes 1.
        Assert.Equal(1, Vars.GetInt("visits"));
        player.transform.position = new Vector3(5, 0, 0);
        Host.Frame();
        // Leaving runs the Exited entry: 1 + 10 = 11.
        Assert.Equal(11, Vars.GetInt("visits"));

        // An Entered entry takes the place of the plain one; Stayed has no entry here and runs nothing.
        Chain(Add(s, new OnTriggerTypeEntryNodeContent()), Cmd(s, "SetInteger", "visits", 50));
        player.transform.position = Vector3.zero;
        Host.Frame();
        Assert.Equal(50, Vars.GetInt("visits"));
        s.Trigger(TriggerState.Stayed);
        Assert.Equal(50, Vars.GetInt("visits"));

        // Switched off with the player inside, the zone reports Exited once; switched on again, a new Entered.
        zone.SetActive(false);
        Host.Frame();
        // Disabling the zone with the player inside runs Exited: 50 + 10 = 60; enabling it again
        // runs Entered and sets 50.
        Assert.Equal(60, Vars.GetInt("visits"));
        zone.SetActive(true);
        Host.Frame();
        Assert.Equal(50, Vars.GetInt("visits"));
    }

    /// <summary>
    /// Running the door sets the channel's bookmark to its "knock" entry, which adds 1 to visits.
    /// </summary>
    static Script DoorScript(ScriptChannel channel)
    {
        var door = NewScript("Door", channel);
        Chain(door.entryNode, Cmd(door, "SetBookmark", "knock"));
        Chain(Add(door, new CustomEntryNodeContent { entryKey = "knock" }), Cmd(door, "IncrementInteger", "visits", 1));
        return door;
    }

    [Fact]
    public void S4_Entries_channels_and_bookmarks()
    {
        // The door, the long script and the boss share this channel.
        var channel = new GameObject("Doors").AddComponent<ScriptChannel>();
        var door = DoorScript(channel);
        var longOne = NewScript("Long", channel);
        Chain(longOne.entryNode, Cmd(longOne, "Wait", 10f));
        var boss = NewScript("Boss", channel);
        var has = Add(boss, new IfNodeContent());
        Value(Cmd(boss, "HasBookmark", channel), has, "Input");
        Chain(boss.entryNode, Cmd(boss, "StopScriptsOnChannel", channel, false), has);
        Flow(has, Cmd(boss, "RunBookmark", channel), "NextIfTrue");
        var caller = NewScript("Caller");
        Chain(caller.entryNode, Cmd(caller, "RunScriptFromEntry", door, "knock"), Cmd(caller, "ClearBookmark", channel));

        // After these two runs the channel's bookmark points at the door's "knock" entry and the
        // long script is still waiting.
        door.Run();
        longOne.Run();
        // Saved before any visit is counted, so the load later brings back visits 0 along with the
        // bookmark.
        SaveUtility.SaveGameAs("slot");
        // The boss hard-stops the scripts on its channel and still goes on: it finds the bookmark
        // and runs it, so the long script ends and visits becomes 1.
        boss.Run();
        Assert.False(longOne.isBusy);
        Assert.Equal(1, Vars.GetInt("visits"));
        // The caller runs the knock entry directly (2) and then clears the channel's bookmark.
        caller.Run();
        Assert.Equal(2, Vars.GetInt("visits"));
        Assert.False(channel.HasBookmark());

        // The bookmark saved with the profile is back after a load.
        Object.Destroy(channel.gameObject);
        Object.Destroy(door.gameObject);
        // Unity destroys objects at the end of a frame, so the frame is needed before the load.
        Host.Frame();
        SaveUtility.LoadGame("slot");
        Assert.Equal(0, Vars.GetInt("visits"));
        // The door is rebuilt with no channel, and a new channel with the same name is created
        // after the load.
        door = DoorScript(null);
        channel = new GameObject("Doors").AddComponent<ScriptChannel>();
        // The new channel reports the bookmark from the loaded profile, and running it adds a
        // visit.
        Assert.True(channel.HasBookmark());
        channel.RunBookmark();
        Assert.Equal(1, Vars.GetInt("visits"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S5_Stop_pause_resume_and_wait()
    {
        var target = NewScript("Target");
        Chain(target.entryNode, Cmd(target, "Wait", 1f), Cmd(target, "IncrementInteger", "visits", 1));
        // A one-off script that runs one control command and then logs the script's name with
        // "done", so the log shows when the command let its branch go on.
        Script Control(string name, string command, params object[] values)
        {
            var c = NewScript(name);
            Chain(c.entryNode, Cmd(c, command, values), Cmd(c, "DebugLog", name + " done"));
            return c;
        }

        // A hard interrupt kills the running command; Resume runs it again from its start.
        target.Run();
        Host.Run(0.5f);
        // After 0.5 of the 1-second wait, a hard interrupt ends it: the target is not busy and
        // visits stays 0.
        Control("Pause", "InterruptScript", target, false).Run();
        Assert.False(target.isBusy);
        Host.Run(1f);
        Assert.Equal(0, Vars.GetInt("visits"));
        Control("Resume", "ResumeScript", target).Run();
        Assert.True(target.isBusy);
        // Resume restarts the Wait, so 0.9 seconds later nothing has happened and at 1.1 visits
        // reaches 1.
        Host.Run(0.9f);
        Assert.Equal(0, Vars.GetInt("visits"));
        Host.Run(0.2f);
        Assert.Equal(1, Vars.GetInt("visits"));

        // A soft stop lets the command end but goes no further; a hard stop ends it at once.
        target.Run();
        // A soft stop marks the target as cancelling; the Wait runs out, the script ends, and the
        // increment after it does not run.
        Control("Soft", "StopScript", target, true).Run();
        Assert.True(target.isCancelling);
        Host.Run(1.1f);
        Assert.False(target.isBusy);
        target.Run();
        Control("Hard", "StopScript", target, false).Run();
        Assert.False(target.isBusy);
        Host.Run(1.1f);
        // Neither stopped run reached its increment, so visits is still 1.
        Assert.Equal(1, Vars.GetInt("visits"));

        // The waits: RunScriptAndWait and WaitForScript hold their branch while the script runs; InterruptAndWait
        // returns at once since a paused script is not busy.
        var runAndWait = Control("RunAndWait", "RunScriptAndWait", target);
        // RunScriptAndWait starts the target, and WaitForScript then waits on that same run.
        runAndWait.Run();
        var waitFor = Control("WaitFor", "WaitForScript", target);
        waitFor.Run();
        var isRunning = NewScript("Check");
        var check = Add(isRunning, new IfNodeContent());
        Value(Cmd(isRunning, "IsScriptRunning", target), check, "Input");
        Chain(isRunning.entryNode, check);
        Flow(check, Cmd(isRunning, "DebugLog", "running"), "NextIfTrue");
        isRunning.Run();
        // The target is running, so the value node gives true and "running" is logged.
        Assert.True(Logged("running"));
        Host.Run(0.5f);
        Assert.False(Logged("RunAndWait done") || Logged("WaitFor done"));
        Host.Run(0.6f);
        Assert.True(Logged("RunAndWait done") && Logged("WaitFor done"));
        // Both waiting branches go on only after the target's one-second run ends and adds its
        // visit.
        Assert.Equal(2, Vars.GetInt("visits"));
        target.Run();
        // Both log lines show the interrupt command let its branch go on within one frame.
        Control("Interrupt", "InterruptAndWait", target).Run();
        Host.Frame();
        Assert.True(Logged("Interrupt done"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S6_Global_variables_through_nodes_and_profiles()
    {
        // Defaults from the global variable setup: mood 0.5, nickname "friend", demo flag off.
        Assert.Equal((0.5f, "friend", false), (Vars.GetFloat("mood"), Vars.GetString("nickname"), Vars.GetFlag("global_isdemo")));
        var s = NewScript("Vars");
        var equal = Add(s, new IfNodeContent());
        Value(Cmd(s, "GetStringEqual", "nickname", "pal"), equal, "Input");
        // Visits 3 then + 2 gives 5; the random integer with argument 1 must be 0; setting
        // nickname to "pal" makes the equality branch write "met".
        Chain(s.entryNode, Cmd(s, "SetInteger", "visits", 3), Cmd(s, "IncrementInteger", "visits", 2), Cmd(s, "SetFloat", "mood", 1.5f),
            Cmd(s, "SetBool", "global_isdemo", true), Cmd(s, "SetString", "nickname", "pal"), Cmd(s, "SetIntegerRandom", "global_scenestate", 1),
            Cmd(s, "SetFlagNoQueue", "met_pal", true), equal);
        Flow(equal, Cmd(s, "SetString", "global_progress", "met"), "NextIfTrue");
        s.Run();
        Assert.Equal((5, 1.5f, true, 0, true, "met"), (Vars.GetInt("visits"), Vars.GetFloat("mood"), Vars.GetFlag("global_isdemo"),
            Vars.GetInt("global_scenestate"), Vars.GetFlag("met_pal"), Vars.GetString("global_progress")));

        SaveUtility.SaveGameAs("slot");
        Vars.SetInt("visits", 9);
        Vars.SetFloat("mood", 2f);
        // Loading undoes the changes made after the save: 9 and 2.0 go back to 5 and 1.5.
        SaveUtility.LoadGame("slot");
        Assert.Equal((5, 1.5f, true), (Vars.GetInt("visits"), Vars.GetFloat("mood"), Vars.GetFlag("met_pal")));
        // Reset brings back the defaults and removes variables without one, so met_pal reads as
        // null.
        Vars.ResetState();
        Assert.Equal((0, 0.5f, "friend", null), (Vars.GetInt("visits"), Vars.GetFloat("mood"), Vars.GetString("nickname"), Vars.GetVariable("met_pal")));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S7_A_graph_and_camera_nodes_save_and_load_back()
    {
        var other = NewScript("Other");
        Chain(other.entryNode, Cmd(other, "IncrementInteger", "visits", 1));
        var s = NewScript("Saved");
        // A script reference parameter; after the copy it still points at this same script,
        // outside the copied object.
        var run = Cmd(s, "RunScript", other);
        var off = Cmd(s, "SetString", "nickname", "skipped");
        ((ScriptCommandNodeContent)off.content).active = false;
        var less = Add(s, new ComparisonNodeContent(ComparisonType.Less));
        // A non-default position, so the comparison shows the copy keeps positions.
        less.position = new Vector2(300, 40);
        Value(Cmd(s, "Float", 1.5f), less, "LeftInput");
        Value(Cmd(s, "GetFloat", "mood"), less, "RightInput");
        var branch = Add(s, new IfNodeContent());
        Value(less, branch, "Input");
        Chain(s.entryNode, off, run, branch);
        Flow(branch, Cmd(s, "SetString", "nickname", "calm"), "NextIfFalse");

        // Instantiating serializes and rebuilds the graph, so the copy shows what a save and load
        // keep.
        var copy = Object.Instantiate(s.gameObject).GetComponent<Script>();
        // The copied graph refers to the copy's script, not the source.
        Assert.Same(copy, copy.graph.referenceObject);
        var before = s.graph.Cast<GraphNode>().OrderBy(n => n.id).ToList();
        var after = copy.graph.Cast<GraphNode>().OrderBy(n => n.id).ToList();
        Assert.Equal(before.Select(n => (n.id, n.position, n.content.GetType(), n.portCount)), after.Select(n => (n.id, n.position, n.content.GetType(), n.portCount)));
        // Each link becomes "node id + port name > node id + port name", so both graphs' wiring
        // can be compared as string lists.
        var links = new System.Func<List<GraphNode>, IEnumerable<string>>(ns => ns.SelectMany(n => Enumerable.Range(0, n.portCount).Select(n.GetPort))
            .SelectMany(p => Enumerable.Range(0, p.connectionCount).Select(i => p.selfNode.id + p.name + ">" + p.GetConnection(i).selfNode.id + p.GetConnection(i).name)));
        Assert.Equal(links(before), links(after));
        var runCopy = (ScriptCommandNodeContent)copy.graph.GetNode(run.id).content;
        Assert.Same(other, runCopy.command.GetParameter("script").value);
        Assert.False(((ScriptCommandNodeContent)copy.graph.GetNode(off.id).content).active);
        Assert.Equal(ComparisonType.Less, ((ComparisonNodeContent)copy.graph.GetNode(less.id).content).comparisonType);
        copy.Run();
        // The copy skips the inactive node, runs the other script (visits 1), and since 1.5 < 0.5
        // is false, sets "calm".
        Assert.Equal((1, "calm"), (Vars.GetInt("visits"), Vars.GetString("nickname")));

        // Camera nodes soft-serialize their plain fields and their object links through the rig.
        var rigObject = new GameObject("Rig");
        var center = new GameObject("Center").transform;
        center.SetParent(rigObject.transform);
        var rig = rigObject.AddComponent<CameraRig>();
        // scaleY is left at its default and enabled is off, to check that plain fields round-trip.
        var parallax = new CameraNodeParallax { centerPoint = center, scaleX = 2f, enabled = false };
        parallax.SetObjectReference(rig);
        rig.nodes.Add(parallax);
        var rigCopy = Object.Instantiate(rigObject).GetComponent<CameraRig>();
        var loaded = Assert.IsType<CameraNodeParallax>(Assert.Single(rigCopy.nodes));
        Assert.Equal((2f, 1f, false), (loaded.scaleX, loaded.scaleY, loaded.enabled));
        // The center link points at the copy's own child, not the source rig's.
        Assert.Same(rigCopy.transform.Find("Center"), loaded.centerPoint);

        // A graph that fails to load keeps its saved nodes when it is saved again.
        var json = JsonUtility.ToJson(s.graph);
        // Adds an entry that cannot be read after the first '['; the graph keeps the text, so
        // writing it again gives the same JSON.
        json = json.Insert(json.IndexOf('[') + 1, "\"{\",");
        var broken = JsonUtility.FromJson<SerializableGraph>(json);
        Assert.Equal(json, JsonUtility.ToJson(broken));
    }

    [Fact]
    public void S10_General_and_debug_commands()
    {
        var a = new GameObject("A").transform;
        var b = new GameObject("B").transform;
        // b is at (3, 4, 0), so its distance from a at the origin is 5.
        b.position = new Vector3(3, 4, 0);
        b.rotation = Quaternion.Euler(0, 0, 90);
        var trigger = new GameObject("T").AddComponent<BoxTrigger>();
        var s = NewScript("General");
        var target = NewScript("Target");
        var distance = Cmd(s, "FloatToString");
        Value(Cmd(s, "DistanceBetween", a, b), distance, "val");
        var warn = Cmd(s, "DebugWarning");
        Value(distance, warn, "Message");
        var flag = Cmd(s, "BoolToString", true);
        var error = Cmd(s, "DebugError");
        Value(flag, error, "Message");
        var count = Cmd(s, "IntToString", 7);
        var log = Cmd(s, "DebugLog");
        Value(count, log, "Message");
        // After the logs, the time scale is halved, so the one-second Wait takes two seconds
        // before a is moved onto b.
        Chain(s.entryNode, warn, error, log, Cmd(s, "SetTimeScale", 0.5f), Cmd(s, "Wait", 1f), Cmd(s, "SetObjectPosition", a, b, true),
            Cmd(s, "ConnectTrigger", trigger, target), Cmd(s, "EnablePlayerControl", true), Cmd(s, "ControllerVibrate", 0.8f, 0.5f, 1f, 1f, 0f));
        s.Run();
        // Distance 5 as a warning, True as an error, 7 as a plain log.
        Assert.True(Logged("5", LogType.Warning) && Logged("True", LogType.Error) && Logged("7"));
        Assert.Equal(0.5f, Time.timeScale);
        // At half speed, 1.9 seconds has not yet covered the Wait; 2.1 seconds has.
        Host.Run(1.9f);
        Assert.Equal(Vector3.zero, a.position);
        Host.Run(0.2f);
        Assert.Equal(b.position, a.position);
        Assert.Equal(b.rotation, a.rotation);
        Assert.Same(target, trigger.triggerable);
        var device = InControl.InputManager.ActiveDevice;
        // ControllerVibrate with 0.8 drives both motors at 0.8.
        Assert.Equal((0.8f, 0.8f), (device.LastLeftVibration, device.LastRightVibration));

        var pulse = NewScript("Pulse");
        Chain(pulse.entryNode, Cmd(pulse, "ControllerPulse", 1f, 1f, 0f));
        pulse.Run();
        Host.Run(0.2f);
        // Part way through the pulse the left motor is between 0.5 and 0.95; once it ends both are
        // 0.
        Assert.InRange(device.LastLeftVibration, 0.5f, 0.95f);
        Host.Run(1f);
        Assert.Equal((0f, 0f), (device.LastLeftVibration, device.LastRightVibration));
        Chain(Add(s, new CustomEntryNodeContent { entryKey = "stop" }), Cmd(s, "ControllerVibrate", 1f), Cmd(s, "StopVibration"));
        // The "stop" entry starts vibration and then stops it, leaving the right motor at 0.
        s.RunFromEntryPoint("stop");
        Assert.Equal(0f, device.LastRightVibration);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Port names in order, joined with commas.
    /// </summary>
    static string Ports(GraphNode n) => string.Join(",", Enumerable.Range(0, n.portCount).Select(i => n.GetPort(i).name));

    [Fact]
    public void Rules_nodes_take_their_ports_from_the_command()
    {
        var s = NewScript("Ports");
        // A choice command has its flow ports, one input per parameter and one Next per outcome.
        Assert.Equal("Last,thread,choice1,choice2,choice3,delay,Next_A,Next_B,Next_C,Next_Now", Ports(Cmd(s, "QueueChoiceAndWait")));
        // Value commands have only a Return port; flow commands that return a value also have
        // Last, Next and their inputs.
        Assert.Equal("Return", Ports(Cmd(s, "Integer", 2)));
        Assert.Equal("Last,Next,a,b,Return", Ports(Cmd(s, "DistanceBetween")));
        Assert.Equal("Last,Next,channel,soft", Ports(Cmd(s, "StopScriptsOnChannel")));
        // An array parameter stores its value as a list of the element type.
        Assert.Equal(typeof(List<int>), Parameter.CreateDefaultParameter("ids", typeof(int[])).rawValueType);
        // An unknown command name throws instead of making an empty node.
        Assert.Throws<System.ArgumentException>(() => new ScriptCommandNodeContent().InitWithCommand("NoSuchCommand", s.serializedObjects));
    }

    [Fact]
    public void Rules_stops_resumes_and_run_errors()
    {
        // A hard stop or pause ends the running command itself; a resume runs it again from the start.
        var glow = new GameObject("Glow").AddComponent<GlowingObject>();
        glow.intensity = 0f;
        var fade = NewScript("Fade");
        Chain(fade.entryNode, Cmd(fade, "FadeGlowingObject", glow, 1f, 1f));
        fade.Run();
        Host.Run(0.3f);
        // A hard stop freezes the fade where it was; the intensity does not change over the next
        // second.
        fade.Stop(false);
        float stoppedAt = glow.intensity;
        Host.Run(1f);
        Assert.Equal(stoppedAt, glow.intensity);
        fade.Run();
        Host.Run(0.3f);
        fade.Pause(false);
        stoppedAt = glow.intensity;
        Host.Run(1f);
        Assert.Equal(stoppedAt, glow.intensity);
        // Resume restarts the fade, which reaches 1 after its full second.
        fade.Resume();
        Host.Run(1.1f);
        Assert.Equal(1f, glow.intensity);

        // Two nodes of one script started while it runs (as saved states resume) both go on to their Next.
        var s = NewScript("Two");
        var longWait = Cmd(s, "Wait", 2f);
        var shortWait = Cmd(s, "Wait", 1f);
        Chain(longWait, Cmd(s, "IncrementInteger", "visits", 1));
        Chain(shortWait, Cmd(s, "IncrementInteger", "visits", 1));
        // Two nodes started in parallel are both kept in the saved state, as ids each ended by a
        // comma.
        s.RunParallelFromNode(longWait.id);
        s.RunParallelFromNode(shortWait.id);
        Assert.Equal(longWait.id + "," + shortWait.id + ",", s.SaveState());
        // At 1.1 seconds the short wait has added its visit and the long one keeps the script
        // busy; at 2.1 both have added theirs.
        Host.Run(1.1f);
        Assert.True(s.isBusy);
        Host.Run(1f);
        Assert.Equal(2, Vars.GetInt("visits"));
        Assert.False(s.isBusy);

        // Errors are logged and nothing runs.
        var busy = NewScript("Busy");
        Chain(busy.entryNode, Cmd(busy, "Wait", 1f));
        busy.Run();
        // Running a busy script again only logs an error.
        busy.Run();
        // A script with no entry node logs a null-node error.
        new GameObject("Empty").AddComponent<Script>().Run();
        var caller = NewScript("Caller");
        // The caller has no channel, so after the unknown entry error, setting a bookmark logs an
        // error too.
        Chain(caller.entryNode, Cmd(caller, "RunScriptFromEntry", busy, "nowhere"), Cmd(caller, "SetBookmark", "here"));
        caller.Run();
        Assert.True(Logged("Tried to run a script that was already running! Busy", LogType.Error));
        Assert.True(Logged("Tried to run a script with a null node! Empty", LogType.Error));
        Assert.True(Logged("Entry node 'nowhere' was not found!", LogType.Error));
        Assert.True(Logged("Tried setting bookmark to 'here' but the script is not assigned to a channel!", LogType.Error));
        Assert.Empty(Host.Exceptions);

        // A state machine's state may push another while it updates.
        var machine = new StateMachine();
        machine.PushState(new Pusher());
        machine.Update(0.1f);
        Assert.IsNotType<Pusher>(machine.currentTopState);
    }

    sealed class Pusher : State
    {
        /// <summary>
        /// False keeps the pusher from pausing the state under it.
        /// </summary>
        public override bool pausePrevious => false;
        protected override void OnUpdate(float delta) => _stateMachine.PushState(new State());
    }

    [Fact]
    public void Rules_variables_keep_their_types()
    {
        // Setting an int on a string variable leaves the string as it was.
        Vars.SetInt("nickname", 3);
        Assert.Equal("friend", Vars.GetString("nickname"));
        Assert.Equal(0, Vars.GetInt("nickname"));
        Assert.False(Vars.GetFlag("unknown"));
        // The test expects these calls to log three errors.
        Assert.Equal(3, Host.Log.Count(l => l.type == LogType.Error));
    }
}
