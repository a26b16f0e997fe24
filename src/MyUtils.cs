using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Shared delegate types and helpers: save-string building and parsing, colour arrays for the
/// hero sprite sheet, angles, and small transform utilities.
/// </summary>
public static class MyUtils {

    public delegate void DelVoid();
    public delegate bool DelBool();
    public delegate int DelInt();
    public delegate Vector3 DelVector3();
    public delegate void DelVoid_String(string str);
    public delegate void DelVoid_Vector3(Vector3 vec);
    public delegate void DelVoid_Bool(bool b);

    // Save strings

    public static string[] SplitString(string save, string separator) {
        return save.Split(new string[] { separator }, StringSplitOptions.None);
    }

    /// <summary>
    /// Joins the saved items with the separator; an empty or null list (the hideout's knights of
    /// levels 0 to 2) gives an empty string, which Load_List reads back as an empty list.
    /// </summary>
    public static string Save_List<T>(List<T> list, Func<T, string> saveFunc, string separator) {
        if (list == null) {
            return "";
        }
        List<string> saveList = new List<string>();
        foreach (T item in list) {
            saveList.Add(saveFunc(item));
        }
        return string.Join(separator, saveList.ToArray());
    }

    public static List<T> Load_List<T>(string save, Func<string, T> loadFunc, string separator) {
        List<T> list = new List<T>();
        if (save == "") {
            return list;
        }
        foreach (string itemSave in SplitString(save, separator)) {
            list.Add(loadFunc(itemSave));
        }
        return list;
    }

    /// <summary>
    /// Position of item in list; -1 for null or an item not in the list.
    /// </summary>
    public static int Save_Index<T>(List<T> list, T item) {
        return list.IndexOf(item);
    }

    /// <summary>
    /// Reads back a Save_Index value; -1 gives null (default).
    /// </summary>
    public static T Load_Index<T>(List<T> list, string save) {
        int index = int.Parse(save);
        if (index == -1) {
            return default(T);
        }
        return list[index];
    }

    public static string Save_Index_List<T>(List<T> list, List<T> items) {
        return Save_List<T>(items, item => "" + Save_Index<T>(list, item), ",");
    }

    public static List<T> Load_Index_List<T>(List<T> list, string save) {
        return Load_List<T>(save, s => Load_Index<T>(list, s), ",");
    }

    public static string Save_Vector2(Vector2 vec) {
        return vec.x.ToString(CultureInfo.InvariantCulture) + "," + vec.y.ToString(CultureInfo.InvariantCulture);
    }

    public static Vector2 Load_Vector2(string save) {
        string[] content = SplitString(save, ",");
        return new Vector2(float.Parse(content[0], CultureInfo.InvariantCulture), float.Parse(content[1], CultureInfo.InvariantCulture));
    }

    public static T GetEnumFromString<T>(string value) {
        return (T)Enum.Parse(typeof(T), value);
    }

    public static string GetStringFromColor(Color color) {
        return color.r.ToString(CultureInfo.InvariantCulture) + "," +
            color.g.ToString(CultureInfo.InvariantCulture) + "," +
            color.b.ToString(CultureInfo.InvariantCulture) + "," +
            color.a.ToString(CultureInfo.InvariantCulture);
    }

