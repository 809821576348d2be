// Each test gets a new world, as a new play session in Unity: the engine stand-in reset, the game's static fields back
// at their first values (Unity reloads the scripts' domain), its own persistentDataPath, the player's scenes registered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected readonly string dataPath;
    static List<(FieldInfo field, object value, object[] items)> s_Statics;

    protected World()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Restart();
    }

    // A new process on the same data folder.
    protected void Restart()
    {
        Host.Reset();
        RestoreStatics();
        Host.SetPersistentDataPath(dataPath);
        Scenes.Register();
    }

    static void RestoreStatics()
    {
        if (s_Statics == null)
        {
            s_Statics = new List<(FieldInfo, object, object[])>();
            foreach (var asm in new[] { typeof(FlipperGameManager).Assembly, typeof(iTween).Assembly })
                foreach (var t in asm.GetTypes().Where(t => !t.ContainsGenericParameters))
                    foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsLiteral) continue;
                        object v = f.GetValue(null);
                        s_Statics.Add((f, v, v is IEnumerable e && !(v is string) && (v is IList l && !l.IsFixedSize || v is IDictionary) ? e.Cast<object>().ToArray() : null));
                    }
            return;
        }
        foreach (var (f, v, items) in s_Statics)
        {
            if (v is IList list && items != null) { list.Clear(); foreach (var i in items) list.Add(i); }
            else if (v is IDictionary dict && items != null) { dict.Clear(); foreach (DictionaryEntry e in items) dict.Add(e.Key, e.Value); }
            if (!f.IsInitOnly) f.SetValue(null, v);
        }
    }

    public void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
