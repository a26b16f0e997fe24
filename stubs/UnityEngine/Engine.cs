// Stand-in for UnityEngine's static services: Time, Input, KeyCode, Event, Application, RuntimePlatform,
// Debug, PlayerPrefs, Random, Screen, Resolution, QualitySettings, Resources, audio and WWW.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

    public static class Time {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Grows only by the fixed frame time here, unlike Unity, where it follows real elapsed
        /// time.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
        PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        CapsLock = 301, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    // Keys come from the host; there is no gamepad, so buttons and axes read false/0.
    public static class Input {
        internal static List<KeyCode> held = new List<KeyCode>(), last = new List<KeyCode>();
        internal static List<KeyCode> down = new List<KeyCode>(), up = new List<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static Vector3 mousePosition { get; internal set; }

        internal static void BeginFrame() {
            down.Clear(); up.Clear();
            foreach (KeyCode k in held) if (!last.Contains(k)) down.Add(k);
            foreach (KeyCode k in last) if (!held.Contains(k)) up.Add(k);
            last = new List<KeyCode>(held);
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    public sealed class Event {
        public static Event current { get; internal set; }
        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
    }

    public enum RuntimePlatform {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXDashboardPlayer = 4, WindowsEditor = 7, LinuxPlayer = 13
    }

    public static class Application {
        /// <summary>
        /// Always LinuxPlayer in this stub whatever the host system, while Unity reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static string dataPath { get; internal set; }
        public static string loadedLevelName { get; internal set; }
        public static bool runInBackground { get; set; }

        public static void LoadLevel(string name) { EngineLoop.pendingScene = name; }
        /// <summary>
        /// Only prints the URL here; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { EngineLoop.Print("open url: " + url); }
        public static void Quit() {
            EngineLoop.Print("application quit");
            EngineLoop.stopped = true;
        }
    }

    public static class Debug {
        public static void Log(object message) { EngineLoop.Print("log: " + message); }
        public static void LogWarning(object message) { EngineLoop.Print("warning: " + message); }
        public static void LogError(object message) { EngineLoop.Print("error: " + message); }
    }

    // Kept in memory; written to <dataPath>/PlayerPrefs.json by Save() and when the host quits.
    public static class PlayerPrefs {
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs {
            get {
                if (prefs == null) {
                    string f = FilePath;
                    prefs = File.Exists(f) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(f)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static string FilePath { get { return Path.Combine(Application.dataPath, "PlayerPrefs.json"); } }

        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) {
            return Prefs.TryGetValue(key, out string v) && v.StartsWith("i:") ? int.Parse(v.Substring(2)) : defaultValue;
        }
        public static void SetInt(string key, int value) { Prefs[key] = "i:" + value; }
        public static string GetString(string key, string defaultValue) {
            return Prefs.TryGetValue(key, out string v) && v.StartsWith("s:") ? v.Substring(2) : defaultValue;
        }
        public static void SetString(string key, string value) { Prefs[key] = "s:" + value; }

        public static void Save() {
            if (prefs != null) File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }

        internal static void Reset() { prefs = null; }
    }

    public static class Random {
        internal static System.Random rng = new System.Random();
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        /// <summary>
        /// Draws from [min, max) here, while Unity's float Range includes max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }
    }

    // The size and full-screen state last set are kept between runs with the preferences, as the
    // engine keeps them; the first run is full screen at 1280x720.
    public static class Screen {
        public static int width { get { return PlayerPrefs.GetInt("Screenmanager Resolution Width", 1280); } }
        public static int height { get { return PlayerPrefs.GetInt("Screenmanager Resolution Height", 720); } }
        public static Resolution[] resolutions {
            // A fixed two-entry list here; Unity lists the modes the display supports.
            get { return new Resolution[] { new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 } }; }
        }
        public static bool fullScreen { get { return PlayerPrefs.GetInt("Screenmanager Is Fullscreen mode", 1) == 1; } }
        public static void SetResolution(int width, int height, bool fullscreen) {
            PlayerPrefs.SetInt("Screenmanager Resolution Width", width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", height);
            PlayerPrefs.SetInt("Screenmanager Is Fullscreen mode", fullscreen ? 1 : 0);
        }
    }

    public static class QualitySettings {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
    }

    // Assets come from the host's providers (EngineLoop.resources), made once per path.
    public static class Resources {
        public static Object Load(string path) {
            if (EngineLoop.loaded.TryGetValue(path, out Object o)) return o;
            // An entry for a folder ("Folder/") makes every asset in it.
            if (!EngineLoop.resources.TryGetValue(path, out Func<Object> make)
                && !EngineLoop.resources.TryGetValue(path.Substring(0, path.LastIndexOf('/') + 1), out make)) {
                EngineLoop.Print("resource not available: " + path);
                return null;
            }
            EngineLoop.Build(() => o = make());
            EngineLoop.loaded[path] = o;
            return o;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public sealed class AudioClip : Object {
        float len;
        public float length { get { return len; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { objName = name, len = (float)lengthSamples / frequency };
        }
    }

    // Keeps its values and plays nothing; isPlaying lasts the clip's length.
    public sealed class AudioSource : Behaviour {
        float playedAt = -1f;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float panLevel { get; set; } = 1f;
        public int priority { get; set; } = 128;
        public void Play() { playedAt = Time.realtimeSinceStartup; }
        public void Pause() { playedAt = -1f; }
        public bool isPlaying {
            get { return playedAt >= 0f && clip != null && (loop || Time.realtimeSinceStartup - playedAt < clip.length); }
        }
    }

    public sealed class AudioListener : Behaviour {
        public static float volume { get; set; } = 1f;
    }

    // No network here: every request is done at once, with an error.
    public sealed class WWW {
        public WWW(string url) { }
        public bool isDone { get { return true; } }
        public string error { get { return "no network"; } }
        public string text { get { return ""; } }
        public void LoadImageIntoTexture(Texture2D tex) { }
    }
}
