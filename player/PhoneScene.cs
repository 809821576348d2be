// The host's part: scene 0 "Phone" (the texting app), the prototype chat's scene and the phone's prefabs, built in
// code with the game's classes wired as the scene and prefabs wire them. See Scenes.cs.
using System;
using monoflow;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VelveZo.NightScript;
using static Blocks;
using Object = UnityEngine.Object;

/// <summary>
/// Register has to run before Build, because Build fetches the chat bubble, typing indicator,
/// timestamp, alert row, attachment and contact row prefabs by path through Prefab, and those paths
/// are set up here.
/// </summary>
public static class PhoneScene
{
    /// <summary>
    /// Only builder delegates are handed to Host here. Nothing is created until Host calls a
    /// builder for a scene or prefab path.
    /// </summary>
    public static void Register()
    {
        Host.RegisterScene("Phone", Build);
        Host.RegisterScene("FlipperPrototype", BuildPrototype);
        // The two contact-row prefabs share one builder. They differ only in which ContactObject
        // method a click on the row calls.
        Host.RegisterPrefab("Phone/ContactRow", () => ContactRow("SelectContact"));
        Host.RegisterPrefab("Phone/ContactPageRow", () => ContactRow("SelectContactAlt"));
        Host.RegisterPrefab("Phone/AlertRow", AlertRow);
        Host.RegisterPrefab("Phone/ChatBubble", Bubble);
        Host.RegisterPrefab("Phone/TypingIndicator", Typing);
        Host.RegisterPrefab("Phone/Timestamp", Stamp);
        Host.RegisterPrefab("Phone/Attachment", Attachment);
        // The two prompt prefabs differ only in whether Prompt adds a second, No, button.
        Host.RegisterPrefab("Prefabs/YesNoMessage", () => Prompt(true));
        Host.RegisterPrefab("Prefabs/OKMessage", () => Prompt(false));
        Host.RegisterPrefab("Prefabs/PhotoNotification", () => Node("PhotoNotification", null, typeof(Animator)));
        // Each pass of a C# foreach gets a fresh t, so each lambda keeps its own name. Label
        // returns the "Text" label, so going up to its parent hands back the node named t, and the
        // prefab is that node with a single empty label under it.
        foreach (var t in new[] { "Spacer_DialogText", "CPU_DialogText", "User_DialogText" })
            Host.RegisterPrefab("Flipper/TextPrefabs/" + t, () => Label(Node(t, null), "Text", "").transform.parent.gameObject);
        Host.RegisterPrefab("Flipper/TextPrefabs/ContactMessage", ContactMessage);
        // The same per-iteration capture applies here. Each character prefab is a CharacterInfo
        // whose saved name is set to the prefab's name, "Jenny" or "Mike".
        foreach (var n in new[] { "Jenny", "Mike" })
            Host.RegisterPrefab("Flipper/Characters/" + n, () => { var c = Comp<CharacterInfo>(n, null); c.saveData.charName = n; return c.gameObject; });
    }

