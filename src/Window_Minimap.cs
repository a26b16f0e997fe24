/*
 * Toggles the minimap panel through a static instance set in Awake. Show and Hide do nothing
 * before an instance exists, and ToggleShow flips the panel's active state.
 */
using UnityEngine;

public class Window_Minimap : MonoBehaviour {

    public static Window_Minimap instance;

    private void Awake() {
        instance = this;
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
    }

    public static void Hide() {
        if (instance != null) {
            instance.Hide_Instance();
        }
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        if (instance != null) {
            instance.Show_Instance();
        }
    }

    public static void ToggleShow() {
        instance.ToggleShow_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }


    /// <summary>
    /// Visibility is the GameObject's own active flag, so two toggles restore the starting state.
    /// </summary>
    private void ToggleShow_Instance() {
        if (IsVisible()) {
            Hide_Instance();
        } else {
            Show_Instance();
        }
    }

}