    public static Color GetColorFromString(string save) {
        string[] content = SplitString(save, ",");
        return new Color(
            float.Parse(content[0], CultureInfo.InvariantCulture),
            float.Parse(content[1], CultureInfo.InvariantCulture),
            float.Parse(content[2], CultureInfo.InvariantCulture),
            float.Parse(content[3], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Pads an array from an older save: if it has no element at index, it is grown up to index
    /// and the new elements are set to value.
    /// </summary>
    public static void StringArrPushIfIndex(int index, ref string[] arr, string value) {
        if (arr.Length > index) {
            return;
        }
        int oldLength = arr.Length;
        Array.Resize(ref arr, index + 1);
        for (int i = oldLength; i < arr.Length; i++) {
            arr[i] = value;
        }
    }

    // Colours

    public static Color GetColor255(float r, float g, float b, float a) {
        return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
    }

    /// <summary>
    /// Multiplies the colour channels by the tint; alpha is kept.
    /// </summary>
    public static Color TintColor(Color color, Color tint) {
        return new Color(color.r * tint.r, color.g * tint.g, color.b * tint.b, color.a);
    }

    public static void TintColorArray(Color[] colors, Color tint) {
        for (int i = 0; i < colors.Length; i++) {
            colors[i] = TintColor(colors[i], tint);
        }
    }

    /// <summary>
    /// Draws overlay over baseArray (alpha blending), writing the result into baseArray.
    /// </summary>
    public static void MergeColorArrays(Color[] baseArray, Color[] overlay) {
        for (int i = 0; i < baseArray.Length; i++) {
            Color b = baseArray[i];
            Color o = overlay[i];
            float a = o.a + b.a * (1f - o.a);
            if (a <= 0f) {
                baseArray[i] = new Color(0f, 0f, 0f, 0f);
            } else {
                baseArray[i] = new Color(
                    (o.r * o.a + b.r * b.a * (1f - o.a)) / a,
                    (o.g * o.a + b.g * b.a * (1f - o.a)) / a,
                    (o.b * o.a + b.b * b.a * (1f - o.a)) / a,
                    a);
            }
        }
    }

    /// <summary>
    /// Keeps baseArray only where the mask is opaque: each alpha is multiplied by the mask's alpha.
    /// </summary>
    public static void MaskColorArrays(Color[] baseArray, Color[] mask) {
        for (int i = 0; i < baseArray.Length; i++) {
            Color b = baseArray[i];
            baseArray[i] = new Color(b.r, b.g, b.b, b.a * mask[i].a);
        }
    }

    /// <summary>
    /// True if red, green and blue each differ by at most tolerance on the 0-255 scale.
    /// </summary>
    public static bool IsColorSimilar255(Color a, Color b, int tolerance) {
        return
            Mathf.Abs(a.r * 255f - b.r * 255f) <= tolerance &&
            Mathf.Abs(a.g * 255f - b.g * 255f) <= tolerance &&
            Mathf.Abs(a.b * 255f - b.b * 255f) <= tolerance;
    }

    // Angles

    /// <summary>
    /// Angle of dir from +x, counter-clockwise, in whole degrees 0..359.
    /// </summary>
    public static int GetAngleFromVector(Vector3 dir) {
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        if (angle < 0) angle += 360;
        int angleInt = Mathf.RoundToInt(angle);
        if (angleInt >= 360) angleInt -= 360;
        return angleInt;
    }

    /// <summary>
    /// Angle of dir from +x, counter-clockwise, in whole degrees -180..180.
    /// </summary>
    public static int GetAngleFromVector180(Vector3 dir) {
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        return Mathf.RoundToInt(angle);
    }

    public static Vector3 GetVectorFromAngle(int angle) {
        float angleRad = angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Cos(angleRad), Mathf.Sin(angleRad));
    }

    /// <summary>
    /// Rotates vec counter-clockwise by angle degrees around the z axis.
    /// </summary>
    public static Vector3 ApplyRotationToVector(Vector3 vec, float angle) {
        float angleRad = angle * Mathf.Deg2Rad;
        float cos = Mathf.Cos(angleRad);
        float sin = Mathf.Sin(angleRad);
        return new Vector3(vec.x * cos - vec.y * sin, vec.x * sin + vec.y * cos, vec.z);
    }

    /// <summary>
    /// True if posTarget lies within the wedge of fov degrees centred on aimDir from pos.
    /// </summary>
    public static bool IsPosInsideFov(Vector3 pos, Vector3 aimDir, Vector3 posTarget, float fov) {
        int aimAngle = GetAngleFromVector180(aimDir);
        int targetAngle = GetAngleFromVector180(posTarget - pos);
        int diff = targetAngle - aimAngle;
        if (diff > 180) diff -= 360;
        if (diff < -180) diff += 360;
        return diff < fov / 2f && diff > -fov / 2f;
    }

    // Transforms and sprites

    public static void DestroyChildren(Transform parent) {
        foreach (Transform child in parent) {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Makes a sprite under parent that fades from color to transparent over fadeTime seconds and
    /// then destroys itself.
    /// </summary>
    public static void CreateSpriteFadeOut(Transform parent, Vector3 localScale, Vector3 localPosition, Sprite sprite, int sortingOrder, Color color, float fadeTime) {
        GameObject spriteObj = new GameObject("SpriteFadeOut");
        spriteObj.transform.SetParent(parent, false);
        spriteObj.transform.localScale = localScale;
        spriteObj.transform.localPosition = localPosition;
        SpriteRenderer spriteRenderer = spriteObj.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = sprite;
        spriteRenderer.sortingOrder = sortingOrder;
        spriteRenderer.color = color;
        float timer = fadeTime;
        FunctionUpdater.NewFunc(() => {
            // The parent (and this sprite with it) may be destroyed before the fade ends.
            if (spriteRenderer == null) return true;
            timer -= Time.deltaTime;
            Color fadeColor = color;
            fadeColor.a = color.a * Mathf.Max(0f, timer / fadeTime);
            spriteRenderer.color = fadeColor;
            if (timer <= 0f) {
                UnityEngine.Object.Destroy(spriteObj);
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Label for a key binding (number-row keys show as digits).
    /// </summary>
    public static string GetKeyCodeString(KeyCode keyCode) {
        return Options.GetKeyString(keyCode);
    }
}
