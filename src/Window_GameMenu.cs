/*
 * Pause menu whose Resume, Options and Quit to Main Menu entries are driven by a CursorMenu.
 * Showing it disables game controls and adds a time-scale effect. Resume and the Start or Back
 * buttons restore both. Options keeps the effect while the Options window is open, and that
 * window's back action reopens this menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_GameMenu : MonoBehaviour {
	private static Window_GameMenu instance;

	private CursorMenu cursorMenu;
    public Window_Options window_Options;

	private void Awake() {
		instance = this;
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		cursorMenu = new CursorMenu();
        // The integer arguments link the three entries to each other by index in a loop (0 with 2
        // and 1, 1 with 0 and 2, 2 with 1 and 0), with -1 in the last two slots; each entry's
        // first callback hides its Background child and the second shows it.
        cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("Resume", false), SetBackgroundVisibility("Resume", true), Click_Resume);
		cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), Click_Options);
		cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("QuitMainMenu", false), SetBackgroundVisibility("QuitMainMenu", true), Click_QuitMainMenu);

		transform.Find("QuitDesktop").gameObject.SetActive(false);

		cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // The back action removes the effect before Show adds it again, so each add stays paired
        // with one remove.
        window_Options.SetBackFunc(delegate {
            TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Window_GameMenu);
            Show();
        });

		Hide_Instance();
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return () => {
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}

	private void Click_Resume() {
		GameHandler.activeControls = true;
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Window_GameMenu);

		Hide_Instance();
	}

	private void Click_QuitMainMenu() {
		Hide_Instance();
		// Answering no goes through Click_Resume, which restores the controls that were turned off
		// when the menu opened.
		Window_QuestionDialog.Show("Quit to Main Menu?", Window_QuestionDialog.Buttons.YesNo, delegate() {
			Loader.Load("MainMenu");
		}, () => {
			Click_Resume();
		}, 1);
	}

	private void Click_Options() {
		Hide_Instance();
        window_Options.Show();
	}

	private void Update() {
		cursorMenu.Update();

        // Start and Back are ignored while the Options window or a question dialog is open, so
        // input meant for those windows does not also close this menu.
        if (!Window_Options.IsVisible() && !Window_QuestionDialog.IsVisible_Static()) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                GameHandler.activeControls = true;
                TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Window_GameMenu);
                Hide_Instance();
            }
        }
	}

	private void Show_Instance() {
		gameObject.SetActive(true);
		GameHandler.activeControls = false;
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Window_GameMenu);

		cursorMenu.SelectFirstAction();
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
}
