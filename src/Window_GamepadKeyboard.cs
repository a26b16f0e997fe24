/*
 * On-screen text entry for a gamepad or a physical keyboard. Show rebuilds a three-row QWERTY grid
 * of generated buttons, links them with the scene's SpaceBtn and OkBtn for cursor navigation, and
 * shows the preset text. Cursor clicks, OnGUI key events and gamepad buttons all add letters
 * through AddLetter, which enforces the length limit and applies the capitals state. Capitals
 * switch on at the start of the text and after a space, and switch off after one letter unless
 * Shift is held. OK hides the window and hands the text to the callback given to Show.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_GamepadKeyboard : MonoBehaviour {
	private static Window_GamepadKeyboard instance;

	private CursorMenu cursorMenu;
	private MyUtils.DelVoid_String okFunc;
	private Transform buttons;
	private string text;
	/// <summary>
	/// True means the next letter is added upper case and key labels show upper case; once keys
	/// exist, changes go through CapsLock so the labels stay in step.
	/// </summary>
	bool capsLockActive;
	private int maxChars;

	/// <summary>
	/// Grid indexed [column, row] with 10 columns and 3 rows; the rows hold 10, 9 and 7 keys from
	/// the left, so the remaining cells stay null and every loop over it skips nulls.
	/// </summary>
	private KeyInfo[,] keyInfoArr;
	private class KeyInfo {
		public Transform transform;
		public string letter;
		public CursorMenu.Single cursorMenuSingle;
	}

	private void Awake() {
		instance = this;
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		buttons = transform.Find("Buttons");

		// This menu has no entries; Show replaces it with a new CursorMenu built around the keys.
		cursorMenu = new CursorMenu();
		cursorMenu.SetupDirections();

		cursorMenu.SelectFirstAction();

		Hide_Instance();
	}

	private MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility) {
		return () => {
			parent.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}
	/// <summary>
	/// Builds a key with a faint dark 60x60 background, a faint white highlight that starts hidden
	/// and a size 40 label; the cursor callbacks and CapsLock find the "BackgroundWhite" and "Text"
	/// children by these names.
	/// </summary>
	private Transform BuildButton(Transform parent, Vector2 anchoredPosition, string text) {
		GameObject buttonObj = new GameObject();
		buttonObj.name = "Button";
		RectTransform buttonRect = buttonObj.AddComponent<RectTransform>();
		buttonRect.SetParent(parent, false);
		buttonRect.anchoredPosition = anchoredPosition;
		buttonRect.sizeDelta = Vector2.zero;
		buttonObj.transform.localScale = Vector3.one;
		
		GameObject buttonBackgroundBlackObj = new GameObject();
		buttonBackgroundBlackObj.name = "BackgroundBlack";
		RectTransform buttonBackgroundBlackRect = buttonBackgroundBlackObj.AddComponent<RectTransform>();
		buttonBackgroundBlackRect.SetParent(buttonObj.transform, false);
		buttonBackgroundBlackRect.anchoredPosition = Vector2.zero;
		buttonBackgroundBlackRect.sizeDelta = new Vector2(60, 60);
		Image buttonBackgroundBlackImage = buttonBackgroundBlackObj.AddComponent<Image>();
		buttonBackgroundBlackImage.color = new Color(0, 0, 0, 0.2f);
		
		GameObject buttonBackgroundWhiteObj = new GameObject();
		buttonBackgroundWhiteObj.name = "BackgroundWhite";
		RectTransform buttonBackgroundWhiteRect = buttonBackgroundWhiteObj.AddComponent<RectTransform>();
		buttonBackgroundWhiteRect.SetParent(buttonObj.transform, false);
		buttonBackgroundWhiteRect.anchoredPosition = Vector2.zero;
		buttonBackgroundWhiteRect.sizeDelta = new Vector2(60, 60);
		Image buttonBackgroundWhiteImage = buttonBackgroundWhiteObj.AddComponent<Image>();
		buttonBackgroundWhiteImage.color = new Color(1, 1, 1, 0.2f);
		buttonBackgroundWhiteObj.SetActive(false);

		GameObject buttonTextObj = new GameObject();
		buttonTextObj.name = "Text";
		RectTransform buttonTextRect = buttonTextObj.AddComponent<RectTransform>();
		buttonTextRect.SetParent(buttonObj.transform, false);
		buttonTextRect.anchoredPosition = Vector2.zero;
		buttonTextRect.sizeDelta = Vector2.zero;
		Text buttonText = buttonTextObj.AddComponent<Text>();
		buttonText.text = text;
		buttonText.font = SpriteHolder.instance.f_Curzon_Regular;
		buttonText.fontSize = 40;
		buttonText.horizontalOverflow = HorizontalWrapMode.Overflow;
		buttonText.verticalOverflow = VerticalWrapMode.Overflow;
		buttonText.alignment = TextAnchor.MiddleCenter;

		return buttonObj.transform;
	}

	private void Update() {
		cursorMenu.Update();

		// Pressing Shift turns capitals on and releasing it turns them off, each only when they
		// are not already in that state.
		if (Input.GetKeyDown(KeyCode.LeftShift) || Input.GetKeyDown(KeyCode.RightShift)) {
			if (!capsLockActive) {
				CapsLock();
			}
		}
		if (Input.GetKeyUp(KeyCode.LeftShift) || Input.GetKeyUp(KeyCode.RightShift)) {
			if (capsLockActive) {
				CapsLock();
			}
		}

		// These gamepad actions toggle capitals and delete the last character.
		if (InputHandler.GetButtonDownGamepad(InputHandler.ButtonAction.Overmap_X)) {
			CapsLock();
		}
		if (InputHandler.GetButtonDownGamepad(InputHandler.ButtonAction.Overmap_Y)) {
			Backspace();
		}
	}

	/// <summary>
	/// Key events are read here because Event.current is only set while GUI events are handled.
	/// </summary>
	private void OnGUI() {
		HandleKeys();
	}

	private void HandleKeys() {
		Event e = Event.current;
		if (e != null && e.isKey && e.keyCode != KeyCode.None && e.type == EventType.KeyDown) {
			switch (e.keyCode) {
			// Converting the KeyCode to a string gives its name, the single letter here, whose
			// case AddLetter then adjusts.
			case KeyCode.A: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.B: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.C: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.D: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.E: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.F: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.G: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.H: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.I: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.J: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.K: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.L: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.M: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.N: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.O: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.P: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.Q: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.R: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.S: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.T: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.U: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.V: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.W: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.X: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.Y: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.Z: AddLetter( string.Empty + e.keyCode); break;
			case KeyCode.Space: AddLetter(" "); break;
			case KeyCode.CapsLock: CapsLock(); break;
			case KeyCode.Backspace: Backspace(); break;
			case KeyCode.Return: break;
			}
		}
	}

	private void Show_Instance(string title, string presetText, MyUtils.DelVoid_String okFunc, int maxChars) {
		gameObject.SetActive(true);
		this.okFunc = okFunc;
		this.maxChars = maxChars;

		transform.Find ("Title").GetComponent<Text> ().text = title;

		this.text = presetText;
		transform.Find ("Text").GetComponent<Text> ().text = text;

		cursorMenu = new CursorMenu();
		// Set directly because the new keys are built with upper-case letters, so flag and labels
		// agree until the check below adjusts both.
		capsLockActive = true;
		MyUtils.DestroyChildren(buttons);

		string letters = "QWERTYUIOP";
		int curHeight = 0;
		keyInfoArr = new KeyInfo[10, 3];
		for (int i=0; i<letters.Length; ++i) {
			KeyInfo keyInfo = new KeyInfo();
			
			string letter = string.Empty + letters[i];
			// Keys sit 70 units apart in both directions; for example D, column 2 of row 1, is at
			// (140, -70).
			keyInfo.transform = BuildButton(buttons, new Vector2(70 * i, -curHeight * 70), letter);
			keyInfo.letter = string.Empty + letters[i];
			// The lambdas capture this iteration's keyInfo and letter, so each key highlights
			// itself and adds its own letter; the first callback hides the highlight and the
			// second shows it.
			keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
				() => {
					keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false);
				}, 
				() => {
					keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true);
				}, 
				() => {
					AddLetter(letter);
				}
			);

			keyInfoArr[i, curHeight] = keyInfo;
		}
		letters = "ASDFGHJKL";
		curHeight = 1;
		for (int i=0; i<letters.Length; ++i) {
			KeyInfo keyInfo = new KeyInfo();

			string letter = string.Empty + letters[i];
			keyInfo.transform = BuildButton(buttons, new Vector2(70 * i, -curHeight * 70), letter);
			keyInfo.letter = string.Empty + letters[i];
			keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
				() => {
					keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false);
				}, 
				() => {
					keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true);
				}, 
				() => {
					AddLetter(letter);
				}
			);

			keyInfoArr[i, curHeight] = keyInfo;
		}
		letters = "ZXCVBNM";
		curHeight = 2;
		for (int i=0; i<letters.Length; ++i) {
			KeyInfo keyInfo = new KeyInfo();
			
			string letter = string.Empty + letters[i];
			keyInfo.transform = BuildButton(buttons, new Vector2(70 * i, -curHeight * 70), letter);
			keyInfo.letter = string.Empty + letters[i];
			keyInfo.cursorMenuSingle = cursorMenu.AddCursorAction(
				() => {
					keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(false);
				}, 
				() => {
					keyInfo.transform.Find("BackgroundWhite").gameObject.SetActive(true);
				}, 
				() => {
					AddLetter(letter);
				}
			);

			keyInfoArr[i, curHeight] = keyInfo;
		}

		// Links each key to its right neighbour in the same row and to the key below in the same
		// column, setting the reverse link at the same time; P, K, L and the whole bottom row get
		// no down link here.
		for (int h=0; h<keyInfoArr.GetLength(1); ++h) {
			for (int w=0; w<keyInfoArr.GetLength(0); ++w) {
				if (keyInfoArr[w, h] != null) {
					CursorMenu.Single cur = keyInfoArr[w, h].cursorMenuSingle;
					if (w + 1 < keyInfoArr.GetLength(0) && keyInfoArr[w+1, h] != null) {
						cur.rightIndex = keyInfoArr[w+1, h].cursorMenuSingle.index;
						keyInfoArr[w+1, h].cursorMenuSingle.leftIndex = cur.index;
					}
					if (h + 1 < keyInfoArr.GetLength(1) && keyInfoArr[w, h+1] != null) {
						cur.downIndex = keyInfoArr[w, h+1].cursorMenuSingle.index;
						keyInfoArr[w, h+1].cursorMenuSingle.upIndex = cur.index;
					}
				}
			}
		}

		// Wraps each row: its first key's left link and its last key's right link point at each
		// other, joining Q with P, A with L and Z with M.
		for (int h=0; h<keyInfoArr.GetLength(1); ++h) {
			CursorMenu.Single last = null;
			for (int w=keyInfoArr.GetLength(0)-1; w>=0; --w) {
				if (keyInfoArr[w, h] != null) {
					last = keyInfoArr[w, h].cursorMenuSingle;
					break;
				}
			}
			keyInfoArr[0, h].cursorMenuSingle.leftIndex = last.index;
			last.rightIndex = keyInfoArr[0, h].cursorMenuSingle.index;
		}

		CursorMenu.Single space = cursorMenu.AddCursorAction(
			SetBackgroundVisibility(transform, "SpaceBtn", false), 
			SetBackgroundVisibility(transform, "SpaceBtn", true), () => {
				AddLetter(" ");
			}
		);
		CursorMenu.Single ok = cursorMenu.AddCursorAction(
			SetBackgroundVisibility(transform, "OkBtn", false), 
			SetBackgroundVisibility(transform, "OkBtn", true), () => {
				Click_Ok();
			}
		);

		// V, column 3 of the bottom row, is the key above Space; Space and OK link up and down
		// with each other.
		space.upIndex = keyInfoArr[3, 2].cursorMenuSingle.index;
		space.downIndex = ok.index;
		ok.upIndex = space.index;

		// Every key still without a down link, which is the bottom row plus P, K and L, now moves
		// down to Space.
		for (int h=0; h<keyInfoArr.GetLength(1); ++h) {
			for (int w=0; w<keyInfoArr.GetLength(0); ++w) {
				if (keyInfoArr[w, h] != null) {
					CursorMenu.Single cur = keyInfoArr[w, h].cursorMenuSingle;
					if (cur.downIndex == -1) {
						cur.downIndex = space.index;
					}
				}
			}
		}

		// Capitals start on for empty text or text ending in a space and off otherwise, toggling
		// only when the state differs; a preset "Hi " leaves them on and "Hi" turns them off.
		if (text == string.Empty) {
			if (!capsLockActive) {
				CapsLock();
			}
		} else if (text.Substring(text.Length-1, 1) == " ") {
			if (!capsLockActive) {
				CapsLock();
			}
		} else {
			if (capsLockActive) {
				CapsLock();
			}
		}

		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	/// <summary>
	/// Letters past maxChars are dropped, and the case of the given letter is ignored in favour of
	/// capsLockActive.
	/// </summary>
	private void AddLetter(string letter) {
		if (text.Length >= maxChars) { 
			return;
		}
		text += capsLockActive ? letter.ToUpper() : letter.ToLower();
		transform.Find("Text").GetComponent<Text>().text = text;

		// Capitals last for one letter unless Shift is held: typing h then i into empty text gives
		// "Hi".
		if (capsLockActive) {
			if (!Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift)) {
				CapsLock();
			}
		}

		// A space turns capitals on for the next word, so "Hi", a space, then t gives "Hi T".
		if (letter == " ") {
			if (!capsLockActive) {
				CapsLock();
			}
		}
	}

	/// <summary>
	/// The window is hidden before okFunc runs, so a callback that shows this window again leaves
	/// it visible.
	/// </summary>
	private void Click_Ok() {
		transform.Find("OkBtn").Find("Background").gameObject.SetActive(false);
		Hide_Instance();
		okFunc(text);
	}

	/// <summary>
	/// Flips the flag and rewrites each key's current label in the matching case; the Space and OK
	/// labels are not touched.
	/// </summary>
	private void CapsLock() {
		capsLockActive = !capsLockActive;
		for (int h=0; h<keyInfoArr.GetLength(1); ++h) {
			for (int w=0; w<keyInfoArr.GetLength(0); ++w) {
				if (keyInfoArr[w, h] != null) {
					keyInfoArr[w, h].transform.Find("Text").GetComponent<Text>().text = capsLockActive ? keyInfoArr[w, h].transform.Find("Text").GetComponent<Text>().text.ToUpper() : keyInfoArr[w, h].transform.Find("Text").GetComponent<Text>().text.ToLower();
				}
			}
		}
	}

	/// <summary>
	/// Removes the last character, leaving empty text empty, then reapplies the capitals rule used
	/// by Show: deleting back to "Hi " turns capitals on and deleting to "H" turns them off.
	/// </summary>
	private void Backspace() {
		if (text.Length > 1) {
			text = text.Substring(0, text.Length-1);
		} else {
			text = string.Empty;
		}

		transform.Find("Text").GetComponent<Text>().text = text;

		if (text == string.Empty) {
			if (!capsLockActive) {
				CapsLock();
			}
		} else if (text.Substring(text.Length-1, 1) == " ") {
			if (!capsLockActive) {
				CapsLock();
			}
		} else {
			if (capsLockActive) {
				CapsLock();
			}
		}
	}

	public static void Hide() {
		instance.Hide_Instance();
	}
	private void Hide_Instance() {
		gameObject.SetActive(false);
	}
	public static void Show(string title, string presetText, MyUtils.DelVoid_String okFunc, int maxChars) {
		instance.Show_Instance(title, presetText, okFunc, maxChars);
	}
	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
