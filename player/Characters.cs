// The host's part: see Scenes.cs. The player character and NPC prefabs (Actor, NavMesh2DAgent, an Animator with its
// states and StateMachineBehaviours, bones, Speaker, CharacterProps, CastShadow, OverheadTutorial) and the level's nav mesh.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VelveZo.Navigation2D;
using static Blocks;
using S = VelveZo.Navigation2D.NavMeshSurfaceType;

/// <summary>
/// Builds the player and companion prefabs, which share one Character builder, and lays out the
/// level's nav mesh from fixed node, face and link tables.
/// </summary>
public static class Characters
{
    public static void Register()
    {
        // Registers the Toon shader that Character looks up by name with Shader.Find, together
        // with its default property values.
        Host.RegisterShader("Characters/Toon", new Dictionary<string, object> { { "_Flat", 1f }, { "_VertOffset", 0.5f } });
        Host.RegisterShader("Glow", new Dictionary<string, object> { { "_Intensity", 1f } });
        // Player and Untagged are tags Unity ships with, so setting them on a new object needs no
        // project setup.
        Host.RegisterPrefab("Prefabs/PlayerCharacter", () => Character<PlayerCharacter>("PlayerCharacter", "Player", "Player", Color.green));
        Host.RegisterPrefab("Prefabs/Companion", () => Character<NonPlayerCharacter>("Companion", "Companion", "Untagged", new Color(0.5f, 0f, 1f)));
        Host.RegisterPrefab("Prefabs/Spark", () =>
        {
            var go = new GameObject("Spark");
            // The emission module is a struct that writes through to its particle system, so
            // setting rate on the copy changes the system.
            var emission = go.AddComponent<ParticleSystem>().emission;
            emission.rateOverTime = 10f;
            go.AddComponent<FadeParticle>();
            return go;
        });
    }

    /// <summary>
    /// Reuses a component of type T if one is already on the object, so a second copy is never
    /// added.
    /// </summary>
    static T Add<T>(GameObject go) where T : Component => go.GetComponent<T>() ?? go.AddComponent<T>();
    static B State<B>(System.Action<B> set = null) where B : StateMachineBehaviour
    {
        var b = ScriptableObject.CreateInstance<B>();
        set?.Invoke(b);
        return b;
    }
    /// <summary>
    /// The AI offset starts equal to the player offset, and a caller can override it per probe.
    /// </summary>
    static DriveAnimationOnNavMesh.Nav2DProbe Probe(S type, Vector3 offset, bool button) =>
        new DriveAnimationOnNavMesh.Nav2DProbe { surfaceType = type, offset = offset, aiOffset = offset, requireButtonPress = button };