    // ---- scene 0 ----
    static void Build()
    {
        // Input is off until FlipperGameManager turns it on, a second after start.
        var eventSystem = Comp<EventSystem>("EventSystem", null);
        // The EventSystem stays in a local because the settings page's ScrollToActive is given it
        // further down.
        eventSystem.gameObject.AddComponent<StandaloneInputModule>().enabled = false;
        Node("Review", null, typeof(Sdkbox.Review));
        var audio = Comp<AudioManager>("AudioManager", null);
        // Music and effects get two separate AudioSource components on one object, so a track and
        // a sound effect each have their own source.
        audio.musicSource = audio.gameObject.AddComponent<AudioSource>();
        audio.sfxSource = audio.gameObject.AddComponent<AudioSource>();
        audio.musicTracks = new[] { Clip("Music") };
        audio.ecorpSfx = Clip("Ecorp"); audio.notifSfx = Clip("Notif"); audio.receiveSfx = Clip("Receive");
        audio.typeSfx = Clip("Type"); audio.deleteSfx = Clip("Delete");

        // Every Script built in this scene is parented here: the kickoff, the credits music pair
        // and the two day scripts.
        var scripts = Node("Scripts", null);
        var fgm = Comp<FlipperGameManager>("FlipperGameManager", null);
        // KickOff is built before the recovery profile so that both refer to the same Script
        // object. A change to the story in KickOff also changes what a recovered save replays.
        fgm.kickOffScript = KickOff(scripts);
        fgm.saveSaver = fgm.gameObject.AddComponent<FlipperSaveSaver>();
        // A save whose Ava thread holds only the story's first line, with nothing queued or open (as the one-line
        // kickoff of older builds left it), starts the story again.
        fgm.saveSaver.profiles.Add(new FlipperSaveSaver.RecoveryProfile { thread = "Ava", mustBeFewerMsgsThan = 2, mustHaveTexts = { "Hey, welcome aboard." }, scriptToStart = fgm.kickOffScript });
        var canvas = Comp<Canvas>("Canvas", null);
        var root = canvas.gameObject;
        fgm.mainCanvas = canvas;
        // Page makes a child of the canvas and hides it unless asked otherwise. Of the pages built
        // with it, only the main menu starts visible.
        RectTransform Page(string name, bool active = false) { var s = Node(name, root); s.SetActive(active); return (RectTransform)s.transform; }

        // Each chained assignment stores the page on the game manager and also keeps a local for
        // the wiring below.
        var menu = fgm.mainMenuScreen = Page("MainMenu", true);
        var msg = fgm.messagingScreen = Page("Messaging");
        var threads = fgm.contactsScreen = Page("Messages");
        var tablet = fgm.contactsScreenTablet = Page("MessagesTablet");
        var contacts = fgm.contactListingScreen = Page("Contacts");
        var info = fgm.infoScreen = Page("Info");
        var alerts = fgm.alertScreen = Page("Alerts");
        var gallery = fgm.attachmentScreen = Page("Gallery");
        fgm.loadingScreen = Page("Loading"); Label(fgm.loadingScreen, "Text", "Loading...");
        var credits = fgm.creditsScreen = Page("Credits");
        var settings = fgm.settingsScreen = Page("Settings");
        // The clear-data page is opened and closed by calling SetActive on it directly from the
        // settings buttons, not through a manager transition.
        var clear = Page("ClearData"); Set(fgm, "clearDataScreen", clear);

        var mm = fgm.mainMenuManager = menu.gameObject.AddComponent<MainMenuManager>();
        // Badge hangs a hidden "(new)" label on the button Btn returns. The menu manager keeps
        // that label's object to show or hide.
        mm.messagesBadge = Badge(Btn(menu, "Messages", fgm, "TransitionToContactsScreen", true));
        mm.contactsBadge = Badge(Btn(menu, "Contacts", fgm, "TransitionToContactListScreen", true));
        mm.alertsBadge = Badge(Btn(menu, "Alerts", fgm, "TransitionToAlertScreen"));
        mm.attachmentsBadge = Badge(Btn(menu, "Gallery", fgm, "TransitionToPhotoScreen"));
        // The trailing argument of Btn is the argument of the call. Here the settings page is what
        // TransitionScreensRight receives.
        Btn(menu, "Settings", fgm, "TransitionScreensRight", settings);
        Btn(menu, "Credits", fgm, "RunCreditsFromMenu");

        // The open thread: header, bubbles and the reply bar.
        var cvm = fgm.chatViewManager = msg.gameObject.AddComponent<ChatViewManager>();
        var header = Node("Header", msg, typeof(HorizontalLayoutGroup));
        header.GetComponent<HorizontalLayoutGroup>().enabled = false;
        cvm.header = (RectTransform)header.transform;
        // The Back button's label is looked up with includeInactive true, so it is found even
        // while the header is hidden.
        cvm.contactsText = Btn(header, "Back", fgm, "TransitionToContactsScreen", false).GetComponentInChildren<Text>(true);
        Set(cvm, "headerNameText", Label(header, "Name", ""));
        Set(cvm, "headerImage", Comp<Image>("Image", header));
        Btn(header, "Info", fgm, "TransitionToInfoScreen");
        var scroll = Comp<ScrollRect>("Scroll", msg);
        // The scroll's content carries a vertical layout group so that bubbles, typing indicators
        // and timestamps stack in order.
        scroll.content = (RectTransform)Node("Content", scroll, typeof(VerticalLayoutGroup)).transform;
        Set(cvm, "scrollRect", scroll);
        Set(cvm, "bubblePrefab", Prefab<ChatMessageView>("Phone/ChatBubble"));
        Set(cvm, "typingPrefab", Prefab<TextingIndicatorView>("Phone/TypingIndicator"));
        Set(cvm, "timestampPrefab", Prefab<Timestamp>("Phone/Timestamp"));
        var input = fgm.textInputView = Comp<TextInputView>("Input", msg);
        Set(input.gameObject.AddComponent<SetWidthOnChange>(), "targetTransform", msg);
        // The reply panel starts hidden.
        var replies = Node("Replies", input); replies.SetActive(false);
        var options = new Text[3];
        // Each of the three option buttons calls StageOption with a 1-based number, so pass i = 0
        // builds "Option1" calling StageOption(1). The option's Text is kept, and its button, the
        // label's parent, is hidden until it is filled.
        for (int i = 0; i < 3; i++)
        {
            options[i] = Btn(replies, "Option" + (i + 1), input, "StageOption", i + 1).GetComponentInChildren<Text>(true);
            options[i].transform.parent.gameObject.SetActive(false);
        }
        Set(input, "optionTexts", options);
        Set(input, "stagedText", Label(replies, "Staged", ""));
        Btn(replies, "Send", input, "SendOption");
        Set(input, "textPanel", replies);
        Btn(input, "Photos", input, "ShowPhotoOptions");
        // The photo picker starts hidden, and its rows come from the same Attachment prefab the
        // gallery uses.
        var picker = Node("Picker", input); picker.SetActive(false);
        Set(input, "photoPanel", picker);
        Set(input, "photoOptionPrefab", Prefab<AttachmentButton>("Phone/Attachment"));

        // The thread list (phone and tablet), the contact page and a contact's info page.
        Btn(threads, "Back", fgm, "TransitionToMainMenuScreen");
        // The phone and tablet thread lists use the same row prefab with page false, so neither
        // hides excluded contacts.
        fgm.contactsView = List(threads, "Phone/ContactRow", false);
        List(tablet, "Phone/ContactRow", false);
        Btn(contacts, "Back", fgm, "TransitionToMainMenuScreen");
        // With page true, only the contact page sets doNotShowExcludedContacts.
        fgm.contactPageManager = List(contacts, "Phone/ContactPageRow", true);
        var iv = fgm.infoView = info.gameObject.AddComponent<ContactInfoView>();
        // The info page has two headers whose Back buttons lead to different places: the chat for
        // Header and the contact list for HeaderAlt.
        iv.Header = Node("Header", info); Btn(iv.Header, "Back", fgm, "TransitionToChatScreen");
        iv.HeaderAlt = Node("HeaderAlt", info); Btn(iv.HeaderAlt, "Back", fgm, "TransitionToContactListScreen", false);
        iv.image = Comp<Image>("Image", info);
        iv.nameText = Label(info, "Name", ""); iv.number = Label(info, "Number", ""); iv.address = Label(info, "Address", "");
        iv.company = Label(info, "Company", ""); iv.job = Label(info, "Job", "");

        Btn(alerts, "Back", fgm, "TransitionToMainMenuScreen");
        var alertScroll = Comp<ScrollRect>("Scroll", alerts);
        // The AlertListView object is itself the scroll content, so rows it adds under itself
        // scroll with it.
        var alv = fgm.alertListView = Comp<AlertListView>("List", alertScroll);
        alertScroll.content = (RectTransform)alv.transform;
        alv.scrollRect = alertScroll;
        alv.alertViewPrefab = Prefab<AlertView>("Phone/AlertRow");
        Btn(gallery, "Back", fgm, "TransitionToMainMenuScreen");
        var pv = fgm.attachmentView = gallery.gameObject.AddComponent<PhotoView>();
        // The gallery grid's GridLayoutGroup and IncreaseGridSizeOnTablet sit on the same node,
        // which PhotoView gets as its content.
        Set(pv, "content", Node("Grid", gallery, typeof(GridLayoutGroup), typeof(IncreaseGridSizeOnTablet)).transform);
        Set(pv, "itemPrefab", Prefab<AttachmentButton>("Phone/Attachment"));

        // The credits text is a single label used as the scrolling rect. The two scripts are
        // handed to ScrollingCredits to start and stop music.
        var sc = credits.gameObject.AddComponent<ScrollingCredits>();
        sc.scroll = (RectTransform)Label(credits, "Scroll", "Credits").transform;
        sc.skipButton = Btn(credits, "Skip", sc, "Skip");
        sc.startMusic = NewScript(scripts, "CreditsMusic", 10000002, "PlayRandomMusic");
        sc.stopMusic = NewScript(scripts, "CreditsMusicStop", 10000003, "StopRandomMusic");

        // Settings: on/off toggle pairs, the debug switch, skip to day, clear data.
        var sm = fgm.settingManager = settings.gameObject.AddComponent<SettingManager>();
        var list = Comp<ScrollRect>("Scroll", settings);
        var items = list.content = (RectTransform)Node("Content", list, typeof(VerticalLayoutGroup)).transform;
        var sta = settings.gameObject.AddComponent<ScrollToActive>();
        sta.eventSystem = eventSystem; sta.scrollRect = list;
        // The two day scripts each queue one line from Ava in her thread, in day order. Only the
        // day-one skip button is built.
        sm.dayScripts = new[] { NewScript(scripts, "Day1", 10000011, "QueueNode", "Ava", "Ava", "Day one: coffee at nine?", 1f),
            NewScript(scripts, "Day2", 10000012, "QueueNode", "Ava", "Ava", "Day two: lunch at noon?", 1f) };
        // The toggle names come from s. "text" becomes BigText and "typing" becomes Keyboard,
        // while other values are capitalised, so "music" gives MusicOn and MusicOff, stored in
        // sm's musicToggle and musicToggleOff.
        foreach (var s in new[] { "text", "music", "alert", "typing" })
        {
            // Both toggles of a pair join one ToggleGroup, so turning one on turns the other off.
            var group = Comp<ToggleGroup>(s, items);
            string on = s == "text" ? "BigText" : s == "typing" ? "Keyboard" : char.ToUpper(s[0]) + s.Substring(1);
            // The local function captures this pass's group, so each pair gets its own group.
            Toggle Tog(string name) { var t = Comp<Toggle>(name, group); Label(t, "Text", name); t.group = group; return t; }
            var tOn = Tog(on + "On");
            Set(sm, s + "Toggle", tOn); Set(sm, s + "ToggleOff", Tog(on + "Off"));
            // Only the On toggle gets a listener. For text it calls SetBigText; for the others it
            // calls UpdateSetting with that On toggle as the argument.
            if (s == "text") Host.AddPersistentListener(tOn.onValueChanged, sm, "SetBigText");
            else Host.AddPersistentListener(tOn.onValueChanged, sm, "UpdateSetting", tOn);
        }
        var debug = Comp<Toggle>("Debug", items);
        // The debug switch starts off. Changing it calls ToggleDebugOptions on the game manager.
        debug.isOn = false;
        Label(debug, "Text", "Debug");
        Host.AddPersistentListener(debug.onValueChanged, fgm, "ToggleDebugOptions");
        Btn(items, "Day1", sm, "SkipToDay", 1);
        // The clear-data page is opened with SetActive(true) and closed by its own No button with
        // SetActive(false).
        Btn(items, "ClearData", clear.gameObject, "SetActive", true);
        Btn(settings, "Back", fgm, "TransitionToMainMenuScreen");
        Label(settings, "Version", "").gameObject.AddComponent<VersionText>();
        Label(clear, "Text", "Erase all progress?");
        Btn(clear, "Yes", fgm, "ClearGameAndReset");
        Btn(clear, "No", clear.gameObject, "SetActive", false);

        // Overlays: attachment preview and the alert banner.
        var ps = fgm.previewScreen = Comp<PreviewScreen>("Preview", root);
        Set(ps, "image", Comp<Image>("Image", ps)); Set(ps, "nameText", Label(ps, "Name", ""));
        Btn(ps, "Close", ps, "Hide");
        ps.gameObject.SetActive(false);
        var ab = fgm.alertBanner = Comp<AlertScreen>("AlertBanner", root);
        ab.headerText = Label(ab, "Header", ""); ab.messageText = Label(ab, "Message", ""); ab.timeText = Label(ab, "Time", "");
        ab.gameObject.SetActive(false);

        // Sign-up storyboards: welcome movie, finger scan, notifications.
        var intro = fgm.introStoryboards = Page("Intro");
        var sbm = intro.gameObject.AddComponent<StoryBoardManager>();
        StoryBoard Board(string name, string text) { var b = Comp<StoryBoard>(name, intro); Label(b, "Text", text); return b; }
        var welcome = Board("Welcome", "Welcome to Flipper");
        // AddComponent returns the new component, and its gameObject is still the title label, so
        // both components land on the same label.
        Label(welcome, "Title", "").gameObject.AddComponent<SetTitleText>().gameObject.AddComponent<IncreaseTextSizeOnTablet>();
        welcome.player = welcome.gameObject.AddComponent<MPMP>();
        welcome.image = Comp<RawImage>("Movie", welcome);
        Set(welcome, "playMovieOnEnter", true); Set(welcome, "stopMovieOnExit", true); Set(welcome, "playMusicOnEnter", true);
        welcome.continueButton = Btn(welcome, "Continue", sbm, "UpdateSlide");
        var scan = Board("Scan", "Hold your finger on the scanner");
        var fs = Comp<FingerScanner>("Scanner", scan);
        fs.storyBoard = sbm; fs.fillObject = (RectTransform)Node("Fill", fs).transform;
        Set(scan, "motionTransition", true);
        var notif = Board("Notifications", "Allow notifications?");
        notif.isNotificationsScreen = true;
        Set(notif, "motionTransition", true);
        // Allow has two persistent listeners, RegisterForNotifications and then UpdateSlide. Later
        // only advances the slide.
        notif.continueButton = Btn(notif, "Allow", notif, "RegisterForNotifications");
        Host.AddPersistentListener(notif.continueButton.onClick, sbm, "UpdateSlide");
        Btn(notif, "Later", sbm, "UpdateSlide");
        // Only the welcome board stays active at start. The scan and notification boards start
        // hidden.
        scan.gameObject.SetActive(false); notif.gameObject.SetActive(false);
        sbm.boards = new[] { welcome, scan, notif };
        // Environment.TickCount changes from run to run, so the seed differs between runs.
        UnityEngine.Random.InitState(Environment.TickCount); // the scripts' node ids are fixed; the game's own draws are not
    }

