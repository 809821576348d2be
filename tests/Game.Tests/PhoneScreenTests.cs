// The phone app's screens through the player's scene 0: sign-up, navigation, settings, credits, prompts, the prototype
// chat, debug options and layout helpers (jobs P2, P8, P12-P17).
using System.IO;
using System.Linq;
using monoflow;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the phone scenes through a simulated host that loads scenes, taps UI paths, sends keys
/// and pointer events and advances time, then checks screen text, the game manager's current screen
/// and its saved state. The game manager is reached through its static main instance, which a scene
/// load replaces, so values held from before a reload belong to the old instance. Boot gives a save
/// with sign-up finished, so the app opens on the main menu; Tap fails on a missed path and then
/// waits out a slide. Several tests reload the scene partway to check what the save kept.
/// </summary>
public class PhoneScreenTests : World
{

    /// <summary>
    /// Read afresh on every use, because a scene load swaps the main instance.
    /// </summary>
    static FlipperGameManager Game => FlipperGameManager.main;
    /// <summary>
    /// Throws if the path finds nothing, so a renamed object fails the test at the lookup.
    /// </summary>
    static T At<T>(string path) where T : Component => Host.Find(path).GetComponent<T>();
    /// <summary>
    /// The 0.3 seconds let a screen slide finish; passing the path as the assert message names the
    /// failed tap.
    /// </summary>
    static void Tap(string path) { Assert.True(Host.Tap(path), path); Host.Run(0.3f); }

    /// <summary>Starts with a save whose sign-up is done: the app opens on the main menu, input on.</summary>
    FlipperGameManager Boot()
    {
        // One frame lets the manager start, so its game state exists before it is edited.
        Host.LoadScene("Phone");
        Host.Frame();
        Game.gameState.finishedSignUp = true;
        Game.SaveGame();
        // The second load reads the save just written, so the app skips sign-up.
        Host.LoadScene("Phone");
        // 1.1 seconds cover the opening transition before any input is sent.
        Host.Run(1.1f);
        return Game;
    }

    [Fact]
    public void P2_Sign_up_runs_the_storyboards_then_the_next_start_keeps_the_save()
    {
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        Assert.Contains("Welcome to Flipper", Host.ScreenText());
        // The welcome screen's MPMP component must be playing as soon as the intro shows.
        Assert.True(At<MPMP>("Canvas/Intro/Welcome").IsPlaying());
        // Left and entered again within a second, the welcome screen stays up with its movie on.
        var welcome = At<StoryBoard>("Canvas/Intro/Welcome");
        // OnExit followed quickly by OnEnter mimics a fast leave and return; the welcome screen is
        // expected to stay up with MPMP still playing.
        welcome.OnExit();
        welcome.OnEnter();
        Host.Run(1.2f);
        Assert.True(welcome.gameObject.activeSelf);
        Assert.True(At<MPMP>("Canvas/Intro/Welcome").IsPlaying());
        // Set before Continue, so the flag can only be raised by the sign-up flow starting the
        // kick-off script.
        bool kicked = false;
        Game.kickOffScript.onStarted += () => kicked = true;
        Tap("Canvas/Intro/Welcome/Continue");
        Assert.Contains("Hold your finger on the scanner", Host.ScreenText());

        var fill = (RectTransform)Host.Find("Canvas/Intro/Scan/Scanner/Fill").transform;
        Host.PointerDown("Canvas/Intro/Scan/Scanner");
        Host.Run(0.4f);
        // After 0.4 of the 1.0 seconds held, the fill is expected part way: above 0.3 and not yet
        // full.
        Assert.InRange(fill.anchorMax.y, 0.3f, 0.99f);
        // Held for 1.0 seconds in all, the scan completes and the release moves on to the
        // notifications prompt.
        Host.Run(0.6f);
        Host.PointerUp();
        Host.Run(0.3f);
        Assert.Contains("Allow notifications?", Host.ScreenText());
        Tap("Canvas/Intro/Notifications/Allow");
        Host.Run(1f);

        // Allowing notifications stores 1 under this player-prefs key.
        Assert.Equal(1, PlayerPrefs.GetInt("notif_enabled_"));
        Assert.True(Game.gameState.finishedSignUp);
        Assert.True(kicked);
        Assert.Same(Game.mainMenuScreen, Game.currentScreen);
        Assert.DoesNotContain("Allow notifications?", Host.ScreenText());
        Assert.True(File.Exists(Path.Combine(dataPath, "savedata.mr")));
        // Exactly one saved script thread is expected; its node is kept to compare after the
        // reload.
        int waiting = Game.gameState.scriptStates.Single().nodeID;

        // Reloading without touching the save checks that the app resumes from it instead of
        // restarting sign-up.
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        // The story's waiting node runs again, the same node (not the story from its start).
        Assert.Equal(waiting, Game.gameState.scriptStates.Single().nodeID);
        Assert.True(Game.gameState.finishedSignUp);
        Assert.False(Game.introStoryboards.gameObject.activeSelf);
        Assert.Same(Game.mainMenuScreen, Game.currentScreen);
        Assert.True(File.Exists(Path.Combine(dataPath, "savedata.mr")));
    }