    /// <summary>
    /// T must be a NonPlayerCharacter, so PlayerCharacter is one too, and the pc check below only
    /// adds the radio for the player.
    /// </summary>
    static GameObject Character<T>(string name, string actorName, string tag, Color color) where T : NonPlayerCharacter
    {
        var go = new GameObject(name) { tag = tag };
        var actor = go.AddComponent<T>();
        actor.actorName = actorName;
        var head = Go("Head", go, 0, 1.6f);
        var hand = Go("RightHand", go, 0.3f, 1f, 0.2f);
        var body = Go("Body", go);
        // Each character gets its own material instance of the Toon shader.
        body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Characters/Toon"));
        var phone = Go("Phone", go, 0, 0.5f);
        Add<CastShadow>(go).shadow = Go("Shadow", go);
        var props = Add<CharacterProps>(go);
        props.characterRenderer = body.GetComponent<MeshRenderer>();
        // "Phone" and "Hand" are the names the Action state's EnablePropState uses to mount the
        // phone.
        props.props.Add(new CharacterProps.CharacterPropEntry { name = "Phone", obj = phone });
        props.propMounts.Add(new CharacterProps.CharacterPropEntry { name = "Hand", obj = hand });
        var speaker = Add<Speaker>(go);
        speaker.characterName = actorName;
        speaker.bubbleColor = color;
        // The ?. leaves a bubble field null when Host.Prefab gives null.
        speaker.speakerBubblePrefab = Host.Prefab("Prefabs/SpeakerBubble")?.GetComponent<SpeakerBubble>();
        speaker.thoughtBubblePrefab = Host.Prefab("Prefabs/ThoughtBubble")?.GetComponent<ThoughtBubble>();
        // The overhead tutorial is added only when the prompt prefab exists. Each entry's ids
        // (interact, jump) are lower case, and its animations match TutorialPrompt's states, such
        // as Jump_Keyboard and Jump_Pad.
        var tutorial = Host.Prefab("Prefabs/TutorialPrompt");
        if (tutorial != null)
        {
            var overhead = Add<OverheadTutorial>(go);
            overhead.tutorialUIPrefab = tutorial.GetComponent<Animator>();
            foreach (var id in new[] { "Interact", "Jump" })
                overhead.tutorials.Add(new TutorialEntry { id = id.ToLower(), keyboardAnimation = id + "_Keyboard", xboxAnimation = id + "_Pad" });
        }
        var col = Add<CapsuleCollider>(go);
        // The capsule is centered 1 unit up so it stands on the feet. The kinematic body is moved
        // by root motion, not by physics.
        col.center = new Vector3(0, 1, 0);
        Add<Rigidbody>(go).isKinematic = true;
        if (actor is PlayerCharacter pc) pc.actualRadio = Go("Radio", go, 0, 2);

        var anim = Add<Animator>(go);
        anim.applyRootMotion = true;
        anim.SetBone(HumanBodyBones.Head, head.transform);
        anim.SetBone(HumanBodyBones.RightHand, hand.transform);
        // Names the controller's base layer FullBody; UpperBody is added later as layer 1.
        anim.EnsureController().GetLayerDefinition(0).name = "FullBody";
        // Normalizes the direction and then scales it by InputSpeed, so the input's length does
        // not change speed. For example, x 3, z 4 at speed 2 gives (1.2, 0, 1.6). Near-zero input
        // gives zero instead of normalizing noise.
        System.Func<Animator, Vector3> blend = a =>
        {
            var v = new Vector3(a.GetFloat("xDirection"), a.GetFloat("yDirection"), a.GetFloat("zDirection"));
            return v.sqrMagnitude > 1e-6f ? v.normalized * a.GetFloat("InputSpeed") : Vector3.zero;
        };
        // Walks on Normal ground. Its probes look ahead for a climb wall (which needs the button),
        // a root-animation gap and the AI-only strip.
        anim.AddState("Locomotion", 0, 1f, true, State<DriveAnimationOnNavMesh>(d =>
        {
            d.viableSurface = S.Normal;
            d.probes.Add(Probe(S.Climb, new Vector3(0, 0, 0.5f), true));
            d.probes.Add(Probe(S.RootAnimation, new Vector3(0, 0, 0.6f), false));
            d.probes.Add(Probe(S.AIOnly, new Vector3(0, 0, 0.5f), false));
        }), State<OcassionallyTriggerState>(o => o.maxVariation = 2), State<CapLookAtInfluenceState>(c => c.cap = 1f));
        anim.SetRootMotion("Locomotion", blend);
        // Onto the wall from below, or from the ledge (walking away from the wall's face) to hang below its top edge.
        foreach (var (state, up) in new[] { ("ClimbIn", 0.3f), ("ClimbDown", -1.5f) })
            anim.AddState(state, 0, 0.5f, false, State<SetMatchTargetPosition>(t => { t.offset = new Vector3(0, up, 0.6f); t.viableSurface = S.Climb; }), State<MatchTargetAnimState>(m => { m.viableSurface = S.Climb; m.targetSurface = S.Climb; m.matchEnd = 0.9f; m.rotationMatchWeight = 1f; m.projectionDir = Vector3.zero; }));
        // On the wall the state does not steer rotation and hides the shadow.
        anim.AddState("Climb", 0, 1f, true, State<DriveAnimationOnNavMesh>(d =>
        {
            d.viableSurface = S.Climb; d.controlRotation = false; d.enableShadow = false;
            // Off the wall at the top or the bottom, whichever way the player pushes; probes take no push from the AI, so its
            // lower probe reaches only below where it gets on from the ground.
            d.probes.Add(Probe(S.Normal, new Vector3(0, 0.6f, 0.5f), false));
            // The lower probe points back and down, off the wall's foot.
            d.probes.Add(Probe(S.Normal, new Vector3(0, -0.6f, -0.5f), false));
            // Only this probe gets its own AI offset, 0.2 back, instead of the one Probe copied
            // from its offset.
            d.probes[1].useAIOffset = true; d.probes[1].aiOffset = new Vector3(0, 0, -0.2f);
            // A probe only fires while the character pushes forward.
            d.probes.ForEach(p => p.requireForward = true);
        }), State<SetClimbingRotation>());
        anim.SetRootMotion("Climb", blend);
        anim.AddState("ClimbOut", 0, 0.5f, false, State<MatchTargetAnimState>(m => { m.targetSurface = S.Normal; m.matchEnd = 0.8f; m.tweenStart = 0.85f; }));
        // Matches onto Normal ground between 10% and 80% of the 0.6 s jump, turning fully to the
        // target.
        anim.AddState("Jump", 0, 0.6f, false, State<MatchTargetAnimState>(m => { m.targetSurface = S.Normal; m.matchStart = 0.1f; m.matchEnd = 0.8f; m.rotationMatchWeight = 1f; m.projectionDir = Vector3.zero; }));
        anim.AddState("TurnAround", 0, 0.4f, false, State<TurnAroundState>());
        anim.AddState("Sit", 0, 1f, false, State<SetMatchTargetPosition>(s => s.offset = new Vector3(0, 0, 1)),
            State<MatchTargetAnimState>(m => { m.matchEnd = 0.5f; m.tweenStart = 0.6f; }));
        // Keeps the character on the nav mesh. After 0.2 s the phone goes to the hand and a spark
        // spawns, plays a sound, raises the UpperBody layer and caps look-at at 0.1.
        anim.AddState("Action", 0, 1f, false, State<SimpleKeepOnNavMeshState>(), State<EnablePropState>(e => { e.prop = "Phone"; e.mount = "Hand"; e.delay = 0.2f; }),
            State<PlaySoundOnState>(p => p.clip = Resources.Load<AudioClip>("Audio/Placeholder")),
            State<SpawnPrefabState>(p => { p.prefab = Host.Prefab("Prefabs/Spark"); p.delay = 0.2f; }),
            State<SetLayerInfluenceState>(l => l.layer = "UpperBody"), State<CapLookAtInfluenceState>(c => c.cap = 0.1f));
        // Picks a random idle from its list, which holds only Stretch.
        anim.AddState("Idle2", 0, 1f, false, State<RandomIdleAnimState>(r => r.idleAnimStates.Add("Stretch")));
        anim.AddState("Stretch", 0, 0.5f, false);
        // Leave destroys the character on exit, and Gone loops without any way out.
        anim.AddState("Leave", 0, 0.5f, false, State<DestroyOnExitState>());
        anim.AddState("Gone", 0, 1f, true);
        // UpperBody starts at weight 0; Action's SetLayerInfluenceState names it.
        anim.AddLayer("UpperBody", 0f);
        anim.AddState("Empty", 1);
        anim.AddState("Wave", 1, 1f, false, State<PlayStateOnEnter>(p => p.anim = "Idle2"));
        // These parameter names are the ones the blend function and transitions read, so renaming
        // one must be done in both places.
        foreach (var f in new[] { "InputSpeed", "xDirection", "yDirection", "zDirection", "FootIncline", "Incline" })
            anim.AddParameter(f, AnimatorControllerParameterType.Float);
        anim.AddParameter("AnimIndex", AnimatorControllerParameterType.Int);
        anim.AddParameter("Climb", AnimatorControllerParameterType.Bool);
        foreach (var t in new[] { "TurnAround", "AnimTransition", "PersistentAction", "Action", "Sit", "Leave" })
            anim.AddParameter(t, AnimatorControllerParameterType.Trigger);
        // Unity checks transitions in order, so with Climb set and zDirection below 0 this one
        // wins and goes to ClimbDown. With zDirection 0.3 the next one goes to ClimbIn.
        anim.AddTransition("Locomotion", "ClimbDown", "Climb").Less("zDirection", 0f);
        anim.AddTransition("Locomotion", "ClimbIn", "Climb");
        foreach (var s in new[] { "ClimbIn", "ClimbDown" }) anim.AddTransition(s, "Climb", null, 0, 0f, 1f);
        // Leaves the wall once Climb is cleared.
        anim.AddTransition("Climb", "ClimbOut", "!Climb");
        anim.AddTransition("ClimbOut", "Locomotion", null, 0, 0f, 1f);
        anim.AddTransition("Locomotion", "Jump", "AnimTransition");
        anim.AddTransition("Locomotion", "TurnAround", "TurnAround");
        // Only idles when nearly still (InputSpeed below 0.1).
        anim.AddTransition("Locomotion", "Idle2", "PersistentAction").Less("InputSpeed", 0.1f);
        // A null source adds the transition from any state, fired by the trigger of the same name.
        foreach (var s in new[] { "Action", "Sit", "Leave" }) anim.AddTransition(null, s, s);
        foreach (var s in new[] { "Jump", "TurnAround", "Idle2", "Stretch", "Action", "Sit" }) anim.AddTransition(s, "Locomotion", null, 0, 0f, 1f);
        // Leave goes to Gone once its clip ends.
        anim.AddTransition("Leave", "Gone", null, 0, 0f, 1f);
        return go;
    }

