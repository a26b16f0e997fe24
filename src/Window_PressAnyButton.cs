/*
 * Title prompt of the main menu: only the Menu_Select button, whose icon Awake sets once, moves on
 * to the main window.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_PressAnyButton : MonoBehaviour, IMainMenuWindow {
	public RectTransform widget;

	private void Awake() {
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Menu_Select);
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
			MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Main);
		}
	}

	public void Show() {
		transform.gameObject.SetActive(true);
	}

	public void Hide() {
		transform.gameObject.SetActive(false);
		// Hiding also recentres widget so it starts from zero next time.
		widget.anchoredPosition = Vector2.zero;
	}
}