    [Fact]
    public void P8_Screens_slide_and_back_closes_overlays_first()
    {
        // 2048 by 1536 at 264 dpi is treated as a tablet, so the tablet contacts screen is used
        // and the messaging header hides its back button.
        Host.SetScreen(2048, 1536, 264);
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        Assert.True(Game.isUsingTablet);
        Assert.Same(Game.contactsScreenTablet, Game.contactsScreen);
        Assert.False(Host.Find("Canvas/Messaging/Header/Back").activeSelf);
        Host.SetScreen(1080, 1920, 401);   // back to a 5.5-inch phone
        var game = Boot();
        Tap("Canvas/MainMenu/Messages");
        Assert.Same(game.contactsScreen, game.currentScreen);
        Assert.False(game.mainMenuScreen.gameObject.activeSelf);
        game.PushMessage("Ava", "Hi", 0f);
        Host.Run(0.3f);
        Tap("Canvas/Messages/List/Contact(Clone)");
        Assert.Same(game.messagingScreen, game.currentScreen);
        Assert.Contains("Hi", Host.ScreenText());
        Tap("Canvas/Messaging/Header/Info");
        Assert.Same(game.infoScreen, game.currentScreen);
        // Escape closes the topmost screen first: info goes back to messaging, then messaging to
        // contacts, then contacts to the main menu.
        Host.Key(KeyCode.Escape);
        Host.Run(0.3f);
        Assert.Same(game.messagingScreen, game.currentScreen);
        Host.Key(KeyCode.Escape);
        Host.Run(0.3f);
        Assert.Same(game.contactsScreen, game.currentScreen);
        // Leaving messaging clears the active conversation controller.
        Assert.Null(game.currentCharacterController);
        Host.Key(KeyCode.Escape);
        Host.Run(0.3f);
        Assert.Same(game.mainMenuScreen, game.currentScreen);

        Tap("Canvas/MainMenu/Settings");
        // The clear-data dialog is an overlay; Escape closes only the dialog and settings stays
        // the current screen.
        Tap("Canvas/Settings/Scroll/Content/ClearData");
        Assert.True(Host.Find("Canvas/ClearData").activeSelf);
        Host.Key(KeyCode.Escape);
        Assert.False(Host.Find("Canvas/ClearData").activeSelf);
        Assert.Same(game.settingsScreen, game.currentScreen);
        // A bare attachment button with an id is enough to open the preview; Escape closes the
        // preview before it changes screens.
        var photo = new GameObject("Photo").AddComponent<AttachmentButton>();
        photo.id = "200000001";
        game.OnAttachmentPressed(photo);
        Assert.Contains("Beach", Host.ScreenText());
        Host.Key(KeyCode.Escape);
        Assert.False(game.previewScreen.isShowing);
        Assert.Same(game.settingsScreen, game.currentScreen);
        // This Escape leaves settings, so the main menu is current for the next tap.
        Host.Key(KeyCode.Escape);
        Host.Run(0.3f);

        Tap("Canvas/MainMenu/Alerts");
        Assert.Same(game.alertScreen, game.currentScreen);
        // The alert screen's own back button returns to the main menu.
        Tap("Canvas/Alerts/Back");
        Tap("Canvas/MainMenu/Contacts");
        Assert.Same(game.contactListingScreen, game.currentScreen);
        // The first Escape leaves the contact listing; the second, pressed on the main menu, asks
        // the app to quit.
        Host.Key(KeyCode.Escape);
        Host.Run(0.3f);
        Host.Key(KeyCode.Escape);
        Assert.True(Host.quitRequested);
    }

