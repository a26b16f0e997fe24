// Stands in for the engine's UI components (UnityEngine.UI Graphic, Text, Image, RawImage,
// LayoutUtility; Canvas, Font, the text enums and RectTransformUtility in UnityEngine). They hold
// their values; nothing is drawn.
using System;

namespace UnityEngine {

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    public class Font : Object {
    }

    public class Canvas : Behaviour {
        public float scaleFactor = 1f;
        public Camera worldCamera;
    }

    public class RectTransformUtility {
        // With no camera the canvas is in screen pixels; with one, the point goes through it.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            Vector3 world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}

namespace UnityEngine.UI {

    public class Graphic : MonoBehaviour {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public HorizontalWrapMode horizontalOverflow = HorizontalWrapMode.Wrap;
        public VerticalWrapMode verticalOverflow = VerticalWrapMode.Truncate;
        public TextAnchor alignment = TextAnchor.UpperLeft;
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class RawImage : Graphic {
        public Texture texture;
    }

    public class LayoutUtility {
        // An estimate from the object's Text: glyphs half the font size wide, lines 1.15 font sizes
        // high, wrapped to the rect's width when the text wraps.
        public static float GetPreferredHeight(RectTransform rect) {
            Text t = rect.gameObject.GetComponent<Text>();
            if (t == null || string.IsNullOrEmpty(t.text)) return 0f;
            float glyph = t.fontSize * 0.5f;
            int perLine = int.MaxValue;
            if (t.horizontalOverflow == HorizontalWrapMode.Wrap && rect.rect.width > 0f) {
                perLine = Math.Max(1, (int)(rect.rect.width / glyph));
            }
            int lines = 0;
            foreach (string line in t.text.Split('\n')) {
                lines += (Math.Max(1, line.Length) - 1) / perLine + 1;
            }
            return lines * t.fontSize * 1.15f;
        }
    }
}