    // ---- the level: a nav mesh of ground, a climb wall with a ledge, a jump gap (root animation), an AI-only strip, a path
    static readonly float[,] Nodes =
    {
        { 0, 0, 0, 1 }, { 6, 0, 0, 1 }, { 0, 0, 2, 1 }, { 6, 0, 2, 1 }, { 12, 0, 0, 0.8f }, { 12, 0, 2, 0.8f }, // 0-5 ground
        { 6, 3, 2, 1 }, { 12, 3, 2, 1 }, { 6, 3, 4, 1 }, { 12, 3, 4, 1 },                                // 6-9 wall top, ledge
        { 15, 0, 0, 0.8f }, { 15, 0, 2, 0.8f }, { 21, 0, 0, 0.8f }, { 21, 0, 2, 0.8f },                  // 10-13 past the gap
        { 0, 0, -2, 1 }, { 6, 0, -2, 1 }, { -6, 0, 2, 1 },                                               // 14-15 AI-only strip, 16 a path
    };
    /// <summary>
    /// Each row holds three node indices and a surface type number, which also becomes the link
    /// type of the face's edges.
    /// </summary>
    static readonly int[,] Faces =
    {
        { 0, 1, 2, 0 }, { 1, 3, 2, 0 }, { 1, 4, 3, 0 }, { 4, 5, 3, 0 }, { 3, 5, 6, 1 }, { 5, 7, 6, 1 },
        { 6, 7, 8, 0 }, { 7, 9, 8, 0 }, { 10, 12, 11, 0 }, { 12, 13, 11, 0 }, { 14, 15, 0, 3 }, { 15, 1, 0, 3 },
    };
    /// <summary>
    /// The first two pairs bridge the gap from x 12 to x 15 and become root-animation links; the
    /// last one connects to the path node.
    /// </summary>
    static readonly int[,] Links = { { 4, 10 }, { 5, 11 }, { 2, 16 } };

