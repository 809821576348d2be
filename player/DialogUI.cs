// The host's part: see Scenes.cs. Subtitle, dialogue box, choice menu, main canvas, speaker and thought bubbles,
// tutorial prompt, debug menu and settings UI.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Blocks;

public static class DialogUI
{
    /// <summary>
    /// The dialogue box and main canvas use screen-space roots with a 1280×720 scaler.
    /// </summary>
    public static void Register()
    {
        Host.RegisterPrefab("Prefabs/Subtitle", Subtitle);
        Host.RegisterPrefab("Prefabs/DialogueBox", () => { var b = Root("DialogueBox", true).AddComponent<DialogueBox>(); b.text = Label(b.gameObject, "Text"); return b.gameObject; });
        Host.RegisterPrefab("Prefabs/TalkSelection", Choice);
        Host.RegisterPrefab("Prefabs/MainCanvas", () => { var go = Root("MainCanvas", true); go.AddComponent<MainCanvas>(); return go; });
        Host.RegisterPrefab("Prefabs/SpeakerBubble", Bubble);
        Host.RegisterPrefab("Prefabs/ThoughtBubble", Thought);
        Host.RegisterPrefab("Prefabs/TutorialPrompt", Tutorial);
        Host.RegisterPrefab("Prefabs/DebugMenu", DebugUI);
        Host.RegisterPrefab("Prefabs/Settings", Settings);
    }

    /// <summary>
    /// Gives the object a single Idle state plus the named trigger parameters.
    /// </summary>
    static Animator Anim(GameObject go, params string[] triggers)
    {
        var a = go.AddComponent<Animator>();
        a.AddState("Idle");
        foreach (var t in triggers) a.AddParameter(t, AnimatorControllerParameterType.Trigger);
        return a;
    }

    static AudioSource Sound(GameObject parent, string name)
    {
        var go = Go(name, parent);
        var a = go.AddComponent<AudioSource>();
        // The sound does not play on start; a placeholder clip is loaded.
        a.playOnAwake = false;
        a.clip = Resources.Load<AudioClip>("Audio/Placeholder");
        go.AddComponent<UISound>();
        return a;
    }

    static GameObject Subtitle()
    {
        var go = Root("Subtitle");
        go.AddComponent<CanvasGroup>();
        go.AddComponent<Subtitle>().text = Label(go, "Text");
        return go;
    }

    static GameObject Choice()
    {
        // The three options sit 80 units out from the center, each with a pushed-out offset half
        // that distance.
        var go = Root("TalkSelection", false, true);
        go.AddComponent<CanvasGroup>();
        var sel = go.AddComponent<TalkSelection>();
        sel.leftButton = Option(go, "Left", new Vector3(-80, 0, 0), new Vector3(-40, 0, 0));
        sel.rightButton = Option(go, "Right", new Vector3(80, 0, 0), new Vector3(40, 0, 0));
        sel.topButton = Option(go, "Top", new Vector3(0, 80, 0), new Vector3(0, 40, 0));
        return go;
    }
    static TalkOption Option(GameObject parent, string name, Vector3 pos, Vector3 pushed)
    {
        // The option's text lives under its background, whose CanvasGroup can fade both together.
        var go = Node(name, parent);
        go.transform.localPosition = pos;
        Anim(go, "start");
        var o = go.AddComponent<TalkOption>();
        o.pushedOutOffset = pushed;
        o.buttonImage = Comp<Image>("Button", go);
        o.background = Comp<Image>("Background", go);
        o.background.gameObject.AddComponent<CanvasGroup>();
        o.optionText = Label(o.background.gameObject, "Text");
        return o;
    }

    static GameObject Bubble()
    {
        var go = Root("SpeakerBubble", false, true);
        // The bubble's Animator has a "close" trigger.
        Anim(go, "close");
        go.AddComponent<SpeakerBubble>().bubbleImage = Comp<Image>("Bubble", go);
        return go;
    }

    static GameObject Thought()
    {
        var go = Root("ThoughtBubble", false, true);
        var t = go.AddComponent<ThoughtBubble>();
        t.bubbleImage1 = Comp<Image>("Bubble1", go);
        t.bubbleImage2 = Comp<Image>("Bubble2", go);
        t.bubbleImage3 = Comp<Image>("Bubble3", go);
        t.characterImage = Comp<Image>("Character", go);
        return go;
    }

