/*
 * Exposes the game's script-node commands as static methods: each public method is a node that a
 * script can call, grouped by its CommandCategory, and it either acts at once or returns an
 * IEnumerator that runs as a coroutine until the step is done. Chat commands turn a message and a
 * delay or clock time into a scheduled entry on FlipperGameManager's queue, adding typing time for
 * contacts that type. Choice and photo commands schedule an item, fire the "Now" branch in
 * parallel, then poll each frame until the player answers or the thread is cancelled, writing the
 * chosen branch into the thread metadata under "choicePath". Character commands look actors up by
 * ID in CharacterDatabase and drive their Animator, navigation agent and props. The rest wrap
 * audio, camera, script control, global variables and other engine calls, and most of them keep no
 * state of their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using VelveZo.NightScript;
using VelveZo.Navigation2D;
using UnityEngine;
using UnityEngine.Scripting;
using UnityEngine.UI;
using VelveZo.CameraChain;
using UnityEngine.AI;
using UnityEngine.Audio;
using Sougaku;
using SlidingBlocksProject;

/// <summary>
/// [Preserve] keeps Unity's managed code stripping from removing the class and its members, even
/// where no compiled code calls them directly.
/// </summary>
[Preserve]
public static class StaticScriptCommands {
    /// <summary>
    /// Queues a chat message delay seconds after the thread's queue position. The username is
    /// substituted first, so typing time is measured on the final text. For a contact that types,
    /// typing time is the message length divided by defaultTypingModifier and is added to the
    /// delay. Example: a 40-character message, a modifier of 20 and a delay of 2 wait 4 seconds in
    /// all, and 2 of them are passed on as typing time.
    /// </summary>
    [CommandCategory("Flipper - Messages")]
    public static void QueueNode(string thread, string character, string message, float delay = 2) {message=FlipperGameManager.main.ReplaceUsername(message);
        // Only contacts whose entry has typesMessages get a typing pause; the others get 0 extra
        // seconds.
        bool type=ContactDatabase.main.GetEntryByName(character).typesMessages;
        // Casting the length to float keeps the division fractional, so 25 characters at a
        // modifier of 10 give 2.5 seconds.
        float typeTime=type ? (float)message.Length/FlipperGameManager.main.defaultTypingModifier : 0;
        delay+=typeTime;
        //if type, I wanna change delay by the type delay
        FlipperGameManager.main.QueueMessage(thread, character, message, delay, typeTime);
    }

    /// <summary>
    /// Hands the message straight to PushMessage, with no username substitution and no typing time,
    /// unlike the queueing commands around it.
    /// </summary>
    [CommandCategory("Flipper - Messages")]
    public static void PushNode(string character, string message, float delay)
    {
        FlipperGameManager.main.PushMessage(character, message, delay);
    }

    /// <summary>
    /// Schedules a chat message at an absolute DateTime rather than after a delay. It starts from
    /// now plus the minimum offset, rewrites that time with hour:minute only when it lands in the
    /// overnight window, and then adds typing time to the final value.
    /// </summary>
    [CommandCategory("Flipper - Messages")]
    public static void QueueNodeAtTime(string thread, string character, string message, int hour, int minute, int minHours = 0, int minMinutes = 0)
    {
        message=FlipperGameManager.main.ReplaceUsername(message);
        // DateTime.Now is local time, so the overnight window follows the player's system clock.
        DateTime now = DateTime.Now;
        DateTime time = now.AddHours(minHours);
        time = time.AddMinutes(minMinutes);
        // Both bounds are built from the date of the night the send time falls in (the day before
        // for a time before 07:00), so the window runs from that night at 22:00 to 07:00 the next
        // morning.
        DateTime night = time.Hour < 7 ? time.AddDays(-1) : time;
        DateTime sleepTimeStart = new DateTime(night.Year, night.Month, night.Day, 22, 0, 0);
        DateTime sleepTimeEnd = new DateTime(night.Year, night.Month, night.Day, 7, 0, 0);
        sleepTimeEnd = sleepTimeEnd.AddDays(1);
        // Only a send time in that window is moved. It is then replaced by hour:minute on the
        // morning that ends it, and otherwise hour and minute are ignored. Example: at 21:30 with
        // minHours 1, the time becomes 22:30, falls in the window, and the message goes out
        // tomorrow at hour:minute; at 02:00 it goes out that morning at hour:minute.
        if(time > sleepTimeStart && time < sleepTimeEnd)
        {
            // This branch is reached only for times strictly inside the window, so a send time of
            // exactly 22:00 or exactly 07:00 keeps its original value.
            time = new DateTime(night.Year, night.Month, night.Day, hour, minute, 0);
            // The day is added to the night's date rather than to the original time, so the target
            // is always the morning after that night, whichever side of midnight the send time
            // fell on.
            time=time.AddDays(1);
        }
        // The same typing rule as QueueNode is used here, but the result is added to a clock time
        // instead of to a delay.
        bool type=ContactDatabase.main.GetEntryByName(character).typesMessages;
        float typeTime=type ? (float)message.Length/FlipperGameManager.main.defaultTypingModifier : 0;
        ////if type, I wanna change delay by the type delay
        time=time.AddSeconds(typeTime);
        FlipperGameManager.main.QueueMessage(thread, character, message, time, typeTime);
    }

    /// <summary>
    /// Sends the message after an offset from now: days days plus hour hours plus minute minutes.
    /// hour and minute are added as amounts, not set as a clock time. Example: days 1, hour 2 and
    /// minute 30 at 10:00 give 12:30 tomorrow.
    /// </summary>
    [CommandCategory("Flipper - Messages")]
    public static void QueueNodeInDays(string thread, string character, string message,int days, int hour, int minute)
    {
        message=FlipperGameManager.main.ReplaceUsername(message);
        DateTime now = DateTime.Now;
        DateTime time = now.AddDays(days);
        time=time.AddHours(hour);
        time=time.AddMinutes(minute);
        // Only a negative total offset can put the time before now, and then one day is added.
        // Example: days 0 and hour -3 at 10:00 give 07:00 today, which is before now, so the
        // message goes out at 07:00 tomorrow.
        if(time < now) time=time.AddDays(1);
        bool type=ContactDatabase.main.GetEntryByName(character).typesMessages;
        float typeTime=type ? (float)message.Length/FlipperGameManager.main.defaultTypingModifier : 0;
        ////if type, I wanna change delay by the type delay
        time=time.AddSeconds(typeTime);
        FlipperGameManager.main.QueueMessage(thread, character, message, time, typeTime);
    }
        

    /// <summary>
    /// Offers the player up to three chat replies and holds the thread until one is picked. The
    /// node's outputs are A, B, C and Now, and the default next port is hidden, so flow leaves only
    /// through those outputs.
    /// </summary>
    [CommandCategory("Flipper - Messages")]
    [MultipleChoiceNode( "A","B","C",  "Now")]
    [HideDefaultNextNode]
    public static IEnumerator QueueChoiceAndWait(string thread, string choice1, string choice2, string choice3, ScriptThreadMetaData data, float delay = 2) {
        // The thread name doubles as the character key for finding the chat controller.
        CharacterChatController controller = FlipperGameManager.main.GetControllerForCharacter(thread);
        // The choice is timed delay seconds after the last queued item, or after now when the
        // queue is empty, so it shows after the messages already waiting. Example: last item at
        // 12:00:05 and delay 2 give 12:00:07.
        DateTime time = controller.queue.last == null ? DateTime.Now.AddSeconds(delay) : controller.queue.last.time.AddSeconds(delay);
        // Each option gets the same username substitution as a queued message.
        choice1=FlipperGameManager.main.ReplaceUsername(choice1);
        choice2=FlipperGameManager.main.ReplaceUsername(choice2);
        choice3=FlipperGameManager.main.ReplaceUsername(choice3);
        ChatChoice choice = new ChatChoice(thread, choice1, choice2, choice3, time);
        controller.ScheduleChoice(choice);
        // Fires the Now branch right after scheduling, so nodes wired to it run while this
        // coroutine keeps waiting for the answer.
        data.TriggerParallelThread("Now");
        // choiceMade values outside 1 to 3 count as no answer yet, and the check runs once per
        // frame.
        while(choice.choiceMade <= 0 || choice.choiceMade > 3)
        {
            // A cancel on either the thread or the choice ends the wait early.
            if(data.isCancelled || choice.isCancelled) break;
            yield return null;
        }
        // On cancellation the queue is left as it is and no choicePath is written.
        if (!data.isCancelled && !choice.isCancelled) {
            // The thread's queue is cleared on every real answer, before the path is recorded.
            FlipperGameManager.main.ClearQueue(thread);
            // Answers 1, 2 and 3 are written under choicePath as A, B and C, the same names as the
            // node's choice outputs.
            if(choice.choiceMade == 1) {
                data.SetMetaData<string>("choicePath", "A");
            }
            else if(choice.choiceMade == 2) {
                data.SetMetaData<string>("choicePath", "B");
            }
            else if(choice.choiceMade == 3) {
                data.SetMetaData<string>("choicePath", "C");
            }
        }
    }

    /// <summary>
    /// Asks the player to send a specific photo and waits until the correct one arrives. Each wrong
    /// attempt fires the Incorrect branch in parallel while the request keeps waiting, so Correct
    /// is the only path this coroutine writes itself.
    /// </summary>
    [ParameterClassType("id", "PhotoSelectionParameter")]
    [CommandCategory("Flipper - Messages")]
    [MultipleChoiceNode("Correct", "Incorrect", "Now")]
    [HideDefaultNextNode]
    public static IEnumerator QueuePhotoRequestAndWait(string thread, string id = "", ScriptThreadMetaData data = null, float delay = 2) {
        CharacterChatController controller = FlipperGameManager.main.GetControllerForCharacter(thread);
        // Timed after the last queued item in the same way as QueueChoiceAndWait, so the request
        // shows after the messages already waiting.
        DateTime time = controller.queue.last == null ? DateTime.Now.AddSeconds(delay) : controller.queue.last.time.AddSeconds(delay);
        // id names the expected photo, and time is when the request appears in the chat.
        AttachmentRequest request = new AttachmentRequest(AttachmentButton.AttachmentType.Photo, id, time);
        controller.ScheduleAttachmentRequest(request);
        data.TriggerParallelThread("Now");
        // Only the Correct state ends the loop without a cancel.
        while(request.state != AttachmentRequest.AttachmentFulfillmentState.Correct)
        {
            if(data.isCancelled || request.isCancelled) break;
            else if(request.state == AttachmentRequest.AttachmentFulfillmentState.Incorrect) {
                // The state is reset to None before Incorrect is fired, so each wrong photo fires
                // the branch once rather than on every following frame.
                request.state = AttachmentRequest.AttachmentFulfillmentState.None;
                data.TriggerParallelThread("Incorrect");
            }
            yield return null;
        }
        // A cancelled request or thread leaves the queue and the log as they are and writes no
        // path.
        if (!data.isCancelled && !request.isCancelled) {
            FlipperGameManager.main.ClearQueue(thread);
            data.SetMetaData<string>("choicePath", "Correct");
            // The log's current request is cleared only if it is still this one, so a newer
            // request that replaced it is kept.
            if(controller.log.currentAttachmentRequest == request) controller.log.currentAttachmentRequest = null;
        }
    }

    /// <summary>
    /// Reports whether the last attachment recorded by the chat controllers has this id.
    /// </summary>
    [HideNextLastPorts]
    [CommandCategory("Flipper - Messages")]
    [ParameterClassType("id", "PhotoSelectionParameter")]
    public static bool IsLastPhoto(string id) {
        // lastAttID is static on CharacterChatController, so a single value is shared by every
        // controller.
        return CharacterChatController.lastAttID == id;
    }

    /// <summary>
    /// Same check as IsLastPhoto. Photos and videos share the one lastAttID field, and only the
    /// id's parameter type differs.
    /// </summary>
    [HideNextLastPorts]
    [CommandCategory("Flipper - Messages")]
    [ParameterClassType("id", "VideoSelectionParameter")]
    public static bool IsLastVideo(string id) {
        return CharacterChatController.lastAttID == id;
    }

    /// <summary>
    /// Sets or clears a contact knowledge flag right away; QueueCharacterKnowledge makes the same
    /// kind of change through the chat queue instead.
    /// </summary>
    [CommandCategory("Flipper - Character Knowledge")]
    public static void SetCharacterKnowledge(string character, ContactFlagType type = ContactFlagType.HasMetPlayer, bool on = false)
    {
        FlipperGameManager.main.contactKnowledge.UnlockVariable(character, type, on);
    }

    /// <summary>
    /// Schedules a knowledge flag change as a queued chat entry, so it is ordered with the thread's
    /// messages instead of applied now.
    /// </summary>
    [CommandCategory("Flipper - Character Knowledge")]
    public static void QueueCharacterKnowledge(string thread, string character, ContactFlagType type = ContactFlagType.HasMetPlayer, bool on = false, float delay = 2)
    {
        // Encodes the change as a tagged string. Example: HasMetPlayer with on true gives
        // [UnlockCharKnowledge=HasMetPlayer][isOn=True], since bool.ToString yields True or False
        // with a capital letter.
        string message = $"[UnlockCharKnowledge={type.ToString()}][isOn={on.ToString()}]";
        // Queued with a typing time of 0 and no username substitution, after delay seconds.
        FlipperGameManager.main.QueueMessage(thread, character, message, delay, 0f);
    }

    /// <summary>
    /// Unlocks a photo and then marks the attachment view as unread and has the main menu check for
    /// unread attachments again. UnlockVideo and UnlockSound only unlock and skip both of these
    /// steps.
    /// </summary>
    [ParameterClassType("photoID", "PhotoSelectionParameter")]
    [CommandCategory("Flipper - Messages")]
    [HideDefaultNextNode]
    [ParamDisplayName("photoID", "Photo")]
    public static void UnlockPhoto(string photoID)
    {
        FlipperGameManager.main.UnlockPhotoID(photoID);
        FlipperGameManager.main.attachmentView.hasUnreadAttachments = true;
        FlipperGameManager.main.mainMenuManager.CheckForUnreadAttachments();
    }

    [ParameterClassType("videoID", "VideoSelectionParameter")]
    [CommandCategory("Flipper - Messages")]
    [HideDefaultNextNode]
    [ParamDisplayName("videoID", "Photo")]
    public static void UnlockVideo(string videoID)
    {
        // Only the unlock call is made here, with no unread flag and no menu refresh.
        FlipperGameManager.main.UnlockVideoID(videoID);
    }

    [ParameterClassType("soundID", "AudioSelectionParameter")]
    [CommandCategory("Flipper - Messages")]
    [HideDefaultNextNode]
    [ParamDisplayName("soundID", "Photo")]
    public static void UnlockSound(string soundID)
    {
        FlipperGameManager.main.UnlockAudioID(soundID);
    }

    [CommandCategory("Flipper - Alerts")]
    public static void QueueAlert(string header, string message, float delay = 2) {
        // Timing and ordering are left entirely to the alerts component's queue.
        FlipperGameManager.main.alerts.QueueAlert(header, message, delay);
    }

    [CommandCategory("Flipper - Alerts")]
    public static void PushAlert(string header, string message, float delay = 2) 
    {
        FlipperGameManager.main.alerts.PushAlert(header, message, delay);
    }

    /// <summary>
    /// Schedules an alert at today's hour:minute, moved to tomorrow when that time is earlier than
    /// now plus minHours. Example: at 20:00 with hour 21 and minHours 2, 21:00 is before 22:00, so
    /// the alert fires tomorrow at 21:00. Unlike QueueNodeAtTime there is no overnight window and
    /// no typing time.
    /// </summary>
    [CommandCategory("Flipper - Alerts")]
    public static void QueueAlertAtTime(string header, string message, int hour, int minute, int minHours = 0)
    {
        DateTime now = DateTime.Now;
        // Seconds are zeroed, and hour must be 0 to 23 and minute 0 to 59, or the DateTime
        // constructor throws ArgumentOutOfRangeException.
        DateTime time = new DateTime(now.Year, now.Month, now.Day, hour, minute, 0);
        if(time < now.AddHours(minHours)) time=time.AddDays(1);
        FlipperGameManager.main.alerts.QueueAlert(header, message, time);
    }

    /// <summary>
    /// Uses the same offset arithmetic as QueueNodeInDays, adding hour and minute as amounts, and
    /// hands the result to the alerts queue.
    /// </summary>
    [CommandCategory("Flipper - Alerts")]
    public static void QueueAlertInDays(string header, string message,int days, int hour, int minute)
    {
        DateTime now = DateTime.Now;
        DateTime time = now.AddDays(days);
        time=time.AddHours(hour);
        time=time.AddMinutes(minute);
        if(time < now) time=time.AddDays(1);
        FlipperGameManager.main.alerts.QueueAlert(header, message, time);
    }

    /// <summary>
    /// Its body matches RunScript: it logs the calling script's name and the target's name, then
    /// starts the target without waiting for it to finish.
    /// </summary>
    [CommandCategory("Scripts")]
    public static void RunScriptSaved(Script script, ScriptThreadMetaData meta) {
        Debug.Log($"{meta.threadRef.scriptRef.name} calls {script.name}");
        script.Run();
    }

    [CommandCategory("Flipper - Storyboards")]
    public static void UpdateStoryboardSlide(StoryBoardManager sbm)
    {
        sbm.UpdateSlide();
    }

    /// <summary>
    /// Returns to the main menu behind a loading screen. The status bar goes off, the loading
    /// screen shows for 3 seconds and fades to black over 0.5 seconds, the main menu loads, and
    /// after 1 more second the status bar comes back and the picture fades in.
    /// </summary>
    [CommandCategory("Flipper - Other")]
    public static IEnumerator DoRestartSequence()
    {
        FlipperGameManager.SetStatusBarEnabled(false);
        FlipperGameManager.main.TransitionToLoadingScreen();
        yield return new WaitForSeconds(3.0f);
        yield return ColorCard.FadeToBlack(0.5f);
        FlipperGameManager.main.TransitionToMainMenuScreen();
        yield return new WaitForSeconds(1.0f);
        FlipperGameManager.SetStatusBarEnabled(true);
        // The last fade is not yielded, so the coroutine ends as the 0.25-second fade begins.
        ColorCard.FadeToPicture(0.25f);
    }

    /// <summary>
    /// Like DoRestartSequence, but it goes to the credits and waits for them, then fades to black
    /// again, resets the game and fades back in over 0.5 seconds.
    /// </summary>
    [CommandCategory("Flipper - Other")]
    public static IEnumerator DoEndSequence()
    {
        FlipperGameManager.SetStatusBarEnabled(false);
        FlipperGameManager.main.TransitionToLoadingScreen();
        yield return new WaitForSeconds(3.0f);
        yield return ColorCard.FadeToBlack(0.5f);
        // The credits coroutine is started through YieldHelper and yielded, so this step lasts
        // until the credits transition has finished.
        yield return YieldHelper.StartCoroutine(FlipperGameManager.main.TransitionToCreditsScreenAndWait(false));
        yield return ColorCard.FadeToBlack(1.0f);
        // The reset runs while the screen is black from the fade just before it.
        FlipperGameManager.main.ClearGameAndReset();
        ColorCard.FadeToPicture(0.5f);
    }

    [CommandCategory("Flipper - Other")]
    public static void PlayRandomMusic()
    {
        AudioManager.main.PlayMusic();
    }

    [CommandCategory("Flipper - Other")]
    public static void StopRandomMusic()
    {
        AudioManager.main.StopMusic();
    }

    /// <summary>
    /// Stores a random integer from 0 up to but not including num in a global variable.
    /// </summary>
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(int))]
    public static void SetIntegerRandom(string key, int num) {
        // Unity's integer Random.Range excludes its maximum, so num 3 stores 0, 1 or 2, and num 0
        // or 1 stores 0.
        int result=UnityEngine.Random.Range(0 , num);
        GlobalVariableManager.main.SetInt(key,result);
    }

    /// <summary>
    /// Resolves a character ID to the Animator on its spawned actor. It returns null when the ID
    /// has no entry or the actor is not spawned, so its callers can stop quietly.
    /// </summary>
    static Animator GetAnimatorFromCharacterID(string characterID) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) return null;
        
        Actor actor = entry.runtimeActor;
        if(actor == null) return null;
        // GetComponent returns null when the actor has no Animator, which callers treat the same
        // as a missing character.
        return actor.GetComponent<Animator>();
    }
    
    #region Animation

    /// <summary>
    /// Cross-fades a character's Animator into a named state over fadeTime seconds on the named
    /// layer, then holds the script for waitTime seconds when that is positive.
    /// </summary>
    [CommandCategory( "Animation")]
    [ParameterClassType("animState", "AnimatorStateParameter")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(240)]
    public static IEnumerator AnimateCharacter(string characterID, string layer, string animState, float fadeTime = 0.5f, float waitTime = 0) {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) {
            Debug.LogError($"AnimateCharacter: Could not find character with ID: {characterID}");
            yield break;
        }
        int layerIndex = animator.GetLayerIndex(layer);
        // GetLayerIndex returns -1 for an unknown layer name; the fade then falls back to the base
        // layer 0 after logging a warning.
        if (layerIndex < 0) {
            Debug.LogWarning($"WARNING: Animation layer '{layer}' was not found on '{animator.gameObject.name}");
            layerIndex = 0;
        }
        animator.CrossFade(animState, fadeTime, layerIndex);
        // With a waitTime of 0 the coroutine ends in the same frame, without yielding.
        if (waitTime > 0.0f) {
            yield return new WaitForSeconds(waitTime); }
    }

    /// <summary>
    /// Fires an animator trigger on a character after setting its AnimIndex integer, and clears the
    /// trigger again after 5 seconds.
    /// </summary>
    [CommandCategory("Animation")]
    [NodeWidth(240)]
    [ParameterClassType("trigger", "AnimatorTriggerParameter")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void TriggerCharacter(string characterID, string trigger, int animIndex = 0) {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if(animator == null) return;
        // AnimIndex is set before the trigger, so the value is already in place when the trigger
        // is used.
        animator.SetInteger("AnimIndex", animIndex);
        animator.SetTrigger(trigger);

        // A trigger that no transition consumes stays set, so a detached 5-second timer resets it
        // before it can fire later at an unrelated moment.
        YieldHelper.StartCoroutine(DisableTriggerInTime(animator, trigger, 5));
    }

    [CommandCategory("Animation")]
    [NodeWidth(240)]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void SetAnimatorBool(string characterID, string boolName, bool on)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if(animator == null) return;
        animator.SetBool(boolName, on);
    }

    /// <summary>
    /// The null check uses Unity's overloaded equality, so an animator destroyed during the wait is
    /// skipped instead of being reset.
    /// </summary>
    static IEnumerator DisableTriggerInTime(Animator animator, string trigger, float time) {
        yield return new WaitForSeconds(time);
        if(animator != null) animator.ResetTrigger(trigger);
    }

    [Depricated]
    [CommandCategory("Animation")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void AnimateCharacterMatched(string characterID, int transitionIndex, Transform target) {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if(animator == null) return;
    }

    /// <summary>
    /// Aligns a body part of a character with a target transform during the current animation,
    /// using MatchTarget.
    /// </summary>
    [CommandCategory("Animation")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static IEnumerator MatchAnimation(string characterID, Transform target, AvatarTarget bodyPart = AvatarTarget.Root, float start = 0.25f, float end = 0.75f, float posMask = 1, float rotMask = 0) {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if(animator == null) yield break;
        
        // One frame passes so that a state change requested just before can start its transition
        // first.
        yield return null;
        while(animator.IsInTransition(0)) yield return null;
        // The mask puts posMask on all three position axes and rotMask on rotation, so the
        // defaults 1 and 0 match position fully and ignore rotation. start and end are normalized
        // times within the state, so 0.25 to 0.75 is the middle half.
        animator.MatchTarget(target.position, target.rotation, bodyPart, new MatchTargetWeightMask(new Vector3(posMask,posMask,posMask),rotMask), start, end);
    }

    /// <summary>
    /// Does the same cross-fade as AnimateCharacter but on an Animator passed in directly; an
    /// unknown layer falls back to 0 without a warning, and there is no wait.
    /// </summary>
    [CommandCategory("Animation")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    [ParameterClassType("animation", "AnimatorStateParameter")]
    public static void CrossFadeToAnimation(Animator animator, string layer, string animation, float fadeTime = 0.2f) {
        if(animator == null) return;
        int index = animator.GetLayerIndex(layer);
        if(index < 0) index = 0;
        animator.CrossFade(animation, fadeTime, index);
    }

    /// <summary>
    /// Same as TriggerCharacter but on an Animator passed in, and no timed reset of the trigger is
    /// started.
    /// </summary>
    [CommandCategory("Animation")]
    public static void SetTrigger(Animator animator, string trigger, int animIndex = 0) {
        if(animator == null) return;
        animator.SetInteger("AnimIndex", animIndex);
        animator.SetTrigger(trigger);
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static void SetAnimIndex(string actorName, int index) {
        Animator animator = GetAnimatorFromCharacterID(actorName);
        if(animator == null) return;
        animator.SetInteger("AnimIndex", index);
    }

    [CommandCategory("Animation")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void SetMatchLocation(string characterID, Transform target) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        actor.SetMatchPosition(target);
    }

    /// <summary>
    /// Goes through CrossFadeAnimationOnLayer with a numeric layer index rather than a layer name.
    /// </summary>
    [Depricated]
    [CommandCategory("Animation")]
    public static void AnimateActor(string actorName, int layer, string animState, float fadeTime = 0.2f) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(actorName);
        CrossFadeAnimationOnLayer(entry.runtimeActor, animState, layer, fadeTime);
    }

    /// <summary>
    /// Finds the actor by name through Actor.GetActorWithName rather than the character database,
    /// and runs TriggerAnimation as a detached coroutine.
    /// </summary>
    [CommandCategory("Animation")]
    [Depricated]
    public static void TriggerActor(string actorName, string triggerName) {
        YieldHelper.StartCoroutine(TriggerAnimation(Actor.GetActorWithName(actorName), triggerName));
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static void CrossFadeAnimation(Actor animating, string animation, float fadeTime = 0.2f) {
        if(animating.GetComponent<Animator>() != null) {
            // The layer is fixed at 1 here, while CrossFadeAnimationOnLayer takes the layer as a
            // parameter.
            animating.GetComponent<Animator>().CrossFade(animation, fadeTime, 1);
        }
    }

    [CommandCategory( "Animation")]
    [Depricated]
    [NodeWidth(300)]
    public static void CrossFadeAnimationOnLayer(Actor animating, string animation, int layer, float fadeTime = 0.2f) {
        if(animating.GetComponent<Animator>() != null) {
            animating.GetComponent<Animator>().CrossFade(animation, fadeTime, layer);
        }
    }

    [CommandCategory("Animation")]
    [Depricated]
    public static void TriggerSpecificAnimation(Actor animating, string trigger) {
        if(animating.GetComponent<Animator>() != null) {
            animating.GetComponent<Animator>().SetTrigger(trigger);
        }
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static IEnumerator TriggerAnimation(Actor animating, string trigger) {
        if(animating.GetComponent<Animator>() != null) {
            animating.GetComponent<Animator>().SetTrigger(trigger);
            // Holds the script for two frames after setting the trigger when an Animator exists;
            // without one it ends at once.
            yield return null;
            yield return null;
        }
    }
    
    #endregion
    #region Audio

    /// <summary>
    /// Sets looping and starts the source, optionally seeking into the clip.
    /// </summary>
    [CommandCategory( "Audio")]
    public static void PlaySource(AudioSource source, float startTime = 0f, bool loop = true) {
        source.loop = loop;
        source.Play();
        // startTime is set after Play, so it seeks within the clip that is now playing; 0 or less
        // keeps playback at the start.
        if(startTime > 0f) source.time = startTime;
    }

    [CommandCategory("Audio")]
    public static void PlayClipOnSource(AudioSource source, AudioClip clip, float startTime = 0f, bool loop = true) {
        source.loop = loop;
        source.clip = clip;
        source.Play();
        if(startTime > 0f) source.time = startTime;
    }

    /// <summary>
    /// Plays a clip once on a temporary 2D source routed to the given mixer group, holding the
    /// script until it is done, then destroys the source.
    /// </summary>
    [CommandCategory( "Audio")]
    public static IEnumerator PlaySoundOnce(AudioClip clip, AudioMixerGroup mixerGroup, float volume = 1) {
        GameObject go = new GameObject("Sound");
        go.AddComponent<AudioSource>();
        // A spatialBlend of 0 makes the sound fully 2D, so the object's position does not affect
        // it.
        go.GetComponent<AudioSource>().spatialBlend = 0;
        go.GetComponent<AudioSource>().volume = volume;
        go.GetComponent<AudioSource>().outputAudioMixerGroup = mixerGroup;
        go.GetComponent<AudioSource>().PlayOneShot(clip);
        // The wait is the clip length plus half a second, so the source is not destroyed while the
        // clip is still playing.
        yield return new WaitForSeconds(clip.length + 0.5f);
        UnityEngine.Object.Destroy(go);
    }

    [CommandCategory("Audio")]
    public static void StopSource(AudioSource source) {
        source.Stop();
    }

    [CommandCategory("Audio")]
    public static void FadeSource(AudioSource source, float volume = -1f, float time = 1f ) {
        // A negative volume means the current volume becomes the target.
        if(volume < 0f) volume = source.volume;
        if(!source.isPlaying) {
            // A stopped source is started almost silent, so the default call fades a silent source
            // up to its previous volume.
            source.volume = 0.0001f;
            source.Play();
        }
        source.Fade(volume, time);
    }

    [CommandCategory("Audio")]
    public static void FadePitch(AudioSource source, float pitch = -1f, float time = 1f ) {
        source.FadePitch(pitch, time);
    }

    [CommandCategory("Audio")]
    public static void SetSourceVolume(AudioSource source, float volume = 1) {
        source.volume = volume;
    }

    /// <summary>
    /// TransitionTo blends the mixer from its current state to this snapshot over fadeTime seconds.
    /// </summary>
    [CommandCategory("Audio")]
    public static void FadeLevels(AudioMixerSnapshot snapshot, float fadeTime) {
        snapshot.TransitionTo(fadeTime);
    }
    
    #endregion
    #region Camera

    /// <summary>
    /// Moves a camera rig. With hardCut and a cut position it jumps straight to that point; with
    /// hardCut and no position it starts the rig's transition and snaps the rig there at once;
    /// without hardCut it only starts the transition.
    /// </summary>
    [CommandCategory("Camera")]
    public static void CutToCam(CameraRig cam, bool hardCut, Transform cutPos, float cutOrtho) {
        if(hardCut) {
            if(cutPos != null) {
                Vector3 pos = cutPos.position;
                if(cutOrtho > 0.0f) {
                    // The z value carries the orthographic size, not depth. cutOrtho is used when
                    // positive, otherwise the rig's current orthSize; example: cutOrtho 5 sends
                    // (x, y, 5).
                    pos.z = cutOrtho;
                }
                else {
                    pos.z = cam.orthSize;
                }
                cam.CutToAt(pos);
            }
            else {
                cam.TransitionTo();
                cam.UpdatePositionImmediate();
            }
        }
        else {
            cam.TransitionTo();
        }

    }

    [CommandCategory("Camera")]
    [Depricated]
    public static void CutToCamFromPos(CameraRig cam, Transform startPos, float ortho) {
        Vector3 pos = startPos.position;
        pos.z = ortho;
        cam.CutToAt(pos);
    }

    [CommandCategory("Camera")]
    public static void LockCamera(bool doLock) {
        CameraRig.LockCamera(doLock);
    }

    /// <summary>
    /// Turning on starts the rig transition before locking the camera and showing the letterbox.
    /// Turning off releases the lock before starting the transition and hiding the letterbox. A
    /// null cam skips the transition in both cases.
    /// </summary>
    [CommandCategory("Camera")]
    public static void LetterboxMode(bool on, CameraRig cam) {
        if(on) {
            if(cam != null) {
                CutToCam(cam, false, null, 0f);
            }
            LockCamera(true);
            EngageLetterbox(true);
        }
        else {
            LockCamera(false);
            if(cam != null) {
                CutToCam(cam, false, null, 0f);
            }
            EngageLetterbox(false);
        }
    }

    [Depricated]
    [CommandCategory("Camera")]
    public static void CutTo(CameraMovementChain cam) {
        cam.CutTo();
    }

    [CommandCategory("Camera")]
    [Depricated]
    public static void CutToStartingAt(CameraMovementChain cam, Transform startPos, float ortho) {
        // z again carries the orthographic size, as in CutToCam.
        Vector3 pos = startPos.position;
        pos.z = ortho;
        cam.CutToAt(pos);
    }

    [Depricated]
    [CommandCategory( "Camera")]
    public static void TransitionTo(CameraMovementChain cam) {
        cam.TransitionTo();
    }

    #endregion
    #region Character

    [Depricated]
    [CommandCategory("Character")]
    public static void SetNPCDestination(NonPlayerCharacter character, Transform locator) {
        character.SetDestination(locator.position);
    }

    [NodeWidth(180)]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [CommandCategory("Character")]
    [HideNextLastPorts]
    [ParamDisplayName("characterID", "Character")]
    public static Actor GetCharacter(string characterID) {
        return CharacterDatabase.main.GetEntry(characterID).runtimeActor;
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    [HideNextLastPorts]
    [ParamDisplayName("characterID", "Character")]
    public static Transform GetCharacterBodyPart(string characterID, HumanBodyBones bodyPart = HumanBodyBones.Head) {
        return CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<Animator>().GetBoneTransform(bodyPart);
    }

    [CommandCategory("Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void SetCharacterMaterial(string characterID, Material material) {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().characterRenderer.material = material;
    }

    [CommandCategory("Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void SetCharacterLayer(string characterID, string layer) {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().characterRenderer.sortingLayerName = layer;
    }

    /// <summary>
    /// Places a character at a locator. When it has no live actor, the prefab is instantiated
    /// there; when it already has one, that actor is moved with TeleportCharacter instead of being
    /// duplicated.
    /// </summary>
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void SpawnCharacter(string characterID, Transform locator) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        // A missing entry or locator makes the command do nothing.
        if(entry != null && locator != null)
        {
            // The else branch casts the runtime actor to NonPlayerCharacter, which throws
            // InvalidCastException for any other actor type.
            if(entry.runtimeActor == null) UnityEngine.Object.Instantiate(entry.actorPrefab, locator.position, locator.rotation);
            else TeleportCharacter((NonPlayerCharacter)entry.runtimeActor, locator);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    [ParamDisplayName("characterID", "Character")]
    public static void DespawnCharacter(string characterID) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry != null && entry.runtimeActor != null)
        {
            // Destroys the actor's whole GameObject; Unity carries out Destroy after the current
            // update, so the actor is still present for the rest of this frame.
            UnityEngine.Object.Destroy(entry.runtimeActor.gameObject);
        }
    }

    /// <summary>
    /// Performs the same walk, wait and turn as MoveCharacterTo with waiting on, but takes a
    /// character reference instead of an ID.
    /// </summary>
    [Depricated]
    [CommandCategory("Character")]
    public static IEnumerator SetNPCDestinationAndWait(NonPlayerCharacter character, Transform locator, bool includeDirection = true) {
        character.SetDestination(locator.position);
        yield return null;
        while(character.isMoving) {
            yield return null;
        }
        if(includeDirection) {
            yield return null;
            FaceDirection(character, locator);
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Sends an NPC to a locator through navigation and can turn it to the locator's forward at the
    /// end. With wait false, the script continues at once while the walk and turn carry on by
    /// themselves. With exact true, it finishes with a straight glide onto the locator.
    /// </summary>
    [CommandCategory("Character")]
    [NodeWidth(200)]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [ParamDisplayName("includeDirection", "Direction")]
    public static IEnumerator MoveCharacterTo(string characterID, Transform locator, bool includeDirection = true, bool wait = true, bool exact = false) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null || entry.runtimeActor == null) {
            Debug.LogError($"MoveCharacterTo: Could not find character with ID: {characterID}");
            yield break;
        }
        NonPlayerCharacter character = (NonPlayerCharacter) entry.runtimeActor;
        if(character == null) {
            Debug.LogError($"Character '{entry.name}' is not spawned!");
            yield break;
        }
        character.SetDestination(locator.position);
        // The destination as the character reports it is kept, so it can be compared after the
        // walk.
        Vector3 dest = character.GetDestination();
        // One frame passes before isMoving is watched, giving the character a chance to start
        // moving first.
        yield return null;
        // WaitAndTurn runs through YieldHelper, so it keeps going even when this node does not
        // wait for it.
        Coroutine co = YieldHelper.StartCoroutine(WaitAndTurn(character, locator, includeDirection));
        if(wait) {
            yield return co;
            // The glide runs only if the destination is still the one set here, so a destination
            // changed by something else during the walk is not overridden.
            if(exact && character.GetDestination() == dest)
                yield return YieldHelper.StartCoroutine(MoveCharacterExactly(characterID, locator, includeDirection));
        }
    }

    /// <summary>
    /// Polls isMoving every frame, then waits one more frame, faces the locator's forward and
    /// pauses 0.25 seconds before returning.
    /// </summary>
    static IEnumerator WaitAndTurn(NonPlayerCharacter character, Transform locator, bool includeDirection) {
        while(character.isMoving) {
            yield return null;
        }
        if(includeDirection) {
            yield return null;
            FaceDirection(character, locator);
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Jumps an NPC to a locator, logging an error and doing nothing when either argument is null.
    /// </summary>
    [CommandCategory("Character")]
    public static void TeleportCharacter(NonPlayerCharacter character, Transform locator, bool includeDirection = true) {
        if(character == null) {
            Debug.LogError("Character is null in teleport character!");
            return;
        }
        if(locator == null)
        {
            Debug.LogError("Locator is null in teleport character!");
            return;
        }
        // The stored destination is set to the new spot as well, so it matches the position the
        // agent is placed at.
        character.SetDestination(locator.position);
        // NavMeshSurfaceType.Any lets the agent be placed on a surface of any type.
        character.agentRef.Place(locator.position, NavMeshSurfaceType.Any);
        if(includeDirection) FaceDirection(character, locator);
    }

    /// <summary>
    /// Glides a character in a straight line from its agent position to the locator, without
    /// pathing, turning to the locator's forward before and after.
    /// </summary>
    [Depricated]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static IEnumerator MoveCharacterExactly(string characterID, Transform locator, bool includeDirection = true) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"MoveCharacterExactly: Could not find character with ID: {characterID}");
            yield break;
        }
        NonPlayerCharacter character = (NonPlayerCharacter) entry.runtimeActor;
        // The direction parameters are zeroed first, so the Animator is not driven by the last
        // walking direction while the character is placed frame by frame.
        if(character.GetComponent<Animator>() != null) {
            character.GetComponent<Animator>().SetFloat("xDirection",0f);
            character.GetComponent<Animator>().SetFloat("yDirection",0f);
            character.GetComponent<Animator>().SetFloat("zDirection",0f);
        }
        Vector3 start = character.agentRef.currentPos;
        float t = 0;
        if(includeDirection) FaceDirection(character, locator);
        while(t < 1.0f) {
            // t grows by 4 per second, so the glide takes about 0.25 seconds, roughly 15 frames at
            // 60 fps. MoveTowards stops exactly at 1, so the last step lands on the locator and
            // the loop ends.
            t = Mathf.MoveTowards(t, 1.0f, Time.deltaTime*4.0f);
            Vector3 newPos = Vector3.Lerp(start, locator.position, t);
            // Both the destination and the placement follow the interpolated point each frame.
            character.SetDestination(newPos);
            character.agentRef.Place(newPos, NavMeshSurfaceType.Any);
            yield return null;
        }
        if(includeDirection) {
            FaceDirection(character, locator);
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Makes a character follow any component's transform. The follow band is targetDist minus 1 to
    /// targetDist plus 1, so the default 3 gives 2 to 4, the same band SetNPCFollow uses.
    /// </summary>
    [CommandCategory("Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void NPCFollow(string characterID, Component followObj, bool useWaypoints = true, float targetDist = 3.0f) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"NPCFollow: Could not find character with ID: {characterID}");
            return;
        }
        NonPlayerCharacter character = (NonPlayerCharacter) entry.runtimeActor;
        if(character == null) {
            Debug.LogError($"NPCFollow: Could not find runtime actor: {entry.name}");
            return;
        }
        character.SetFollow(followObj.transform, targetDist - 1.0f, targetDist + 1.0f);
        character.SetUseWaypoints(useWaypoints);
    }

    [Depricated]
    [CommandCategory("Character")]
    public static void SetNPCFollow(NonPlayerCharacter character, Component followObj, bool useWaypoints = true) {
        character.SetFollow(followObj.transform, 2.0f, 4.0f);
        character.SetUseWaypoints(useWaypoints);
    }

    /// <summary>
    /// Attaches a character to another object so that it moves with it.
    /// </summary>
    [CommandCategory("Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void ParentCharacterTo(string characterID, Transform obj) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"ParentCharacterTo: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        // The actor and its agent are disabled before parenting, so neither one moves the
        // character while it is attached; UnparentCharacter enables both again.
        actor.enabled = false;
        actor.agentRef.enabled = false;
        actor.transform.parent = obj;
    }

    [CommandCategory("Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void UnparentCharacter(string characterID) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        actor.enabled = true;
        actor.agentRef.enabled = true;
        actor.transform.parent = null;
        // The agent is placed again at the current world position, which may have changed while
        // the character was attached.
        actor.agentRef.Place(actor.transform.position, NavMeshSurfaceType.Any);
    }

    [CommandCategory("Character")]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void SetNPCWalkAhead(string characterID, Component followObj, Transform destination, float aheadDist = 8, bool waypoints = true)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"SetNPCWalkAhead: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        NonPlayerCharacter character = (NonPlayerCharacter)actor;
        // The follow band is fixed at 2 to 4, and aheadDist is passed as the walk-ahead distance.
        character.SetWalkAhead(followObj.transform, destination.position, 2f, 4f, aheadDist);
        character.SetUseWaypoints(waypoints);
    }

    [NodeWidth(180)]
    [CommandCategory("Character")]
    public static void StopNPCFollow(NonPlayerCharacter character) {
        character.StopFollow();
    }

    /// <summary>
    /// Turns a character using a locator. AlignWith faces the locator's forward. FaceTowards faces
    /// from the actor to the locator; example: actor at (0,0,0) and locator at (3,0,4) give the
    /// direction (3,0,4).
    /// </summary>
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void SetCharacterDirection(string characterID, Transform locator, CharacterAlignment alignment = CharacterAlignment.FaceTowards) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"SetCharacterDirection: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        switch(alignment) {
            case CharacterAlignment.AlignWith:
                actor.FaceDirection(locator.forward);
                break;
            case CharacterAlignment.FaceTowards:
                actor.FaceDirection(locator.position-actor.transform.position);
                break;
        }
    }

    /// <summary>
    /// Chooses how SetCharacterDirection uses the locator: its position or its forward.
    /// </summary>
    public enum CharacterAlignment {
        FaceTowards,
        AlignWith
    }

    /// <summary>
    /// Switches a named prop on or off through the actor's CharacterProps.
    /// </summary>
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void EnableProp(string characterID, string prop, bool on = true) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"EnableProp: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        CharacterProps props = actor.GetComponent<CharacterProps>();
        if(on) {
            props.EnableProp(prop);
        }
        else {
            props.DisableProp(prop);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    [ParamDisplayName("characterID", "Character")]
    public static void CloneProp(string characterID, string prop) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        CharacterProps props = actor.GetComponent<CharacterProps>();
        props.CloneProp(prop);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    [ParamDisplayName("characterID", "Character")]
    public static GameObject GetProp(string characterID, string prop) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        CharacterProps props = actor.GetComponent<CharacterProps>();
        return props.GetProp(prop);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    [ParamDisplayName("characterID", "Character")]
    public static Triggerable GetPropTriggerable(string characterID, string prop) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        CharacterProps props = actor.GetComponent<CharacterProps>();
        // GetComponent returns null when the prop has no Triggerable.
        return props.GetProp(prop).GetComponent<Triggerable>();
    }

    [Depricated]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void FaceDirection(Actor character, Transform directionLocator) {
        character.FaceDirection(directionLocator.forward);
    }

    [Depricated]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void FaceTowards(Actor character, Transform location) {
        character.FaceDirection(location.position-character.transform.position);
    }

    #endregion
    #region Character Look

    [NodeWidth(200)]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void LookAt(string characterID, Transform locator) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"LookAt: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        actor.LookAt(locator);
    }

    [CommandCategory("Character")]
    [NodeWidth(200)]
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void LookAway(string characterID) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"LookAway: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        actor.LookAway();
    }

    /// <summary>
    /// Makes a character look at a bone of another character, the head by default.
    /// </summary>
    [CommandCategory("Character")]
    [ParameterClassType("characterLookID", "CharacterSelectionParameter")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterLookID", "Target Char")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(200)]
    public static void LookAtCharacter(string characterID, string characterLookID, HumanBodyBones bodyPart = HumanBodyBones.Head) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"LookAtCharacter: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        // The look target is the bone transform returned by GetCharacterBodyPart.
        actor.LookAt(GetCharacterBodyPart(characterLookID, bodyPart));
    }

    /// <summary>
    /// Turns automatic looking at the current speaker off when locked is true, and back on when
    /// false.
    /// </summary>
    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [CommandCategory("Character")]
    [ParamDisplayName("locked", "Auto Off")]
    [NodeWidth(200)]
    public static void LockAutoLook(string characterID, bool locked) {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if(entry == null) {
            Debug.LogError($"LockAutoLook: Could not find character with ID: {characterID}");
            return;
        }
        Actor actor = entry.runtimeActor;
        // LookAway runs whether locked is true or false, dropping whatever look target the actor
        // has.
        actor.lookAtCurrentSpeaker = !locked;
        actor.LookAway();
    }

    [ParamDisplayName("characterID", "Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void AllowLookUp(string characterID, bool allow = true) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        actor.allowLookAnyDir = allow;
    }

    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(180)]
    [CommandCategory("Character")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void SetCharMaxSpeed(string characterID, float speed) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        actor.SetMaxSpeed(speed);
    }

    /// <summary>
    /// Holds the script until the character stops moving.
    /// </summary>
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [NodeWidth(180)]
    [CommandCategory("Character")]
    [ParamDisplayName("characterID", "Character")]
    public static IEnumerator WaitForDestination(string characterID) {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        // When the character is already still, the loop never runs and the node finishes in the
        // same frame.
        while(((NonPlayerCharacter)actor).isMoving) {
            yield return null;
        }
    }
    #endregion

    #region Debug
    [CommandCategory("Debug")]
    public static string IntToString(int val) {
        return val.ToString();
    }

    /// <summary>
    /// Converts a float to text for debug output.
    /// </summary>
    [CommandCategory("Debug")]
    public static string FloatToString(float val) {
        // float.ToString uses the current culture, so the decimal separator may be a comma.
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static string BoolToString(bool val) {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static void DebugLog(string Message) {
        UnityEngine.Debug.Log(Message);
    }

    [CommandCategory("Debug")]
    public static void DebugWarning(string Message) {
        UnityEngine.Debug.LogWarning(Message);
    }

    [CommandCategory("Debug")]
    public static void DebugError(string Message) {
        UnityEngine.Debug.LogError(Message);
    }
    #endregion

    #region Dialog

    /// <summary>
    /// Loads a dialog package by name.
    /// </summary>
    [CommandCategory("Dialogue")]
    [ParameterClassType("packageName", "PackageSelectionParameter")]
    [NodeWidth(300)]
    public static IEnumerator LoadDlgPack(string packageName, bool async = true) {
        // The node waits on whatever Dialog.LoadPackage returns.
        yield return Dialog.LoadPackage(packageName, async );
    }

    [ParameterClassType("packageName", "PackageSelectionParameter")]
    [CommandCategory("Dialogue")]
    [NodeWidth(300)]
    public static IEnumerator UnloadDlgPack(string packageName, bool async = true) {
        yield return Dialog.UnloadPackage(packageName, async );
    }

    /// <summary>
    /// Plays one dialog line on a given speaker, waits until it ends, then waits 0.25 seconds more.
    /// </summary>
    [Depricated]
    [CommandCategory("Dialogue")]
    public static IEnumerator PlayLine(Speaker speaker, string packageName, string lineID, float duration) {
        DialogLine line = Dialog.GetLine(packageName, lineID);
        speaker.PlayDialog(line, duration);
        while(speaker.isPlaying) {
            yield return null;
        }
        yield return new WaitForSeconds(0.25f);
    }

    /// <summary>
    /// Plays a list of dialog lines in order, starting at the index stored under the thread's
    /// lineAt metadata. Before each line it records the index and fires the parallel output for
    /// that index, so nodes wired to line i run as that line begins.
    /// </summary>
    [VariableChoiceNode("lineKeys", 74, 78)]
    [NodePainterType("PlayLinesCommandPainter")]
    [ParameterClassType("package", "PackageSelectionParameter")]
    [ParameterClassType("lineKeys", "DialogLinesListParameter")]
    [HideParamPort("package")]
    [HideParamPort("lineKeys")]
    [CommandCategory("Dialogue")]
    [NodeWidth(300)]
    public static IEnumerator PlayLines(string package, List<string> lineKeys, ScriptThreadMetaData data) {
        int lineAt = data.GetMetaData<int>("lineAt");
        for(int i = lineAt; i < lineKeys.Count; i++) {
            // Saving i before the line plays lets a later run of the node start at this line.
            data.SetMetaData<int>("lineAt", i);
            data.TriggerParallelThread(i);
            // One frame lets the parallel nodes run before the line is fetched, and 0.5 seconds
            // more pass when a thought bubble was spawned recently.
            yield return null;
            if(ThoughtBubble.wasSpawnedRecently) yield return new WaitForSeconds(0.5f);
            string key = lineKeys[i];
            DialogLine line = Dialog.GetLine(package, key);
            // A missing line is logged and skipped, and the loop goes on to the next key.
            if(line == null) {
                Debug.LogError($"Dialog Line '{key}' of package '{package}' could not be found. From script {data.threadRef.scriptRef.gameObject.name}");
                continue;
            }
            //Fix for not being loaded errors
            if(!line.isLoaded) {
                // The line is loaded in English, whatever language is currently selected.
                Debug.LogError($"WARNING: Dialog Line '{key}' of package '{package}' was loaded on the spot! consider pre-loading.");
                line.Load(SystemLanguage.English);
            }
            Speaker speaker=SpeakerFinder.main.FindSpeaker(line.character);
            // StopDialog is subscribed to the hard cancel only while this line plays and is
            // removed afterwards, so a hard cancel stops the current speaker and nothing else.
            data.onHardCancelled += speaker.StopDialog;
            speaker.PlayDialog(line, 0);
            while(speaker.isPlaying) yield return null;
            data.onHardCancelled -= speaker.StopDialog;
            // Together with the next wait this gives a 0.2-second gap between lines.
            yield return new WaitForSeconds(0.1f);
            yield return new WaitForSeconds(0.1f);
            // isCancelled is checked only here, after the line and its gap have finished.
            if(data.isCancelled) break;
        }
    }

    #endregion

    #region Choice
    /// <summary>
    /// Shows the player's three-way choice, optionally runs an idle script while waiting, and
    /// writes Left, Right, Top or Else under choicePath. Once the choice is closed, Any fires in
    /// parallel unless the thread was cancelled.
    /// </summary>
    [HideDefaultNextNode]
    [ParamDisplayName("interruptIdle", "Idle Intr")]
    [MultipleChoiceNode("Left", "Right", "Top", "Else", "Any")]
    [CommandCategory("Dialogue")]
    public static IEnumerator InitiateChoice(string left, string right, string top, float timeLimit = -1, Script idleScript = null, bool interruptIdle = false, ScriptThreadMetaData data = null) {
        PlayerCharacter character = PlayerCharacter.main;
        TalkSelection selection = character.InitiateChoice(left, right, top, timeLimit);
        // A hard cancel of the thread cancels the selection; the handler is removed again at the
        // end.
        data.onHardCancelled += selection.Cancel;
        if(idleScript != null) idleScript.Run();
        while(selection.selected == SelectedChoice.NoSelection && !data.isCancelled) {
            yield return null;
        }
        // If the thread is cancelled before a choice is made, selected stays NoSelection and no
        // path is written.
        if(selection.selected == SelectedChoice.Left)
            data.SetMetaData<string>("choicePath", "Left");
        if(selection.selected == SelectedChoice.Right)
            data.SetMetaData<string>("choicePath", "Right");
        if(selection.selected == SelectedChoice.Top)
            data.SetMetaData<string>("choicePath", "Top");
        if(selection.selected == SelectedChoice.Else)
            data.SetMetaData<string>("choicePath", "Else");
        if(idleScript != null) {
            // Else, or interruptIdle off, gives the idle script a soft stop and waits until it is
            // no longer busy. With interruptIdle on and Left, Right or Top chosen, a hard stop is
            // scheduled 0.25 seconds later and the node goes on at once.
            if(!interruptIdle || selection.selected == SelectedChoice.Else) {
                idleScript.Stop(true);
                while(idleScript.isBusy && !data.isCancelled) {
                    yield return null;
                }
                    
            }
            else {
                // The delayed stop runs on the idle script's own coroutine runner, so it does not
                // depend on this node.
                idleScript.StartCoroutine(StopScriptInTime(idleScript, 0.25f));
            }
        }
        // The selection is ended only after the idle script has been handled.
        selection.End();
        data.onHardCancelled -= selection.Cancel;
        if(!data.isCancelled) data.TriggerParallelThread("Any");
    }

    static IEnumerator StopScriptInTime(Script script, float time) {
        yield return new WaitForSeconds(time);
        // Passing false makes this a hard stop, since Stop's argument is the soft flag.
        script.Stop(false);
    }

    [CommandCategory("Dialogue")]
    public static void CancelChoice() {
        PlayerCharacter.main.CancelChoice();
    }
    #endregion
    #region Dialog Untranslated
    /// <summary>
    /// Shows untranslated text on a speaker and waits until it ends.
    /// </summary>
    [Depricated]
    [CommandCategory("Dialogue")]
    public static IEnumerator UntranslatedDialog(Speaker speaker, string text, float duration = 2) {
        // Turns the two characters backslash and n, as typed into a field, into a real newline.
        text = text.Replace("\\n", "\n");
        speaker.PlayDialog(text, duration);
        while(speaker.isPlaying) {

            yield return null;
        }
        yield break;
    }
    #endregion

    #region General

    /// <summary>
    /// Pauses the script thread for time seconds.
    /// </summary>
    [CommandCategory("General")]
    [NodeWidth(100)]
    [AlwaysActive]
    public static IEnumerator Wait(float time = 1) {
        // WaitForSeconds follows Time.timeScale, so SetTimeScale stretches or shortens this wait,
        // and at a timeScale of 0 it does not finish.
        yield return new WaitForSeconds(time);
    }

    #endregion

    #region Scripts
    /// <summary>
    /// The soft flag is passed straight to Pause.
    /// </summary>
    [CommandCategory("Scripts")]
    public static void InterruptScript(Script script, bool soft = true) {
        script.Pause(soft);
    }

    [CommandCategory("Scripts")]
    public static void ResumeScript(Script script) {
        script.Resume();
    }

    [CommandCategory("Scripts")]
    public static void StopScript(Script script, bool soft = true) {
        script.Stop(soft);
    }

    /// <summary>
    /// Logs the calling script's name and the target's name, then starts the target without waiting
    /// for it.
    /// </summary>
    [CommandCategory("Scripts")]
    public static void RunScript(Script script, ScriptThreadMetaData meta) {
        Debug.Log($"{meta.threadRef.scriptRef.name} calls {script.name}");
        script.Run();
    }

    /// <summary>
    /// Starts a script and holds this thread until it is no longer busy.
    /// </summary>
    [CommandCategory("Scripts")]
    public static IEnumerator RunScriptAndWait(Script script) {
        script.Run();
        // When the script is not busy right after Run, the node finishes in the same frame.
        while(script.isBusy) {
            yield return null;
        }
    }

    [CommandCategory("Scripts")]
    public static bool IsScriptRunning(Script script) {
        return script.isBusy;
    }

    [CommandCategory("Scripts")]
    public static IEnumerator WaitForScript(Script script) {
        while(script.isBusy) {
            yield return null;
        }
    }

    [CommandCategory("Scripts")]
    public static IEnumerator InterruptAndWait(Script script) {
        // A soft pause, followed by a wait until the script is no longer busy.
        script.Pause(true);
        while(script.isBusy) {
            yield return null;
        }
    }

    [CommandCategory("Scripts")]
    public static void RunScriptFromEntry(VelveZo.NightScript.Script script, string entryPoint) {
        // A false result is logged as an entry node that was not found.
        if(!script.RunFromEntryPoint(entryPoint)) {
            Debug.LogError($"Entry node '{entryPoint}' was not found!");
        }
    }

    [CommandCategory("Scripts")]
    public static void StopScriptsOnChannel(ScriptChannel channel, bool soft = true, ScriptThreadMetaData meta = null) {
        // The calling script is passed to StopChannel along with the soft flag.
        channel.StopChannel(soft, meta.threadRef.scriptRef);
    }

    /// <summary>
    /// Bookmarks the calling script at an entry point on its own channel.
    /// </summary>
    [CommandCategory("Scripts")]
    public static void SetBookmark(string entryPoint, ScriptThreadMetaData meta) {
        // A script that has no channel only logs an error, and no bookmark is set.
        if(meta.threadRef.scriptRef.channel != null) {
            meta.threadRef.scriptRef.channel.Bookmark(meta.threadRef.scriptRef, entryPoint);
        }
        else {
            Debug.LogError($"Tried setting bookmark to '{entryPoint}' but the script is not assigned to a channel!");
        }
    }

    [CommandCategory("Scripts")]
    public static void RunBookmark(ScriptChannel channel) {
        channel.RunBookmark();
    }

    [CommandCategory("Scripts")]
    public static void ClearBookmark(ScriptChannel channel) {
        channel.ClearBookmark();
    }

    /// <summary>
    /// Clears saved bookmark state.
    /// </summary>
    [CommandCategory("Scripts")]
    public static void ClearSavedBookmark()
    {
        // This goes through the channel manager's ClearAllStates, not just one channel's bookmark.
        ScriptChannel.ScriptChannelManager.main.ClearAllStates();
    }

    [CommandCategory("Scripts")]
    public static bool HasBookmark(ScriptChannel channel) {
        return channel.HasBookmark();
    }
    #endregion
    #region Math

    /// <summary>
    /// Straight-line distance in world space between two transforms.
    /// </summary>
    [CommandCategory("Math")]
    public static float DistanceBetween(Transform a, Transform b) {
        return (a.position-b.position).magnitude;
    }

    #endregion

    #region Player
    [AlwaysActive]
    [DisableCopies]
    [CommandCategory("General")]
    [HideNextLastPorts]
    [NodeWidth(150)]
    public static PlayerCharacter GetPlayerActor() {
        return PlayerCharacter.main;
    }

    /// <summary>
    /// Loads a scene at a spawn point with begin-on-load set and the menu not shown. It uses
    /// FadingLoadSequence unless loadSequence names a LevelLoadSequence type that can be created by
    /// reflection.
    /// </summary>
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [ParameterClassType("spawnPoint", "SpawnPointSelectionParameter")]
    [ParameterClassType("spawnPoint", "SpawnPointSelectionParameter")]
    [CommandCategory("General")]
    public static IEnumerator LoadScene(string scene, string spawnPoint, string loadSequence)
    {
        // Both loader flags are set before loading and stay set after it.
        LevelLoader.main.showMenuOnLoad=false;
        LevelLoader.main.beginSceneOnLoad=true;
        LevelLoadSequence seq = new FadingLoadSequence();
        if (!string.IsNullOrEmpty(loadSequence))
        {
            // Type.GetType needs an assembly-qualified name unless the type is in the calling
            // assembly or mscorlib; an unresolved name gives null and the fading default is kept.
            Type type = Type.GetType(loadSequence);
            if (type != null && typeof(LevelLoadSequence).IsAssignableFrom(type))
            {
                // Activator.CreateInstance needs a public parameterless constructor and throws
                // MissingMethodException without one.
                object sequence = Activator.CreateInstance(type);
                if(sequence!=null && sequence is LevelLoadSequence)
                    seq = (LevelLoadSequence)sequence;
            }
        }
        yield return LevelLoader.main.LoadLevel(scene, spawnPoint, seq);
    }

    [CommandCategory("General")]
    public static void SaveGame()
    {
        SaveUtility.SaveGame();
    }

    [CommandCategory("General")]
    public static void EnableAutoSave(bool on)
    {
        LevelLoader.main.autosaveEnabled = on;
    }

    [CommandCategory("General")]
    public static void UnloadGame()
    {
        SaveUtility.UnloadGame();
    }

    /// <summary>
    /// Deletes every profile and then unloads the current game.
    /// </summary>
    [CommandCategory("General")]
    public static void StartOver()
    {
        SaveUtility.DeleteAllProfiles();
        SaveUtility.UnloadGame();
    }

    [CommandCategory("General")]
    public static IEnumerator FadeToBlack(float time = 1)
    {
        yield return ColorCard.FadeToBlack(time);
    }

    [CommandCategory("General")]
    public static IEnumerator FadeToPicture(float time = 1)
    {
        yield return ColorCard.FadeToPicture(time);
    }

    /// <summary>
    /// Turns player control and global interactable use on or off together.
    /// </summary>
    [CommandCategory("General")]
    [NodeWidth(180)]
    public static void EnablePlayerControl(bool enable) {
        // The player is switched only if one exists, but global interactable use is switched in
        // either case.
        if(PlayerCharacter.main != null) PlayerCharacter.main.SetEnabled(enable);
        Interactable.EnableGlobalUse(enable);
    }

    /// <summary>
    /// Sets Unity's global time scale.
    /// </summary>
    [CommandCategory("General")]
    public static void SetTimeScale(float timeScale) {
        // This affects every time-scaled wait here, such as Wait and the deltaTime fades;
        // FadeVibration uses unscaled time and is not affected.
        Time.timeScale = timeScale;
    }

    [CommandCategory("General")]
    public static void ControllerVibrate(float amount, float leftWeight = 1, float rightWeight =1, float ltWeight = 0, float rtWeight = 0) {
        // All inputs are clamped to 0 through 1. Each motor gets amount times the larger of its
        // side weight and its trigger weight; example: amount 0.8, left 0.5 and lt 1 give 0.8 on
        // the left motor.
        amount = Mathf.Clamp01(amount);
        leftWeight = Mathf.Clamp01(leftWeight);
        rightWeight = Mathf.Clamp01(rightWeight); 
        ltWeight = Mathf.Clamp01(ltWeight);               
        rtWeight = Mathf.Clamp01(rtWeight);
        // Without an active InControl device nothing happens.
        if(InControl.InputManager.ActiveDevice != null)
            InControl.InputManager.ActiveDevice.Vibrate(amount*Mathf.Max(leftWeight,ltWeight), amount*Mathf.Max(rightWeight,rtWeight));
    }

    [CommandCategory("General")]
    public static void StopVibration() {
        // An amount of 0 sets both motors to 0.
        ControllerVibrate(0,1,1,0,0);
    }

    [CommandCategory("General")]
    public static void ControllerPulse(float duration, float amount, float endAmount = 0, float leftWeight = 1, float rightWeight =1, float ltWeight = 0, float rtWeight = 0) {
        // Runs as a detached coroutine, so the script does not wait for the pulse to end.
        YieldHelper.StartCoroutine(FadeVibration(amount, endAmount, leftWeight, rightWeight, ltWeight, rtWeight, duration));
    }

    /// <summary>
    /// Ramps the vibration from one amount to another over a number of seconds, then stops it.
    /// </summary>
    static IEnumerator FadeVibration(float from, float to, float left, float right, float lt, float rt, float seconds) {
        float t = 0;
        // Uses unscaled time, so the pulse runs even at a timeScale of 0. On the last frame t
        // divided by seconds may pass 1, and Mathf.Lerp clamps it. A duration of 0 or less skips
        // the loop and stops at once.
        while(t < seconds) {
            t += Time.unscaledDeltaTime;
            float amt = Mathf.Lerp(from, to, t/seconds);
            ControllerVibrate(amt, left,right,lt,rt);
            yield return null; 
        }
        StopVibration();
    }
    #endregion

    #region Game
    /// <summary>
    /// Points a trigger at a triggerable object.
    /// </summary>
    [CommandCategory("General")]
    public static void ConnectTrigger(Trigger trigger, Triggerable triggerable) {
        // Any triggerable the trigger held before is replaced.
        trigger.triggerable = triggerable;
    }
    #endregion
    #region Letterbox

    [CommandCategory("General")]
    public static void EngageLetterbox(bool enable = true) {
        Letterbox.main.Enable(enable);
    }

    #endregion

    #region Object
    /// <summary>
    /// Moves an object to a locator's world position, and copies its rotation too when rotation is
    /// true.
    /// </summary>
    [CommandCategory("General")]
    public static void SetObjectPosition(Transform obj, Transform locator, bool rotation) {
        obj.transform.position = locator.position;
        if(rotation) obj.transform.rotation = locator.rotation;
    }
    #endregion

    #region Social
    /// <summary>
    /// Reports an achievement as complete through Unity's Social API.
    /// </summary>
    [CommandCategory("Social")]
    public static void SetAchievement(string key) {
        // The user is authenticated first, and progress is reported only when that succeeds. Both
        // calls are asynchronous, so the node returns before either callback runs.
        Social.Active.Authenticate(Social.localUser, delegate (bool auth) {
            if(auth == true) {
                // Progress 100.0 is the value that marks an achievement complete.
                Social.Active.ReportProgress(key, 100.0, delegate(bool success) {
                    Debug.Log($"Achievment '{key}' success? {success}");
                });
            }
        });
    }
    #endregion

    #region Tutorials
    [CommandCategory("Tutorial")]
    public static void ActivateTutorial(string tutorial, float height = 0.25f) {
        PlayerCharacter.main.GetComponent<OverheadTutorial>().TriggerTutorial(tutorial, height);
    }

    [CommandCategory("Tutorial")]
    public static void EndTutorial() {
        PlayerCharacter.main.GetComponent<OverheadTutorial>().EndTutorial();
    }
    #endregion

    #region Nav

    [CommandCategory("Navigation")]
    public static void SetNavType(NavMeshTypeSwitch navSwitch, NavMeshSurfaceType surfaceType = NavMeshSurfaceType.Walk) {
        navSwitch.SetConstructNavType(surfaceType);
    }

    [CommandCategory("Navigation")]
    public static void SetNavJumpType(NavMeshTypeSwitch navSwitch, int up, int down) {
        navSwitch.construct.transitionAnimationIndexIn = up;
        navSwitch.construct.transitionAnimationIndexOut = down;
    }

    #endregion
            #region Literal Values
            /// <summary>
            /// Returns its parameter unchanged, so a typed value can feed other nodes' inputs;
            /// Float, String and Flag below work the same way.
            /// </summary>
            [CommandCategory("Literal Values")]
            [AlwaysActive]
            [HideNextLastPorts]
            [HideParamPort("value")]
            [NodeWidth(160)]
            public static int Integer(int value) {
                return value;
            }

            [CommandCategory("Literal Values")]
            [AlwaysActive]
            [HideNextLastPorts]
            [HideParamPort("value")]
            [NodeWidth(160)]
            public static float Float(float value) {
                return value;
            }

            [CommandCategory("Literal Values")]
            [AlwaysActive]
            [HideNextLastPorts]
            [HideParamPort("value")]
            [NodeWidth(160)]
            public static string String(string value) {
                return value;
            }

            [CommandCategory("Literal Values")]
            [AlwaysActive]
            [HideNextLastPorts]
            [HideParamPort("value")]
            [NodeWidth(160)]
            public static bool Flag(bool value) {
                return value;
            }
            #endregion

    #region Objects
    [CommandCategory("Objects")]
    public static void EnableCollider(Collider collider, bool on) {
        collider.enabled = on;
    }

    /// <summary>
    /// Fades a sprite to an alpha over a fixed 0.5 seconds; FadeUIObject takes the duration as a
    /// parameter.
    /// </summary>
    [CommandCategory("Objects")]
    public static void FadeObject(SpriteRenderer sprite, float alpha) {
        sprite.Fade(alpha,0.5f);
    }

    [CommandCategory("Objects")]
    public static void FadeUIObject(Graphic graphic, float alpha, float duration = 0.5f) {
            // ignoreTimeScale is false, so the fade follows Time.timeScale and pauses at 0.
            graphic.CrossFadeAlpha(alpha, duration,false);
    }

    [CommandCategory("Objects")]
    public static void ActivateObject(GameObject obj, bool active = true) {
        obj.SetActive(active);
    }

    /// <summary>
    /// Reports whether the object itself is set active.
    /// </summary>
    [HideNextLastPorts]
    [CommandCategory("Objects")]
    public static bool IsObjectActive(GameObject obj) {
        // activeSelf is the object's own flag, so it can be true while an inactive parent hides
        // the object.
        return obj.activeSelf;
    }

    [CommandCategory("Objects")]
    public static void EnableInteractable(Interactable trigger, bool enable = true) {
        trigger.EnableUse(enable);
    }

    [CommandCategory("Objects")]
    public static void EnableAllInteractables(bool enable = true) {
        Interactable.EnableGlobalUse(enable);
    }

    /// <summary>
    /// Moves a glowing object's intensity from its current value to a target over duration seconds.
    /// </summary>
    [CommandCategory("Objects")]
    public static IEnumerator FadeGlowingObject(GlowingObject obj, float intensity, float duration) {
        float startInten = obj.intensity;
        float t = 0f;
        while(t < 1.0f) {
            t += Time.deltaTime/duration;
            // Example: duration 2 at 60 fps takes about 120 frames. t can pass 1 on the last frame
            // and Lerp clamps it, so the intensity ends exactly on the target; a duration of 0
            // makes t infinite and reaches the target in one frame.
            obj.intensity = Mathf.Lerp(startInten, intensity, t);
            yield return null;
        }
    }

    #endregion

    #region Particles
    [CommandCategory("Particles")]
    public static void PlayParticle(ParticleSystem particle) {
        particle.Play();
    }

    /// <summary>
    /// Waits until the particle's emission fade has finished.
    /// </summary>
    [CommandCategory("Particles")]
    public static IEnumerator FadeParticle(FadeParticle particle, float targetPercent = 1, float time = 1) {
        yield return YieldHelper.StartCoroutine(particle.FadeEmission(targetPercent, time));
    }

    
    [CommandCategory("Particles")]
    public static void StopParticle(ParticleSystem particle) {
        particle.Stop();
    }
    #endregion

    #region Variables
    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(Int32))]
    [CommandCategory("Variables")]
    public static int GetInteger(string key) {
        return GlobalVariableManager.main.GetInt(key);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(float))]
    [CommandCategory("Variables")]
    public static float GetFloat(string key) {
        return GlobalVariableManager.main.GetFloat(key);
    }

    /// <summary>
    /// Reads the same flag as GetFlag.
    /// </summary>
    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(Boolean))]
    [CommandCategory("Variables")]
    [Depricated]
    public static bool GetBool(string key) {
        return GlobalVariableManager.main.GetFlag(key);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(Boolean))]
    [CommandCategory("Variables")]
    public static bool GetFlag(string key) {
        return GlobalVariableManager.main.GetFlag(key);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(string))]
    [CommandCategory("Variables")]
    public static string GetString(string key) {
        return GlobalVariableManager.main.GetString(key);
    }

    [ParameterClassType("key", "GlobalVariableParameter", typeof(int))]
    [CommandCategory("Variables")]
    public static void SetInteger(string key, int value) {
        GlobalVariableManager.main.SetInt(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(float))]
    public static void SetFloat(string key, float value) {
        GlobalVariableManager.main.SetFloat(key, value);
    }

    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [Depricated]
    [CommandCategory("Variables")]
    public static void SetBool(string key, bool value) {
        GlobalVariableManager.main.SetFlag(key, value);
    }

    /// <summary>
    /// Sets a global flag through the chat queue rather than at once, so the change is ordered with
    /// the thread's messages.
    /// </summary>
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [CommandCategory("Variables")]
    public static void SetFlag(string key, string thread = "", bool value = true, float delay = 0)
    {
        // An empty thread falls back to the last thread anything was queued on.
        if(thread == string.Empty) thread = CharacterChatQueue.lastQueuedThread;
        // Example: key met with value true gives [SetFlag=met][isOn=True].
        string message = $"[SetFlag={key}][isOn={value.ToString()}]";
        // The thread name is also passed as the character name, and the entry is queued with a
        // typing time of 0.
        FlipperGameManager.main.QueueMessage(thread, thread, message, delay, 0f);
    }

    /// <summary>
    /// Sets the flag immediately, without the chat queue.
    /// </summary>
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [CommandCategory("Variables")]
    public static void SetFlagNoQueue(string key, bool value = true)
    {
        GlobalVariableManager.main.SetFlag(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(string))]
    public static void SetString(string key, string value) {
        GlobalVariableManager.main.SetString(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(int))]
    public static void IncrementInteger(string key, int increment = 1) {
        // Reads the current value and writes it back with the increment added; example: 4 with
        // increment -1 becomes 3.
        GlobalVariableManager.main.SetInt(key, GlobalVariableManager.main.GetInt(key)+increment);
    }

    [AlwaysActive]
    [HideNextLastPorts]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(string))]
    [CommandCategory("Variables")]
    public static bool GetStringEqual(string key, string comparison)
    {
        // String equality in C# is ordinal and case-sensitive, so "Yes" and "yes" do not match.
        return GlobalVariableManager.main.GetString(key) == comparison;
    }
    #endregion

}
