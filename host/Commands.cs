// The host's command loop: keys, waits, pointer events and the screen listing.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Turns text commands into engine input and reports. Each command line is split on whitespace and
/// dispatched by its first word into key states, waits, pointer events or a listing of what is
/// visible. Key and pointer commands act, step EngineLoop.Frame, then step one more frame unless
/// the loop has stopped, so code reading input sees the change. The listing walks the active roots
/// depth-first, collecting texts and window paths, then adds the camera position and the window
/// list.
/// </summary>
public static class Commands {

    // Runs one command line; false on quit.
    public static bool Run(string line) {
        // A null separator splits on any run of whitespace. Program skips blank lines, so w[0]
        // exists here.
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        switch (w[0]) {
        case "quit":
            return false;
        case "wait":
            EngineLoop.Run(Num(w[1]));
            break;
        case "press":
            List<KeyCode> keys = new List<KeyCode>();
            // Every name is parsed before any key goes down, so a bad name throws with no key left
            // held.
            for (int i = 1; i < w.Length; i++) keys.Add(Key(w[i]));
            foreach (KeyCode k in keys) EngineLoop.SetKey(k, true);
            // All listed keys are down together for exactly one frame, so "press LeftShift A" acts
            // as a chord.
            EngineLoop.Frame();
            foreach (KeyCode k in keys) EngineLoop.SetKey(k, false);
            if (!EngineLoop.stopped) EngineLoop.Frame();
            break;
        case "hold":
            EngineLoop.SetKey(Key(w[1]), true);
            // The key stays down through the whole EngineLoop.Run span and is released after it.
            EngineLoop.Run(Num(w[2]));
            EngineLoop.SetKey(Key(w[1]), false);
            if (!EngineLoop.stopped) EngineLoop.Frame();
            break;
        case "click":
        case "hover":
        case "unhover":
        case "drag":
            GameObject target = EngineLoop.Find(w[1]);
            if (target == null) {
                Console.WriteLine("no active object at " + w[1]);
                break;
            }
            Pointer(w[0], target, w);
            break;
        case "screen":
            foreach (string s in ScreenLines()) Console.WriteLine(s);
            break;
        default:
            Console.WriteLine("unknown command: " + w[0]);
            break;
        }
        return true;
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same under any locale.
    /// </summary>
    static float Num(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    /// <summary>
    /// Parsing ignores case, so "space" gives KeyCode.Space.
    /// </summary>
    static KeyCode Key(string s) { return (KeyCode)Enum.Parse(typeof(KeyCode), s, true); }

    static void Pointer(string what, GameObject target, string[] w) {
        if (what == "click") EventSystem.SendClick(target);
        if (what == "hover") EventSystem.SendEnter(target);
        if (what == "unhover") EventSystem.SendExit(target);
        // A drag spans frames: begin, one move by the offset (w[2], w[3]), then end, with a frame
        // after each of the first two.
        if (what == "drag") {
            EventSystem.SendDragBegin(target);
            EngineLoop.Frame();
            EventSystem.SendDragMove(target, new Vector2(Num(w[2]), Num(w[3])));
            EngineLoop.Frame();
            EventSystem.SendDragEnd(target);
        }
        if (!EngineLoop.stopped) EngineLoop.Frame();
    }

    // What the player sees: UI texts, text meshes, the camera, the open windows.
    public static List<string> ScreenLines() {
        List<string> lines = new List<string>();
        List<string> windows = new List<string>();
        foreach (GameObject root in EngineLoop.Roots()) Walk(root, lines, windows);
        Camera cam = Camera.main;
        // The camera line comes after all texts, and the window list comes last.
        lines.Add(cam == null ? "camera: none" : "camera @ " + Pos(cam.transform.position));
        lines.Add("windows: " + string.Join(", ", windows));
        return lines;
    }

    static void Walk(GameObject g, List<string> lines, List<string> windows) {
        // An inactive object hides its whole subtree, since its children are never walked.
        if (!g.activeSelf) return;
        string path = EngineLoop.PathOf(g);
        foreach (Text text in EngineLoop.Components<Text>(g)) {
            if (text.enabled) lines.Add(path + ": " + Flat(text.text));
        }
        foreach (TextMesh mesh in EngineLoop.Components<TextMesh>(g)) {
            // TextMesh entries carry the object's world position and have no enabled check, unlike
            // Text.
            lines.Add(path + " @ " + Pos(g.transform.position) + ": " + Flat(mesh.text));
        }
        if (IsWindow(g)) windows.Add(path);
        foreach (GameObject c in EngineLoop.Children(g)) Walk(c, lines, windows);
    }

    // A window: an object named Window_* or holding a behaviour of a Window_* or OvermapWindow_* class.
    static bool IsWindow(GameObject g) {
        if (g.name.StartsWith("Window_")) return true;
        foreach (MonoBehaviour b in EngineLoop.Components<MonoBehaviour>(g)) {
            if (b.GetType().Name.StartsWith("Window_") || b.GetType().Name.StartsWith("OvermapWindow_")) return true;
        }
        return false;
    }

    static string Pos(Vector3 p) {
        // Only x and y are written, with at most two decimals: 3.14159 gives "3.14" and 2 gives
        // "2".
        return p.x.ToString("0.##", CultureInfo.InvariantCulture) + "," + p.y.ToString("0.##", CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Each entry stays on one output line because newlines become a literal \n. A null text gives
    /// "".
    /// </summary>
    static string Flat(string s) { return s == null ? "" : s.Replace("\n", "\\n").Replace("\t", " "); }
}
