/*
 * Play screen of the main menu. Awake decides once whether Continue is offered and builds the
 * cursor menu to match. Each choice either switches to another main-menu window or sets the
 * overmap scene flags and loads the Overmap scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Play : MonoBehaviour, IMainMenuWindow {

	private CursorMenu cursorMenu;

	private void Awake() {
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		cursorMenu = new CursorMenu();		
		// With a save to continue, the three entries form a ring 0, 1, 2. Otherwise Continue is
		// greyed out and left out of the cursor, so New Game becomes entry 0 and the two entries
		// point at each other.
		if (Save_Load_Handler.CanContinue()) {
			
			cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("Continue", false), SetBackgroundVisibility("Continue", true), Click_Continue);
			cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), Click_NewGame);
			cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("LoadGame", false), SetBackgroundVisibility("LoadGame", true), Click_LoadGame);
		} else {
			transform.Find("Continue").Find("Text").GetComponent<Text>().color = new Color(0.6f, 0.6f, 0.6f);			
			cursorMenu.AddCursorAction(0, 1, 1, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), Click_NewGame);
			cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("LoadGame", false), SetBackgroundVisibility("LoadGame", true), Click_LoadGame);
		}
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	private void Update() {
		cursorMenu.Update();

		// Back at any time returns to the main window of the main menu.
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Main);
		}

	}

	private void Click_Continue() {
		// Continue and New Game set opposite load/newGame flags and reset Overmap init before the
		// scene load; only Continue also calls Save_Load_Handler.Continue first.
		GameState.autosave = false;
		OvermapSceneHandler.load = true;
		OvermapSceneHandler.newGame = false;
		Overmap.ResetInit();
		Save_Load_Handler.Continue();
		Loader.Load("Overmap");
	}

	private void Click_NewGame() {
		GameState.autosave = false;
		OvermapSceneHandler.load = false;
		OvermapSceneHandler.newGame = true;
		Overmap.ResetInit();
		Loader.Load("Overmap");
	}

	private void Click_LoadGame() {
		MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.LoadGame);
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () {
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
