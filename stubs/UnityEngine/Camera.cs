// Stands in for the engine's Camera: an orthographic camera looking along +z, the screen being
// Screen.width x Screen.height (or its target texture). Render() point-samples the active
// MeshRenderers and SpriteRenderers into targetTexture, one colour per renderer; the camera's image
// effects (OnRenderImage) then write the target from what it drew.
using System.Collections.Generic;

namespace UnityEngine {

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public RenderTexture targetTexture;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public int cullingMask = -1;
        // What the camera draws into when image effects write its target.
        RenderTexture effectSource;

        // The first active, enabled camera named "Main Camera", else the first active, enabled one.
        public static Camera main {
            get {
                Camera first = null;
                foreach (Camera cam in EngineLoop.FindAll<Camera>()) {
                    if (!cam.enabled) continue;
                    if (cam.gameObject.name == "Main Camera") return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }

        int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public float aspect {
            get { return (float)pixelWidth / pixelHeight; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 cam = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3((position.x - cam.x + halfW) / (2f * halfW) * pixelWidth,
                               (position.y - cam.y + halfH) / (2f * halfH) * pixelHeight,
                               position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 cam = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            return new Vector3(cam.x - halfW + position.x / pixelWidth * 2f * halfW,
                               cam.y - halfH + position.y / pixelHeight * 2f * halfH,
                               cam.z + position.z);
        }

        RenderTexture EffectSource() {
            RenderTexture t = targetTexture;
            if (effectSource == null || effectSource.w != t.w || effectSource.h != t.h) effectSource = new RenderTexture(t.w, t.h, 24);
            System.Array.Copy(t.pixels, effectSource.pixels, t.pixels.Length);
            return effectSource;
        }

        // Each renderer covers the axis-aligned world rectangle of its sprite or mesh; the higher
        // sortingOrder wins, then the nearer z. Uncovered pixels keep the clear colour.
        public void Render() {
            RenderTexture target = targetTexture;
            if (target == null) {
                PostRender(null);
                return;
            }
            // With image effects (OnRenderImage) the camera draws over a copy of its target, and the
            // effects write the target from it.
            List<MonoBehaviour> effects = EngineLoop.Receivers(gameObject, "OnRenderImage");
            if (effects.Count > 0) target = EffectSource();
            int w = target.w, h = target.h;
            if (clearFlags != CameraClearFlags.Nothing) {
                Color bg = target.Store(backgroundColor);
                for (int i = 0; i < target.pixels.Length; i++) target.pixels[i] = bg;
            }
            List<Renderer> list = new List<Renderer>();
            foreach (Renderer r in EngineLoop.FindAll<Renderer>()) {
                if ((cullingMask & (1 << r.gameObject.layer)) != 0) list.Add(r);
            }
            // Painted back to front: lower sortingOrder first, then farther z first.
            list.Sort((a, b) => a.sortingOrder != b.sortingOrder ? a.sortingOrder.CompareTo(b.sortingOrder)
                                                                 : b.transform.position.z.CompareTo(a.transform.position.z));
            Vector3 cam = transform.position;
            float halfH = orthographicSize, halfW = orthographicSize * aspect;
            float left = cam.x - halfW, bottom = cam.y - halfH;
            float pw = 2f * halfW / w, ph = 2f * halfH / h;
            foreach (Renderer r in list) {
                Vector2 lmin, lmax;
                if (!r.LocalRect(out lmin, out lmax)) continue;
                Color color = r.DrawColor();
                if (color.a <= 0f) continue;
                Vector3 pos = r.transform.position;
                Vector3 scale = r.transform.lossyScale;
                float x0 = pos.x + lmin.x * scale.x, x1 = pos.x + lmax.x * scale.x;
                float y0 = pos.y + lmin.y * scale.y, y1 = pos.y + lmax.y * scale.y;
                if (x0 > x1) { float t = x0; x0 = x1; x1 = t; }
                if (y0 > y1) { float t = y0; y0 = y1; y1 = t; }
                // Pixel (px,py) samples its centre: left + (px + 0.5) * pw.
                int px0 = System.Math.Max(0, (int)System.Math.Ceiling((x0 - left) / pw - 0.5f));
                int px1 = System.Math.Min(w - 1, (int)System.Math.Floor((x1 - left) / pw - 0.5f));
                int py0 = System.Math.Max(0, (int)System.Math.Ceiling((y0 - bottom) / ph - 0.5f));
                int py1 = System.Math.Min(h - 1, (int)System.Math.Floor((y1 - bottom) / ph - 0.5f));
                Color c = target.Store(color);
                for (int py = py0; py <= py1; py++) {
                    for (int px = px0; px <= px1; px++) target.pixels[py * w + px] = c;
                }
            }
            foreach (MonoBehaviour effect in effects) EngineLoop.Call(effect, "OnRenderImage", target, targetTexture);
            PostRender(targetTexture);
        }

        // OnPostRender to the camera's behaviours, with its target active for ReadPixels.
        void PostRender(RenderTexture target) {
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = target;
            EngineLoop.Send(gameObject, "OnPostRender");
            RenderTexture.active = previous;
        }
    }
}
