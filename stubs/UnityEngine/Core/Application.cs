// Stand-in for the Unity engine (UnityEngine): Application, Screen and Cursor, set by the host; the screen's mode and
// resolution are kept in PlayerPrefs, so a start on the same data folder has them back.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, PS4 = 25, XboxOne = 27, Switch = 32 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        static string s_PersistentDataPath;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; internal set; } = "1.0";
        public static string productName { get; internal set; } = "Game";
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        public static string dataPath => AppContext.BaseDirectory;
        public static string persistentDataPath
        {
            get
            {
                // Unlike Unity, which picks a folder from the company and product names, this
                // defaults to a folder under the system temp path, created again on every read.
                if (s_PersistentDataPath == null) s_PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            internal set => s_PersistentDataPath = value;
        }
        internal static bool s_QuitRequested;
        /// <summary>
        /// Only logs the address; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit()
        {
            if (s_QuitRequested) return;
            s_QuitRequested = true;
            Engine.Broadcast("OnApplicationQuit");
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static float dpi { get; internal set; } = 401f;
        static bool s_FullScreen = true;
        public static bool fullScreen { get => s_FullScreen; set { s_FullScreen = value; PlayerPrefs.SetInt("Screen.fullScreen", value ? 1 : 0); } }
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static Resolution[] resolutions { get; internal set; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; PlayerPrefs.SetInt("Screen.width", w); PlayerPrefs.SetInt("Screen.height", h); }
        /// <summary>
        /// The preferred refresh rate is ignored here, and currentResolution always reports 60,
        /// unlike Unity.
        /// </summary>
        public static void SetResolution(int w, int h, bool full, int preferredRefreshRate) => SetResolution(w, h, full);
        /// <summary>The mode and resolution last set with this data folder.</summary>
        internal static void Load()
        {
            width = PlayerPrefs.GetInt("Screen.width", width);
            height = PlayerPrefs.GetInt("Screen.height", height);
            s_FullScreen = PlayerPrefs.GetInt("Screen.fullScreen", 1) == 1;
        }

#pragma warning disable CA2255 // a new world starts on the default device
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Host.s_ResetHooks.Add(() => { width = 1080; height = 1920; dpi = 401f; s_FullScreen = true; });
#pragma warning restore CA2255
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
