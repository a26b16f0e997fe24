// Runs the game in-process through the host's scene builders and the engine's frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Play {
    public static List<string> lines = new List<string>();

    // A fresh engine (seed 1, a data folder of this test run) at scene, as the program starts.
    public static void Start(string scene) {
        EngineLoop.Reset(1, Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
        Scenes.Register();
        // As a program start: no campaign set up, no battle's results showing, and no asset cache
        // (its prefabs went with the last engine).
        Overmap.ResetInit();
        MapResults.resultsVisible = false;
        Resource_Loader.loaded.Clear();
        InputHandler.ClearChangeInputFuncs();
        lines = new List<string>();
        EngineLoop.Print = line => lines.Add(line);
        EngineLoop.LoadScene(scene);
    }

    // Runs frames until until() holds or seconds pass; true if it held.
    public static bool Until(Func<bool> until, float seconds) {
        for (int i = 0; i < seconds * 30 && !EngineLoop.stopped; i++) {
            EngineLoop.Frame();
            if (until()) return true;
        }
        return false;
    }

    public static void Press(KeyCode key) {
        EngineLoop.SetKey(key, true);
        EngineLoop.Frame();
        EngineLoop.SetKey(key, false);
        EngineLoop.Frame();
    }

    public static T Get<T>(string path) where T : class {
        return EngineLoop.Components<T>(EngineLoop.Find(path))[0];
    }
}