    [Fact]
    public void P12_Settings_persist_resize_text_switch_music_and_skip_to_a_day()
    {
        var game = Boot();
        var music = At<AudioManager>("AudioManager").musicSource;
        Assert.True(music.isPlaying);
        Tap("Canvas/MainMenu/Settings");
        // Turning music off stops the music source at once and updates the static settings.
        Tap("Canvas/Settings/Scroll/Content/music/MusicOff");
        Assert.False(music.isPlaying);
        Assert.False(FlipperGameManager.settings.music);
        Tap("Canvas/Settings/Scroll/Content/text/BigTextOn");
        Assert.True(FlipperGameManager.settings.bigFont);
        // The Day1 button is expected to start the first of the settings manager's day scripts.
        bool day = false;
        game.settingManager.dayScripts[0].onStarted += () => day = true;
        Tap("Canvas/Settings/Scroll/Content/Day1");
        Assert.True(day);

        // After a reload the toggles and the stopped music must come back from the saved settings.
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        Assert.True(At<Toggle>("Canvas/Settings/Scroll/Content/music/MusicOff").isOn);
        Assert.False(At<Toggle>("Canvas/Settings/Scroll/Content/music/MusicOn").isOn);
        Assert.True(At<Toggle>("Canvas/Settings/Scroll/Content/text/BigTextOn").isOn);
        Assert.False(At<AudioManager>("AudioManager").musicSource.isPlaying);
        // Rows made after the reload use the big font, two points above the main menu's label.
        var row = Game.contactPageManager.AddContact("Ava");
        var name = row.transform.Find("Name").GetComponent<Text>();
        Assert.Equal(At<Text>("Canvas/MainMenu/Messages/Text").fontSize + 2, name.fontSize);
    }

    [Fact]
    public void P13_Credits_skip_from_the_menu_and_the_end_sequence_wipes_the_save()
    {
        var game = Boot();
        // The review component records each request to show a review, so the count can be checked.
        var review = UnityEngine.Object.FindObjectOfType<Sdkbox.Review>();
        Tap("Canvas/MainMenu/Credits");
        Assert.Same(game.creditsScreen, game.currentScreen);
        Assert.Contains("Skip", Host.ScreenText());
        var music = At<AudioManager>("AudioManager").musicSource;
        Assert.True(music.isPlaying);
        // Skipping stops the music; after 1.2 seconds the app has asked for one review and
        // returned to the main menu.
        Tap("Canvas/Credits/Skip");
        Assert.False(music.isPlaying);
        Host.Run(1.2f);
        Assert.Single(review.showRequests);
        Assert.Same(game.mainMenuScreen, game.currentScreen);

        // A known photo id is added so the wipe at the end can be seen to clear it.
        game.gameState.photoKnowledgeID.Add("200000001");
        game.StartCoroutine(StaticScriptCommands.DoEndSequence());
        // The end sequence is timed: the loading screen shows after about 3 seconds and the
        // credits a second later, with no skip button.
        Host.Run(3.1f);
        Assert.Same(game.loadingScreen, game.currentScreen);
        Host.Run(1f);
        Assert.Same(game.creditsScreen, game.currentScreen);
        Assert.False(game.creditsScreen.GetComponent<ScrollingCredits>().skipButton.gameObject.activeSelf);
        // After the 61 seconds of credits a second review request is made.
        Host.Run(61f);
        Assert.Equal(2, review.showRequests.Count);
        // 2.5 seconds later the scene has been reloaded: a new manager instance with a fresh save
        // that starts at sign-up again.
        Host.Run(2.5f);
        Assert.NotEqual(game, Game);
        Assert.Empty(Game.gameState.photoKnowledgeID);
        Assert.False(Game.gameState.finishedSignUp);
        Assert.True(Game.introStoryboards.gameObject.activeSelf);
    }

    [Fact]
    public void P14_Prompt_ignores_early_presses_and_closes_when_the_callback_says_so()
    {
        Host.LoadScene("Phone");
        Host.Frame();
        // Kept so the test can check that closing the prompt gives input back to the scene's event
        // system.
        var scene = EventSystem.current;
        int yes = 0, no = 0;
        // A callback's return value decides whether the prompt closes: the yes callback returns
        // false and leaves it open, the no callback returns true and closes it.
        var prompt = MessageScreen.ShowYesNoScreen(GlobalValueManager.main.yesNoMessage, "Sign out", "Are you sure?", "Yes", "No",
            () => { yes++; return false; }, () => { no++; return true; });
        // While shown, the prompt's own event system becomes the current one, so only the prompt
        // takes input.
        Assert.Equal(prompt.GetComponent<EventSystem>(), EventSystem.current);
        Host.Frame();
        Assert.Contains("Are you sure?", Host.ScreenText());
        // The tap reaches the button, but presses in the first second are ignored, so the counter
        // stays at 0.
        Assert.True(Host.Tap(prompt.transform.Find("Yes").gameObject));
        Assert.Equal(0, yes);
        // Once a second has passed, presses count.
        Host.Run(1f);
        Host.Tap(prompt.transform.Find("Yes").gameObject);
        Assert.Equal(1, yes);
        Host.Tap(prompt.transform.Find("No").gameObject);
        Assert.Equal(1, no);
        // Closing restores the event system that was current before the prompt.
        Assert.Equal(scene, EventSystem.current);
        Host.Run(1.1f);
        // Unity's overloaded equality reports a destroyed object as null, so this checks that the
        // prompt was destroyed.
        Assert.True(prompt == null);

        // The OK prompt reuses the child named Yes for its single button.
        var ok = MessageScreen.ShowOKScreen(GlobalValueManager.main.okMessage, "Signed out", "Bye", "OK", () => { yes++; return true; });
        Host.Run(1.1f);
        Host.Tap(ok.transform.Find("Yes").gameObject);
        Assert.Equal(2, yes);
    }

