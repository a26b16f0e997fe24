// Stand-in for UnityEngine.Transform and RectTransform: hierarchy (Find, GetChild, foreach, SetParent)
// and placement through the parent chain. The state is kept on the GameObject.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    public class Transform : Component, IEnumerable {

        public Vector3 localPosition { get { return go.lpos; } set { go.lpos = value; } }
        public Vector3 localScale { get { return go.lscale; } set { go.lscale = value; } }
        public Vector3 localEulerAngles {
            get { return go.leuler; }
            set { go.leuler = new Vector3(Quaternion.Wrap(value.x), Quaternion.Wrap(value.y), Quaternion.Wrap(value.z)); }
        }

        public Transform parent {
            get { return go.parentGo == null ? null : go.parentGo.tr; }
            set { SetParent(value, true); }
        }

        public Vector3 position {
            get { return go.parentGo == null ? go.lpos : go.parentGo.tr.TransformPoint(go.lpos); }
            set { go.lpos = go.parentGo == null ? value : go.parentGo.tr.InverseTransformPoint(value); }
        }

        internal Quaternion worldRotation {
            get {
                Quaternion q = Quaternion.Euler(go.leuler);
                return go.parentGo == null ? q : go.parentGo.tr.worldRotation * q;
            }
        }

        internal Vector3 lossyScale {
            get { return go.parentGo == null ? go.lscale : Vector3.Scale(go.parentGo.tr.lossyScale, go.lscale); }
        }

        public Vector3 TransformPoint(Vector3 p) {
            return position + worldRotation * Vector3.Scale(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p) {
            Vector3 v = Quaternion.Inverse(worldRotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void SetParent(Transform p, bool worldPositionStays) {
            Vector3 wpos = position, wscale = lossyScale;
            Quaternion wrot = worldRotation;
            if (go.parentGo != null) go.parentGo.children.Remove(go);
            go.parentGo = p == null ? null : p.go;
            if (p != null) p.go.children.Add(go);
            if (worldPositionStays) {
                position = wpos;
                localEulerAngles = p == null ? wrot.eulerAngles : (Quaternion.Inverse(p.worldRotation) * wrot).eulerAngles;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                go.lscale = new Vector3(Div(wscale.x, ps.x), Div(wscale.y, ps.y), Div(wscale.z, ps.z));
            }
        }

        public int childCount { get { return go.children.Count; } }
        public Transform GetChild(int index) { return go.children[index].tr; }

        public void SetAsLastSibling() {
            // A root object keeps its place here, whereas Unity moves it to the end of the scene's
            // root order.
            if (go.parentGo == null) return;
            go.parentGo.children.Remove(go);
            go.parentGo.children.Add(go);
        }

        public IEnumerator GetEnumerator() {
            foreach (GameObject c in go.children.ToArray()) yield return c.tr;
        }

        // Direct child by name, or an "a/b" path. On a placeholder a missing child is made.
        public Transform Find(string n) {
            Transform t = this;
            foreach (string part in n.Split('/')) {
                Transform next = null;
                foreach (GameObject c in t.go.children) {
                    if (!c.destroyed && c.objName == part) { next = c.tr; break; }
                }
                if (next == null) {
                    if (!t.go.placeholder) return null;
                    next = EngineLoop.PlaceholderChild(t, part);
                }
                t = next;
            }
            return t;
        }
    }

    public class RectTransform : Transform {
        /// <summary>
        /// The pivot is fixed at the centre for every RectTransform here, whereas Unity's pivot is
        /// set per object.
        /// </summary>
        static readonly Vector2 pivot = new Vector2(0.5f, 0.5f);
        Vector2 size = new Vector2(100f, 100f);

        /// <summary>
        /// No anchors are kept here, so anchoredPosition is the local position's x and y, and rect
        /// and the offsets come from sizeDelta alone, whereas in Unity they also depend on the
        /// anchors.
        /// </summary>
        public Vector2 anchoredPosition {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get { return size; } set { size = value; } }

        public Vector2 offsetMin {
            get { return anchoredPosition - new Vector2(size.x * pivot.x, size.y * pivot.y); }
            set {
                Vector2 d = value - offsetMin;
                size -= d;
                anchoredPosition += new Vector2(d.x * (1 - pivot.x), d.y * (1 - pivot.y));
            }
        }

        public Vector2 offsetMax {
            get { return anchoredPosition + new Vector2(size.x * (1 - pivot.x), size.y * (1 - pivot.y)); }
            set {
                Vector2 d = value - offsetMax;
                size += d;
                anchoredPosition += new Vector2(d.x * pivot.x, d.y * pivot.y);
            }
        }

        public Rect rect { get { return new Rect(-size.x * pivot.x, -size.y * pivot.y, size.x, size.y); } }
    }
}
