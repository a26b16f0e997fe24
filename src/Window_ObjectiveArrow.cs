/*
 * Parent panel for objective arrows. SpawnArrow clones the single-arrow prefab under this panel,
 * hands it the UI camera and two callbacks, and returns it. The arrow then polls GetArrowPosition
 * for a world target and CanDestroy for its removal every frame. Show and Hide toggle the whole
 * panel, and with it every arrow under it.
 */
using UnityEngine;

/*
 * Objective Arrow location
 * */
public class Window_ObjectiveArrow : MonoBehaviour {

    private static Window_ObjectiveArrow instance;

    public Camera uiCamera;
    public Transform pfWindow_ObjectiveArrow_Single;


    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }

    private void Update() {
    }


    public static Window_ObjectiveArrow_Single SpawnArrow(GetArrowPosition getArrowPosition, CanDestroy canDestroy) {
        return instance.SpawnArrow_Instance(getArrowPosition, canDestroy);
    }

    private Window_ObjectiveArrow_Single SpawnArrow_Instance(GetArrowPosition getArrowPosition, CanDestroy canDestroy) {
        Transform arrowTransform = Instantiate(pfWindow_ObjectiveArrow_Single);
        // Passing false keeps the prefab's local layout under the panel instead of its world
        // placement.
        arrowTransform.SetParent(transform, false);
        Window_ObjectiveArrow_Single arrow = arrowTransform.GetComponent<Window_ObjectiveArrow_Single>();
        arrow.Setup(uiCamera, getArrowPosition, canDestroy);
        return arrow;
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Clamps a world point so its screen projection lies at least 200 pixels inside each edge; on
    /// a 1920-wide screen, an x of 1800 becomes 1720.
    /// </summary>
    private void CapPointInsideScreen(ref Vector3 globalPos) {
        Vector3 screenPos = Camera.main.WorldToScreenPoint(globalPos);
        float capSize = 200f;
        if (screenPos.x > Screen.width - capSize) screenPos.x = Screen.width - capSize;
        if (screenPos.x < capSize) screenPos.x = capSize;
        if (screenPos.y > Screen.height - capSize) screenPos.y = Screen.height - capSize;
        if (screenPos.y < capSize) screenPos.y = capSize;

        globalPos = Camera.main.ScreenToWorldPoint(screenPos);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }


    public delegate Vector3 GetArrowPosition();
    public delegate bool CanDestroy();
}
