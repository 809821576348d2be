// The phone's chat, alerts, gallery and save (jobs P1, P3-P7, P9-P11) through the player's phone scene, script nodes
// and Host frames. The chat runs on DateTime.Now, so the tests skip wait times (each message then lands a second
// after the one before) and step frames for at most a few seconds of wall-clock time.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using VelveZo.NightScript;
using Xunit;
using SSC = StaticScriptCommands;

/// <summary>
/// Each test writes a save or settings file under dataPath, loads the Phone scene through Host, and
/// then drives the game through FlipperGameManager.main, the StaticScriptCommands calls and taps on
/// scene paths, asserting on game state and on what the screen shows.
/// </summary>
public class PhoneChatTests : World, IDisposable
{
    // Every run also ends with no exception thrown and no error logged by the game.
    void IDisposable.Dispose()
    {
        // The list of exceptions and of log entries that are neither plain logs nor warnings is
        // built before the World teardown runs. The assertion comes last, so a logged error fails
        // the test only after teardown has finished.
        var bad = Host.Exceptions.Select(e => e.ToString()).Concat(Host.Log.Where(l => l.type != LogType.Log && l.type != LogType.Warning).Select(l => l.message)).ToList();
        Dispose();
        Assert.Empty(bad);
    }
    static FlipperGameManager Fgm => FlipperGameManager.main;
    /// <summary>
    /// This is the same file that WriteSave and ReadSave use, so a test can seed the save the scene
    /// loads at boot and then read back what the game wrote.
    /// </summary>
    string SavePath => Path.Combine(dataPath, "savedata.mr");

    void WriteSave(FlipperGameState s) { using (var f = File.Create(SavePath)) new BinaryFormatter().Serialize(f, s); }
    /// <summary>
    /// The cast throws if the file holds something other than a FlipperGameState, so a read here
    /// also checks that the game wrote a whole save.
    /// </summary>
    FlipperGameState ReadSave() { using (var f = File.OpenRead(SavePath)) return (FlipperGameState)new BinaryFormatter().Deserialize(f); }

    static FlipperGameState SignedUp(params (string thread, string from, string text, int minutesAgo)[] messages)
    {
        var s = FlipperGameState.Empty();
        s.finishedSignUp = true;
        // For each tuple, an empty sender passes true as the third argument and the thread name as
        // the fourth. A sender that differs from its thread passes true as the fifth. The
        // timestamp is minutesAgo before now, so 60 gives a message from an hour ago.
        foreach (var m in messages)
            s.GetOrCreateChatLog(m.thread).messages.Add(new RecordedChatMessage(m.text, m.from, m.from == "", m.from == "" ? m.thread : m.from, m.from != "" && m.from != m.thread, DateTime.Now.AddMinutes(-m.minutesAgo)));
        return s;
    }

    /// <summary>Starts the phone app on that save (written as a former run left it), with wait times skipped.</summary>
    void Boot(FlipperGameState save)
    {
        WriteSave(save);
        Host.LoadScene("Phone");
        // This is at least a second of game time, so the scene can read the save before the test
        // goes on. Skipping is switched on only afterwards, so the load itself runs with normal
        // waits.
        Host.Run(1.1f);
        Fgm.skipWaitTimes = true;
    }

