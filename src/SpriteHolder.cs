using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The scene's art registry: sprites, textures, materials, fonts and prefabs assigned in the
/// inspector, plus lookups by name, key and level. Key-cap sprites in a face-button colour are
/// made from the plain key-cap sprite, tinted, on first use.
/// </summary>
public class SpriteHolder : MonoBehaviour {

    public static SpriteHolder instance;

    // Sprites
    public Sprite s_White;
    public Sprite s_overmapArmyEnemy;
    public Sprite s_overmapArmyFriendly;
    public Sprite s_GamepadButton_A;
    public Sprite s_GamepadButton_B;
    public Sprite s_GamepadButton_X;
    public Sprite s_GamepadButton_Y;
    public Sprite s_GamepadLB;
    public Sprite s_GamepadRB;
    public Sprite s_GamepadLThumbstick;
    public Sprite s_GamepadSelect;
    public Sprite s_GamepadStart;
    /// <summary>
    /// Key cap for a key that has no sprite of its own.
    /// </summary>
    public Sprite keyboardEmptyKey;
    /// <summary>
    /// Key-cap sprites, each named after its KeyCode (e.g. "Return", "UpArrow", "A").
    /// </summary>
    public Sprite[] keyboardKeys;
    /// <summary>
    /// Sprites found by name through GetSprite(string), e.g. "Angle90", "Angle180".
    /// </summary>
    public Sprite[] sprites;
    /// <summary>
    /// Indexed by level.
    /// </summary>
    public Sprite[] heroRanks;
    public Sprite[] overmapNodeUpgradeLevels;
    public Sprite[] playerUpgradeLevels;

    // Materials
    public Material m_AttackAngleFriendly;
    public Material m_Minimap_Cyan;
    public Material m_Minimap_Purple;
    /// <summary>
    /// Materials found by name through GetMaterial, e.g. "MinimapBlue".
    /// </summary>
    public Material[] materials;

    // Textures (read with GetPixels)
    public Texture2D heroTexture_Helmet;
    public Texture2D heroTexture_Head;
    public Texture2D heroTexture_Beard;
    public Texture2D heroTexture_Hair;
    public Texture2D heroTexture_Eyes;
    public Texture2D heroTexture_Body;
    public Texture2D heroTexture_BodyHighlights;
    public Texture2D heroTexture_HandsFoot;
    public Texture2D heroTexture_Weapons;
    public Texture2D overmapTexture_BodyMask;
    public Texture2D tex_RegionsColorAreas;
    public Texture2D tex_Regions_Lines;

    // Fonts
    public Font f_Curzon_Regular;

    // Prefabs
    public Transform t_pfEffect_Text;
    public Transform t_pfOvermapFogOfWarClearer;
    public Transform t_pfOvermap_Map;

    private Dictionary<string, Sprite> tintedSpriteDic;

    private void Awake() {
        instance = this;
        tintedSpriteDic = new Dictionary<string, Sprite>();
    }

    private static Sprite FindByName(Sprite[] spriteArr, string name) {
        foreach (Sprite sprite in spriteArr) {
            if (sprite.name == name) {
                return sprite;
            }
        }
        return null;
    }

    public static Sprite GetSprite(string name) {
        return FindByName(instance.sprites, name);
    }

    /// <summary>
    /// Key-cap sprite of a key; keys without one get the empty key cap.
    /// </summary>
    public static Sprite GetSprite(KeyCode keyCode) {
        Sprite sprite = FindByName(instance.keyboardKeys, keyCode.ToString());
        if (sprite == null) {
            return instance.keyboardEmptyKey;
        }
        return sprite;
    }

    // Key caps in the colours of the gamepad face buttons they stand for (X blue, Y yellow, A
    // green, B red).
    public static Sprite GetSpriteBlue(KeyCode keyCode) {
        return GetTintedSprite(keyCode, "Blue", MyUtils.GetColor255(62f, 117f, 182f, 255f));
    }
    public static Sprite GetSpriteYellow(KeyCode keyCode) {
        return GetTintedSprite(keyCode, "Yellow", MyUtils.GetColor255(231f, 129f, 37f, 255f));
    }
    public static Sprite GetSpriteGreen(KeyCode keyCode) {
        return GetTintedSprite(keyCode, "Green", MyUtils.GetColor255(133f, 193f, 55f, 255f));
    }
    public static Sprite GetSpriteRed(KeyCode keyCode) {
        return GetTintedSprite(keyCode, "Red", MyUtils.GetColor255(195f, 0f, 0f, 255f));
    }

    /// <summary>
    /// Copies the key-cap sprite's pixels into a new texture, tinted; made once per key and colour.
    /// </summary>
    private static Sprite GetTintedSprite(KeyCode keyCode, string colorName, Color tint) {
        string key = keyCode + "_" + colorName;
        if (!instance.tintedSpriteDic.ContainsKey(key)) {
            Sprite sprite = GetSprite(keyCode);
            Rect rect = sprite.rect;
            Color[] pixels = sprite.texture.GetPixels((int)rect.x, (int)rect.y, (int)rect.width, (int)rect.height);
            MyUtils.TintColorArray(pixels, tint);
            Texture2D texture = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGBA32, false);
            texture.SetPixels(pixels);
            texture.Apply();
            Sprite tintedSprite = Sprite.Create(texture, new Rect(0f, 0f, rect.width, rect.height), new Vector2(.5f, .5f), sprite.pixelsPerUnit);
            tintedSprite.name = sprite.name + "_" + colorName;
            instance.tintedSpriteDic[key] = tintedSprite;
        }
        return instance.tintedSpriteDic[key];
    }

    public static Material GetMaterial(string name) {
        foreach (Material material in instance.materials) {
            if (material.name == name) {
                return material;
            }
        }
        return null;
    }

    public static Sprite GetHeroRank(int level) {
        return instance.heroRanks[level];
    }

    public static Sprite GetOvermapNodeUpgradeLevelSprite(int level) {
        return instance.overmapNodeUpgradeLevels[level];
    }

    public static Sprite GetPlayerUpgradeLevelSprite(int level) {
        return instance.playerUpgradeLevels[level];
    }
}
