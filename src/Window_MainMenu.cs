/*
 * Main menu with five cursor entries that open other main menu windows, an external page or a quit
 * prompt. Awake registers each entry with a CursorMenu by index, with highlight and unhighlight
 * delegates built from the child named for it. Update drives that menu every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Window_MainMenu : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;
    void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        cursorMenu = new CursorMenu();
        // The up and down indices wrap: entry 0 goes up to 4 and entry 4 goes down to 0, so the
        // list cycles. The value -1 fills both side directions.
        cursorMenu.AddCursorAction(0, 4, 1, -1, -1,
                SetBackgroundVisibility("Play", false),
                SetBackgroundVisibility("Play", true),
                Click_Play
            );
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1,
                SetBackgroundVisibility("Options", false),
                SetBackgroundVisibility("Options", true),
                Click_Options
            );
        // The newsletter entry toggles a second text child along with its background, so it uses
        // inline delegates instead of SetBackgroundVisibility.
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1,
                delegate () {
                    transform.Find("Newsletter").Find("Background").gameObject.SetActive(false);                    
                    transform.Find("Newsletter").Find("Text2").gameObject.SetActive(false);
                },
                delegate () {
                    transform.Find("Newsletter").Find("Background").gameObject.SetActive(true);
                    transform.Find("Newsletter").Find("Text2").gameObject.SetActive(true);
                },
                Click_Newsletter
            );
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1,
                SetBackgroundVisibility("Credits", false),
                SetBackgroundVisibility("Credits", true),
                Click_Credits
            );
        cursorMenu.AddCursorAction(4, 3, 0, -1, -1,
                SetBackgroundVisibility("Quit", false),
                SetBackgroundVisibility("Quit", true),
                Click_Quit
            );
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    void Update() {
        cursorMenu.Update();
    }
    void Click_Play() {
        MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Play);
    }
    void Click_Newsletter() {
        Application.OpenURL("http://www.game-newsletter.example/newsletter.html");
    }
    void Click_Credits() {
        MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Credits);
    }
    void Click_Options() {
        MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Options);
    }
    void Click_Quit() {
        // The menu hides itself while the dialog is open. Answering yes moves to the ReviewMessage
        // window, and answering no shows the menu again.
        gameObject.SetActive(false);
        Window_QuestionDialog.Show("Quit Hyper Knights?", Window_QuestionDialog.Buttons.YesNo,
            delegate () {
                MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.ReviewMessage);
            },
            delegate () {
                gameObject.SetActive(true);
            },
            1);
    }
    /// <summary>
    /// The returned closure looks up the named child each time it is invoked, not when it is
    /// created.
    /// </summary>
    MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }
    public void Show() {
        gameObject.SetActive(true);
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
}