    /// <summary>Steps frames until the condition holds, for at most a few seconds of wall-clock time.</summary>
    static void Until(Func<bool> done, double seconds = 5)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        // The deadline is checked on wall-clock time, not on game time. The short sleep between
        // frames lets DateTime.Now, which the chat runs on, move forward from one frame to the
        // next.
        while (!done()) { Assert.True(DateTime.Now < end, "timed out"); Host.Frame(); Thread.Sleep(2); }
    }

    /// <summary>
    /// Every thread, including a group thread, is reached through GetControllerForCharacter by its
    /// thread name.
    /// </summary>
    static CharacterChatLog Log(string thread) => Fgm.GetControllerForCharacter(thread).log;
    static bool Logged(string thread, string text) => Log(thread).messages.Any(m => m.message == text);
    static bool Shows(string text) => Host.ScreenText().Contains(text);
    static void Tap(string path) => Assert.True(Host.Tap(path), path);
    static void OpenThread(string thread)
    {
        Tap("Canvas/MainMenu/Messages");
        Host.Run(0.3f);
        // The contact button is looked up by thread name. Host.Tap returns false when nothing was
        // tapped, and the assertion turns that into a failure.
        Assert.True(Host.Tap(Fgm.contactsView.GetContactButton(thread).gameObject));
        Host.Run(0.3f);
    }
    /// <summary>
    /// Only active children are read, in sibling order, so the assertions check the order the list
    /// shows and skip hidden rows.
    /// </summary>
    static string[] Rows(Component list) => list.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<ContactObject>().characterName).ToArray();
    static bool Unread(ContactsView list, string thread) => list.GetContactButton(thread).unreadImage.gameObject.activeSelf;

    /// <summary>A scene script with a fixed id (and, from the seed, fixed node ids), as scene data would give it.</summary>
    static Script NewScript(int id)
    {
        // Seeding with the id makes the node ids created after it come out the same each time.
        // This lets P11 build the script again after a restart and still match the nodeID in the
        // save.
        UnityEngine.Random.InitState(id);
        var go = new GameObject("Story");
        // The object stays inactive while the private id is set, so the component only becomes
        // active once its id is in place.
        go.SetActive(false);
        var s = go.AddComponent<Script>();
        // If the field were missing, GetField would return null and SetValue would throw a
        // NullReferenceException.
        typeof(Script).GetField("scriptID", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s, id);
        s.CreateEntryNode();
        go.SetActive(true);
        return s;
    }

    /// <summary>A command node with its parameters set (name, value, ...), linked from the port.</summary>
    static GraphNode Node(GraphNodePort from, string command, params object[] args)
    {
        // The script is found from the port's own node, so the port must belong to a node of a
        // Script graph.
        var script = (Script)from.selfNode.graphRef.referenceObject;
        var c = new ScriptCommandNodeContent();
        c.InitWithCommand(command, script.serializedObjects);
        // The arguments are read as name and value pairs. For example ("thread", "Ava", "delay",
        // 0f) sets two parameters. An odd count throws IndexOutOfRangeException at the last name.
        for (int i = 0; i < args.Length; i += 2) c.command.GetParameter((string)args[i]).value = args[i + 1];
        var n = new GraphNode(script.graph, c);
        script.graph.AddNode(n);
        // A port may be passed more than once. The queue-rules test links two nodes from the entry
        // port, so the script starts two branches.
        from.AddConnection(n.GetPort("Last"));
        return n;
    }
    static GraphNodePort Start(Script s) => s.entryNode.GetPort("Next");

    [Fact]
    public void P1_Boot_with_a_save_restores_lists_resumes_nodes_and_autosaves()
    {
        // Ben's message is 60 minutes old and Ava's is 5, so Ava's thread holds the most recent
        // message.
        var save = SignedUp(("Ben", "Ben", "Parcel is at the door", 60), ("Ava", "Ava", "See you at eight", 5));
        save.unreadMessageNames.Add("Ava");
        save.additionalContacts.AddRange(new[] { "Ava", "Ben" });
        save.GetOrCreateKnowledge("Ava").nameKnown = true;
        // The script is created before Boot loads the scene, and loading a scene would otherwise
        // destroy it. The saved state below has to find it by id.
        var story = NewScript(20000001);
        UnityEngine.Object.DontDestroyOnLoad(story.gameObject);
        var wait = Node(Start(story), "QueueChoiceAndWait", "thread", "Ava", "choice1", "On my way", "choice2", "Late", "choice3", "Can't", "delay", 0f);
        // The saved state points at the waiting node's id, which the seed in NewScript makes match
        // on every run.
        save.scriptStates.Add(new ScriptState { scriptID = 20000001, nodeID = wait.id, scriptName = "Story" });
        // With lowPowerMode on, the test expects 30 fps. The error-path test, with default
        // settings, expects 60.
        File.WriteAllText(Path.Combine(dataPath, "settings.mr"), "{\"lowPowerMode\":true,\"bigFont\":false,\"music\":false}");

        Boot(save);

        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(FlipperGameManager.settings.music);
        Assert.Same(Fgm.mainMenuScreen, Fgm.currentScreen);
        Assert.True(Fgm.mainMenuManager.messagesBadge.activeSelf);
        // The message list puts the most recent thread first: Ava, at 5 minutes ago, comes before
        // Ben, at 60.
        Assert.Equal(new[] { "Ava", "Ben" }, Rows(Fgm.contactsView));
        Assert.True(Unread(Fgm.contactsView, "Ava"));
        Assert.False(Unread(Fgm.contactsView, "Ben"));
        // The contact page is alphabetical by what the player knows: Ben shows as his number.
        Assert.Equal(new[] { "Ben", "Ava" }, Rows(Fgm.contactPageManager));
        Assert.Equal("Ava Reyes", Fgm.contactPageManager.GetContactButton("Ava").GetDisplayName());
        // The waiting node runs again: its choice is offered once more and the node is saved as waiting.
        Until(() => Fgm.GetControllerForCharacter("Ava").currentChoiceReached);
        Assert.Equal("On my way", Fgm.GetControllerForCharacter("Ava").currentChoice.choice1);
        // Resuming the node leaves one saved state for it, not a second copy.
        Assert.Single(Fgm.gameState.scriptStates);

        // The save is deleted and 30 seconds of game time run, so the read below only passes if
        // the autosave wrote a new file holding the restored log.
        File.Delete(SavePath);
        Host.Run(30f);
        Assert.Equal("See you at eight", ReadSave().GetOrCreateChatLog("Ava").mostRecent.message);
    }

    [Fact]
    public void P3_Queued_messages_land_when_due_with_typing_previews_badges_and_tags()
    {
        Boot(SignedUp());
        Assert.False(GlobalVariableManager.main.GetFlag("door_open"));

        // The test expects the [USERNAME] tag to be replaced by the player's name before the
        // message is logged.
        SSC.QueueNode("Ava", "Ava", "Hi [USERNAME]", 0f);
        SSC.SetFlag("door_open", "", true, 0f);
        SSC.QueueNodeAtTime("Ben", "Ben", "Parcel at noon", 12, 0);
        SSC.QueueNodeInDays("Party", "Ben", "Party on Friday", 0, 0, 0);
        SSC.QueueCharacterKnowledge("Party", "Ava", ContactFlagType.Name, true, 0f);
        // The pushed message goes ahead of the queued ones. It is waited for first, and Ava's
        // message is still missing when it lands.
        SSC.PushNode("ECorp", "Your code is 1234", 0f);

        Until(() => Logged("ECorp", "Your code is 1234"));
        Assert.False(Logged("Ava", "Hi Kevin"));
        // Ava types: her dots show while the message's typing time runs.
        Until(() => Log("Ava").typingCharacter == "Ava");
        Until(() => Logged("Ava", "Hi Kevin") && Logged("Ben", "Parcel at noon") && Logged("Party", "Party on Friday"));
        Until(() => Fgm.contactKnowledge.CheckForName("Ava") == "Ava Reyes" && GlobalVariableManager.main.GetFlag("door_open"));

        // Tag messages take effect and are not shown.
        Assert.Single(Log("Ava").messages);
        // Once the message has landed, the typing indicator name is cleared back to empty.
        Assert.Equal("", Log("Ava").typingCharacter);
        // The message in Party comes from Ben, a sender other than the thread, so it is recorded
        // as a group message.
        Assert.True(Log("Party").mostRecent.isGroup);
        var list = Fgm.contactsView;
        Assert.Equal("Party on Friday", list.GetContactButton("Party").transform.Find("Preview").GetComponent<Text>().text);
        // Threads sort newest first. The pushed message landed before all the others, so its
        // thread comes last.
        Assert.Equal("Party", Rows(list)[0]);
        Assert.Equal("ECorp", Rows(list).Last());
        Assert.All(new[] { "Ava", "Ben", "Party", "ECorp" }, t => Assert.True(Unread(list, t)));
        Assert.True(Fgm.mainMenuManager.messagesBadge.activeSelf);
        // Senders go on the contact page, except those excluded from it.
        Assert.Equal(new[] { "Ava", "Ben" }, Fgm.gameState.additionalContacts.OrderBy(c => c));
        Assert.Null(Fgm.contactPageManager.GetContactButton("ECorp"));

        // A send time in the small hours, of whichever night, waits for hour:minute that morning.
        Fgm.skipWaitTimes = false;
        // The last argument is read as hours from now. At 14:20, 50 − 14 = 36 hours later is 02:20
        // two days on, in the small hours. The message then waits for 09:30 that morning, which is
        // Today + 2 days + 9.5 hours.
        SSC.QueueNodeAtTime("Ben", "Ben", "Coffee?", 9, 30, 50 - DateTime.Now.Hour);
        Assert.Equal(DateTime.Today.AddDays(2).AddHours(9.5), Fgm.GetControllerForCharacter("Ben").queue.last.time, TimeSpan.FromMinutes(1));
    }

    [Fact]
    public void P4_Opening_a_thread_shows_bubbles_senders_typing_stamps_and_attachments()
    {
        // Ava sends an image 120 minutes ago, the player answers a minute later, and Ben sends a
        // video and a sound 2 minutes ago.
        Boot(SignedUp(("Party", "Ava", "Look [img=Beach]", 120), ("Party", "", "Nice!", 119), ("Party", "Ben", "[vid=Concert][snd=400000001]", 2)));
        OpenThread("Party");

        Assert.Same(Fgm.messagingScreen, Fgm.currentScreen);
        var bubbles = Host.FindAll<ChatMessageView>().Where(b => b.gameObject.activeInHierarchy).ToArray();
        // Attachment tags are stripped from the bubble text. "Look " keeps its trailing space, and
        // a message made only of tags shows empty text.
        Assert.Equal(new[] { "Look ", "Nice!", "" }, bubbles.Select(b => b.currentMessage));
        // Bubbles from others sit on the left and the player's bubbles sit on the right.
        Assert.Equal(TextAnchor.LowerLeft, bubbles[0].GetComponent<HorizontalLayoutGroup>().childAlignment);
        Assert.Equal(TextAnchor.LowerRight, bubbles[1].GetComponent<HorizontalLayoutGroup>().childAlignment);
        // Group senders show as far as they are known (here by number), with the fallback picture.
        Assert.Equal("555-0142", bubbles[0].transform.Find("Column/Name").GetComponent<Text>().text);
        Assert.Equal("Party", bubbles[0].transform.Find("Profile").GetComponent<Image>().sprite.name);
        Assert.Equal("Beach", bubbles[0].transform.Find("Column/Attachment").GetComponent<Image>().sprite.name);
        Assert.Equal(2, Host.FindAll<Timestamp>().Count(t => t.gameObject.activeInHierarchy));
        // After the thread is shown, each attachment's id is in the matching knowledge list.
        Assert.Equal(new[] { "200000001" }, Fgm.gameState.photoKnowledgeID);
        Assert.Equal(new[] { "300000001" }, Fgm.gameState.videoKnowledgeID);
        Assert.Equal(new[] { "400000001" }, Fgm.gameState.audioKnowledgeID);

        SSC.QueueNode("Party", "Ava", "Typing this out", 0f);
        Until(() => Host.FindAll<TextingIndicatorView>().Any(t => t.gameObject.activeInHierarchy));
        Until(() => Shows("Typing this out"));
        // One more frame after the text appears, and the typing dots are expected to be gone.
        Host.Frame();
        Assert.DoesNotContain(Host.FindAll<TextingIndicatorView>(), t => t.gameObject.activeInHierarchy);
        Assert.Equal("Typing this out", Host.FindAll<ChatMessageView>().Last().currentMessage);
        // A message that lands in the thread the player has open is not marked unread.
        Assert.False(Unread(Fgm.contactsView, "Party"));
    }

    [Fact]
    public void P5_Reply_choice_goes_on_by_the_port_picked_and_clears_the_queue()
    {
        Boot(SignedUp(("Ben", "Ben", "Coming tonight?", 1)));
        // Waits are real here, so the 60-second "Hello?" stays queued while the choice is offered.
        Fgm.skipWaitTimes = false;
        var story = NewScript(20000002);
        var choice = Node(Start(story), "QueueChoiceAndWait", "thread", "Ben", "choice1", "Yes", "choice2", "No", "choice3", "Maybe", "delay", 0f);
        // Next_Now runs as soon as the choice is queued. Next_A follows the first option and
        // Next_B the second, which the rest of the test checks.
        Node(choice.GetPort("Next_Now"), "QueueNode", "thread", "Ben", "character", "Ben", "message", "Hello?", "delay", 60f);
        Node(choice.GetPort("Next_A"), "SetFlagNoQueue", "key", "door_open", "value", true);
        Node(choice.GetPort("Next_B"), "QueueNode", "thread", "Ben", "character", "Ben", "message", "Why not?", "delay", 0f);
        OpenThread("Ben");
        // The script runs after the thread is open, so the choice shows in the open thread.
        story.Run();

        Until(() => Shows("Maybe"));
        Assert.Equal("Hello?", Fgm.GetControllerForCharacter("Ben").queue.last.message);
        // With the queue overlay on, each queued message shows as a line ending in "sender: text",
        // and the pending choice is marked as shown.
        Fgm.showQueueDebug = true;
        Host.Frame();
        var debug = Host.ScreenText();
        Assert.Contains(debug, l => l.EndsWith(" Ben: Hello?"));
        Assert.Contains(debug, l => l.StartsWith("CHOICE ") && l.EndsWith("(shown): Yes / No / Maybe"));
        Fgm.showQueueDebug = false;
        // Tapping an option only stages its text. Send commits it as the player's message.
        Tap("Canvas/Messaging/Input/Replies/Option2");
        Assert.Equal("No", Host.Find("Canvas/Messaging/Input/Replies/Staged").GetComponent<Text>().text);
        Tap("Canvas/Messaging/Input/Replies/Send");

        Assert.True(Log("Ben").mostRecent.isPlayer);
        Assert.Equal("No", Log("Ben").mostRecent.message);
        Assert.False(Shows("Maybe"));
        Until(() => Logged("Ben", "Why not?"));
        // Sending the reply removed the queued "Hello?" before it was due.
        Assert.False(Logged("Ben", "Hello?"));
        Assert.Empty(Fgm.GetControllerForCharacter("Ben").queue.queue);
        Assert.False(GlobalVariableManager.main.GetFlag("door_open"));
        Until(() => !story.isBusy);
        // Once the script is idle, the finished node no longer has a saved state.
        Assert.Empty(Fgm.gameState.scriptStates);
    }

    [Fact]
    public void P6_Photo_request_fires_Incorrect_per_wrong_try_and_goes_on_by_Correct()
    {
        var save = SignedUp(("Ava", "Ava", "Send me the beach pic", 1));
        // Both photos are known, so the picker offers the wrong one as well as the one the request
        // asks for.
        save.photoKnowledgeID.AddRange(new[] { "200000002", "200000001" });
        Boot(save);
        Fgm.skipWaitTimes = false;
        var story = NewScript(20000003);
        var request = Node(Start(story), "QueuePhotoRequestAndWait", "thread", "Ava", "id", "200000001", "delay", 0f);
        // Each wrong try runs this port and queues a reply 30 seconds later.
        Node(request.GetPort("Next_Incorrect"), "QueueNode", "thread", "Ava", "character", "Ava", "message", "Not that one", "delay", 30f);
        Node(request.GetPort("Next_Correct"), "QueueNode", "thread", "Ava", "character", "Ava", "message", "Thanks!", "delay", 0f);
        OpenThread("Ava");
        story.Run();
        Host.Run(0.3f);
        Assert.NotNull(Log("Ava").currentAttachmentRequest);

        Tap("Canvas/Messaging/Input/Photos");
        // Only buttons that send on tap are taken, so a picker button is used and not some other
        // attachment button.
        Assert.True(Host.Tap(Host.FindAll<AttachmentButton>().First(b => b.sendOnTap && b.id == "200000002").gameObject));
        Host.Run(0.1f);
        Assert.True(SSC.IsLastPhoto("200000002"));
        Assert.Single(Fgm.GetControllerForCharacter("Ava").queue.queue, m => m.message == "Not that one");
        // After a wrong try, the request is back in state None and stays open for another try.
        Assert.Equal(AttachmentRequest.AttachmentFulfillmentState.None, Log("Ava").currentAttachmentRequest.state);
        // A sent photo is recorded in the log as its tag.
        Assert.Equal("[img=200000002]", Log("Ava").mostRecent.message);

        Tap("Canvas/Messaging/Input/Photos");
        Assert.True(Host.Tap(Host.FindAll<AttachmentButton>().First(b => b.sendOnTap && b.id == "200000001").gameObject));
        Assert.True(SSC.IsLastVideo("200000001"));
        Until(() => Logged("Ava", "Thanks!"));
        // Sending the right photo clears the reply queued by the wrong try, so it never lands.
        Assert.False(Logged("Ava", "Not that one"));
        Assert.Null(Log("Ava").currentAttachmentRequest);
        // Both sent photos show as bubbles with empty text.
        Assert.Equal(2, Host.FindAll<ChatMessageView>().Count(b => b.gameObject.activeInHierarchy && b.currentMessage == ""));
    }

    [Fact]
    public void P7_Knowledge_reveals_the_contact_in_header_and_info_page()
    {
        Boot(SignedUp(("Ava", "Ava", "It's me", 1)));
        OpenThread("Ava");
        // While the name is unknown, the thread shows the contact's number.
        Assert.True(Shows("555-0142"));
        Tap("Canvas/Messaging/Header/Info");
        Host.Run(0.3f);
        Assert.Same(Fgm.infoScreen, Fgm.currentScreen);
        // Fields the player does not know yet show the placeholder text.
        Assert.Equal(new[] { "Unknown Caller", "555-0142", "???", "???", "???" }, new[] { "Name", "Number", "Address", "Company", "Job" }.Select(f => Host.Find("Canvas/Info/" + f).GetComponent<Text>().text));
        Assert.Equal("Party", Fgm.infoView.image.sprite.name);

        // Setting knowledge directly takes effect at once, in both the info page and the thread
        // header, with no frame in between.
        SSC.SetCharacterKnowledge("Ava", ContactFlagType.Name, true);
        Assert.Equal("Ava Reyes", Fgm.infoView.nameText.text);
        Assert.Equal("Ava Reyes", Host.Find("Canvas/Messaging/Header/Name").GetComponent<Text>().text);

        // The queued change waits its turn in the queue, so the job field still shows the
        // placeholder right after this call.
        SSC.QueueCharacterKnowledge("Ava", "Ava", ContactFlagType.All, true, 0f);
        Assert.Equal("???", Fgm.infoView.job.text);
        Until(() => Fgm.infoView.job.text == "Engineer");
        Assert.Equal("12 Harbor St", Fgm.infoView.address.text);
        Assert.Equal("ECorp", Fgm.infoView.company.text);
        // Once the image is known, the fallback picture gives way to the contact's own.
        Assert.Equal("Ava", Fgm.infoView.image.sprite.name);
        Assert.True(Fgm.gameState.knowledgeList.Single(k => k.charName == "Ava").imageKnown);
        // The thread is not open while its info page shows: a new message there counts as unread.
        SSC.QueueNode("Ava", "Ava", "Still there?", 0f);
        Until(() => Logged("Ava", "Still there?"));
        Assert.True(Unread(Fgm.contactsView, "Ava"));
    }

    [Fact]
    public void P9_Alerts_arrive_in_order_with_banner_badge_and_newest_first_list()
    {
        Boot(SignedUp());
        SSC.PushAlert("News", "Storm warning", 0f);
        // The count goes up as the alert lands, which shows the banner and the badge.
        Until(() => Fgm.gameState.unreadAlerts == 1);
        Assert.True(Fgm.alertBanner.isOpen);
        Assert.True(Shows("NEWS") && Shows("Storm warning"));
        Assert.True(Fgm.mainMenuManager.alertsBadge.activeSelf);

        Tap("Canvas/MainMenu/Alerts");
        Host.Run(0.3f);
        // Opening the alert list marks every alert read.
        Assert.Equal(0, Fgm.gameState.unreadAlerts);
        SSC.QueueAlert("System", "Update ready", 0f);
        SSC.QueueAlertInDays("Bank", "Payment due", 0, 0, 0);
        SSC.QueueAlertAtTime("Mail", "New letter", 9, 30);
        // Three alerts land about a second apart, so the wall-clock allowance is raised from the
        // default 5 to 6 seconds.
        Until(() => Fgm.gameState.alertLog.messages.Count == 4, 6);
        // One more frame, so the list shows the last alert too.
        Host.Frame();

        Assert.Equal(new[] { "Storm warning", "Update ready", "Payment due", "New letter" }, Fgm.gameState.alertLog.messages.Select(a => a.message));
        var rows = Fgm.alertListView.transform.Cast<Transform>().Select(t => t.Find("messageText").GetComponent<Text>().text);
        // The log keeps alerts oldest first, while the list shows them newest first.
        Assert.Equal(new[] { "New letter", "Payment due", "Update ready", "Storm warning" }, rows);
        Tap("Canvas/Alerts/Back");
        Host.Run(0.3f);
        Tap("Canvas/MainMenu/Alerts");
        Host.Run(0.3f);
        // After leaving and coming back, the rebuilt list must show the same order. Only active
        // rows are compared.
        Assert.Equal(rows, Fgm.alertListView.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.Find("messageText").GetComponent<Text>().text).Take(4));
    }

    [Fact]
    public void P10_Unlocked_attachments_fill_the_gallery_and_preview()
    {
        Boot(SignedUp());
        SSC.UnlockPhoto("200000001");
        SSC.UnlockVideo("300000001");
        SSC.UnlockSound("400000001");
        // The second unlock of the same photo must not add a second grid item.
        SSC.UnlockPhoto("200000001");
        Assert.True(Fgm.mainMenuManager.attachmentsBadge.activeSelf);

        Tap("Canvas/MainMenu/Gallery");
        Host.Run(0.3f);
        Assert.False(Fgm.gameState.unreadAttachments);
        var items = Host.Find("Canvas/Gallery/Grid").transform.Cast<Transform>().Select(t => t.GetComponent<AttachmentButton>()).ToArray();
        // The grid groups photos, then sounds, then videos, whatever order they were unlocked in.
        Assert.Equal(new[] { "200000001", "400000001", "300000001" }, items.Select(i => i.id));
        Assert.Equal("Beach", items[0].GetComponent<Image>().sprite.name);

        // The third item is the video, and tapping it opens the preview with its name on screen.
        Assert.True(Host.Tap(items[2].gameObject));
        Assert.True(Fgm.previewScreen.isShowing);
        Assert.True(Shows("Concert"));
        // Escape closes only the preview and leaves the gallery as the current screen.
        Host.Key(KeyCode.Escape);
        Assert.False(Fgm.previewScreen.isShowing);
        Assert.Same(Fgm.attachmentScreen, Fgm.currentScreen);
    }

    [Fact]
    public void P11_Save_and_restart_restores_the_game_and_runs_the_waiting_node_again()
    {
        Boot(SignedUp());
        // The script is built by a local function so it can be made again after the restart. The
        // same seed gives the same node ids, which the saved state refers to.
        Script Story()
        {
            var s = NewScript(20000004);
            var q = Node(Start(s), "QueueNode", "thread", "Ava", "character", "Ava", "message", "Are you there?", "delay", 0f);
            var c = Node(q.GetPort("Next"), "QueueChoiceAndWait", "thread", "Ava", "choice1", "Yes", "choice2", "No", "choice3", "Who's this?", "delay", 0f);
            Node(c.GetPort("Next_A"), "SetFlagNoQueue", "key", "door_open", "value", true);
            return s;
        }
        Story().Run();
        SSC.SetCharacterKnowledge("Ava", ContactFlagType.Name, true);
        SSC.UnlockPhoto("200000002");
        Fgm.skipWaitTimes = false;
        // The 60-second delay keeps the alert pending when the pause comes.
        SSC.QueueAlert("Bank", "Payment due", 60f);
        GlobalVariableManager.main.SetInt("visits", 3);
        Until(() => Logged("Ava", "Are you there?"));
        // On a phone, the pause schedules one notification (id 8) for the first pending message or alert.
        AndroidLocalNotification.scheduled.Clear();
        // The method is non-public, so it is called through reflection. The list is cleared first
        // so the count checks only this call.
        typeof(FlipperGameState).GetMethod("SetAndroidNotification", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Fgm.gameState, null);
        Assert.Single(AndroidLocalNotification.scheduled);
        Host.SendApplicationPause(true);

        // Host is reset, but dataPath stays the same, so the next boot reads the save written
        // before the reset.
        Host.Reset();
        Host.SetPersistentDataPath(dataPath);
        Scenes.Register();
        Host.LoadScene("Phone");
        // The script is built before the boot frames run, so the saved waiting node can find
        // script 20000004 again.
        var story = Story();
        Host.Run(1.1f);

        Assert.Equal("Are you there?", Log("Ava").mostRecent.message);
        Assert.True(Unread(Fgm.contactsView, "Ava"));
        Assert.Equal("Ava Reyes", Fgm.contactsView.GetContactButton("Ava").GetDisplayName());
        Assert.Equal(new[] { "200000002" }, Fgm.gameState.photoKnowledgeID);
        Assert.Equal("Payment due", Fgm.gameState.alertQueue.first.message);
        Assert.Equal(3, GlobalVariableManager.main.GetInt("visits"));
        // Booting again leaves no notification scheduled.
        Assert.Empty(AndroidLocalNotification.scheduled);
        Assert.True(Fgm.GetControllerForCharacter("Ava").currentChoiceReached);
        OpenThread("Ava");
        // The first option follows Next_A, which sets the flag the wait below checks.
        Tap("Canvas/Messaging/Input/Replies/Option1");
        Tap("Canvas/Messaging/Input/Replies/Send");
        Until(() => GlobalVariableManager.main.GetFlag("door_open") && !story.isBusy);

        // A message kept by Unity's serializer reads back its time under another regional format.
        var culture = CultureInfo.CurrentCulture;
        // The message is written under one culture and read under another, and the timestamps must
        // still be equal.
        var sent = new RecordedChatMessage("Hi", "Ava", false, "Ava", false, new DateTime(2026, 1, 2, 15, 4, 5));
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            string json = JsonUtility.ToJson(sent);
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            Assert.Equal(sent.timestamp, JsonUtility.FromJson<RecordedChatMessage>(json).timestamp);
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void P11_Clear_data_resets_the_game_and_recovery_profiles_start_once()
    {
        var save = SignedUp(("Ava", "Ava", "Hello?", 1));
        WriteSave(save);
        // Counts how many times any rescue script starts, across both launches.
        int runs = 0;
        void Launch()
        {
            Host.LoadScene("Phone");
            var rescue = NewScript(20000005);
            rescue.onStarted += () => runs++;
            Node(rescue.entryNode.GetPort("Next"), "PushNode", "character", "Ava", "message", "Still there?", "delay", 0f);
            // The first profile matches a thread holding "Hello?" and the second a thread without
            // it. The save holds "Hello?", so only the first matches.
            Fgm.saveSaver.profiles.Add(new FlipperSaveSaver.RecoveryProfile { thread = "Ava", mustHaveTexts = { "Hello?" }, scriptToStart = rescue });
            Fgm.saveSaver.profiles.Add(new FlipperSaveSaver.RecoveryProfile { thread = "Ava", mustNotHaveTexts = { "Hello?" }, scriptToStart = rescue });
            Host.Run(1.1f);
        }
        Launch();
        Until(() => Logged("Ava", "Still there?"));
        Assert.Equal(1, runs);
        // The saved log still holds "Hello?", so the first profile matches again after the
        // restart. The count must still be one, because the profile starts its script only once.
        Fgm.SaveGame();
        Host.Reset();
        Host.SetPersistentDataPath(dataPath);
        Scenes.Register();
        Launch();
        Assert.Equal(1, runs);

        // The flag is set so the clear below can be seen to reset global variables too.
        GlobalVariableManager.main.SetFlag("door_open", true);
        Tap("Canvas/MainMenu/Settings");
        Host.Run(0.3f);
        Tap("Canvas/Settings/Scroll/Content/ClearData");
        // The clear has to be confirmed on its own screen before it runs.
        Tap("Canvas/ClearData/Yes");
        Host.Run(1.1f);
        Assert.False(File.Exists(SavePath));
        Assert.False(GlobalVariableManager.main.GetFlag("door_open"));
        Assert.Empty(Fgm.gameState.chatLogs.SelectMany(l => l.messages));
        Assert.True(Fgm.introStoryboards.gameObject.activeSelf);
    }

    [Fact]
    public void Chat_queue_rules_spacing_push_and_cancelled_waits()
    {
        Boot(SignedUp());
        Fgm.skipWaitTimes = false;
        var ben = Fgm.GetControllerForCharacter("Ben");
        // Each delay counts from the last queued message: "one" is due 30 seconds on, and "two" is
        // 5 seconds after "one".
        Fgm.QueueMessage("Ben", "Ben", "one", 30f, 0f);
        Fgm.QueueMessage("Ben", "Ben", "two", 5f, 0f);
        // A due time of now is not after "two", so "early" goes one second after it.
        Fgm.QueueMessage("Ben", "Ben", "early", DateTime.Now, 0f);
        // The pushed message goes to the front of the queue, ahead of the three queued before it.
        Fgm.PushMessage("Ben", "first", 0f);
        var q = ben.queue.queue;
        Assert.Equal(new[] { "first", "one", "two", "early" }, q.Select(m => m.message));
        // A delay counts from the last queued message; a time not after it goes a second after it.
        Assert.Equal(5, (q[2].time - q[1].time).TotalSeconds, 2);
        Assert.Equal(1, (q[3].time - q[2].time).TotalSeconds, 2);
        Host.Run(0.3f);
        // After 0.3 seconds only the pushed message has landed. The others are 30 or more seconds
        // away.
        Assert.Equal(new[] { "first" }, ben.log.messages.Select(m => m.message));

        // A newer request or choice ends the node waiting on the older one, with no port; so does clearing the game's queues.
        var story = NewScript(20000006);
        // Both nodes hang off the entry port, so the script waits on a photo request in Ava's
        // thread and a choice in Ben's at once. That gives two saved states.
        var a = Node(Start(story), "QueuePhotoRequestAndWait", "thread", "Ava", "id", "200000001", "delay", 0f);
        Node(a.GetPort("Next_Correct"), "SetFlagNoQueue", "key", "door_open", "value", true);
        var c = Node(Start(story), "QueueChoiceAndWait", "thread", "Ben", "choice1", "Yes", "choice2", "No", "choice3", "", "delay", 0f);
        Node(c.GetPort("Next_A"), "SetFlagNoQueue", "key", "door_open", "value", true);
        story.Run();
        Assert.Equal(2, Fgm.gameState.scriptStates.Count);
        // A new request in Ava's thread ends the older wait there with no port followed, which
        // leaves one saved state.
        Fgm.GetControllerForCharacter("Ava").ScheduleAttachmentRequest(new AttachmentRequest(AttachmentButton.AttachmentType.Photo, "200000001", DateTime.Now));
        Host.Run(0.2f);
        Assert.Single(Fgm.gameState.scriptStates);
        // Clearing the queues ends Ben's choice wait too. Neither Next_Correct nor Next_A ran, so
        // the flag stays false.
        Fgm.ResetAllCharacterQueues();
        Until(() => !story.isBusy);
        Assert.Empty(ben.queue.queue);
        Assert.Null(ben.currentChoice);
        Assert.False(GlobalVariableManager.main.GetFlag("door_open"));
    }

    [Fact]
    public void Boot_error_paths_empty_or_unfinished_save_and_bad_settings()
    {
        // The settings file is not valid JSON and the save file is empty, so boot has neither to
        // go on.
        File.WriteAllText(Path.Combine(dataPath, "settings.mr"), "{ not json");
        File.WriteAllBytes(SavePath, new byte[0]);
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        // With no settings read, the defaults apply: 60 fps and music on.
        Assert.Equal(60, Application.targetFrameRate);
        Assert.True(FlipperGameManager.settings.music);
        // With no usable save, the intro runs.
        Assert.True(Fgm.introStoryboards.gameObject.activeSelf);

        // A save from before sign-up finished is wiped and the intro starts again.
        var unfinished = SignedUp(("Ava", "Ava", "Hi", 1));
        unfinished.finishedSignUp = false;
        WriteSave(unfinished);
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        // The unfinished save file is deleted as well as left unused.
        Assert.False(File.Exists(SavePath));
        Assert.True(Fgm.introStoryboards.gameObject.activeSelf);
        Assert.Empty(Fgm.gameState.chatLogs.SelectMany(l => l.messages));

        // A corrupt save is read as none: the intro starts, and the autosave writes a whole save over it.
        File.WriteAllText(SavePath, "not a save");
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        Assert.True(Fgm.introStoryboards.gameObject.activeSelf);
        // After 30 seconds the autosave has written a whole state, which reads back with sign-up
        // not finished.
        Host.Run(30f);
        Assert.False(ReadSave().finishedSignUp);
    }
}
