// Stands in for the engine's renderers and render assets: Renderer, MeshRenderer, SpriteRenderer,
// MeshFilter, Mesh, TextMesh, Material, Shader, Sprite and Graphics.Blit. Nothing is drawn on a
// screen; Camera.Render reads these to fill a target texture.
namespace UnityEngine {

    public class Shader : Object {
        public static Shader Find(string name) {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }

    public class Material : Object {
        public Shader shader;
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Texture mainTexture;
        internal Renderer owner;

        public Material(Shader shader) {
            this.shader = shader;
        }

        public Material(Material source) {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }
    }

    public class Sprite : Object {
        Texture2D tex;
        Rect spriteRect;
        Vector2 normPivot;
        float ppu;

        public Texture2D texture { get { return tex; } }
        public Rect rect { get { return spriteRect; } }
        public float pixelsPerUnit { get { return ppu; } }
        internal Vector2 normalizedPivot { get { return normPivot; } }

        // pivot is relative to the rect: (0,0) bottom left, (0.5,0.5) centre.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            Sprite sprite = new Sprite();
            sprite.tex = texture;
            sprite.spriteRect = rect;
            sprite.normPivot = pivot;
            sprite.ppu = pixelsPerUnit;
            return sprite;
        }
    }

    public class Renderer : Component {
        Material mat;
        public int sortingOrder;

        // As in the engine, reading material gives this renderer its own copy the first time, so
        // changing its colour does not change other renderers sharing the same material.
        public Material material {
            get {
                if (mat == null) {
                    mat = new Material(Shader.Find("Default"));
                    mat.owner = this;
                } else if (mat.owner != this) {
                    mat = new Material(mat);
                    mat.owner = this;
                }
                return mat;
            }
            set {
                mat = value;
                if (value != null) value.owner = this;
            }
        }

        // Colour drawn by Camera.Render; alpha 0 draws nothing.
        internal virtual Color DrawColor() {
            return mat != null ? mat.color : new Color(1f, 1f, 1f, 1f);
        }

        // Local-space rectangle (before the object's position and scale) that this renderer covers.
        internal virtual bool LocalRect(out Vector2 min, out Vector2 max) {
            min = max = Vector2.zero;
            return false;
        }
    }

    public class MeshRenderer : Renderer {
        internal override bool LocalRect(out Vector2 min, out Vector2 max) {
            min = max = Vector2.zero;
            MeshFilter filter = gameObject.GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMeshOrNull == null) return false;
            Vector3[] verts = filter.sharedMeshOrNull.vertices;
            if (verts == null || verts.Length == 0) return false;
            min = new Vector2(verts[0].x, verts[0].y);
            max = min;
            foreach (Vector3 v in verts) {
                if (v.x < min.x) min.x = v.x;
                if (v.y < min.y) min.y = v.y;
                if (v.x > max.x) max.x = v.x;
                if (v.y > max.y) max.y = v.y;
            }
            return true;
        }
    }

    public class SpriteRenderer : Renderer {
        public Color color = new Color(1f, 1f, 1f, 1f);
        public Sprite sprite;

        internal override Color DrawColor() {
            return color;
        }

        internal override bool LocalRect(out Vector2 min, out Vector2 max) {
            min = max = Vector2.zero;
            if (sprite == null || sprite.pixelsPerUnit <= 0f) return false;
            float width = sprite.rect.width / sprite.pixelsPerUnit;
            float height = sprite.rect.height / sprite.pixelsPerUnit;
            min = new Vector2(-sprite.normalizedPivot.x * width, -sprite.normalizedPivot.y * height);
            max = new Vector2(min.x + width, min.y + height);
            return true;
        }
    }

    public class Mesh : Object {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];

        // There is no lighting here, so no normals are kept.
        public void RecalculateNormals() {
        }
    }

    public class MeshFilter : Component {
        Mesh m;

        internal Mesh sharedMeshOrNull { get { return m; } }

        // As in the engine, reading mesh on a filter without one gives it a new empty mesh.
        public Mesh mesh {
            get {
                if (m == null) m = new Mesh();
                return m;
            }
            set { m = value; }
        }
    }

    public class TextMesh : Component {
        public string text = "";
    }

    public class Graphics {
        public static void Blit(Texture source, RenderTexture dest) {
            Blit(source, dest, null);
        }

        // A point-sampled copy, scaled to the destination; a material tints it by its colour.
        public static void Blit(Texture source, RenderTexture dest, Material mat) {
            if (source == null || dest == null) return;
            Color tint = mat != null ? mat.color : new Color(1f, 1f, 1f, 1f);
            if (source.w == dest.w && source.h == dest.h && source.hasAlpha == dest.hasAlpha && tint == new Color(1f, 1f, 1f, 1f)) {
                System.Array.Copy(source.pixels, dest.pixels, dest.pixels.Length);
                return;
            }
            for (int y = 0; y < dest.h; y++) {
                for (int x = 0; x < dest.w; x++) {
                    Color c = source.Sample((x + 0.5f) / dest.w, (y + 0.5f) / dest.h);
                    dest.pixels[y * dest.w + x] = dest.Store(new Color(c.r * tint.r, c.g * tint.g, c.b * tint.b, c.a * tint.a));
                }
            }
        }
    }
}