    /// <summary>
    /// One builder serves the phone and tablet thread lists and the contact page. page decides
    /// whether excluded contacts are hidden.
    /// </summary>
    static ContactsView List(Component screen, string rowPrefab, bool page)
    {
        var v = Comp<ContactsView>("List", screen);
        v.contactPrefab = Prefab<ContactObject>(rowPrefab);
        v.doNotShowExcludedContacts = page;
        return v;
    }

    /// <summary>
    /// The badge starts hidden and is returned as its GameObject, which is what MainMenuManager
    /// stores.
    /// </summary>
    static GameObject Badge(Button b) { var g = Label(b, "Badge", "(new)").gameObject; g.SetActive(false); return g; }

    /// <summary>The story after sign-up: Ava and the group thread write, Ava asks a question (three replies), asks for
    /// one of two photos she puts in the gallery, and on the right one reveals her card and an alert follows.</summary>
    static Script KickOff(Object parent)
    {
        var s = NewScript(parent, "KickOff", 10000001);
        var n = Then(s.entryNode, "Next", "PushNode", "Ava", "Hey, welcome aboard.", 2f);
        var group = Then(n, "Next", "QueueNode", "Party", "Party", "[UnlockCharKnowledge=Name][isOn=True]", 2f);
        group = Then(group, "Next", "QueueNode", "Party", "Ben", "Welcome to the group!", 0f);
        Then(group, "Next", "QueueNode", "Party", "Ben", "[vid=Concert] Last night's show", 2f);
        n = Then(n, "Next", "QueueNode", "Ava", "Ava", "Ben's party is Friday. Coming?", 3f);
        var choice = Then(n, "Next", "QueueChoiceAndWait", "Ava", "Sure!", "Maybe", "Who is this?", 2f);
        var ask = Then(choice, "Next_A", "QueueNode", "Ava", "Ava", "Great, see you there.", 1f);
        ask = Then(ask, "Next", "QueueNode", "Ava", "Ava", "Send me the beach photo from your gallery?", 2f);
        Then(choice, "Next_B", "QueueNode", "Ava", "Ava", "Let me know by Friday.", 1f).GetPort("Next").AddConnection(ask.GetPort("Last"));
        Then(choice, "Next_C", "QueueNode", "Ava", "Ava", "Ava, from work.", 1f).GetPort("Next").AddConnection(ask.GetPort("Last"));
        Then(ask, "Next", "UnlockPhoto", "200000002");
        Then(ask, "Next", "UnlockPhoto", "200000001");
        var request = Then(ask, "Next", "QueuePhotoRequestAndWait", "Ava", "200000001", 2f);
        Then(request, "Next_Incorrect", "QueueNode", "Ava", "Ava", "That's a receipt.", 1f);
        n = Then(request, "Next_Correct", "QueueNode", "Ava", "Ava", "That's the one, thanks!", 1f);
        n = Then(n, "Next", "QueueCharacterKnowledge", "Ava", "Ava", ContactFlagType.All, true, 1f);
        Then(n, "Next", "QueueAlert", "ECorp", "Beach party: Friday at 8", 5f);
        return s;
    }

