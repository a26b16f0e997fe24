// Helpers for scene and prefab builders: placeholder objects, prefabs and blank art. Everything made
// inside a builder is a placeholder (Find of a missing child and GetComponent of a missing component
// make them).
using System.Reflection;
using UnityEngine;

public static class Make {

    // An empty object under parent (local position zero).
    public static GameObject Obj(string name, Transform parent = null) {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    // A new object holding one component T.
    public static T Add<T>(string name, Transform parent = null) where T : Component {
        return Obj(name, parent).AddComponent<T>();
    }

    // A UI object (RectTransform) holding one component T.
    public static T UI<T>(string name, Transform parent = null) where T : Component {
        GameObject g = Obj(name, parent);
        g.AddComponent<RectTransform>();
        return g.AddComponent<T>();
    }

    // A prefab: an asset object, not in the scene, copied by Instantiate.
    public static GameObject Prefab(string name) {
        return EngineLoop.AsPrefab(new GameObject(name));
    }

    public static Texture2D Texture(int width = 4, int height = 4) {
        return new Texture2D(width, height);
    }

    public static Sprite Sprite(int width = 4, int height = 4, float pixelsPerUnit = 100f) {
        return UnityEngine.Sprite.Create(Texture(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
    }

    public static AudioClip Clip() {
        return AudioClip.Create("Blank", 4410, 1, 44100, false);
    }

    public static Material Material() {
        return new Material(Shader.Find("Default"));
    }

    // The art registry with the hero part sheets, blank at the sizes GameState.Skeleton reads (eight
    // 256-wide columns of helmets, bodies and weapons; 128-wide heads, beards, hair and eyes).
    public static SpriteHolder HeroArt() {
        SpriteHolder holder = Add<SpriteHolder>("SpriteHolder");
        holder.heroTexture_Helmet = Texture(2048, 768);
        holder.heroTexture_Body = Texture(2048, 768);
        holder.heroTexture_BodyHighlights = Texture(2048, 768);
        holder.heroTexture_Weapons = Texture(2048, 1024);
        holder.heroTexture_HandsFoot = Texture(256, 256);
        holder.heroTexture_Head = Texture(128, 384);
        holder.heroTexture_Beard = Texture(128, 384);
        holder.heroTexture_Hair = Texture(128, 384);
        holder.heroTexture_Eyes = Texture(128, 384);
        return Art(holder);
    }

    // A unit's body: the skeleton animator with the mesh it draws.
    public static UnitSkeleton Skeleton(string name, Transform parent) {
        GameObject g = Obj(name, parent);
        g.AddComponent<MeshFilter>();
        g.AddComponent<MeshRenderer>().material = Material();
        return g.AddComponent<UnitSkeleton>();
    }

    // The art registry's key caps: a blank sprite per KeyCode name.
    public static void KeySprites(SpriteHolder spriteHolder) {
        string[] keys = System.Enum.GetNames(typeof(KeyCode));
        spriteHolder.keyboardKeys = new Sprite[keys.Length];
        for (int i = 0; i < keys.Length; i++) {
            spriteHolder.keyboardKeys[i] = Sprite();
            spriteHolder.keyboardKeys[i].name = keys[i];
        }
    }

    // Fills c's null art fields (Sprite, Texture2D, AudioClip, Material, AudioClip[]) with blanks.
    public static T Art<T>(T c) where T : Component {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
            if (f.GetValue(c) != null) continue;
            if (f.FieldType == typeof(Sprite)) f.SetValue(c, Sprite());
            if (f.FieldType == typeof(Texture2D)) f.SetValue(c, Texture());
            if (f.FieldType == typeof(AudioClip)) f.SetValue(c, Clip());
            if (f.FieldType == typeof(Material)) f.SetValue(c, Material());
            if (f.FieldType == typeof(AudioClip[])) f.SetValue(c, new AudioClip[] { Clip() });
        }
        return c;
    }
}
