// Stand-in for the Unity engine (UnityEngine): Resources, the game's data under its Resources folder (copied next to
// the assemblies). A GameObject path is a prefab the host registered; <path>.json is an asset of its serialized fields;
// text files are TextAssets; art is missing and any file <path>.<ext> gives a blank placeholder of the asked type.
// The same path and type give the same instance until Host.Reset or UnloadAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        // ---- the public API ----
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            if (systemTypeInstance == null) throw new ArgumentNullException(nameof(systemTypeInstance));
            return ResourceStore.Load(path, systemTypeInstance);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return ResourceStore.LoadAll(path, systemTypeInstance ?? typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The data is local: the asset is ready at once, and the request is done when it is handed out.
            var request = new ResourceRequest { m_Asset = Load(path, type) };
            request.Complete();
            return request;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            if (Object.IsNull(assetToUnload)) return;
            if (assetToUnload is GameObject || assetToUnload is Component)
            {
                Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components / AssetBundles or GameManagers");
                return;
            }
            ResourceStore.Forget(assetToUnload);
        }

    }

    /// <summary>Finds and builds the assets behind Resources, and keeps them by path.</summary>
    internal static class ResourceStore
    {
        static readonly Dictionary<string, List<Object>> s_Cache = new Dictionary<string, List<Object>>(StringComparer.Ordinal);
        static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

        static readonly string[] s_TextExtensions = { ".txt", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt", ".json" };
        static readonly string[] s_ImageExtensions = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif", ".bmp", ".tif", ".tiff", ".exr", ".hdr", ".iff", ".pict" };
        static readonly string[] s_AudioExtensions = { ".wav", ".mp3", ".ogg", ".aif", ".aiff", ".flac", ".mod", ".it", ".s3m", ".xm" };

        internal static string Root => Host.resourcesPath;

        internal static void Reset()
        {
            foreach (var list in s_Cache.Values) foreach (var o in list) if (!ReferenceEquals(o, null)) o.m_Destroyed = true; // a new session: old assets are gone
            s_Cache.Clear();
            UnityJson.Reset();
        }

        internal static void Forget(Object asset)
        {
            foreach (var list in s_Cache.Values) list.RemoveAll(o => ReferenceEquals(o, asset));
        }

        // ---------------- Load ----------------

        public static Object Load(string path, Type type)
        {
            if (!typeof(Object).IsAssignableFrom(type) && !type.IsInterface) return null;
            path = path.Trim().TrimStart('/');

            if (s_Cache.TryGetValue(path, out var cached))
            {
                cached.RemoveAll(o => Object.IsNull(o));
                var hit = cached.FirstOrDefault(type.IsInstanceOfType);
                if (hit != null) return hit;
            }

            // (a) a prefab the host registered.
            bool wantsGameObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if (wantsGameObject || type == typeof(Object))
            {
                var prefab = Host.Prefab(path);
                if (prefab != null)
                {
                    if (type == typeof(GameObject) || type == typeof(Object)) return prefab;
                    return prefab.GetComponent(type);
                }
                if (wantsGameObject) return null;
            }

            var files = FilesOf(path);
            if (files.Count == 0) return null;
            string json = files.FirstOrDefault(f => f.EndsWith(".json", StringComparison.Ordinal));
            string art = files.FirstOrDefault(f => !IsTextFile(f));
            string text = files.FirstOrDefault(f => IsTextFile(f) && !f.EndsWith(".json", StringComparison.Ordinal));

            Object asset = null;
            // (b) an asset of its serialized fields.
            if (json != null && type != typeof(TextAsset)) asset = LoadJsonAsset(path, json, type, art);
            // (c) text.
            if (asset == null && type.IsAssignableFrom(typeof(TextAsset)) && (text ?? json) != null)
                asset = Remember(path, TextAsset.FromFile(text ?? json));
            // (d) art.
            if (asset == null && art != null)
            {
                var artType = ArtType(type, art);
                if (artType != null) asset = CreateAsset(path, artType, null);
            }
            if (asset != null && !type.IsInstanceOfType(asset)) return null;
            return asset;
        }

        /// <summary>Files of the folder whose name without extension is the path's last part (.meta files aside).</summary>
        static List<string> FilesOf(string path)
        {
            var result = new List<string>();
            if (path.Length == 0) return result;
            string full = Path.Combine(Root, path);
            string dir = Path.GetDirectoryName(full);
            string name = Path.GetFileName(full);
            if (string.IsNullOrEmpty(name) || dir == null || !Directory.Exists(dir)) return result;
            foreach (var f in Directory.EnumerateFiles(dir))
            {
                if (f.EndsWith(".meta", StringComparison.Ordinal)) continue;
                if (Path.GetFileNameWithoutExtension(f) == name) result.Add(f);
            }
            result.Sort(StringComparer.Ordinal);
            return result;
        }

        static bool IsTextFile(string file) => s_TextExtensions.Contains(Path.GetExtension(file).ToLowerInvariant());

        static Object Remember(string path, Object asset)
        {
            asset.m_ResourcePath = path;
            asset.name = LastPart(path);
            if (!s_Cache.TryGetValue(path, out var list)) s_Cache[path] = list = new List<Object>();
            list.Add(asset);
            return asset;
        }

        static string LastPart(string path)
        {
            int i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        // ---------------- (b) JSON assets ----------------

        static Object LoadJsonAsset(string path, string file, Type type, string artFile)
        {
            string content;
            JsonDocument doc;
            try
            {
                content = File.ReadAllText(file);
                doc = UnityJson.ParseObject(content);
            }
            catch (Exception e) when (e is ArgumentException || e is IOException)
            {
                Debug.LogError("Resources: the asset '" + path + "' (" + file + ") cannot be read: " + e.Message);
                return null;
            }
            using (doc)
            {
                var root = doc.RootElement;
                Type assetType = null;
                if (root.TryGetProperty("$type", out var typeEl) && typeEl.ValueKind == JsonValueKind.String)
                {
                    var named = TypeByName(typeEl.GetString());
                    if (named == null) Debug.LogError("Resources: the asset '" + path + "' names the type '" + typeEl.GetString() + "', which does not exist.");
                    else if (type.IsAssignableFrom(named)) assetType = named;
                    else return null; // an asset of another type
                }
                if (assetType == null)
                {
                    if (type == typeof(Object) || type.IsAbstract || type.IsInterface)
                    {
                        // No type named: the JSON describes the art beside it (a clip's length...), or it is text.
                        if (artFile == null) return null;
                        assetType = ArtType(type, artFile);
                        if (assetType == null) return null;
                    }
                    else if (type == typeof(Texture)) assetType = typeof(Texture2D);
                    else assetType = type;
                }
                if (assetType.IsAbstract || assetType == typeof(Object) || typeof(Component).IsAssignableFrom(assetType) || assetType == typeof(GameObject)) return null;
                return CreateAsset(path, assetType, root);
            }
        }

        internal static Type TypeByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (s_TypesByName.TryGetValue(name, out var t)) return t;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            t = assemblies.Select(a => a.GetType(name, false)).FirstOrDefault(x => x != null && typeof(Object).IsAssignableFrom(x));
            if (t == null)
                foreach (var a in assemblies)
                {
                    Type[] types;
                    try { types = a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => x.Name == name && typeof(Object).IsAssignableFrom(x));
                    if (t != null) break;
                }
            if (t != null) s_TypesByName[name] = t;
            return t;
        }

        /// <summary>
        /// Builds an asset: its constructor, the name and path, placeholder defaults for art, then the JSON's fields
        /// (kept in the cache first, so assets that point at each other meet the same instance), OnAfterDeserialize,
        /// and Awake/OnEnable for a ScriptableObject.
        /// </summary>
        static Object CreateAsset(string path, Type type, JsonElement? json)
        {
            Object asset;
            var audioClip = AudioClipType;
            if (audioClip != null && audioClip.IsAssignableFrom(type))
            {
                float length = 1f;
                if (json.HasValue && json.Value.TryGetProperty("length", out var lenEl) && lenEl.TryGetDouble(out double len)) length = (float)len;
                asset = PlaceholderClip(type, LastPart(path), length);
            }
            else
            {
                try { asset = (Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { asset = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
                if (asset is IPlaceholderArt placeholder) placeholder.MakePlaceholder(path);
            }
            Remember(path, asset);
            if (json.HasValue)
            {
                UnityJson.ReadFields(asset, type, json.Value);
                if (type.Assembly == typeof(Object).Assembly) UnityJson.ReadEngineMembers(asset, json.Value);
                asset.name = LastPart(path);
                // As in Unity, an exception in the game's callback is logged and the asset still loads.
                try { SerializationPass.AfterDeserialize(asset); }
                catch (Exception e) { Engine.ReportException(e); }
            }
            if (asset is ScriptableObject so) ScriptableObject.Awaken(so);
            return asset;
        }

        // ---------------- (d) art ----------------

        static Type s_AudioClipType;
        static bool s_AudioClipLooked;
        /// <summary>AudioClip belongs to the audio part of the stand-in: found by name, so this file does not depend on it.</summary>
        static Type AudioClipType
        {
            get
            {
                if (!s_AudioClipLooked) { s_AudioClipType = typeof(Object).Assembly.GetType("UnityEngine.AudioClip"); s_AudioClipLooked = true; }
                return s_AudioClipType;
            }
        }

        /// <summary>The placeholder type for a request: the asked art type, or for Object the file's kind.</summary>
        static Type ArtType(Type asked, string file)
        {
            if (asked == typeof(Object))
            {
                var ext = Path.GetExtension(file).ToLowerInvariant();
                if (s_ImageExtensions.Contains(ext)) return typeof(Texture2D);
                if (s_AudioExtensions.Contains(ext)) return AudioClipType;
                if (ext == ".mat") return typeof(Material);
                if (ext == ".ttf" || ext == ".otf" || ext == ".fontsettings") return typeof(Font);
                if (ext == ".mesh" || ext == ".obj" || ext == ".fbx") return typeof(Mesh);
                if (ext == ".rendertexture") return typeof(RenderTexture);
                return null;
            }
            if (asked == typeof(Texture)) return typeof(Texture2D);
            if (asked == typeof(Sprite) || asked == typeof(Texture2D) || asked == typeof(RenderTexture) || asked == typeof(Material)
                || asked == typeof(Font) || asked == typeof(Mesh) || (AudioClipType != null && asked == AudioClipType))
                return asked;
            return null;
        }

        /// <summary>A silent clip of that length, made through the audio part's own AudioClip.Create when it has one.</summary>
        static Object PlaceholderClip(Type type, string name, float length)
        {
            const int frequency = 44100;
            var create = type.GetMethod("Create", new[] { typeof(string), typeof(int), typeof(int), typeof(int), typeof(bool) });
            Object clip = null;
            if (create != null && create.IsStatic && type.IsAssignableFrom(create.ReturnType))
                clip = (Object)create.Invoke(null, new object[] { name, Math.Max(1, (int)Math.Round(length * frequency)), 1, frequency, false });
            if (clip == null || clip.GetType() != type)
            {
                clip = (Object)Activator.CreateInstance(type, true);
                using var doc = JsonDocument.Parse(length.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
                UnityJson.SetEngineMember(clip, "length", doc.RootElement);
            }
            clip.name = name;
            return clip;
        }

        /// <summary>A Sprite's placeholder texture: the texture of the same path.</summary>
        internal static Texture2D TextureFor(string path) => Load(path, typeof(Texture2D)) as Texture2D;

        // ---------------- LoadAll ----------------

        public static Object[] LoadAll(string path, Type type)
        {
            path = path.Trim().Trim('/');
            var paths = new SortedSet<string>(StringComparer.Ordinal);
            string dir = path.Length == 0 ? Root : Path.Combine(Root, path);
            if (Directory.Exists(dir))
                foreach (var f in Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories))
                {
                    if (f.EndsWith(".meta", StringComparison.Ordinal)) continue;
                    var rel = Path.GetRelativePath(Root, f).Replace(Path.DirectorySeparatorChar, '/');
                    int dot = rel.LastIndexOf('.');
                    if (dot > rel.LastIndexOf('/')) rel = rel.Substring(0, dot);
                    paths.Add(rel);
                }
            // A path that names a file gives that file's asset.
            if (path.Length > 0 && FilesOf(path).Count > 0) paths.Add(path);
            foreach (var p in Host.PrefabPaths())
                if (path.Length == 0 || p == path || p.StartsWith(path + "/", StringComparison.Ordinal)) paths.Add(p);

            var result = new List<Object>();
            foreach (var p in paths)
            {
                var o = Load(p, type);
                if (o != null && !result.Contains(o)) result.Add(o);
            }
            return result.ToArray();
        }
    }

    /// <summary>An engine asset type that sets itself up as a blank placeholder for missing art.</summary>
    internal interface IPlaceholderArt
    {
        void MakePlaceholder(string resourcePath);
    }

    /// <summary>Host.Reset clears the state of this folder's parts: loaded assets, shaders, prefs read, and the settings games change.</summary>
    internal static class AssetsReset
    {
#pragma warning disable CA2255 // the stand-in registers its reset hooks when the assembly loads
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init() => Host.s_ResetHooks.Add(() =>
        {
            ResourceStore.Reset();
            Shader.Reset();
            PlayerPrefs.Reset();
            RenderTexture.Reset();
            Gizmos.Reset();
            Social.Reset();
            Assertions.Assert.Reset();
        });
#pragma warning restore CA2255
    }

    public static partial class Host
    {
        static string s_ResourcesPath;
        /// <summary>The folder Resources reads: by default the Resources folder next to the assemblies.</summary>
        public static string resourcesPath
        {
            get => s_ResourcesPath ?? Path.Combine(AppContext.BaseDirectory, "Resources");
            set { s_ResourcesPath = value; ResourceStore.Reset(); }
        }

        /// <summary>Every path a prefab is registered under.</summary>
        internal static IEnumerable<string> PrefabPaths() => s_PrefabBuilders.Keys.ToArray();
    }
}