    /// <summary>
    /// Resources.Load gives null when no clip exists under that path.
    /// </summary>
    static AudioClip Clip(string name) => Resources.Load<AudioClip>("Flipper/Audio/" + name);

    // ---- the prototype chat (ChatLog, ContactManager, Buttons) ----
    static void BuildPrototype()
    {
        Node("EventSystem", null, typeof(EventSystem), typeof(StandaloneInputModule));
        var root = Comp<Canvas>("Canvas", null);
        var gm = Comp<GlobalManager>("MenuManager", null);
        gm.contacts = Node("Contacts", root);
        // Only the contact list's DynamicHeight has isContactList set. The messaging node's
        // DynamicHeight is left at its default.
        Comp<ContactManager>("List", gm.contacts).gameObject.AddComponent<DynamicHeight>().isContactList = true;
        gm.messaging = Node("Messaging", root, typeof(ChatLog), typeof(DynamicHeight));
        Node("User", gm.messaging); Node("Cpu", gm.messaging);
        gm.messaging.SetActive(false);
    }

    // ---- prefabs ----
    static GameObject ContactRow(string method)
    {
        var c = Comp<ContactObject>("Contact", null);
        var b = c.gameObject.AddComponent<Button>();
        Set(c, "nameText", Resizable(Label(c, "Name", "")));
        Set(c, "previewText", Resizable(Label(c, "Preview", "")));
        Set(c, "previewImage", Comp<Image>("Image", c));
        c.unreadImage = Comp<Image>("Unread", c);
        Label(c.unreadImage, "Text", "(unread)");
        c.unreadImage.gameObject.SetActive(false);
        Host.AddPersistentListener(b.onClick, c, method);
        return c.gameObject;
    }

