// The start: Unity's part in running the game. Registers the scenes and prefabs, loads the scene named on the
// command line (by default the first), then reads the device from standard input until the input ends or the game quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.SetPersistentDataPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "PhoneGame"));
        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? args[0] : null);
        Host.Frame();
        Run(Console.In, Console.Out);
        if (!Host.quitRequested) Host.SendApplicationPause(true); // the user leaves the app at the end of the input
        return 0;
    }

    /// <summary>Reads the device commands: tap, hold, key, wait, show, where, quit.</summary>
    public static void Run(TextReader input, TextWriter output)
    {
        string line;
        while (!Host.quitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap": // tap <object path> [n]: the n-th of the objects of that name there (rows of a list), by default the first
                    var target = Nth(arg);
                    if (target == null || !Host.Tap(target)) output.WriteLine("nothing to tap at " + arg);
                    Host.Frame();
                    break;
                case "hold": // hold <object path> <seconds>: press, keep the finger down, release
                    int last = arg.LastIndexOf(' ');
                    if (last < 0 || !Host.PointerDown(arg.Substring(0, last))) { output.WriteLine("nothing to hold at " + arg); break; }
                    Wait(float.Parse(arg.Substring(last + 1), CultureInfo.InvariantCulture));
                    Host.PointerUp();
                    Host.Frame();
                    break;
                case "key": // key <KeyCode>[+<KeyCode>…] [seconds]: held together that long, by default one frame
                    var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    var keys = new List<KeyCode>();
                    foreach (var name in parts.Length == 0 ? new[] { "" } : parts[0].Split('+'))
                        if (Enum.TryParse(name, true, out KeyCode key)) keys.Add(key); else { keys = null; break; }
                    if (keys == null) { output.WriteLine("no key " + arg); break; }
                    keys.ForEach(Host.KeyDown);
                    if (parts.Length > 1) Wait(float.Parse(parts[1], CultureInfo.InvariantCulture)); else Host.Frame();
                    keys.ForEach(Host.KeyUp);
                    Host.Frame();
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "where":
                    var found = Host.Find(arg);
                    if (found == null) output.WriteLine("nothing at " + arg);
                    else { var p = found.transform.position; output.WriteLine(FormattableString.Invariant($"{arg}: ({p.x:0.##}, {p.y:0.##}, {p.z:0.##})")); }
                    break;
                case "show":
                    foreach (var text in Host.ScreenText()) output.WriteLine(text);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    output.WriteLine("commands: tap <object path> [n], hold <object path> <seconds>, key <KeyCode> [seconds], wait <seconds>, show, where <object path>, quit");
                    break;
            }
        }
    }

    /// <summary>The object at the path or, after a trailing number n, the n-th of its parent's children of its name.</summary>
    static GameObject Nth(string arg)
    {
        int last = arg.LastIndexOf(' ');
        if (last < 0 || !int.TryParse(arg.Substring(last + 1), out int n)) return Host.Find(arg);
        var first = Host.Find(arg.Substring(0, last));
        return first?.transform.parent?.Cast<Transform>().Where(t => t.name == first.name).ElementAtOrDefault(n - 1)?.gameObject;
    }

    /// <summary>Steps frames for that many seconds, paced so that as much wall-clock time passes (the game's chat is
    /// timed on the wall clock).</summary>
    static void Wait(float seconds)
    {
        var clock = Stopwatch.StartNew();
        int frames = Math.Max(1, (int)Math.Round(seconds / Host.frameLength));
        for (int i = 1; i <= frames && !Host.quitRequested; i++)
        {
            Host.Frame();
            double ahead = i * Host.frameLength - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }
    }
}
