// Stand-in for the Unity engine: Host is the engine's side that no game code sees. The player and the tests use it to
// register scenes and prefabs, load the first scene, step frames, press keys, tap objects and read the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Host
    {
        static readonly Dictionary<string, Func<GameObject>> s_PrefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();

        /// <summary>Length of one frame in seconds (unscaled).</summary>
        public static float frameLength = 1f / 60f;

        /// <summary>Adds a scene to the build settings; its index is the order of registration.</summary>
        public static void RegisterScene(string name, Action build) => SceneManager.s_Registered.Add((name, build));

        /// <summary>Registers a prefab under a Resources path (and as a name other data can point at). It is built on first use.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) { s_PrefabBuilders[path] = build; s_Prefabs.Remove(path); }

        /// <summary>The prefab registered under that path, built once; null when there is none.</summary>
        public static GameObject Prefab(string path)
        {
            if (s_Prefabs.TryGetValue(path, out var p)) return p;
            if (!s_PrefabBuilders.TryGetValue(path, out var build)) return null;
            Engine.s_BuildingPrefab++;
            try { p = build(); }
            finally { Engine.s_BuildingPrefab--; }
            p.m_ResourcePath = path;
            return s_Prefabs[path] = p;
        }

        /// <summary>Sets where the game keeps its files (a fresh folder for each test); the screen starts as the game left it there.</summary>
        public static void SetPersistentDataPath(string path) { Directory.CreateDirectory(path); Application.persistentDataPath = path; Screen.Load(); }
        public static void SetScreen(int width, int height, float dpi) { Screen.width = width; Screen.height = height; Screen.dpi = dpi; }

        /// <summary>Loads a registered scene by name, or the first one.</summary>
        public static void LoadScene(string name = null)
        {
            if (string.IsNullOrEmpty(name)) SceneManager.LoadScene(0);
            else SceneManager.LoadScene(name);
        }

        /// <summary>Steps one frame.</summary>
        public static void Frame() => Engine.Frame(frameLength);
        /// <summary>Steps frames for that many (unscaled) seconds, or until the game quits.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / frameLength));
            for (int i = 0; i < frames && !Application.s_QuitRequested; i++) Frame();
        }
        public static bool quitRequested => Application.s_QuitRequested;

        // ---- the device ----
        public static void KeyDown(KeyCode key) => Input.SetKey(key, true);
        public static void KeyUp(KeyCode key) => Input.SetKey(key, false);
        /// <summary>Presses a key for one frame and releases it.</summary>
        public static void Key(KeyCode key) { KeyDown(key); Frame(); KeyUp(key); Frame(); }
        public static void Button(string name, bool down) => Input.SetButton(name, down);
        public static void Axis(string name, float value) => Input.SetAxis(name, value);
        public static void MousePosition(Vector2 position) => Input.mousePosition = position;
        public static void SendApplicationPause(bool paused) => Engine.Broadcast("OnApplicationPause", paused);

        // ---- reading the world ----
        /// <summary>An object by its hierarchy path from a root ("Canvas/Menu/Button"), active or not; null when none.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var root in Engine.RootObjects())
            {
                if (root.name != parts[0]) continue;
                var t = root.transform;
                for (int i = 1; i < parts.Length && t != null; i++) t = t.Find(parts[i]);
                if (t != null) return t.gameObject;
            }
            return null;
        }
        public static IEnumerable<GameObject> Objects() => Engine.LiveObjects();
        public static T[] FindAll<T>() where T : Object => Object.FindObjectsOfType<T>();

        /// <summary>What the screen shows: the text of active Texts under active canvases, in hierarchy order, then the OnGUI lines.</summary>
        public static List<string> ScreenText()
        {
            var lines = new List<string>();
            foreach (var go in Engine.LiveObjects())
                if (go.activeInHierarchy)
                    foreach (var c in go.m_Components)
                        if (c is IScreenText t && t.OnScreen && !string.IsNullOrEmpty(t.ScreenText)) lines.Add(t.ScreenText);
            lines.AddRange(Engine.s_GuiLines);
            return lines;
        }

        /// <summary>Everything Debug logged since the last reset.</summary>
        public static List<(LogType type, string message)> Log { get { lock (Debug.s_Log) return Debug.s_Log.ToList(); } }
        /// <summary>The exceptions game code threw (Unity logs them and goes on).</summary>
        public static List<Exception> Exceptions => Engine.s_Exceptions.ToList();

        /// <summary>A new, empty world: no objects, no scenes or prefabs registered, time at zero, no input.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.s_Registered.Clear();
            SceneManager.Reset();
            foreach (var p in s_Prefabs.Values) p.m_Destroyed = true;
            s_PrefabBuilders.Clear(); s_Prefabs.Clear();
            Time.Reset(); Input.Reset();
            Application.s_QuitRequested = false;
            lock (Debug.s_Log) Debug.s_Log.Clear();
            foreach (var reset in s_ResetHooks) reset();
        }
        /// <summary>Static state of other parts of the stand-in that a Reset clears.</summary>
        internal static readonly List<Action> s_ResetHooks = new List<Action>();
    }

    /// <summary>A component whose text the screen shows (UI Text and the like).</summary>
    internal interface IScreenText
    {
        string ScreenText { get; }
        bool OnScreen { get; }
    }
}