    // The tutorial prompt: each state's clip shows the prompt and its own label (keyboard or pad); "on" cleared hides it.
    static GameObject Tutorial()
    {
        var go = Root("TutorialPrompt", false, true);
        go.AddComponent<CanvasGroup>();
        var a = go.AddComponent<Animator>();
        a.AddState("Hidden");
        a.SetStateValue("Hidden", "", typeof(CanvasGroup), "alpha", 0f);
        var states = new[] { ("Jump_Keyboard", "Arrows: jump the gap"), ("Jump_Pad", "Stick: jump the gap"),
            ("Interact_Keyboard", "Space: interact"), ("Interact_Pad", "A: interact") };
        // Every label starts disabled; each state's clip turns on only its own label.
        foreach (var (s, text) in states) { a.AddState(s); Label(go, s, text).enabled = false; }
        foreach (var (s, _) in states)
        {
            a.SetStateValue(s, "", typeof(CanvasGroup), "alpha", 1f);
            // In Jump_Pad, for example, the Jump_Pad label is enabled and the other three are
            // disabled.
            foreach (var (label, _) in states) a.SetStateValue(s, label, typeof(Text), "enabled", label == s);
        }
        a.AddParameter("on", AnimatorControllerParameterType.Bool);
        // From any state, clearing "on" returns to Hidden.
        a.AddTransition(null, "Hidden", "!on");
        return go;
    }

    // The debug menu: its items' labels, the flag list (one toggle per bool variable) and the save profiles.
    internal static GameObject DebugUI()
    {
        var go = Root("DebugMenu", true);
        go.AddComponent<DebugMenu>();
        // The flag row is a template bound to global_isdemo, and its toggle calls OnToggle.
        var flags = Node("Flags", go).AddComponent<PopulateFlagUI>();
        var flag = Node("Flag", flags.gameObject);
        flag.AddComponent<Text>();
        var toggle = flag.AddComponent<Toggle>();
        flags.first = flag.AddComponent<FlagToggle>();
        flags.first.flag = "global_isdemo";
        Host.AddPersistentListener(toggle.onValueChanged, flags.first, "OnToggle");
        // The profile row is built the same way as the main menu's.
        var profiles = Node("Profiles", go).AddComponent<PopulateProfileUI>();
        var profile = Node("Profile", profiles.gameObject);
        profile.AddComponent<Text>();
        profiles.first = profile.AddComponent<LoadProfileButton>();
        Host.AddPersistentListener(profile.AddComponent<Button>().onClick, profiles.first, "Activate");
        return go;
    }

    // The settings panel (a menu group with its own event system): subtitles, windowed mode and the resolution slider
    // with its apply button, which has button sounds; laid out top to bottom for pad navigation.
    internal static GameObject Settings()
    {
        var go = Root("Settings", true);
        Label(go, "Title", "Display settings");
        // The panel has its own EventSystem and input module, and KillAllOtherEventSystems is
        // added alongside them.
        go.AddComponent<EventSystem>();
        var input = go.AddComponent<UIInputModule>();
        input.horizontalAxis = "Horizontal"; input.verticalAxis = "Vertical"; input.submitButton = "Submit"; input.cancelButton = "Cancel";
        go.AddComponent<KillAllOtherEventSystems>();
        go.AddComponent<CanvasGroup>();
        var group = go.AddComponent<UIGroup>();
        var subs = Node("Subtitles", go);
        Label(subs, "Text", "Subtitles");
        var st = subs.AddComponent<SettingToggle>();
        st.settingName = "subtitles_on";
        Host.AddPersistentListener(subs.AddComponent<Toggle>().onValueChanged, st, "SetSetting");
        var win = Node("Windowed", go);
        Label(win, "Text", "Windowed");
        var wt = win.AddComponent<WindowedToggle>();
        Host.AddPersistentListener(win.AddComponent<Toggle>().onValueChanged, wt, "SetWindowed");
        var res = Node("Resolution", go);
        var slider = res.AddComponent<Slider>();
        slider.wholeNumbers = true;
        var rs = res.AddComponent<ResolutionSetting>();
        // The resolution texts sit under the panel, not under the slider.
        rs.resolutionText = Label(go, "ResolutionText");
        rs.applyText = Label(go, "ApplyText");
        // The whole-number slider reports each value to SetSetting; Apply calls ApplySetting.
        Host.AddPersistentListener(slider.onValueChanged, rs, "SetSetting");
        var apply = Btn(go, "Apply", rs, "ApplySetting");
        // Apply is the group's default button, and the three sounds are its children.
        group.defaultButton = apply.gameObject;
        var sounds = apply.gameObject.AddComponent<ButtonAudio>();
        sounds.onSubmit = Sound(apply.gameObject, "Submit");
        sounds.onCancel = Sound(apply.gameObject, "Cancel");
        sounds.onSelect = Sound(apply.gameObject, "Select");
        // The Resolution node keeps position 0, so from top to bottom the rows are 240, 120, 0 and
        // -120.
        subs.transform.localPosition = new Vector3(0, 240); win.transform.localPosition = new Vector3(0, 120); apply.transform.localPosition = new Vector3(0, -120);
        return go;
    }
}
