/*
 * Shared modal yes/no dialog. Show relabels the two buttons, sets the message, preselects a button
 * and stores the two callbacks; choosing a button hides the dialog and runs the matching callback.
 * One static instance serves all callers, so each Show replaces the callbacks of any dialog still
 * open.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_QuestionDialog : MonoBehaviour {

	public enum Buttons { YesNo, OkCancel }

	private static Window_QuestionDialog instance;

	private CursorMenu cursorMenu;
	private MyUtils.DelVoid yesFunc;
	private MyUtils.DelVoid noFunc;
	private Text uiText;

	// Use this for initialization
	private void Awake() {
		instance = this;

		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		cursorMenu = new CursorMenu();
		// Entries 0 (Yes) and 1 (No) link only to each other through the last two slots.
		cursorMenu.AddCursorAction(0, -1, -1, -1, 1, SetBackgroundVisibility("Yes", false), SetBackgroundVisibility("Yes", true), Click_Yes);
		cursorMenu.AddCursorAction(1, -1, -1, 0, -1, SetBackgroundVisibility("No", false), SetBackgroundVisibility("No", true), Click_No);
		
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		uiText = transform.Find("Text").GetComponent<Text>();

		Hide_Instance();
	}
	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () {
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}
	private void Click_Yes() {
		// Hiding before the callback lets a callback open this dialog again without the reopened
		// dialog being closed straight away.
		Hide_Instance();
		if (yesFunc != null) yesFunc();
	}
	private void Click_No() {
		Hide_Instance();
		if (noFunc != null) noFunc();
	}

	// Update is called once per frame
	private void Update() {
		cursorMenu.Update();
	}

	private void Show_Instance(string text, Buttons buttons, MyUtils.DelVoid yesFunc, MyUtils.DelVoid noFunc, int defaultSelectedIndex = 0) {
		gameObject.SetActive(true);
		switch (buttons) {
			case Buttons.YesNo:
				transform.Find("Yes").Find("Text").GetComponent<Text>().text = "YES";
				transform.Find("No").Find("Text").GetComponent<Text>().text = "NO";
				break;
			case Buttons.OkCancel:
				transform.Find("Yes").Find("Text").GetComponent<Text>().text = "OK";
				transform.Find("No").Find("Text").GetComponent<Text>().text = "CANCEL";
				break;
		}
		uiText.text = text;
		// Index 0 preselects the Yes/OK button and 1 the No/Cancel one; the overmap quit prompt
		// passes 1.
		cursorMenu.SelectActionIndex(defaultSelectedIndex);
		this.yesFunc = yesFunc;
		this.noFunc = noFunc;
	}

	public static void Hide() { instance.Hide_Instance(); }
	private void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show(string text, Buttons buttons, MyUtils.DelVoid yesFunc, MyUtils.DelVoid noFunc, int defaultSelectedIndex = 0) {
		instance.Show_Instance(text, buttons, yesFunc, noFunc, defaultSelectedIndex);
	}


	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