    /// <summary>The level's nav mesh (with its type switch), waypoints and the companion, under levelRoot.</summary>
    public static void BuildLevel(GameObject levelRoot)
    {
        var navGo = Go("NavMesh", levelRoot);
        var nav = navGo.AddComponent<NavMesh2D>();
        var nodes = new List<string>();
        // Each node is one JSON object with its local position and scale.
        for (int i = 0; i < Nodes.GetLength(0); i++)
            nodes.Add(Json(("localPos_x", Nodes[i, 0]), ("localPos_y", Nodes[i, 1]), ("localPos_z", Nodes[i, 2]), ("scale", Nodes[i, 3])));
        var links = new List<string>();
        var faces = new List<string>();
        var linked = new HashSet<(int, int)>();
        // Each face edge is stored once as a (min, max) pair, so the first face to reach an edge
        // sets its type. Edge 3–5 is first met in ground face {4,5,3}, so the climb face {3,5,6}
        // does not change it.
        for (int f = 0; f < Faces.GetLength(0); f++)
        {
            int[] n = { Faces[f, 0], Faces[f, 1], Faces[f, 2] };
            for (int k = 0; k < 3; k++)
            {
                int a = System.Math.Min(n[k], n[(k + 1) % 3]), b = System.Math.Max(n[k], n[(k + 1) % 3]);
                if (linked.Add((a, b))) links.Add(Json(("nodeIndex1", a), ("nodeIndex2", b), ("nodeLinkType", Faces[f, 3])));
            }
            // Every face gets the same animIn 1 and animOut 2.
            faces.Add(Json(("nodeIndex1", n[0]), ("nodeIndex2", n[1]), ("nodeIndex3", n[2]), ("surfaceType", Faces[f, 3]), ("animIn", 1), ("animOut", 2)));
        }
        for (int j = 0; j < Links.GetLength(0); j++)
            links.Add(Json(("nodeIndex1", Links[j, 0]), ("nodeIndex2", Links[j, 1]), ("nodeLinkType", (int)(j < 2 ? S.RootAnimation : S.Normal)), ("animUp", 3), ("animDown", 4)));
        // List quotes each object, so the three fields are arrays of JSON strings that
        // FromJsonOverwrite writes into the nav mesh's serialized fields.
        JsonUtility.FromJsonOverwrite("{\"_serializedNodes\":" + List(nodes) + ",\"_serializedLinks\":" + List(links) + ",\"_serializedFaces\":" + List(faces) + "}", nav);

        var gate = navGo.AddComponent<NavMeshTypeSwitch>();
        gate.navMesh = nav;
        // Nodes 4 and 10 are the ground corners on either side of the gap, at x 12 and x 15.
        gate.nodeIndices = new List<int> { 4, 10 };
        foreach (var p in new[] { new Vector3(3, 0, 1), new Vector3(9, 0, 1), new Vector3(18, 0, 1) })
            Go("Waypoint", levelRoot, p.x, p.y, p.z).AddComponent<Waypoint>();
        // Instantiate adds "(Clone)" to the name, so the name is set back to "Companion".
        var companion = Object.Instantiate(Host.Prefab("Prefabs/Companion"), new Vector3(2, 0, 1), Quaternion.identity, levelRoot.transform);
        companion.name = "Companion";
    }

    /// <summary>
    /// Builds one object from the pairs; a repeated key would make ToDictionary throw.
    /// </summary>
    static string Json(params (string key, object value)[] fields) =>
        MiniJSON.Json.Serialize(fields.ToDictionary(f => f.key, f => f.value));
    /// <summary>
    /// Escapes only quotes inside each item before wrapping it in quotes.
    /// </summary>
    static string List(List<string> items) => "[" + string.Join(",", items.Select(s => "\"" + s.Replace("\"", "\\\"") + "\"")) + "]";
}
