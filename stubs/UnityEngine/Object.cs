// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour: the object model,
// with Unity's null rules (a destroyed object equals null) and the lifecycle driven by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Object {
        internal bool destroyed;
        internal string objName = "";

        public string name {
            get { return this is Component c ? c.go.objName : objName; }
            set { if (this is Component c) c.go.objName = value; else objName = value; }
        }

        public static bool operator ==(Object a, Object b) {
            bool an = (object)a == null || a.destroyed;
            bool bn = (object)b == null || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object {
            return (T)EngineLoop.Clone(original);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            Object copy = EngineLoop.Clone(original, true, position, rotation);
            return (T)copy;
        }

        public static void Destroy(Object obj) { EngineLoop.Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { EngineLoop.Destroy(obj, t); }

        public static T[] FindObjectsOfType<T>() where T : Object {
            return EngineLoop.FindAll<T>().ToArray();
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject g = target is Component c ? c.go : target as GameObject;
            if (g != null) g.persistent = true;
        }
    }

    public sealed class GameObject : Object {
        internal List<Component> components = new List<Component>();
        internal Transform tr;
        internal bool selfActive = true, placeholder, asset, persistent;
        // Hierarchy and local placement live here, so a Transform replaced by a RectTransform stays valid.
        internal GameObject parentGo;
        internal List<GameObject> children = new List<GameObject>();
        internal Vector3 lpos, lscale = Vector3.one, leuler;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            objName = name;
            tr = new Transform();
            tr.go = this;
            components.Add(tr);
            EngineLoop.Register(this);
        }

        public Transform transform { get { return tr; } }
        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy {
            get {
                GameObject g = this;
                while (true) {
                    if (!g.selfActive || g.destroyed) return false;
                    if (g.parentGo == null) return !g.asset;
                    g = g.parentGo;
                }
            }
        }

        public void SetActive(bool value) {
            if (selfActive == value) return;
            selfActive = value;
            if (value) EngineLoop.AwakeTree(this);
        }

        public T GetComponent<T>() {
            foreach (Component c in components) {
                if (c is T t) return t;
            }
            if (placeholder && !destroyed) return (T)(object)EngineLoop.AddLenient(this, typeof(T));
            return default(T);
        }

        public T AddComponent<T>() where T : Component {
            return (T)EngineLoop.Add(this, typeof(T));
        }
    }

    public class Component : Object {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.tr; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
    }

    public class Behaviour : Component {
        /// <summary>
        /// Setting enabled here only stores the flag, whereas Unity also calls OnEnable or
        /// OnDisable on a MonoBehaviour when the value changes.
        /// </summary>
        public bool enabled { get; set; } = true;
    }

    public sealed class Coroutine { }

    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            EngineLoop.StartCoroutine(this, routine);
            // The Coroutine returned is a new empty object with no link to the routine, whereas
            // Unity's is a handle that StopCoroutine accepts.
            return new Coroutine();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement {
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Events {
    internal static class NamespaceMarker { }
}