    [Fact]
    public void P15_Prototype_chat_lists_characters_and_shows_the_chosen_log()
    {
        Host.LoadScene("FlipperPrototype");
        Host.Frame();
        var list = Host.Find("Canvas/Contacts/List");
        // The prototype scene lists two characters.
        Assert.Equal(2, list.transform.childCount);
        var jenny = Resources.Load<GameObject>("Flipper/Characters/Jenny").GetComponent<CharacterInfo>().saveData;
        // The character's save data is edited in place before the tap, so the chat shown
        // afterwards reads these logs.
        jenny.charCpuLog.AddRange(new[] { "Hi!", "_spacer" });
        jenny.charUserLog.AddRange(new[] { "_spacer", "Hello" });
        Host.Frame();
        var button = list.GetComponentsInChildren<Buttons>().First(b => b.GetComponentInChildren<Text>().text == "Jenny");
        Assert.True(Host.Tap(button.gameObject));
        Host.Frame();
        Assert.True(Host.Find("Canvas/Messaging").activeSelf);
        Assert.False(Host.Find("Canvas/Contacts").activeSelf);
        var cpu = Host.Find("Canvas/Messaging/Cpu").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        var user = Host.Find("Canvas/Messaging/User").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        Assert.Equal(new[] { "Hi!", "Hello" }, cpu);
        // Both text columns are expected to read "Hi!" then "Hello", built from the two logs with
        // their "_spacer" entries.
        Assert.Equal(new[] { "Hi!", "Hello" }, user);
    }

    [Fact]
    public void P16_Debug_options_skip_waits_and_list_the_saved_threads()
    {
        var game = Boot();
        Tap("Canvas/MainMenu/Settings");
        // The Debug entry turns on skipping of wait times.
        Tap("Canvas/Settings/Scroll/Content/Debug");
        Assert.True(game.skipWaitTimes);
        // A thread on the kick-off script's entry node gives the debug overlay one line to list.
        game.SetScriptState(game.kickOffScript, game.kickOffScript.entryNode.id);
        game.showCurrentThreads = true;
        Host.Frame();
        Assert.Contains("CURRENT SCRIPT THREADS IN GAME STATE", Host.ScreenText());
        // Each listed thread shows the script's name, an id in parentheses and the node it waits
        // on.
        Assert.Contains(Host.ScreenText(), l => l.StartsWith("KickOff (10000001) - nodeID: " + game.kickOffScript.entryNode.id));
    }

    [Fact]
    public void P17_Layout_helpers_follow_the_device()
    {
        // On the tablet screen size the title is three points larger than the main menu's label.
        Host.SetScreen(2048, 1536, 264);
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        var title = At<Text>("Canvas/Intro/Welcome/Title");
        Assert.Equal("1.51exfiltrati0n.apk", title.text);
        Assert.Equal(At<Text>("Canvas/MainMenu/Messages/Text").fontSize + 3, title.fontSize);
        Game.TransitionScreensRight(Game.settingsScreen);
        Host.Run(0.3f);
        Assert.Equal("v." + Application.version, At<Text>("Canvas/Settings/Version").text);
        // As a layout would place them: a 400 high view, a 50 high item 600 down the list.
        var item = (RectTransform)Host.Find("Canvas/Settings/Scroll/Content/Day1").transform;
        item.sizeDelta = new Vector2(0, 50);
        item.localPosition = new Vector3(0, -600, 0);
        ((RectTransform)Host.Find("Canvas/Settings/Scroll").transform).sizeDelta = new Vector2(0, 400);
        EventSystem.current.SetSelectedGameObject(item.gameObject);
        Host.Frame();
        // 600 + 50 − 400 = 250: selecting the item scrolls the content up just far enough for the
        // item's lower edge to meet the bottom of the view.
        Assert.Equal(250f, item.parent.localPosition.y, 3);
        Game.TransitionScreensRight(Game.attachmentScreen);
        Host.Run(0.3f);
        // On a tablet the gallery grid uses 120 by 120 cells.
        Assert.Equal(new Vector2(120, 120), At<GridLayoutGroup>("Canvas/Gallery/Grid").cellSize);
        Game.TransitionScreensRight(Game.messagingScreen);
        Host.Run(0.3f);
        Assert.Equal(Game.messagingScreen.rect.width, At<LayoutElement>("Canvas/Messaging/Input").preferredWidth);
        // The reply bar's preferred width follows the messaging screen, which on a tablet is
        // narrower than the whole canvas.
        Assert.NotEqual(Game.mainCanvas.GetComponent<RectTransform>().rect.width, Game.messagingScreen.rect.width);
    }

