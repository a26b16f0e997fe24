// Stands in for the engine's 2D physics queries: Physics2D.Raycast against the active
// BoxCollider2D components (axis-aligned boxes from the object's position and scale), with layer
// masks on GameObject.layer, and OnTriggerEnter2D(other) to both objects when two colliders, one
// of them a trigger, begin to overlap. Nothing moves by physics here.
using System.Collections.Generic;

namespace UnityEngine {

    public class Collider2D : Behaviour {
        public Vector2 offset = Vector2.zero;
        public bool isTrigger;

        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        public Bounds bounds {
            get {
                Vector3 pos = transform.position;
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize;
                Vector3 center = new Vector3(pos.x + offset.x * scale.x, pos.y + offset.y * scale.y, pos.z);
                return new Bounds(center, new Vector3(System.Math.Abs(size.x * scale.x), System.Math.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalSize { get { return size; } }
    }

    public struct RaycastHit2D {
        Collider2D hitCollider;
        float hitDistance;

        internal RaycastHit2D(Collider2D collider, float distance) {
            hitCollider = collider;
            hitDistance = distance;
        }

        public Collider2D collider { get { return hitCollider; } }
        public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
        public float distance { get { return hitDistance; } }

        public static implicit operator bool(RaycastHit2D hit) {
            return hit.hitCollider != null;
        }
    }

    public class Physics2D {
        // Every layer but "Ignore Raycast" (2).
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        // The nearest box the ray meets within distance; a ray starting inside a box hits it at 0.
        // A zero direction only hits the boxes containing the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) {
            float len = (float)System.Math.Sqrt(direction.x * direction.x + direction.y * direction.y);
            float dx = len > 0f ? direction.x / len : 0f;
            float dy = len > 0f ? direction.y / len : 0f;
            Collider2D best = null;
            float bestDist = 0f;
            foreach (Collider2D col in EngineLoop.FindAll<Collider2D>()) {
                if (!col.enabled || (layerMask & (1 << col.gameObject.layer)) == 0) continue;
                Bounds b = col.bounds;
                float tMin = 0f, tMax = distance;
                if (!Slab(origin.x, dx, b.min.x, b.max.x, ref tMin, ref tMax)) continue;
                if (!Slab(origin.y, dy, b.min.y, b.max.y, ref tMin, ref tMax)) continue;
                if (best == null || tMin < bestDist) {
                    best = col;
                    bestDist = tMin;
                }
            }
            return new RaycastHit2D(best, bestDist);
        }

        // The overlapping pairs with a trigger seen in the last frame.
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Run once a frame, after Update.
        internal static void SendTriggers() {
            List<Collider2D> colliders = EngineLoop.FindAll<Collider2D>().FindAll(col => col.enabled);
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++) {
                for (int j = i + 1; j < colliders.Count; j++) {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (ba.min.x > bb.max.x || bb.min.x > ba.max.x || ba.min.y > bb.max.y || bb.min.y > ba.max.y) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    foreach (MonoBehaviour r in EngineLoop.Receivers(a.gameObject, "OnTriggerEnter2D")) EngineLoop.Call(r, "OnTriggerEnter2D", b);
                    foreach (MonoBehaviour r in EngineLoop.Receivers(b.gameObject, "OnTriggerEnter2D")) EngineLoop.Call(r, "OnTriggerEnter2D", a);
                }
            }
            touching = now;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax) {
            if (d == 0f) return o >= min && o <= max;
            float t0 = (min - o) / d, t1 = (max - o) / d;
            if (t0 > t1) { float t = t0; t0 = t1; t1 = t; }
            if (t0 > tMin) tMin = t0;
            if (t1 < tMax) tMax = t1;
            return tMin <= tMax;
        }
    }
}
