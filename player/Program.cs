// The start: Unity's part in running the game. Registers the scenes and prefabs, loads the scene named on the
// command line (by default the first), then reads the device from standard input until the input ends or the game quits.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.SetPersistentDataPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "PhoneGame"));
        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? args[0] : null);
        Host.Frame();
        Run(Console.In, Console.Out);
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
                case "tap":
                    if (!Host.Tap(arg)) output.WriteLine("nothing to tap at " + arg);
                    Host.Frame();
                    break;
                case "hold": // hold <object path> <seconds>: press, keep the finger down, release
                    int last = arg.LastIndexOf(' ');
                    if (last < 0 || !Host.PointerDown(arg.Substring(0, last))) { output.WriteLine("nothing to hold at " + arg); break; }
                    Wait(float.Parse(arg.Substring(last + 1), CultureInfo.InvariantCulture));
                    Host.PointerUp();
                    Host.Frame();
                    break;
                case "key": // key <KeyCode> [seconds]: held that long, by default one frame
                    var parts = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 0 || !Enum.TryParse(parts[0], true, out KeyCode key)) { output.WriteLine("no key " + arg); break; }
                    Host.KeyDown(key);
                    if (parts.Length > 1) Wait(float.Parse(parts[1], CultureInfo.InvariantCulture)); else Host.Frame();
                    Host.KeyUp(key);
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
                    output.WriteLine("commands: tap <object path>, hold <object path> <seconds>, key <KeyCode> [seconds], wait <seconds>, show, where <object path>, quit");
                    break;
            }
        }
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