    /// <summary>
    /// Each child label is named after the field it fills, so "headerText" is both the child's name
    /// and the AlertView field.
    /// </summary>
    static GameObject AlertRow()
    {
        var v = Comp<AlertView>("Alert", null);
        foreach (var f in new[] { "headerText", "messageText", "timestampText" }) Set(v, f, Label(v, f, ""));
        return v.gameObject;
    }

    /// <summary>
    /// The hierarchy is a horizontal row of the profile image and a vertical column. The column
    /// holds the name, the bubble image (with the message and pointer inside it), the attachment
    /// and the time.
    /// </summary>
    static GameObject Bubble()
    {
        var v = Comp<ChatMessageView>("Bubble", null);
        v.gameObject.AddComponent<HorizontalLayoutGroup>();
        Set(v, "profileImage", Comp<Image>("Profile", v));
        var col = Comp<VerticalLayoutGroup>("Column", v);
        Set(v, "verticalGroup", col);
        Set(v, "characterName", Label(col, "Name", ""));
        var bubble = Comp<Image>("Bubble", col);
        Set(v, "bubbleImage", bubble);
        Set(v, "messageText", Resizable(Label(bubble, "Message", "")));
        Set(v, "pointerImage", Node("Pointer", bubble, typeof(Image)).transform);
        var att = Comp<AttachmentButton>("Attachment", col);
        Set(v, "attachmentButton", att);
        // The attachment's image is added to the attachment button's own node.
        Set(v, "attachmentImage", att.gameObject.AddComponent<Image>());
        Set(v, "timestampText", Label(col, "Time", ""));
        return v.gameObject;
    }

