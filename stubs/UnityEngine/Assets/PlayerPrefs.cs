// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in playerprefs.json under Application.persistentDataPath.
// The file is read when first needed and again whenever persistentDataPath changes; every change is written at once.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Every read or write goes through Values, which reloads s_Values whenever persistentDataPath
    /// differs from the folder last read. Set updates that dictionary, then Write rewrites the
    /// whole file through a .tmp file moved over the old one. Read skips any entry that is not an
    /// object holding a known type and a matching value.
    /// </summary>
    public static class PlayerPrefs
    {
        internal const string FileName = "playerprefs.json";
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>(StringComparer.Ordinal); // int, float or string
        static string s_Folder;   // the folder s_Values was read from

        /// <summary>Forgets the values read: the next use reads the file again.</summary>
        internal static void Reset() { s_Folder = null; s_Values.Clear(); }

        static string FilePath => Path.Combine(s_Folder, FileName);

        /// <summary>The values of the current persistentDataPath, read from its file the first time that folder is used.</summary>
        static Dictionary<string, object> Values
        {
            get
            {
                var folder = Application.persistentDataPath;
                if (folder != s_Folder)
                {
                    s_Folder = folder;
                    s_Values.Clear();
                    Read();
                }
                return s_Values;
            }
        }

        static void Read()
        {
            if (!File.Exists(FilePath)) return;
            try
            {
                using var doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                if (doc.RootElement.ValueKind != JsonValueKind.Object) return;
                foreach (var p in doc.RootElement.EnumerateObject())
                {
                    if (p.Value.ValueKind != JsonValueKind.Object || !p.Value.TryGetProperty("type", out var t) || !p.Value.TryGetProperty("value", out var v)) continue;
                    switch (t.GetString())
                    {
                        case "int": if (v.TryGetInt32(out int i)) s_Values[p.Name] = i; break;
                        case "float": if (v.ValueKind == JsonValueKind.Number && float.TryParse(v.GetRawText(), NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) s_Values[p.Name] = f; break;
                        case "string": if (v.ValueKind == JsonValueKind.String) s_Values[p.Name] = v.GetString(); break;
                    }
                }
            }
            catch (Exception e) when (e is JsonException || e is IOException)
            {
                Debug.LogWarning("PlayerPrefs: " + FilePath + " could not be read (" + e.Message + "); starting empty.");
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(s_Folder);
            var tmp = FilePath + ".tmp";
            using (var stream = File.Create(tmp))
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                w.WriteStartObject();
                foreach (var pair in s_Values)
                {
                    w.WriteStartObject(pair.Key);
                    switch (pair.Value)
                    {
                        case int i: w.WriteString("type", "int"); w.WriteNumber("value", i); break;
                        case float f: w.WriteString("type", "float"); w.WriteNumber("value", float.IsFinite(f) ? f : 0f); break;
                        case string s: w.WriteString("type", "string"); w.WriteString("value", s); break;
                    }
                    w.WriteEndObject();
                }
                w.WriteEndObject();
            }
            File.Move(tmp, FilePath, true);
        }

        static void Set(string key, object value)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            Values[key] = value;
            // Unity keeps changes in memory until PlayerPrefs.Save or quit, but this stub rewrites
            // the file on every Set.
            Write();
        }

        public static void SetInt(string key, int value) => Set(key, value);

        // A key holding another type reads as the default, as in Unity.
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => key != null && Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

    }
}
