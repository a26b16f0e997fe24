/*
 * A main-menu window with two cursor options, one opening a store page and one quitting the game.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Window_ReviewMessage : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;

    public GameObject worldLogo;

    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        cursorMenu = new CursorMenu();
        // Each option gets two delegates from SetBackgroundVisibility, one hiding and one showing
        // its Background child, plus its click handler.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility("OpenSteamPage", false), SetBackgroundVisibility("OpenSteamPage", true), Click_OpenSteamPage);
        cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("Quit", false), SetBackgroundVisibility("Quit", true), Click_Quit);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void Update() {
        cursorMenu.Update();
    }

    private void Click_OpenSteamPage() {
        // Keeping the app updating while the browser has focus lets the half-second quit timer
        // still fire after the page opens.
        Application.runInBackground = true;
        Application.OpenURL("http://store.steampowered.com/recommended/recommendgame/597150");
        FunctionTimer.NewTimer(Application.Quit, .5f);
    }

    private void Click_Quit() {
        Application.Quit();
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }


    public void Show() {
        gameObject.SetActive(true);
        // Showing this window also hides the world logo.
        worldLogo.SetActive(false);
    }

    public void Hide() {
        gameObject.SetActive(false);
    }
}
