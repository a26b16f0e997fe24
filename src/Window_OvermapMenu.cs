/*
 * Pause menu for the overmap with four cursor entries: Resume, Save, Options and Quit to main
 * menu. A static instance lets other code show, hide and query it. Showing it turns overmap
 * controls off, and each way out either turns them back on or passes to a message box, question
 * dialog or options window whose callback does so. The window starts hidden once Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_OvermapMenu : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; the static Show, Hide and IsVisible_Static throw NullReferenceException
	/// if called before any instance has woken.
	/// </summary>
	private static Window_OvermapMenu instance;

	private CursorMenu cursorMenu;

	[SerializeField]
	public Window_Options window_Options;


	// Use this for initialization

	void Awake() {
		instance = this;

		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		cursorMenu = new CursorMenu();
		// The two neighbour numbers of the four entries form a ring (0 lists 3 and 1, 3 lists 2
		// and 0), so moving past either end wraps round; -1 fills the unused slots.
		cursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility("Resume", false), SetBackgroundVisibility("Resume", true), Click_Resume);
		cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Save", false), SetBackgroundVisibility("Save", true), Click_Save);
		cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), Click_Options);
		cursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility("QuitMainMenu", false), SetBackgroundVisibility("QuitMainMenu", true), Click_QuitMainMenu);
		// The quit-to-desktop button is hidden and gets no cursor entry.
		transform.Find("QuitDesktop").gameObject.SetActive(false);
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
		// Runs when the options window goes back: it reopens this menu and restores the fog-of-war
		// texture saved in Click_Options.
		window_Options.SetBackFunc(delegate () {
			Show();
			FogOfWarRenderTextureSave.Load();
		});

		Hide_Instance();
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () {
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}

	private void Click_Resume() {
		OvermapControls.isEnabled = true;
		Hide_Instance();
	}

	private void Click_Save() {
		Hide_Instance();
		SaveLoad.Save();
		Window_Message.Show("Saved...", delegate () {
			OvermapControls.isEnabled = true;
		});
	}

	private void Click_QuitMainMenu() {
		Hide_Instance();
		// Default index 1 preselects No; declining re-enables overmap controls but leaves this
		// menu closed.
		Window_QuestionDialog.Show("Quit to Main Menu?", Window_QuestionDialog.Buttons.YesNo, delegate () {
			Loader.Load("MainMenu");
		}, delegate () {
			OvermapControls.isEnabled = true;
		}, 1);
	}

	private void Click_Options() {
		FogOfWarRenderTextureSave.Save();
		Hide_Instance();
		window_Options.Show();
	}

	// Update is called once per frame
	private void Update() {
		cursorMenu.Update();

		// A click handled inside cursorMenu.Update can hide this window, and this check then keeps
		// the same frame's Start or Back press from being handled too.
		if (!gameObject.activeSelf) {
			return;
		}

		if (!Window_Options.IsVisible() && !Window_QuestionDialog.IsVisible_Static()) {
			if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
				OvermapControls.isEnabled = true;
				Hide_Instance();
			}
		}
	}

	private void Show_Instance() {
		gameObject.SetActive(true);
		OvermapControls.isEnabled = false;
		cursorMenu.SelectFirstAction();
	}

	public static void Hide() { instance.Hide_Instance(); }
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
