/*
 * Publishes the UI canvas and camera as statics and places windows by setting a RectTransform's
 * anchoredPosition. The helpers treat that position as the window's top-left corner and read the
 * window's size from a child named "BG". CenterOnMouse clamps against a canvas that spans from
 * minus half to plus half of its size around the origin. Awake must run before any helper that
 * reads uiCanvas or uiCamera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UICanvas : MonoBehaviour {

    public static UICanvas instance;

    public static Canvas uiCanvas;
    public static Camera uiCamera;

    void Awake() {
        instance = this;

        uiCanvas = transform.GetComponent<Canvas>();
        // The camera is looked up by name as a sibling under this object's parent, so the
        // hierarchy must have a "UICamera" child there.
        uiCamera = transform.parent.Find("UICamera").GetComponent<Camera>();
    }

    public static void CloseAllWindows() {
    }

    public static Vector2 GetCenterPos() {
        return new Vector2(0, 0);
    }

    /// <summary>
    /// Returns the top-left position that centers a box of this size on the origin: for 200 by 100
    /// it is (-100, 50), half the width to the left and half the height up.
    /// </summary>
    public static Vector2 GetCenterPos(float width, float height) {
        Vector2 ret = new Vector2(-width / 2f, height / 2f);
        // Shift it to center it instead of top left corner
        return ret;
    }

    public static void Center(Transform transform, float width, float height) {
        RectTransform trans = transform.GetComponent<RectTransform>();
        trans.anchoredPosition = GetCenterPos(width, height);
    }

    /// <summary>
    /// The size comes from the "BG" child's rect; without that child the window goes to the origin
    /// and a message is logged.
    /// </summary>
    public static void Center(Transform transform) {
        RectTransform trans = transform.GetComponent<RectTransform>();
        Transform bg = transform.Find("BG");
        if(bg != null) {
            trans.anchoredPosition = GetCenterPos(bg.GetComponent<RectTransform>().rect.width, bg.GetComponent<RectTransform>().rect.height);
        }
        else {
            Debug.Log("No BG on " + transform);
            trans.anchoredPosition = GetCenterPos();
        }
    }

    public static void CenterOffset(Transform transform, Vector2 offset) {
        RectTransform trans = transform.GetComponent<RectTransform>();
        Transform bg = transform.Find("BG");
        if (bg != null) {
            trans.anchoredPosition = offset + GetCenterPos(bg.GetComponent<RectTransform>().rect.width, bg.GetComponent<RectTransform>().rect.height);
        }
        else {
            Debug.Log("No BG on " + transform);
            trans.anchoredPosition = offset + GetCenterPos();
        }
    }

    public static void CenterOnMouse(Transform transform) {
        RectTransform trans = transform.GetComponent<RectTransform>();
        Transform bg = transform.Find("BG");

        Vector2 mousePos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiCanvas.transform as RectTransform, Input.mousePosition, uiCanvas.worldCamera, out mousePos);

        if (bg != null) {
            float width = bg.GetComponent<RectTransform>().rect.width;
            float height = bg.GetComponent<RectTransform>().rect.height;
            Vector2 newPos = mousePos + GetCenterPos(width, height);
            // Keeps the window inside the canvas edges. On a 1920-wide canvas with a 300-wide
            // window and the mouse at x 900, the left edge starts at 750. Its right edge at 1050
            // passes 960, so the left edge is pulled back to 660.
            if(newPos.x + width > Window_Handler.canvasRect.rect.width / 2f) {
                newPos.x = Window_Handler.canvasRect.rect.width / 2f - width;
            }
            if(newPos.x < -Window_Handler.canvasRect.rect.width / 2f) {
                newPos.x = -Window_Handler.canvasRect.rect.width / 2f;
            }
            if (newPos.y - height < -Window_Handler.canvasRect.rect.height / 2f) {
                newPos.y = -Window_Handler.canvasRect.rect.height / 2f + height;
            }
            if(newPos.y > Window_Handler.canvasRect.rect.height / 2f) {
                newPos.y = Window_Handler.canvasRect.rect.height / 2f;
            }
            trans.anchoredPosition = newPos;
        } else {
            trans.anchoredPosition = mousePos;
        }
    }

    public static bool IsPointerOverGameObject() {
        // When the first check finds nothing, this casts a ray through every raycaster at the
        // mouse position, and any hit counts.
        if (EventSystem.current.IsPointerOverGameObject())
            return true;

        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);

        return results.Count > 0;
    }

}
