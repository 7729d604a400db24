// The short example that does the Unity player's part: loads scene 0 (or the scene named on the
// command line), then reads one command a line from standard input and runs frames between them.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;

static class Program
{
    static int Main(string[] args)
    {
        EngineHost.Reset(Application.persistentDataPath);
        if (args.Length > 0) EngineHost.LoadScene(args[0]);
        else EngineHost.LoadScene(0);
        EngineHost.Frame();

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) continue;
            string arg = parts.Length > 1 ? parts[1] : "";
            switch (parts[0])
            {
                // Down for one frame, up the next, so a following press of the same key is not delayed.
                case "press": Keyboard.current.Press(arg.Split(' ', StringSplitOptions.RemoveEmptyEntries)); EngineHost.Frame(); EngineHost.Frame(); break;
                case "hold": Keyboard.current.Hold(arg); EngineHost.Frame(); break;
                case "release": Keyboard.current.Release(arg); EngineHost.Frame(); break;
                case "type": Keyboard.current.TypeText(arg); EngineHost.Frame(); break;
                case "wait": EngineHost.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "show": Console.WriteLine(EngineHost.Screen()); break;
                case "quit": return 0;
                default: Console.Error.WriteLine($"Unknown command: {parts[0]}"); break;
            }
        }
        return 0;
    }
}