    [Fact]
    public void Rules_slides_do_not_overlap_the_banner_blocks_back_and_bad_days_do_nothing()
    {
        var game = Boot();
        // The second tap comes before the first slide has run; it still hits a button but is
        // ignored, so contacts stays the current screen.
        Assert.True(Host.Tap("Canvas/MainMenu/Messages"));
        Assert.True(Host.Tap("Canvas/MainMenu/Alerts"));
        Assert.Same(game.contactsScreen, game.currentScreen);
        Host.Run(0.3f);
        // While the banner shows, Escape does nothing; after 3 seconds back works again.
        game.alertBanner.Show("ECorp", "Update ready", System.DateTime.Now);
        Host.Key(KeyCode.Escape);
        Assert.Same(game.contactsScreen, game.currentScreen);
        Host.Run(3f);
        Host.Key(KeyCode.Escape);
        Assert.Same(game.mainMenuScreen, game.currentScreen);
        bool ran = false;
        foreach (var day in game.settingManager.dayScripts) day.onStarted += () => ran = true;
        // Day 0 and day 3 start none of the day scripts, as the flag shows.
        game.settingManager.SkipToDay(0);
        game.settingManager.SkipToDay(3);
        Assert.False(ran);
    }

    [Fact]
    public void Rules_scan_drains_when_released_and_a_held_finger_advances_once()
    {
        Host.LoadScene("Phone");
        Host.Run(1.1f);
        Tap("Canvas/Intro/Welcome/Continue");
        var fill = (RectTransform)Host.Find("Canvas/Intro/Scan/Scanner/Fill").transform;
        // Held for only 0.3 seconds and released, the fill drains back to 0 and the scan screen
        // stays.
        Host.PointerDown("Canvas/Intro/Scan/Scanner");
        Host.Run(0.3f);
        Host.PointerUp();
        Host.Run(1f);
        Assert.Equal(0f, fill.anchorMax.y);
        Assert.True(Host.Find("Canvas/Intro/Scan").activeSelf);
        // A finger held for 3 seconds moves on only once, to the notifications prompt, and sign-up
        // is not finished yet.
        Host.PointerDown("Canvas/Intro/Scan/Scanner");
        Host.Run(3f);
        Host.PointerUp();
        Host.Run(1f);
        Assert.True(Host.Find("Canvas/Intro/Notifications").activeSelf);
        Assert.False(Game.gameState.finishedSignUp);
    }

    [Fact]
    public void Rules_reply_bar_sends_only_a_staged_reply()
    {
        var input = Boot().textInputView;
        var sent = new System.Collections.Generic.List<(string, int)>();
        // Records each sent reply as a thread and choice-index pair.
        input.onChoiceMade += (thread, index) => sent.Add((thread, index));
        // An empty option text hides that option's button.
        input.SetOptions("Ava", "Yes", "", "Later");
        input.textEnabled = true;
        Assert.False(Host.Find("Canvas/Messaging/Input/Replies/Option2").activeSelf);
        // Staging the empty option 2 stages nothing, so the send that follows reports no choice.
        input.StageOption(2);
        input.SendOption();
        Assert.Empty(sent);
        // The staged label shows the staged option's text.
        input.StageOption(3);
        Assert.Equal("Later", At<Text>("Canvas/Messaging/Input/Replies/Staged").text);
        // Unstaging clears the choice, so the next send reports nothing.
        input.UnstageOption();
        input.SendOption();
        Assert.Empty(sent);
        // Only this staged option reaches the listener, with its 1-based index and the thread
        // name.
        input.StageOption(1);
        input.SendOption();
        Assert.Equal(new[] { ("Ava", 1) }, sent);
        // Sending clears the staged label.
        Assert.Equal("", At<Text>("Canvas/Messaging/Input/Replies/Staged").text);
    }
}
