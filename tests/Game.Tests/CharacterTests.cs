/*
 * Exercises the game's characters inside a World test host. Each CharacterTests fact first calls
 * Level, then drives the game only through Host frames, simulated keys and taps, and the
 * StaticScriptCommands entry points. It then checks positions, animator states, material floats
 * and static flags. Small helpers build throwaway locator transforms, start command coroutines and
 * poll animator states frame by frame. CharacterRuleTests loads the scene on its own and checks
 * per-character match timings and which characters reach the persistence JSON.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VelveZo.Navigation2D;
using Xunit;

/// <summary>
/// Inherits World, which supplies Host and Restart; the facts share the two IDs below and the
/// player and companion references that Level sets.
/// </summary>
public class CharacterTests : World
{
    /// <summary>
    /// Character IDs in the form the script commands take; CompanionID resolves to the same NPC
    /// that Level finds at Level/Companion, as C5 checks with GetCharacter.
    /// </summary>
    const string PlayerID = "100000001", CompanionID = "100000002";
    /// <summary>
    /// Set by Level at the start of a fact; after a despawn, a destroy or a scene reload the
    /// references are read again, as C5 and C10 do.
    /// </summary>
    PlayerCharacter player;
    NonPlayerCharacter companion;

    /// <summary>
    /// Fixes a 1920x1080 screen at 96 dpi before loading, so the camera framing is the same in
    /// every run, and lets a frame pass after the load and after BeginScene before the characters
    /// are read.
    /// </summary>
    void Level()
    {
        Host.SetScreen(1920, 1080, 96);
        Host.LoadScene("Level1");
        Host.Frame();
        LevelLoader.main.BeginScene();
        Host.Frame();
        player = PlayerCharacter.main;
        // The companion is found by hierarchy path rather than by ID, so every fact depends on
        // that object path in Level1.
        companion = Host.Find("Level/Companion").GetComponent<NonPlayerCharacter>();
    }
    /// <summary>
    /// Creates a new scene object on each call, placed on the ground plane at (x, 0, z) and facing
    /// forward; Locator(10, 1, Vector3.left) is at (10, 0, 1) facing -x, which is what C2 compares
    /// against.
    /// </summary>
    static Transform Locator(float x, float z, Vector3 forward)
    {
        var t = new GameObject("Locator").transform;
        t.position = new Vector3(x, 0, z);
        t.forward = forward;
        return t;
    }
    /// <summary>
    /// Starts a script command as a coroutine and returns at once, so the caller must advance
    /// frames for the command to make progress.
    /// </summary>
    static void Run(System.Collections.IEnumerator command) => YieldHelper.StartCoroutine(command);
    static Animator Anim(Component c) => c.GetComponent<Animator>();
    /// <summary>
    /// During a transition the current state info still names the source state, so callers check
    /// only after waiting.
    /// </summary>
    static bool In(Component c, string state, int layer = 0) => Anim(c).GetCurrentAnimatorStateInfo(layer).IsName(state);
    /// <summary>
    /// Runs one frame per step, adding Host.frameLength each time, and returns true as soon as seen
    /// holds after a frame; for example, a 0.5 s wait with a 0.1 s frame length runs about five
    /// frames before giving up.
    /// </summary>
    static bool Within(float seconds, System.Func<bool> seen)
    {
        for (float t = 0; t < seconds; t += Host.frameLength) { Host.Frame(); if (seen()) return true; }
        return false;
    }

    [Fact]
    public void C1_Nav_mesh_loads_samples_paths_and_switches_types()
    {
        Level();
        var nav = Object.FindObjectOfType<NavMesh2D>();
        // The node and face counts pin the mesh baked into Level1; any edit to the level's nav
        // mesh changes them.
        Assert.Equal(17, nav.nodeCount);
        Assert.Equal(12, nav.faceCount);
        // Sampling from a point one unit above the ground snaps to the surface at y 0, within two
        // decimals.
        Assert.Equal(0f, nav.SamplePosition(new Vector3(3, 1, 1)).position.y, 2);
        var navigator = new NavMesh2DNavigator(nav);
        // A path from x 1 to x 11 exists across the ground mesh, so isPathSet turns true.
        navigator.SetPathFromTo(nav.SamplePosition(new Vector3(1, 0, 1)), nav.SamplePosition(new Vector3(11, 0, 1)));
        Assert.True(navigator.isPathSet);
        navigator.ClearPath();
        // After ClearPath, moving the path head does not rebuild a path, so isPathSet stays false.
        navigator.UpdatePathHead(nav.SamplePosition(new Vector3(2, 0, 1)));
        Assert.False(navigator.isPathSet);
        // Three linked nodes with no face over them are no Normal surface.
        nav.GetNode(0).AddLink(nav.GetNode(16), NavMeshSurfaceType.Normal);
        // Node 1 is expected back rather than node 16, which the link above has just joined to
        // node 0.
        Assert.Equal(nav.GetNode(1), nav.FindThirdNode(nav.GetNode(0), nav.GetNode(2), new Vector3(0, 0, 1), Vector3.left, NavMeshSurfaceType.Normal));
        // Without transitions the agent stays on the ground at the gap, not on the jump link.
        player.agentRef.Place(new Vector3(1, 0, 0.5f), NavMeshSurfaceType.Any, true);
        player.agentRef.SetPositionFromCurrent(new Vector3(14, 0, 0), NavMeshSurfaceType.Any, true, false);
        // The move aimed at x 14 ends at x 12, the end of the ground before the gap.
        Assert.Equal(12f, player.agentRef.currentPos.x, 2);
        var gate = Object.FindObjectOfType<NavMeshTypeSwitch>();
        // Both commands write into the switch's construct; the test reads back the surface type
        // and the index 5 given for transitions in.
        StaticScriptCommands.SetNavType(gate, NavMeshSurfaceType.Blocked);
        StaticScriptCommands.SetNavJumpType(gate, 5, 6);
        Assert.Equal(NavMeshSurfaceType.Blocked, gate.construct.surfaceType);
        Assert.Equal(5, gate.construct.transitionAnimationIndexIn);
    }

    [Fact]
    public void C2_MoveCharacterTo_walks_on_the_mesh_stops_and_turns()
    {
        Level();
        // The speed cap is set before the move; the 6 s run below has to cover the whole walk at
        // this cap.
        StaticScriptCommands.SetCharMaxSpeed(CompanionID, 4);
        Run(StaticScriptCommands.MoveCharacterTo(CompanionID, Locator(10, 1, Vector3.left)));
        // One frame after the coroutine starts, the companion already reports moving.
        Host.Frame();
        Assert.True(companion.isMoving);
        Host.Run(6f);
        Assert.False(companion.isMoving);
        // Arrival counts within 2 units of the locator's ground point (10, 0, 1), with the feet at
        // y 0.
        Assert.InRange((companion.transform.position - new Vector3(10, 0, 1)).magnitude, 0f, 2f);
        Assert.Equal(0f, companion.transform.position.y, 2);
        // A dot product above 0.9 means facing within about 26 degrees of the locator's left
        // direction.
        Assert.True(Vector3.Dot(companion.transform.forward, Vector3.left) > 0.9f);
        Assert.InRange(companion.transform.localScale.x, 0.8f, 0.99f);
    }

    [Fact]
    public void C3_Companion_follows_the_player_and_walks_ahead()
    {
        Level();
        StaticScriptCommands.NPCFollow(CompanionID, player, false, 3);
        // Holding D for 1.2 s takes the player past x 6; the next 4 s lets the follower close in
        // and stop before the gap is measured.
        Host.KeyDown(KeyCode.D);
        Host.Run(1.2f);
        Host.KeyUp(KeyCode.D);
        Host.Run(4f);
        float gap = (player.transform.position - companion.transform.position).magnitude;
        Assert.True(player.transform.position.x > 6);
        Assert.InRange(gap, 1f, 4.5f);
        // In walk-ahead mode toward the locator at (11, 0, 1), the companion is expected to stay 2
        // to 6 units ahead of the player along x.
        StaticScriptCommands.SetNPCWalkAhead(CompanionID, player, Locator(11, 1, Vector3.right), 4, false);
        // The transform and the nav agent are both set, so they agree on the player's new spot.
        player.transform.position = new Vector3(1, 0, 1);
        player.agentRef.Place(player.transform.position, NavMeshSurfaceType.Any);
        Host.Run(4f);
        Assert.InRange(companion.transform.position.x - player.transform.position.x, 2f, 6f);
        // StopNPCFollow takes the character object rather than the ID, and isMoving is false at
        // once, with no frame run.
        StaticScriptCommands.StopNPCFollow(companion);
        Assert.False(companion.isMoving);
    }

    [Fact]
    public void C4_Player_climbs_with_interact_held_companion_climbs_down_jumps_the_gap_and_turns()
    {
        Level();
        // Starting here, holding interact (Space) with W begins a climb within a second.
        player.agentRef.Place(new Vector3(9, 0, 1.5f), NavMeshSurfaceType.Any);
        Host.KeyDown(KeyCode.Space); Host.KeyDown(KeyCode.W);
        Host.Run(1f);
        Assert.True(Anim(player).GetBool("Climb"));
        // The Shadow child is hidden for the climb and is active again once the player is back in
        // Locomotion.
        Assert.False(player.transform.Find("Shadow").gameObject.activeSelf);
        Host.Run(3f);
        Host.KeyUp(KeyCode.Space); Host.KeyUp(KeyCode.W);
        Host.Run(1f);
        Assert.True(In(player, "Locomotion") && player.transform.Find("Shadow").gameObject.activeSelf);
        // The climb ends on top at height 3, with z between 2 and 4.
        Assert.Equal(3f, player.transform.position.y, 1);
        Assert.InRange(player.transform.position.z, 2f, 4f);
        // Interact with S reverses the climb, back down to y 0.
        Host.KeyDown(KeyCode.Space); Host.KeyDown(KeyCode.S);
        Host.Run(3.5f);
        Host.KeyUp(KeyCode.Space); Host.KeyUp(KeyCode.S);
        Host.Run(0.5f);
        Assert.True(In(player, "Locomotion"));
        Assert.Equal(0f, player.transform.position.y, 1);

        // The companion starts on top at (9, 3, 3.5) and is sent to a ground locator, so it must
        // climb down; Within allows up to 10 s for it to stop.
        companion.agentRef.Place(new Vector3(9, 3, 3.5f), NavMeshSurfaceType.Any);
        Run(StaticScriptCommands.MoveCharacterTo(CompanionID, Locator(1, 0.5f, Vector3.left)));
        Assert.True(Within(10f, () => !companion.isMoving));
        Assert.Equal(0f, companion.transform.position.y, 1);

        // Placed near the gap at x 10, 1.5 s of D takes the player over the jump past x 15, where
        // its x scale is exactly 0.8.
        player.agentRef.Place(new Vector3(10, 0, 0.3f), NavMeshSurfaceType.Any);
        Host.Frame();
        Host.KeyDown(KeyCode.D);
        Host.Run(1.5f);
        Host.KeyUp(KeyCode.D);
        Host.Run(1f);
        Assert.True(player.transform.position.x > 15f);
        Assert.Equal(0.8f, player.transform.localScale.x, 2);

        // Left for 0.8 s, then right: 0.2 s later the animator is in TurnAround, and after 0.6 s
        // more the player faces +x in Locomotion.
        player.agentRef.Place(new Vector3(-1, 0, 2), NavMeshSurfaceType.Any);
        Host.KeyDown(KeyCode.LeftArrow); Host.Run(0.8f); Host.KeyUp(KeyCode.LeftArrow);
        Host.KeyDown(KeyCode.RightArrow); Host.Run(0.2f);
        Assert.True(In(player, "TurnAround"));
        Host.Run(0.6f);
        Assert.True(player.transform.forward.x > 0.9f && In(player, "Locomotion"));

        // Stopping halfway up the wall: the root motion still rises more than the slowing move.
        Host.KeyUp(KeyCode.RightArrow);
        player.agentRef.Place(new Vector3(9, 0, 1.5f), NavMeshSurfaceType.Any);
        Host.KeyDown(KeyCode.Space); Host.KeyDown(KeyCode.W);
        // Waits until the player is partway up, above y 0.8, so that W is released in the middle
        // of the climb.
        Assert.True(Within(3f, () => player.transform.position.y > 0.8f));
        Host.KeyUp(KeyCode.W);
        Host.Run(0.5f);
        Assert.False(float.IsNaN(Anim(player).GetFloat("Incline")));
    }

    [Fact]
    public void C5_Character_commands_find_spawn_place_face_look_and_prop()
    {
        Level();
        // An ID resolves to the same instance found by path, and the default body part is the
        // child named Head.
        Assert.Same(companion, StaticScriptCommands.GetCharacter(CompanionID));
        Assert.Equal("Head", StaticScriptCommands.GetCharacterBodyPart(CompanionID).name);
        // The despawn needs a frame to take effect; after it the ID resolves to null.
        StaticScriptCommands.DespawnCharacter(CompanionID);
        Host.Frame();
        Assert.Null(StaticScriptCommands.GetCharacter(CompanionID));
        // The spawned character stands on the locator's ground point, (5, 0, 1).
        StaticScriptCommands.SpawnCharacter(CompanionID, Locator(5, 1, Vector3.right));
        var spawned = (NonPlayerCharacter)StaticScriptCommands.GetCharacter(CompanionID);
        Assert.Equal(0f, (new Vector3(5, 0, 1) - spawned.transform.position).magnitude, 2);
        // Teleport is given the instance and lands at x 8 after one frame.
        StaticScriptCommands.TeleportCharacter(spawned, Locator(8, 0.5f, Vector3.back));
        Host.Frame();
        Assert.Equal(8f, spawned.transform.position.x, 2);
        StaticScriptCommands.SetCharacterDirection(CompanionID, Locator(4, 0.5f, Vector3.left));
        StaticScriptCommands.SetCharMaxSpeed(CompanionID, 3);
        Assert.Equal(3f, spawned.curMaxSpeed);
        // With auto look locked, the LookAt target holds, and 2 s later the look-at weight is
        // above 0.
        StaticScriptCommands.LockAutoLook(CompanionID, true);
        StaticScriptCommands.LookAt(CompanionID, player.transform.Find("Head"));
        StaticScriptCommands.EnableProp(CompanionID, "Phone");
        Host.Run(2f);
        Assert.True(Vector3.Dot(spawned.transform.forward, Vector3.left) > 0.9f);
        var look = Host.AnimatorLookAt(Anim(spawned));
        Assert.True(look.weight > 0f);
        Assert.True(StaticScriptCommands.GetProp(CompanionID, "Phone").activeSelf);
        // _Flat reads 0 while the Phone prop is on and 1 once it is off, so the material flag
        // follows the prop.
        Assert.Equal(0f, spawned.GetComponent<CharacterProps>().characterRenderer.material.GetFloat("_Flat"));
        StaticScriptCommands.EnableProp(CompanionID, "Phone", false);
        Assert.Equal(1f, spawned.GetComponent<CharacterProps>().characterRenderer.material.GetFloat("_Flat"));
        // CloneProp leaves a copy named Phone(Clone) at the root of the scene.
        StaticScriptCommands.CloneProp(CompanionID, "Phone");
        Assert.Contains(Host.Objects(), o => o.name == "Phone(Clone)" && o.transform.parent == null);
        StaticScriptCommands.SetCharacterLayer(CompanionID, "Front");
        Assert.Equal("Front", spawned.GetComponent<CharacterProps>().characterRenderer.sortingLayerName);
        var car = Locator(12, 1, Vector3.forward);
        // The car stays the parent while it moves; UnparentCharacter detaches the character and
        // leaves its nav agent enabled.
        StaticScriptCommands.ParentCharacterTo(CompanionID, car);
        car.position += Vector3.left;
        Host.Run(0.2f);
        Assert.Same(car, spawned.transform.parent);
        StaticScriptCommands.UnparentCharacter(CompanionID);
        Host.Frame();
        Assert.True(spawned.transform.parent == null && spawned.agentRef.enabled);

        // A target beyond ten units is not looked at; a later actor of the same name outlives the earlier.
        StaticScriptCommands.LookAt(CompanionID, Locator(30, 1, Vector3.left));
        Host.Run(1f);
        Assert.Equal(0f, Host.AnimatorLookAt(Anim(spawned)).weight);
        var twin = Object.Instantiate(spawned.gameObject).GetComponent<Actor>();
        // Destroy completes only at the end of a frame, so a frame runs before the lookup by name.
        Object.Destroy(spawned.gameObject);
        Host.Frame();
        Assert.Same(twin, Actor.GetActorWithName("Companion"));
    }

    [Fact]
    public void C6_Animation_commands_reach_states_and_their_behaviours()
    {
        Level();
        var anim = Anim(companion);
        StaticScriptCommands.LockAutoLook(CompanionID, true);
        // With auto look locked, the look-at weight settles at 0.2 for this target within 1.5 s.
        StaticScriptCommands.LookAt(CompanionID, Locator(6, 1, Vector3.left));
        Host.Run(1.5f);
        Assert.Equal(0.2f, Host.AnimatorLookAt(anim).weight, 2);
        // Index 1 sets AnimIndex and enters Action, whose behaviours show the Phone child, spawn
        // one Spark, start a temp_audio source and raise layer 1 to full weight.
        StaticScriptCommands.TriggerCharacter(CompanionID, "Action", 1);
        Host.Run(0.5f);
        Assert.True(In(companion, "Action"));
        Assert.Equal(1, anim.GetInteger("AnimIndex"));
        Assert.True(companion.transform.Find("Phone").gameObject.activeSelf);
        Assert.Single(Host.Objects(), o => o.name == "Spark(Clone)");
        Assert.Contains(Host.Objects(), o => o.name == "temp_audio" && o.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1f, anim.GetLayerWeight(1));
        Host.Run(0.3f);
        // During Action the look weight falls to 0.09 to 0.15, and 1.5 s after the trigger the
        // state is back in Locomotion.
        Assert.InRange(Host.AnimatorLookAt(anim).weight, 0.09f, 0.15f);
        Host.Run(0.7f);
        Assert.True(In(companion, "Locomotion"));
        // SetTrigger on the animator with index 2 reaches Sit within one frame.
        StaticScriptCommands.SetTrigger(anim, "Sit", 2);
        Host.Frame();
        Assert.Equal(2, anim.GetInteger("AnimIndex"));
        Assert.True(In(companion, "Sit"));
        // Matching the Root to the locator over 0 to 0.5 of the clip brings the companion to x 5
        // within 0.6 s.
        Run(StaticScriptCommands.MatchAnimation(CompanionID, Locator(5, 1, Vector3.right), AvatarTarget.Root, 0f, 0.5f));
        Host.Run(0.6f);
        Assert.Equal(5f, companion.transform.position.x, 1);
        // Wave plays on layer 1 while the base layer is in Stretch; the base then returns to
        // Locomotion, and Within waits up to 21 s for Stretch to come back on its own.
        Run(StaticScriptCommands.AnimateCharacter(CompanionID, "UpperBody", "Wave", 0f));
        Host.Run(0.5f);
        Assert.True(In(companion, "Wave", 1) && In(companion, "Stretch"));
        Host.Run(0.5f);
        Assert.True(In(companion, "Locomotion") && Within(21f, () => In(companion, "Stretch")));

        // Both setters write the parameters at once, with no frame run.
        StaticScriptCommands.SetAnimIndex(CompanionID, 3);
        StaticScriptCommands.SetAnimatorBool(CompanionID, "Climb", true);
        Assert.True(anim.GetInteger("AnimIndex") == 3 && anim.GetBool("Climb"));
        StaticScriptCommands.SetAnimatorBool(CompanionID, "Climb", false);
        Host.Run(1f);
        // Layer 1 is crossfaded to Empty and layer 0 set to Stretch, and both states show after a
        // single frame.
        StaticScriptCommands.CrossFadeAnimation(companion, "Empty", 0f);
        StaticScriptCommands.AnimateActor(CompanionID, 0, "Stretch", 0f);
        Host.Frame();
        Assert.True(In(companion, "Empty", 1) && In(companion, "Stretch"));
        StaticScriptCommands.CrossFadeToAnimation(anim, "FullBody", "Locomotion", 0f);
        Host.Frame();
        Assert.True(In(companion, "Locomotion"));
        // The stored match location is (3, 0, 1.5); the AnimTransition trigger moves the companion
        // there within 1 s.
        StaticScriptCommands.SetMatchLocation(CompanionID, Locator(3, 1.5f, Vector3.right));
        StaticScriptCommands.TriggerActor("Companion", "AnimTransition");
        Host.Run(1f);
        Assert.Equal(3f, companion.transform.position.x, 1);
        Assert.Equal(1.5f, companion.transform.position.z, 1);
        // Leave removes the character, so its ID no longer resolves.
        StaticScriptCommands.TriggerSpecificAnimation(companion, "Leave");
        Host.Run(1f);
        Assert.Null(StaticScriptCommands.GetCharacter(CompanionID));
        // Host.Exceptions collects errors thrown while frames ran; none are allowed across this
        // whole fact.
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void C7_Keys_move_the_player_inside_the_frame_and_fast_forward()
    {
        Level();
        Host.SetScreen(1080, 1920, 401);   // the player's screen: the ledge rig's frame is x 14.6 to 21.4
        // Each hold ends with 0.2 s without the key, so the player stops before the next hold
        // starts.
        void Hold(KeyCode key, float seconds) { Host.KeyDown(key); Host.Run(seconds); Host.KeyUp(key); Host.Run(0.2f); }
        // Over the gap and back: the near side gives the camera back to the main rig, so the player walks on.
        Hold(KeyCode.RightArrow, 4f); Hold(KeyCode.UpArrow, 1f); Hold(KeyCode.RightArrow, 1f);
        Assert.True(player.transform.position.x > 15f);
        // Back left over the gap to below x 9; the extra second between the two holds runs with no
        // key down.
        Hold(KeyCode.LeftArrow, 2f); Host.Run(1f); Hold(KeyCode.LeftArrow, 1f);
        Assert.True(player.transform.position.x < 9f);
        // After a short step down, 2 s of left leaves the player at x -0.1 to 1, still inside the
        // main camera's 2D bounds.
        Hold(KeyCode.DownArrow, 0.4f);
        Host.KeyDown(KeyCode.LeftArrow);
        Host.Run(2f);
        Host.KeyUp(KeyCode.LeftArrow);
        Assert.InRange(player.transform.position.x, -0.1f, 1f);
        Assert.True(MathExtensions.Get2DBounds(Camera.main).Contains(player.transform.position));
        Host.KeyDown(KeyCode.RightArrow);
        Host.Run(1f);
        Host.KeyUp(KeyCode.RightArrow);
        Assert.True(player.transform.position.x > 4f);
        // LeftShift shows the radio; interacting with Space then examines the nearby sign exactly
        // once and hides the radio.
        Host.Key(KeyCode.LeftShift);
        Assert.True(player.actualRadio.activeSelf);
        int examined = 0;     // the level's sign, close by: its conversation runs to the end of the test
        // The handler is never removed, so it keeps counting for as long as the event lives.
        Interactable.onExamined += () => examined++;
        Host.Run(0.2f);
        Host.Key(KeyCode.Space);
        Assert.Equal(1, examined);
        Assert.False(player.actualRadio.activeSelf);
        // Each pad button selects one choice, 2 Left, 1 Right, 3 Top, after a second for the
        // choice to appear.
        foreach (var (key, pick) in new[] { (KeyCode.JoystickButton2, SelectedChoice.Left), (KeyCode.JoystickButton1, SelectedChoice.Right), (KeyCode.JoystickButton3, SelectedChoice.Top) })
        {
            var choice = player.InitiateChoice("Yes", "No", "Maybe");
            Host.Run(1f);
            Host.Key(key);
            Assert.Equal(pick, choice.selected);
        }
        // While the right bracket is held the time scale is 5 after two frames; releasing it gives
        // 1 again.
        Host.KeyDown(KeyCode.RightBracket); Host.Frame(); Host.Frame();
        Assert.Equal(5f, Time.timeScale);
        Host.KeyUp(KeyCode.RightBracket); Host.Frame(); Host.Frame();
        Assert.Equal(1f, Time.timeScale);
        // With the sign's conversation still running, 1 s of left still moves the player 1 to 2.2
        // units.
        Assert.True(ConversationMode.isConversationHappening);
        float x = player.transform.position.x;
        Host.KeyDown(KeyCode.LeftArrow);
        Host.Run(1f);
        Host.KeyUp(KeyCode.LeftArrow);
        Assert.InRange(x - player.transform.position.x, 1f, 2.2f);
    }

    [Fact]
    public void C8_Pause_freezes_time_and_resume_restores_it()
    {
        Level();
        // Escape pauses at once: time scale 0, audio paused and a PauseMenu in the scene.
        Host.Key(KeyCode.Escape);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(AudioListener.pause);
        Assert.NotNull(Object.FindObjectOfType<PauseMenu>());
        Assert.True(Host.Tap("PauseMenu(Clone)/OpenSettings"));     // its buttons open the settings and the debug menu
        Assert.True(Host.Tap("PauseMenu(Clone)/OpenDebug"));
        Host.Run(0.5f);
        // Both panels are on screen together, and the debug list shows sign_read unchecked.
        Assert.Contains("Display settings", Host.ScreenText());
        Assert.Contains("[ ] sign_read", Host.ScreenText());
        // Resume restores time and audio, and the menu is gone after a second.
        Assert.True(Host.Tap("PauseMenu(Clone)/Resume"));
        Host.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(AudioListener.pause);
        Assert.Null(Object.FindObjectOfType<PauseMenu>());

        // While paused the pause key closes the menu again; the rest of the input stays off.
        Host.Key(KeyCode.Escape);
        // LeftShift while paused leaves the radio hidden.
        Host.Key(KeyCode.LeftShift);
        Assert.False(player.actualRadio.activeSelf);
        Host.Key(KeyCode.Escape);
        Host.Run(1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<PauseMenu>());
    }

    [Fact]
    public void C9_A_pad_press_switches_to_controller_mode_and_glyphs()
    {
        Level();
        // A glyph made at runtime picks its sprite on its first frame, which is KeySpace in
        // keyboard mode.
        var glyph = new GameObject("Glyph").AddComponent<Image>().gameObject.AddComponent<ControllerButtonSprite>();
        Host.Frame();
        Assert.Equal("KeySpace", glyph.GetComponent<Image>().sprite.name);
        ControlMode changed = ControlMode.KeyboardMouse;
        ControlModeManager.main.onModeChanged += m => changed = m;
        // One press and release of pad button 0 switches the mode to Controller and hides the
        // cursor.
        Host.KeyDown(KeyCode.JoystickButton0); Host.Frame(); Host.KeyUp(KeyCode.JoystickButton0); Host.Frame();
        Assert.Equal(ControlMode.Controller, changed);
        Assert.False(Cursor.visible);
        // Toggling enabled makes the glyph read the mode again, now giving Xbox360A.
        glyph.enabled = false; glyph.enabled = true;
        Assert.Equal("Xbox360A", glyph.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void C10_Party_is_saved_and_sent_NPCs_come_back_when_their_scene_begins()
    {
        Level();
        // Party state is static, so it is cleared before the toggle adds to it.
        Party.ClearParty();
        var toggle = new GameObject("Toggle").AddComponent<Toggle>();
        var member = toggle.gameObject.AddComponent<PartyMemberToggle>();
        member.characterID = CompanionID;
        // A persistent listener, like one set in the inspector, so the toggle's value change calls
        // OnToggle on the member.
        Host.AddPersistentListener(toggle.onValueChanged, member, "OnToggle");
        Host.Frame();
        Host.Tap(toggle.gameObject);
        Assert.True(Party.IsInParty(CompanionID));
        // The destination x 9 is set before saving, so the save records it.
        companion.SetDestination(new Vector3(9, 0, 1));
        SaveUtility.SaveGameAs("p1");
        // Loading restores membership, and the toggle, still in the scene, shows it.
        Party.ClearParty();
        SaveUtility.LoadGame("p1");
        Assert.True(Party.IsInParty(CompanionID) && toggle.isOn);
        // The save is loaded before Level1 so that BeginScene brings the companion back at the
        // saved x 9; the reference is fetched again from the new scene.
        Restart();
        SaveUtility.LoadGame("p1");
        Host.LoadScene("Level1");
        Host.Frame();
        LevelLoader.main.BeginScene();
        companion = (NonPlayerCharacter)StaticScriptCommands.GetCharacter(CompanionID);
        Assert.Equal(9f, companion.transform.position.x, 1);
        // Resets the persistence state so the saved companion does not carry into other facts.
        CharacterPersistance.main.ResetState();
    }

    [Fact]
    public void C11_Scene_helpers_spawn_follow_glow_react_to_the_mouse_and_drive_particles()
    {
        Level();
        var spawner = new GameObject("Spawner").AddComponent<Spawner>();
        spawner.spawnPrefab = Host.Prefab("Prefabs/Spark");
        // Two spawns allowed under ExplicitAny, so both calls make a Spark, and lastSpawnedObject
        // is the newest one.
        spawner.maxSimultaneousSpawns = 2;
        spawner.spawnSchedule = Spawner.SpawnSchedule.ExplicitAny;
        spawner.Spawn(); spawner.Spawn();
        Assert.Same(Host.Objects().Last(o => o.name == "Spark(Clone)"), spawner.lastSpawnedObject);
        var spark = spawner.lastSpawnedObject;
        StaticScriptCommands.ActivateObject(spark, false);
        Assert.False(StaticScriptCommands.IsObjectActive(spark));
        StaticScriptCommands.ActivateObject(spark);
        StaticScriptCommands.PlayParticle(spark.GetComponent<ParticleSystem>());
        Run(StaticScriptCommands.FadeParticle(spark.GetComponent<FadeParticle>(), 0.5f, 0.5f));
        Host.Run(1f);
        Assert.Equal(5f, spark.GetComponent<ParticleSystem>().emission.rateOverTimeMultiplier);
        // Stop and Play take effect at once, with no frame run.
        StaticScriptCommands.StopParticle(spark.GetComponent<ParticleSystem>());
        Assert.False(spark.GetComponent<ParticleSystem>().isPlaying);
        StaticScriptCommands.PlayParticle(spark.GetComponent<ParticleSystem>());
        Assert.True(spark.GetComponent<ParticleSystem>().isPlaying);

        var box = new GameObject("Box").AddComponent<BoxCollider>();
        box.transform.position = new Vector3(5, 1, 0);
        var mouse = box.gameObject.AddComponent<MouseEvents>();
        var light = box.gameObject.AddComponent<Light>();
        box.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Glow"));
        var glow = box.gameObject.AddComponent<GlowingObject>();
        // Persistent listeners call the property setters by name: hover start turns the light off,
        // and mouse-up sets the glow to 3.
        Host.AddPersistentListener(mouse.onHoverStart, light, "set_enabled", false);
        Host.AddPersistentListener(mouse.onClickUp, glow, "set_intensity", 3f);
        Host.Frame();
        // The pointer moves to the box's screen point, and the next frame raises hover start.
        Host.MousePosition(Camera.main.WorldToScreenPoint(box.transform.position));
        Host.Frame();
        Assert.False(light.enabled);
        Host.Key(KeyCode.Mouse0);
        // The intensity is read back from the renderer's material instance.
        Assert.Equal(3f, box.GetComponent<MeshRenderer>().material.GetFloat("_Intensity"));
        // The fade to 1 over 0.5 s completes inside the 1 s run.
        Run(StaticScriptCommands.FadeGlowingObject(glow, 1f, 0.5f));
        Host.Run(1f);
        Assert.Equal(1f, box.GetComponent<MeshRenderer>().material.GetFloat("_Intensity"));
        // With constantUpdate, a child off while the glow changed takes it up when it comes back.
        var bulb = new GameObject("Bulb").AddComponent<MeshRenderer>();
        bulb.sharedMaterial = new Material(Shader.Find("Glow"));
        var lamp = new GameObject("Lamp");
        bulb.transform.SetParent(lamp.transform);
        var lampGlow = lamp.AddComponent<GlowingObject>();
        lampGlow.constantUpdate = true;
        bulb.gameObject.SetActive(false);
        lampGlow.intensity = 2f;
        Host.Frame();
        bulb.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal(2f, bulb.material.GetFloat("_Intensity"));
        Host.AddPersistentListener(mouse.onHoverEnd, light, "set_enabled", true);
        // Disabling the collider under the pointer raises hover end, which turns the light back
        // on.
        StaticScriptCommands.EnableCollider(box, false);
        Host.Frame();
        Assert.True(light.enabled);
        var sprite = new GameObject("Sprite").AddComponent<SpriteRenderer>();
        var image = new GameObject("Image").AddComponent<Image>();
        // The sprite and UI fades reach alpha 0.2 and 0.3 within 0.6 s; the UI alpha is read from
        // the canvas renderer.
        StaticScriptCommands.FadeObject(sprite, 0.2f);
        StaticScriptCommands.FadeUIObject(image, 0.3f);
        Host.Run(0.6f);
        Assert.Equal(0.2f, sprite.color.a, 3);
        Assert.Equal(0.3f, image.canvasRenderer.GetAlpha(), 3);

        // Following a fixed locator with the true flag, the companion is expected between x 8 and
        // 10 after 4 s.
        StaticScriptCommands.NPCFollow(CompanionID, Locator(6.5f, 1, Vector3.right), true, 1.5f);
        Host.Run(4f);
        Assert.InRange(companion.transform.position.x, 8f, 10f);
        var head = companion.transform.Find("Head");
        var follower = new GameObject("Follower").AddComponent<FollowObject>();
        // After one frame, FollowObject sits one unit above its target and FollowCharacter sits on
        // the Head; a locked axis keeps the follower's start value, 0 here since each is created
        // at the origin.
        follower.obj = companion.transform;
        follower.offset = Vector3.up;
        var byId = new GameObject("ById").AddComponent<FollowCharacter>();
        byId.characterID = CompanionID;
        byId.followBodyPart = true;
        var locked = new GameObject("Locked").AddComponent<FollowObjectWithLocks>();
        locked.obj = head;
        locked.lockY = true;
        var twoLocks = new GameObject("TwoLocks").AddComponent<FollowObjectWithLocks>();
        twoLocks.obj = head;
        twoLocks.lockX = twoLocks.lockZ = true;
        Host.Frame();
        Assert.Equal(companion.transform.position + Vector3.up, follower.transform.position);
        Assert.Equal(head.position, byId.transform.position);
        Assert.Equal(0f, (new Vector3(head.position.x, 0, head.position.z) - locked.transform.position).magnitude, 3);
        Assert.Equal(new Vector3(0, head.position.y, 0), twoLocks.transform.position);

        // One unit left of the sign makes it currentClose; disabling that one clears it at once,
        // while the global switch needs frames in both directions.
        var sign = Host.Find("Level/Sign").GetComponent<Interactable>();
        player.transform.position = sign.transform.position + Vector3.left;
        player.agentRef.Place(player.transform.position, NavMeshSurfaceType.Any);
        Host.Run(0.2f);
        Assert.Same(sign, Interactable.currentClose);
        StaticScriptCommands.EnableInteractable(sign, false);
        Assert.Null(Interactable.currentClose);
        StaticScriptCommands.EnableInteractable(sign);
        StaticScriptCommands.EnableAllInteractables(false);
        Host.Run(0.2f);
        Assert.Null(Interactable.currentClose);
        StaticScriptCommands.EnableAllInteractables();
        Host.Run(0.2f);
        Assert.Same(sign, Interactable.currentClose);
    }
}

/// <summary>
/// Loads Level1 without Level's screen setup and reads the player through PlayerCharacter.main.
/// </summary>
public class CharacterRuleTests : World
{
    [Fact]
    public void Alt_timings_and_persistence_follow_the_scene_actor()
    {
        Host.LoadScene("Level1");
        Host.Frame();
        LevelLoader.main.BeginScene();
        var companion = (NonPlayerCharacter)StaticScriptCommands.GetCharacter("100000002");
        var anim = companion.GetComponent<Animator>();
        // Every MatchTargetAnimState on the companion gets a timing for its ID that matches from
        // 0.9 to 1 of a 1 s clip; the player gets none.
        foreach (var m in anim.GetBehaviours<MatchTargetAnimState>())
            m.altTimings.Add(new MatchTargetAnimState.MatchTiming { characterID = "100000002", matchSet = 0.9f, matchStart = 0.9f, matchEnd = 1f, clipLength = 1f });
        var target = new GameObject("Target").transform;
        target.position = new Vector3(4, 0, 1);
        StaticScriptCommands.SetMatchLocation("100000002", target);
        // 0.3 s into Jump the companion, on its late timing, is not yet matching, while the
        // player, on the default timing, already is.
        anim.Play("Jump");
        PlayerCharacter.main.GetComponent<Animator>().Play("Jump");
        Host.Run(0.3f);
        Assert.False(anim.isMatchingTarget);
        Assert.True(PlayerCharacter.main.GetComponent<Animator>().isMatchingTarget);

        // A destination set with true leaves the companion out of the saved JSON; set without it,
        // the ID appears.
        companion.SetDestination(new Vector3(5, 0, 1), true);
        Assert.DoesNotContain("100000002", CharacterPersistance.main.SaveStateToJSON());
        companion.SetDestination(new Vector3(5, 0, 1));
        Assert.Contains("100000002", CharacterPersistance.main.SaveStateToJSON());
    }
}
