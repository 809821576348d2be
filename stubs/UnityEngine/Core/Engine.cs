// Stand-in for the Unity engine (UnityEngine): the player loop. It keeps the live objects, sends the messages in
// Unity's order, steps coroutines, Invoke and delayed Destroy, and loads scenes. The host drives it through Host.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal struct InvokeEntry
        {
            public string method; public float time; public float repeat;
            public InvokeEntry(string m, float t, float r) { method = m; time = t; repeat = r; }
        }

        /// <summary>Root objects of every loaded scene (and DontDestroyOnLoad), in order.</summary>
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        internal static readonly List<Exception> s_Exceptions = new List<Exception>();
        internal static readonly List<string> s_GuiLines = new List<string>();
        internal static bool s_InFrame;
        internal static bool s_InGUI;

        // Scene and prefab building: objects made then wait for the end of the build before Awake.
        internal static int s_BuildingPrefab;
        internal static Scene? s_BuildingScene;
        static readonly List<Component> s_Deferred = new List<Component>();

        internal static void ReportException(Exception e)
        {
            s_Exceptions.Add(e);
            Debug.LogException(e);
        }

        // ---------- registry ----------
        internal static void Register(GameObject go)
        {
            if (s_BuildingPrefab > 0) { go.m_IsPrefab = true; return; }
            AddRoot(go, s_BuildingScene ?? SceneManager.GetActiveScene());
        }
        internal static Scene SceneOfNewRoot(GameObject go) => go.m_Scene.IsValid() ? go.m_Scene : (s_BuildingScene ?? SceneManager.GetActiveScene());
        internal static void AddRoot(GameObject go, Scene scene)
        {
            if (go.m_IsPrefab) return;
            go.m_Scene = scene;
            if (!s_Roots.Contains(go)) s_Roots.Add(go);
        }
        internal static void RemoveRoot(GameObject go) => s_Roots.Remove(go);
        internal static List<Transform> RootTransforms(GameObject go) => s_Roots.Where(r => r.m_Scene == go.m_Scene).Select(r => r.transform).ToList();
        internal static void ReorderRoots(GameObject go, List<Transform> order)
        {
            var others = s_Roots.Where(r => r.m_Scene != go.m_Scene).ToList();
            s_Roots.Clear();
            s_Roots.AddRange(others);
            s_Roots.AddRange(order.Select(t => t.gameObject));
        }
        internal static IEnumerable<GameObject> RootObjects() => s_Roots.Where(g => !g.m_Destroyed).ToArray();
        internal static IEnumerable<GameObject> RootObjects(Scene s) => s_Roots.Where(g => !g.m_Destroyed && g.m_Scene == s).ToArray();

        /// <summary>Every live object, depth first in hierarchy order.</summary>
        internal static IEnumerable<GameObject> LiveObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in s_Roots.ToArray()) Walk(r, list);
            return list;
        }
        static void Walk(GameObject go, List<GameObject> list)
        {
            if (go.m_Destroyed) return;
            list.Add(go);
            foreach (var c in go.transform.m_Children.ToArray()) Walk(c.gameObject, list);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return s_ScriptableObjects.Where(s => !s.m_Destroyed && type.IsInstanceOfType(s)).ToArray();
            if (type == typeof(GameObject)) return LiveObjects().Where(g => g.activeInHierarchy).ToArray();
            var result = new List<Object>();
            foreach (var go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) result.Add(c);
            }
            return result;
        }

        // ---------- lifecycle ----------
        internal static void ComponentAdded(Component c)
        {
            var go = c.m_GameObject;
            SerializationRules.FillNulls(c, 0);
            if (go.m_IsPrefab) return;
            if (s_BuildingScene != null) { s_Deferred.Add(c); return; }
            if (go.activeInHierarchy) AwakeAndEnable(c);
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) Messages.Call(c, "Awake");
            }
            if (c.m_Destroyed || !c.m_GameObject.activeInHierarchy) return;
            if (c is Behaviour b) { if (b.m_Enabled) Enable(b); }
            else c.EngineEnable();
        }
        static void Enable(Behaviour b)
        {
            b.EngineEnable();
            if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
        }
        static void Disable(Behaviour b)
        {
            if (b is MonoBehaviour mb) Messages.Call(mb, "OnDisable");
            b.EngineDisable();
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled) Enable(b); else Disable(b);
        }

        /// <summary>The object's activeInHierarchy changed: the messages go to it and to the children that follow it.</summary>
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.m_IsPrefab || (s_BuildingScene != null && go.m_Scene == s_BuildingScene.Value)) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (active) AwakeAndEnable(c);
                else if (c.m_Awoken && !c.m_Destroyed)
                {
                    if (c is Behaviour b) { if (b.m_Enabled) Disable(b); }
                    else c.EngineDisable();
                    if (c is MonoBehaviour mb) { foreach (var co in mb.m_Coroutines.ToArray()) Coroutines.Stop(co); }
                }
            }
            foreach (var child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) ActiveChanged(child.gameObject, active);
        }

        /// <summary>Ends a scene or prefab build: serialization callbacks, then Awake and OnEnable in hierarchy order.</summary>
        internal static void FinishSceneBuild(Scene scene)
        {
            var pending = s_Deferred.ToList();
            s_Deferred.Clear();
            s_BuildingScene = null;
            var objects = RootObjects(scene).SelectMany(r => { var l = new List<GameObject>(); Walk(r, l); return l; }).ToList();
            foreach (var go in objects) foreach (var c in go.m_Components) SerializationPass.RoundTrip(c);
            foreach (var go in objects)
                foreach (var c in go.m_Components.ToArray())
                    if (pending.Contains(c) && go.activeInHierarchy) AwakeAndEnable(c);
        }

        // ---------- destroy ----------
        internal static void ScheduleDestroy(Object obj, float delay) => s_Destroys.Add((obj, Time.time + Math.Max(0, delay)));

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy && !go.m_IsPrefab) ActiveChanged(go, false);
                    DestroyHierarchy(go);
                    if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                    s_Roots.Remove(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    if (c.m_Awoken && c.m_GameObject.activeInHierarchy)
                    {
                        if (c is Behaviour b) { if (b.m_Enabled) Disable(b); } else c.EngineDisable();
                    }
                    if (c is MonoBehaviour mb) { foreach (var co in mb.m_Coroutines.ToArray()) Coroutines.Stop(co); mb.m_Invokes.Clear(); if (c.m_Awoken) Messages.Call(mb, "OnDestroy"); }
                    c.m_Destroyed = true;
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                case ScriptableObject so:
                    Messages.Call(so, "OnDisable");
                    Messages.Call(so, "OnDestroy");
                    so.m_Destroyed = true;
                    s_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }
        static void DestroyHierarchy(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb)
                {
                    foreach (var co in mb.m_Coroutines.ToArray()) Coroutines.Stop(co);
                    mb.m_Invokes.Clear();
                    if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                }
            foreach (var child in go.transform.m_Children.ToArray()) DestroyHierarchy(child.gameObject);
            foreach (var c in go.m_Components) c.m_Destroyed = true;
            go.m_Destroyed = true;
        }

        /// <summary>Scene unloading: every root of the scene goes at once.</summary>
        internal static void DestroyScene(Scene scene)
        {
            foreach (var root in RootObjects(scene)) DestroyNow(root);
        }

        // ---------- the frame ----------
        static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            foreach (var go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed) yield return mb;
        }
        static IEnumerable<Component> ActiveComponents()
        {
            foreach (var go in LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components.ToArray())
                        if (!c.m_Destroyed && (!(c is Behaviour b) || b.m_Enabled)) yield return c;
        }
        static readonly HashSet<MonoBehaviour> s_Started = new HashSet<MonoBehaviour>();

        internal static void CallStarts()
        {
            foreach (var mb in ActiveBehaviours().ToArray())
            {
                if (!mb.isActiveAndEnabled || !mb.m_Awoken || s_Started.Contains(mb)) continue;
                s_Started.Add(mb);
                var result = Messages.Call(mb, "Start");
                if (result is System.Collections.IEnumerator routine) mb.StartCoroutine(routine);
            }
        }

        static void Send(string message, params object[] args)
        {
            foreach (var mb in ActiveBehaviours().ToArray())
                if (mb.isActiveAndEnabled && s_Started.Contains(mb)) Messages.Call(mb, message, args);
        }

        /// <summary>Sends a message to every active behaviour (OnLevelWasLoaded, OnApplicationPause...).</summary>
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var mb in ActiveBehaviours().ToArray())
                if (mb.isActiveAndEnabled) Messages.Call(mb, message, args);
        }

        internal static void Frame(float dt)
        {
            s_InFrame = true;
            try
            {
                Time.BeginFrame(dt);
                Input.BeginFrame();
                CallStarts();
                // No FixedUpdate message is sent: each active component gets one EnginePhysics
                // call per frame. Unity calls FixedUpdate on its fixed timestep, which can be
                // several times in one frame or not at all.
                foreach (var c in ActiveComponents().ToArray()) if (!c.m_Destroyed) c.EnginePhysics();
                Send("Update");
                RunInvokes();
                Coroutines.StepFrame();
                foreach (var c in ActiveComponents().ToArray()) if (!c.m_Destroyed) c.EngineAnimate();
                Send("LateUpdate");
                foreach (var c in ActiveComponents().ToArray()) if (!c.m_Destroyed) c.EngineLate();
                s_GuiLines.Clear();
                s_InGUI = true;
                // OnGUI goes out once per frame here. Unity calls it at least twice per frame, for
                // the layout and repaint events, and again for each input event.
                try { Send("OnGUI"); } finally { s_InGUI = false; }
                Coroutines.StepEndOfFrame();
                RunDestroys();
                SceneManager.ProcessPending();
            }
            finally { s_InFrame = false; }
        }

        static void RunInvokes()
        {
            foreach (var mb in ActiveBehaviours().ToArray())
            {
                for (int i = 0; i < mb.m_Invokes.Count; i++)
                {
                    var e = mb.m_Invokes[i];
                    if (e.time > Time.time) continue;
                    if (e.repeat > 0) { e.time += e.repeat; mb.m_Invokes[i] = e; }
                    else { mb.m_Invokes.RemoveAt(i); i--; }
                    Messages.InvokeReturning(mb, e.method, null);
                    if (mb.m_Destroyed) break;
                }
            }
        }

        internal static void RunDestroys()
        {
            var due = s_Destroys.Where(d => d.time <= Time.time).ToList();
            s_Destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) DestroyNow(d.obj);
        }

        /// <summary>Forgets everything: a new, empty world (used between test runs).</summary>
        internal static void Reset()
        {
            foreach (var r in s_Roots.ToArray()) DestroyHierarchy(r);
            s_Roots.Clear(); s_Destroys.Clear(); s_Deferred.Clear(); s_Started.Clear();
            foreach (var so in s_ScriptableObjects) so.m_Destroyed = true;
            s_ScriptableObjects.Clear(); s_Exceptions.Clear(); s_GuiLines.Clear();
            s_BuildingPrefab = 0; s_BuildingScene = null;
            Coroutines.Reset();
        }
    }
}
