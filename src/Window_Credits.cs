/*
 * Runs the main menu's credits window. A cursor menu of four entries each opens an external web
 * page, and the back button switches the main menu to its main window. Show and Hide only toggle
 * the object's active state.
 */
using UnityEngine;

public class Window_Credits : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;

    void Awake() {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        cursorMenu = new CursorMenu();
        // Entry 0 links to 3 and 1, and entry 3 links to 2 and 0, so the four entries form a
        // closed loop; the other two links are -1.
        cursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility("Forum", false), SetBackgroundVisibility("Forum", true), Click_Forum);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Website", false), SetBackgroundVisibility("Website", true), Click_Website);
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Twitter", false), SetBackgroundVisibility("Twitter", true), Click_Twitter);
        cursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility("Facebook", false), SetBackgroundVisibility("Facebook", true), Click_Facebook);

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    void Update() {

        cursorMenu.Update();
        // This check runs after the menu update, each frame while the window is active.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Main);
        }
    }

    private void Click_Twitter() {
        Application.OpenURL("https://twitter.com/ExampleStudio");
    }

    private void Click_Facebook() {
        Application.OpenURL("https://www.facebook.com/ExampleStudio");
    }

    private void Click_Forum() {
        Application.OpenURL("http://steamcommunity.com/app/APP_ID/discussions/0/");
    }

    private void Click_Website() {
        Application.OpenURL("http://www.studio.example/");
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        // The Background child is looked up when the closure runs.
        return delegate {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    public void Show() {
        transform.gameObject.SetActive(true);
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
    }
}
