// The program: starts the engine stand-in at a scene and plays the commands read from standard input.
using System;
using System.Globalization;
using UnityEngine;

public static class Program {

    public static int Main(string[] args) {
        EngineLoop.Reset();
        Scenes.Register();
        EngineLoop.Print = line => Console.WriteLine("[" + Time.realtimeSinceStartup.ToString("F2", CultureInfo.InvariantCulture) + "] " + line);
        if (EngineLoop.LoadScene(args.Length > 0 ? args[0] : "Intro")) {
            string line;
            while (!EngineLoop.stopped && (line = Console.ReadLine()) != null) {
                if (line.Trim() == "") continue;
                Console.WriteLine("> " + line.Trim());
                if (!Commands.Run(line)) break;
            }
        }
        PlayerPrefs.Save();
        return 0;
    }
}