    /// <summary>
    /// This one prefab serves both the photo picker and the gallery grid.
    /// </summary>
    static GameObject Attachment()
    {
        var a = Comp<AttachmentButton>("Attachment", null);
        a.gameObject.AddComponent<Image>();
        Label(a, "Name", "");
        return a.gameObject;
    }

    /// <summary>
    /// The horizontal group sits on the root and the vertical column is its child. The "Dots" label
    /// is static text that no field refers to.
    /// </summary>
    static GameObject Typing()
    {
        var v = Comp<TextingIndicatorView>("Typing", null);
        Set(v, "horzGroup", v.gameObject.AddComponent<HorizontalLayoutGroup>());
        var col = Comp<VerticalLayoutGroup>("Column", v);
        Set(v, "vertGroup", col);
        Set(v, "characterImage", Comp<Image>("Image", col));
        Set(v, "characterText", Label(col, "Name", ""));
        Label(col, "Dots", "...");
        return v.gameObject;
    }

    static GameObject Stamp()
    {
        var s = Comp<Timestamp>("Timestamp", null);
        s.textObj = Label(s, "Text", "");
        return s.gameObject;
    }

    /// <summary>
    /// Each prompt is self-contained, with its own Canvas, CanvasGroup and EventSystem. In the OK
    /// version noText is never assigned.
    /// </summary>
    static GameObject Prompt(bool yesNo)
    {
        var go = Node(yesNo ? "YesNoMessage" : "OKMessage", null, typeof(Canvas), typeof(CanvasGroup), typeof(EventSystem), typeof(UIGroup), typeof(MessageScreen));
        var m = go.GetComponent<MessageScreen>();
        m.headerText = Label(go, "Header", "");
        m.messageText = Label(go, "Message", "");
        m.yesText = Btn(go, "Yes", m, "TriggerYes").GetComponentInChildren<Text>(true);
        if (yesNo) m.noText = Btn(go, "No", m, "TriggerNo").GetComponentInChildren<Text>(true);
        return go;
    }

    /// <summary>
    /// The row's Button is added to the Buttons node itself, and a click calls SelectCharacter on
    /// it.
    /// </summary>
    static GameObject ContactMessage()
    {
        var b = Comp<Buttons>("ContactMessage", null);
        Label(b, "Name", ""); Label(b, "Last", "");
        Host.AddPersistentListener(b.gameObject.AddComponent<Button>().onClick, b, "SelectCharacter");
        return b.gameObject;
    }

    // ---- building blocks ----
    static T Prefab<T>(string path) where T : Component => Host.Prefab(path).GetComponent<T>();

    /// <summary>
    /// This returns the same Text so that it can wrap a Label call inline.
    /// </summary>
    static Text Resizable(Text t) { t.gameObject.AddComponent<ResizableText>(); return t; }
}
