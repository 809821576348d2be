// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are registered by the host in build order and
// built in code when loaded; loading in single mode destroys what is not under DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Scenes load by running the builder the host registered, either at once or from
    /// ProcessPending at the end of a frame, when asked during a frame or asynchronously; async
    /// progress moves in fixed steps rather than by real loading.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();
        internal float m_Progress;
        internal bool m_IsDone;
        public bool isDone => m_IsDone;
        public float progress => m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        /// <summary>
        /// Only handlers added before completion run; Unity calls a handler added to a finished
        /// operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;

        internal void Complete()
        {
            m_Progress = 1f;
            m_IsDone = true;
            completed?.Invoke(this);
            Coroutines.Completed(this);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.Loaded Info { get { int h = m_Handle; return SceneManager.s_Loaded.FirstOrDefault(l => l.handle == h); } }
        public string name => m_Handle == -1 ? "DontDestroyOnLoad" : Info?.name ?? SceneManager.NameOfHandle(m_Handle);
        /// <summary>
        /// Gives the bare registered name; Unity gives the asset path of the scene file.
        /// </summary>
        public string path => name;
        public int buildIndex => m_Handle == -1 ? -1 : Info?.buildIndex ?? -1;
        public bool isLoaded => m_Handle == -1 || Info != null;
        public int handle => m_Handle;
        public bool IsValid() => m_Handle != 0;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        internal class Loaded { public int handle; public string name; public int buildIndex; }
        internal static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        internal static readonly List<Loaded> s_Loaded = new List<Loaded>();
        static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
        internal static readonly Scene s_DontDestroyScene = new Scene(-1);
        static int s_NextHandle = 1;
        static int s_Active; // handle of the active scene
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(int, LoadSceneMode, AsyncOperation)>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static string NameOfHandle(int h) => s_Names.TryGetValue(h, out var n) ? n : "";

        public static int sceneCount => s_Loaded.Count;

        public static Scene GetActiveScene()
        {
            if (s_Active == 0)
            {
                // Before any scene loads, objects live in an untitled scene, as in the editor.
                var l = new Loaded { handle = s_NextHandle++, name = "", buildIndex = -1 };
                s_Loaded.Add(l); s_Names[l.handle] = l.name; s_Active = l.handle;
            }
            return new Scene(s_Active);
        }
        public static Scene GetSceneByName(string name)
        {
            var l = s_Loaded.FirstOrDefault(x => x.name == name);
            return l != null ? new Scene(l.handle) : new Scene(0);
        }
        public static Scene GetSceneByBuildIndex(int index)
        {
            var l = s_Loaded.FirstOrDefault(x => x.buildIndex == index);
            return l != null ? new Scene(l.handle) : new Scene(0);
        }

        static int Find(string name) => s_Registered.FindIndex(r => r.name == name || r.name.EndsWith("/" + name));
        static int IndexOf(string name)
        {
            int i = Find(name);
            // The stub throws here, while Unity only logs an error for a scene not in the build
            // settings.
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (Engine.s_InFrame) s_Pending.Add((sceneBuildIndex, mode, null)); // Unity loads it at the end of the frame
            else Load(sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        /// <summary>An unknown scene is logged as an error and gives null, as in Unity.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            int i = Find(sceneName);
            if (i >= 0) return LoadSceneAsync(i, mode);
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            return null;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add((sceneBuildIndex, mode, op));
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(int sceneBuildIndex) => Unload(GetSceneByBuildIndex(sceneBuildIndex));
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName) => Unload(GetSceneByName(sceneName));
        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene) => Unload(scene);
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadAsync(scene);
        static AsyncOperation UnloadAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            var op = new AsyncOperation();
            Unload(scene);
            op.Complete();
            return op;
        }

        static bool Unload(Scene scene)
        {
            var l = scene.Info;
            if (l == null) return false;
            Engine.DestroyScene(scene);
            s_Loaded.Remove(l);
            // Unity refuses to unload the last loaded scene; here it goes, and the active handle
            // drops to 0, so the next GetActiveScene makes an untitled one.
            if (s_Active == l.handle) s_Active = s_Loaded.Count > 0 ? s_Loaded[0].handle : 0;
            sceneUnloaded?.Invoke(scene);
            return true;
        }

        /// <summary>Loads a registered scene now: the builder makes its objects, then they wake.</summary>
        static void Load(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= s_Registered.Count) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
            if (mode == LoadSceneMode.Single)
            {
                foreach (var l in s_Loaded.ToArray()) Unload(new Scene(l.handle));
            }
            var loaded = new Loaded { handle = s_NextHandle++, name = s_Registered[index].name, buildIndex = index };
            s_Names[loaded.handle] = loaded.name;
            s_Loaded.Add(loaded);
            var scene = new Scene(loaded.handle);
            if (mode == LoadSceneMode.Single) { var old = new Scene(s_Active); s_Active = loaded.handle; }
            Engine.s_BuildingScene = scene;
            try { s_Registered[index].build?.Invoke(); }
            finally { Engine.FinishSceneBuild(scene); }
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) Engine.Broadcast("OnLevelWasLoaded", index);
        }

        /// <summary>End of frame: loads asked for this frame, and the async loads' progress.</summary>
        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.op == null) { s_Pending.Remove(p); Load(p.index, p.mode); continue; }
                // Progress climbs a fixed 0.3 per pass instead of by loading work: 0.3, 0.6, then
                // 0.9, so the scene loads on the fourth pass at the earliest.
                if (p.op.m_Progress < 0.9f) { p.op.m_Progress = Math.Min(0.9f, p.op.m_Progress + 0.3f); continue; }
                if (!p.op.allowSceneActivation) continue;
                s_Pending.Remove(p);
                Load(p.index, p.mode);
                p.op.Complete();
            }
        }

        internal static void Reset()
        {
            s_Loaded.Clear(); s_Pending.Clear(); s_Names.Clear(); s_Active = 0;
            sceneLoaded = null; sceneUnloaded = null;
        }
    }
}
