// Stand-in for the engine's player loop (no counterpart in UnityEngine's API): the objects alive, the
// frame (Start, Update, coroutines, LateUpdate, OnGUI, destroys, scene loads), and what the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    public static class EngineLoop {
        public const float FrameTime = 1f / 30f;

        // Host side: scene builders by name, asset providers by Resources path, the output line sink.
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>();
        public static Action<string> Print = Console.WriteLine;
        // Set by Application.Quit or by a load of a scene with no builder: the host stops.
        public static bool stopped;

        internal static string pendingScene;
        internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static List<GameObject> objects = new List<GameObject>();
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<KeyValuePair<Object, float>> toDestroy = new List<KeyValuePair<Object, float>>();
        static List<Routine> routines = new List<Routine>();
        static int buildDepth, frame;
        static List<MonoBehaviour> built = new List<MonoBehaviour>();
        static Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        class Routine { public MonoBehaviour owner; public IEnumerator e; public int frame; }

        // A fresh engine: no objects, time 0, no keys, PlayerPrefs reread. seed null = GAME_SEED or random;
        // dataPath null = GAME_DATA or ./Data.
        public static void Reset(int? seed = null, string dataPath = null) {
            foreach (GameObject g in objects) Kill(g);
            objects.Clear(); behaviours.Clear(); toDestroy.Clear(); routines.Clear(); built.Clear(); loaded.Clear();
            buildDepth = 0; frame = 0; stopped = false; pendingScene = null;
            Time.time = 0; Time.deltaTime = 0; Time.unscaledDeltaTime = 0; Time.realtimeSinceStartup = 0; Time.timeScale = 1f;
            Input.held.Clear(); Input.last.Clear(); Input.down.Clear(); Input.up.Clear(); Event.current = null;
            string env = Environment.GetEnvironmentVariable("GAME_SEED");
            if (seed == null && int.TryParse(env, out int s)) seed = s;
            Random.rng = seed == null ? new System.Random() : new System.Random(seed.Value);
            dataPath = dataPath ?? Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Directory.GetCurrentDirectory(), "Data");
            Directory.CreateDirectory(dataPath);
            Application.dataPath = dataPath;
            Application.loadedLevelName = "";
            PlayerPrefs.Reset();
        }

        // ---- host API ----

        // Loads a scene now (at start-up). False when no builder exists for it.
        public static bool LoadScene(string name) {
            if (!scenes.TryGetValue(name, out Action builder)) {
                Print("scene " + name + " is not available");
                stopped = true;
                return false;
            }
            foreach (GameObject g in objects.ToArray()) {
                if (g.parentGo == null && !g.asset && !g.persistent && !g.destroyed) DestroyNow(g);
            }
            objects.RemoveAll(g => g.destroyed);
            Application.loadedLevelName = name;
            Print("scene: " + name);
            Build(builder);
            // A scene that asks for another while it wakes (a guard) is left before its first frame.
            if (pendingScene != null) {
                string next = pendingScene;
                pendingScene = null;
                return LoadScene(next);
            }
            return true;
        }

        // Runs host code that makes objects: they are placeholders, and their Awake comes when it is done,
        // in the order the components were added.
        public static void Build(Action make) {
            // Awake waits until the outermost Build returns, whereas Unity runs it inside
            // AddComponent or Instantiate.
            buildDepth++;
            try { make(); } finally { buildDepth--; }
            if (buildDepth > 0) return;
            List<MonoBehaviour> list = built;
            built = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in list) {
                if (!b.destroyed && b.go.activeInHierarchy) DoAwake(b);
            }
        }

        // Marks a root object as an asset (a prefab): never awake, never updated, kept across loads.
        public static GameObject AsPrefab(GameObject g) { g.asset = true; return g; }

        // Marks a builder's object as complete: a child or component it lacks is then missing, as
        // for a group object that the code tells from a mesh by its missing renderer.
        public static GameObject Complete(GameObject g) { g.placeholder = false; return g; }

        public static void SetKey(KeyCode key, bool down) {
            if (down && !Input.held.Contains(key)) Input.held.Add(key);
            if (!down) Input.held.Remove(key);
        }

        public static void Run(float seconds) {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n && !stopped; i++) Frame();
        }

        // Scene roots (not prefabs) in creation order.
        public static List<GameObject> Roots() {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject g in objects) if (g.parentGo == null && !g.asset && !g.destroyed) r.Add(g);
            return r;
        }

        public static List<GameObject> Children(GameObject g) { return new List<GameObject>(g.children); }

        // The components of g of type T (never adds any, placeholder or not).
        public static List<T> Components<T>(GameObject g) where T : class {
            List<T> r = new List<T>();
            foreach (Component c in g.components) if (c is T t) r.Add(t);
            return r;
        }

        // Every component of type T on active scene objects, in hierarchy order.
        public static List<T> FindAll<T>() where T : class {
            List<T> r = new List<T>();
            foreach (GameObject g in Roots()) Collect(g, r);
            return r;
        }

        static void Collect<T>(GameObject g, List<T> r) where T : class {
            if (!g.selfActive) return;
            foreach (Component c in g.components) if (c is T t) r.Add(t);
            foreach (GameObject c in g.children) Collect(c, r);
        }

        // Active object at "Root/Child/..." (no placeholders made).
        public static GameObject Find(string path) {
            string[] parts = path.Split('/');
            foreach (GameObject root in Roots()) {
                if (root.objName != parts[0] || !root.selfActive) continue;
                GameObject g = root;
                for (int i = 1; i < parts.Length && g != null; i++) {
                    GameObject next = null;
                    foreach (GameObject c in g.children) if (c.objName == parts[i] && c.selfActive && !c.destroyed) { next = c; break; }
                    g = next;
                }
                if (g != null) return g;
            }
            return null;
        }

        public static string PathOf(GameObject g) {
            return g.parentGo == null ? g.objName : PathOf(g.parentGo) + "/" + g.objName;
        }

        // ---- the frame ----

        public static void Frame() {
            frame++;
            Time.unscaledDeltaTime = FrameTime;
            // A fixed 1/30 s times timeScale every frame; in Unity it is the measured frame time.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            Input.BeginFrame();

            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (MonoBehaviour b in behaviours) if (Eligible(b)) live.Add(b);
            foreach (MonoBehaviour b in live) {
                if (!b.started && Eligible(b)) { b.started = true; Call(b, "Start"); }
            }
            // A key typed this frame reaches OnGUI before Update reads it: Window_Options relies on it
            // (the key it captures sets ignoreNextKey for the Update of the same frame).
            foreach (KeyCode k in Input.down) {
                // OnGUI runs here once per key pressed and before Update; Unity runs it after
                // rendering, and also for Layout and Repaint events every frame.
                Event.current = new Event { type = EventType.KeyDown, keyCode = k };
                foreach (MonoBehaviour b in live) if (b.started && Eligible(b)) Call(b, "OnGUI");
            }
            Event.current = null;
            foreach (MonoBehaviour b in live) if (b.started && Eligible(b)) Call(b, "Update");
            // Triggers are sent after Update here; Unity's physics callbacks come in the fixed
            // step before Update.
            Physics2D.SendTriggers();
            StepRoutines();
            foreach (MonoBehaviour b in live) if (b.started && Eligible(b)) Call(b, "LateUpdate");
            // Each enabled camera renders once a frame, after LateUpdate.
            foreach (Camera cam in FindAll<Camera>()) if (cam.enabled) cam.Render();
            EndFrame();
        }

        static bool Eligible(MonoBehaviour b) {
            return b.awoken && !b.destroyed && b.enabled && b.go.activeInHierarchy;
        }

        static void EndFrame() {
            foreach (KeyValuePair<Object, float> d in toDestroy.ToArray()) {
                if (d.Value <= Time.time) {
                    toDestroy.Remove(d);
                    if (!d.Key.destroyed) DestroyNow(d.Key);
                }
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null) {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
        }

        // ---- messages ----

        internal static void Call(MonoBehaviour b, string message) {
            Invoke(b, message, MessageWith(b.GetType(), message, 0), null);
        }

        // A message with arguments, to the most-derived declaration taking that many.
        internal static void Call(MonoBehaviour b, string message, params object[] args) {
            Invoke(b, message, MessageWith(b.GetType(), message, args.Length), args);
        }

        // The live behaviours on g that declare a message (a camera's image effects).
        internal static List<MonoBehaviour> Receivers(GameObject g, string message) {
            List<MonoBehaviour> r = new List<MonoBehaviour>();
            foreach (Component c in g.components) {
                if (c is MonoBehaviour b && Eligible(b) && MessageWith(b.GetType(), message, -1) != null) r.Add(b);
            }
            return r;
        }

        // The most-derived declaration of a message taking argCount arguments (any count for -1), any
        // accessibility; looked up once per type.
        static MethodInfo MessageWith(Type t, string name, int argCount) {
            if (messages.TryGetValue((t, name, argCount), out MethodInfo found)) return found;
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && found == null; k = k.BaseType) {
                foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && (argCount < 0 || m.GetParameters().Length == argCount)) { found = m; break; }
                }
            }
            messages[(t, name, argCount)] = found;
            return found;
        }

        static void Invoke(MonoBehaviour b, string message, MethodInfo m, object[] args) {
            if (m == null) return;
            try {
                m.Invoke(b, args);
            } catch (TargetInvocationException e) {
                Exception x = e.InnerException;
                string where = x.StackTrace == null ? "" : x.StackTrace.Split('\n')[0].Trim();
                Print("exception in " + b.GetType().Name + "." + message + ": " + x.GetType().Name + ": " + x.Message + " " + where);
            }
        }

        // A message to the live behaviours on g (a camera's OnPostRender).
        internal static void Send(GameObject g, string message) {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && Eligible(b)) Call(b, message);
        }

        static void DoAwake(MonoBehaviour b) {
            if (b.awoken) return;
            b.awoken = true;
            Call(b, "Awake");
        }

        internal static void AwakeTree(GameObject g) {
            if (buildDepth > 0 || !g.activeInHierarchy) return;
            Awake(g);
        }

        static void Awake(GameObject g) {
            if (!g.selfActive || g.destroyed) return;
            foreach (Component c in g.components.ToArray()) {
                if (c is MonoBehaviour b && !b.destroyed && g.activeInHierarchy) DoAwake(b);
            }
            foreach (GameObject c in g.children.ToArray()) Awake(c);
        }

        // ---- objects ----

        internal static void Register(GameObject g) {
            objects.Add(g);
            if (buildDepth > 0) g.placeholder = true;
        }

        internal static Component Add(GameObject g, Type t) {
            if (typeof(Transform).IsAssignableFrom(t)) {
                if (t == typeof(RectTransform) && !(g.tr is RectTransform)) {
                    RectTransform rt = new RectTransform();
                    rt.go = g;
                    g.components[g.components.IndexOf(g.tr)] = rt;
                    g.tr = rt;
                }
                return g.tr;
            }
            Component c = (Component)Activator.CreateInstance(t, true);
            c.go = g;
            g.components.Add(c);
            if (c is MonoBehaviour b) {
                behaviours.Add(b);
                if (buildDepth > 0) built.Add(b);
                else if (g.activeInHierarchy) DoAwake(b);
            }
            return c;
        }

        // GetComponent on a placeholder: the component the missing scene or prefab would have held.
        internal static Component AddLenient(GameObject g, Type t) {
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract) return null;
            return Add(g, t);
        }

        internal static Transform PlaceholderChild(Transform parent, string name) {
            GameObject g = new GameObject(name);
            g.placeholder = true;
            if (parent is RectTransform) Add(g, typeof(RectTransform));
            g.parentGo = parent.go;
            parent.go.children.Add(g);
            return g.tr;
        }

        internal static void Destroy(Object o, float t) {
            if (o == null) return;
            toDestroy.Add(new KeyValuePair<Object, float>(o, Time.time + t));
        }

        static void DestroyNow(Object o) {
            if (o is GameObject g) {
                if (g.parentGo != null) g.parentGo.children.Remove(g);
                g.parentGo = null;
                Kill(g);
            } else if (o is Component c && !(c is Transform)) {
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.destroyed = true;
                c.go.components.Remove(c);
            } else if (!(o is Component)) {
                o.destroyed = true;
            }
        }

        // OnDestroy goes to each behaviour that woke, while it is still alive.
        static void Kill(GameObject g) {
            foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
            g.destroyed = true;
            foreach (Component c in g.components) c.destroyed = true;
            foreach (GameObject c in g.children) Kill(c);
        }

        // ---- coroutines ----

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator e) {
            Routine r = new Routine { owner = owner, e = e, frame = frame };
            if (Step(r)) routines.Add(r);
        }

        static bool Step(Routine r) {
            try {
                return r.e.MoveNext();
            } catch (Exception x) {
                Print("exception in " + r.owner.GetType().Name + " coroutine: " + x.GetType().Name + ": " + x.Message);
                return false;
            }
        }

        static void StepRoutines() {
            foreach (Routine r in routines.ToArray()) {
                if (r.frame == frame) continue;
                if (r.owner.destroyed || !r.owner.go.activeInHierarchy) { routines.Remove(r); continue; }
                if (r.e.Current is WWW w && !w.isDone) continue;
                if (!Step(r)) routines.Remove(r);
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, bool place = false, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion)) {
            GameObject src = original is Component oc ? oc.go : original as GameObject;
            if (src == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(src, null, map, pairs);
            copy.objName = src.objName + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            if (place) {
                copy.lpos = position;
                copy.tr.localEulerAngles = rotation.eulerAngles;
            }
            if (buildDepth == 0) Awake(copy);
            return map[original];
        }

        static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs) {
            GameObject g = new GameObject(src.objName);
            map[src] = g;
            g.selfActive = src.selfActive; g.layer = src.layer; g.placeholder = src.placeholder;
            g.lpos = src.lpos; g.lscale = src.lscale; g.leuler = src.leuler;
            if (parent != null) { g.parentGo = parent; parent.children.Add(g); }
            foreach (Component c in src.components) {
                Component d;
                if (c is Transform) {
                    if (c is RectTransform) Add(g, typeof(RectTransform));
                    d = g.tr;
                } else {
                    d = (Component)Activator.CreateInstance(c.GetType(), true);
                    d.go = g;
                    g.components.Add(d);
                    if (d is MonoBehaviour b) {
                        behaviours.Add(b);
                        if (buildDepth > 0) built.Add(b);
                    }
                }
                map[c] = d;
                pairs.Add(new KeyValuePair<Component, Component>(c, d));
            }
            foreach (GameObject c in src.children) CopyTree(c, g, map, pairs);
            return g;
        }

        static readonly Assembly engine = typeof(Object).Assembly;

        // Engine components: every field. Game behaviours: the fields Unity serializes (public or
        // [SerializeField], of serializable types); the others keep their initial values.
        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map) {
            if (src is Behaviour sb) ((Behaviour)dst).enabled = sb.enabled;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType) {
                bool all = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (all) f.SetValue(dst, f.GetValue(src) is Object o ? Remap(o, map) : f.GetValue(src));
                    else if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        static Object Remap(Object o, Dictionary<Object, Object> map) {
            return map.TryGetValue(o, out Object c) ? c : o;
        }

        static bool Serialized(FieldInfo f) {
            if (f.IsInitOnly || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return SerializableType(f.FieldType);
        }

        static bool SerializableType(Type t) {
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == engine) return true;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType;
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
            if (v == null) return null;
            if (v is Object o) return Remap(o, map);
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 7) return null;
            if (v is Array a) {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (v is IList l && t.IsGenericType) {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in l) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            object c = Activator.CreateInstance(t, true);
            for (Type k = t; k != null && k != typeof(object); k = k.BaseType) {
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (Serialized(f)) f.SetValue(c, CopyValue(f.GetValue(v), map, depth + 1));
                }
            }
            return c;
        }
    }
}
