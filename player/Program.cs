// The start: Unity's part in running the game. Registers the scenes and prefabs, loads the scene named on the
// command line (by default the first), then reads the device from standard input until the input ends or the game quits.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Host.SetPersistentDataPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PhoneGame"));
        Scenes.Register();
        Host.LoadScene(args.Length > 0 ? args[0] : null);
        Host.Frame();
        Run(Console.In, Console.Out);
        return 0;
    }

    /// <summary>Reads the device commands: tap, hold, key, type, wait, show, quit.</summary>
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
                    Host.Run(float.Parse(arg.Substring(last + 1), CultureInfo.InvariantCulture));
                    Host.PointerUp();
                    Host.Frame();
                    break;
                case "key":
                    if (Enum.TryParse(arg, true, out KeyCode key)) Host.Key(key);
                    else output.WriteLine("no key " + arg);
                    break;
                case "type":
                    output.WriteLine("nothing on this screen takes text");
                    break;
                case "wait":
                    Host.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "show":
                    foreach (var text in Host.ScreenText()) output.WriteLine(text);
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    output.WriteLine("commands: tap <object path>, hold <object path> <seconds>, key <KeyCode>, type <text>, wait <seconds>, show, quit");
                    break;
            }
        }
    }
}
