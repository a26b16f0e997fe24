/*
 * Shows the combo input window during a time slowdown. Awake builds the list of known combos and
 * their bar costs once. Show_Instance starts the slowdown and marks combos the player cannot
 * afford. AddGamepadButton_Instance records presses as icons, and on the fourth it reports the
 * matched combo to Player. CancelCombo_Instance ends an attempt early, and the icons follow the
 * current input device through singleOnChangeInput.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_Combo : MonoBehaviour {


    public static Window_Combo instance;

    private Transform comboContainer;
    /// <summary>
    /// Buttons pressed in the current attempt, in order; the list is cleared when an attempt
    /// completes or is cancelled.
    /// </summary>
    private List<Player.GamepadButton> gamepadButtons;
    private bool comboActive;
    private Transform directionArrow;
    public Transform pfWindow_Combo_Item;
    /// <summary>
    /// Holds one closure per known-combo button icon, each setting its sprite for the current input
    /// device.
    /// </summary>
    MyUtils.DelVoid singleOnChangeInput;


    private void Awake() {
        // Skips setup entirely unless the overmap init has run; instance then stays unset and the
        // static calls would fail, and the window is hidden so its Update does not run.
        if (!Overmap.AlreadyRanInit()) {
            gameObject.SetActive(false);
            return;
        }

        instance = this;

        transform.localPosition = Vector3.zero;
        comboContainer = transform.Find("ComboContainer");
        directionArrow = transform.Find("DirectionArrow");
        gamepadButtons = new List<Player.GamepadButton>();
        comboActive = false;
        singleOnChangeInput = null;

        Transform comboItem;
        Transform knownCombosContainer = transform.Find("KnownCombos").Find("Container");
        MyUtils.DestroyChildren(knownCombosContainer);

        int n = 0;
        foreach (Player.Combo combo in GameState.comboInfo.GetKnownCombos()) {
            comboItem = Instantiate(pfWindow_Combo_Item);
            comboItem.SetParent(knownCombosContainer, false);
            // Items stack downward 20 units apart. The name is the combo's enum text, which
            // Show_Instance parses back to find the combo.
            comboItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0 - 20 * n);
            comboItem.name = "" + combo;
            comboItem.Find("Text").GetComponent<Text>().text = GameState.ComboInfo.GetComboText(combo);
            comboItem.Find("InsufficientBars").gameObject.SetActive(false);
            string text = string.Empty;
            // The cost is drawn as one "I" per bar, so a cost of 3 shows "III".
            for(int i = 0; i < GameState.ComboInfo.GetComboBarCost(combo); i++) {
                text += "I";
            }
            comboItem.Find("Cost").GetComponent<Text>().text = text;
            Player.GamepadButton[] comboButtons = GameState.ComboInfo.GetComboButtons(combo);
            // Reads four buttons for each combo, so GetComboButtons must return at least four.
            for(int i = 0; i < 4; i++) {
                Image buttonImage = comboItem.Find("Button_" + (i + 1)).GetComponent<Image>();
                InputHandler.ButtonAction inputButton;
                // X and any unlisted button map to Attack_X.
                switch (comboButtons[i]) {
                    case Player.GamepadButton.X: 
                    default: inputButton = InputHandler.ButtonAction.Attack_X; break;
                    case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                    case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                    case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
                }
                // buttonImage and inputButton are declared inside the loop, so each closure keeps
                // its own pair instead of the last one.
                singleOnChangeInput += delegate { buttonImage.sprite = InputHandler.GetSprite(inputButton); };
            }
            n++;
        }
        // The background grows with the list: three combos give 30 + 20 * 3 = 90.
        transform.Find("KnownCombos").Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(220, 30 + 20 * n);

        Hide_Instance();
    }

    private void OnChangeInput() {
        if(singleOnChangeInput != null) {
            singleOnChangeInput.Invoke();
        }
    }

    private void Start() {
        // The handler is added in Start and removed in OnDestroy, so the static event holds no
        // reference once this window is gone.
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {
        Vector3 movementVector = Vector3.zero;
        movementVector = InputHandler.GetMovementVectorNormalized();
       
        // Points the arrow along the input direction. Atan2(0, 0) is 0, so with no input the arrow
        // points along +x.
        float rotZ = Mathf.Atan2(movementVector.y, movementVector.x) * Mathf.Rad2Deg;
        directionArrow.localEulerAngles = new Vector3(0, 0, rotZ);

        // Maps the player's world position to screen space through the main camera, back to world
        // space through the UI camera, and then into this window's local space. This keeps the
        // arrow over the player.
        Vector3 positionToMoveTo = Player.instance.GetPosition();
        positionToMoveTo = Camera.main.WorldToScreenPoint(positionToMoveTo);
        positionToMoveTo = UICanvas.uiCamera.ScreenToWorldPoint(positionToMoveTo);
        positionToMoveTo = transform.InverseTransformPoint(positionToMoveTo);
        positionToMoveTo.z = 0;
        directionArrow.localPosition = positionToMoveTo;
    }

    public static bool IsActive() {
        return instance.comboActive;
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

    private void Show_Instance() {

        OnChangeInput();

        gameObject.SetActive(true);
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Combo_Slowdown);
        comboActive = true;
        directionArrow.gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound.BulletTime_In, Player.instance.GetPosition());

        // Removes icons left from the previous attempt.
        foreach (Transform child in comboContainer) {
            Destroy(child.gameObject);
        }

        Transform knownCombosContainer = transform.Find("KnownCombos").Find("Container");
        int bars = Player.instance.GetSpecialsBars();
        foreach (Transform child in knownCombosContainer) {
            Player.Combo combo = MyUtils.GetEnumFromString<Player.Combo>(child.name);
            // Flags each listed combo whose bar cost is more than the player's current bars.
            child.Find("InsufficientBars").gameObject.SetActive(bars < GameState.ComboInfo.GetComboBarCost(combo));
        }
    }

    public static void AddGamepadButton(Player.GamepadButton button) {
        instance.AddGamepadButton_Instance(button);
    }

    private void AddGamepadButton_Instance(Player.GamepadButton button) {

        // During the tutorial only Y presses count; other presses add no icon and play no sound.
        if (GameState_Tutorial.active && button != Player.GamepadButton.Y) return;

        GameObject go = new GameObject();
        go.transform.parent = comboContainer;
        go.name = "ComboButton";
        go.transform.localScale = Vector3.one;
        go.AddComponent<RectTransform>();
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(30, 30);
        // Icons line up 30 units apart, at x 0, 30, 60 and 90 for the four presses.
        go.transform.localPosition = new Vector3(gamepadButtons.Count * 30, 0, 0);
        UnityEngine.UI.Image img = go.AddComponent<UnityEngine.UI.Image>();
        InputHandler.ButtonAction inputButton;
        switch (button) {
            case Player.GamepadButton.X:
            default: inputButton = InputHandler.ButtonAction.Attack_X; break;
            case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
            case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
            case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
        }
        img.sprite = InputHandler.GetSprite(inputButton);

        Sound_Manager.PlaySound(Sound.ComboButton, Player.instance.GetPosition());
        gamepadButtons.Add(button);

        // The fourth press ends the attempt and the window hides after one second.
        // Player.ComboCompleted gets null when no known combo matches or the player cannot
        // activate the match.
        if (gamepadButtons.Count >= 4) {
            Player.Combo? completedCombo;
            TryComboComplete(out completedCombo);
            Player.ComboCompleted(completedCombo);

            ComboClear();
            Sound_Manager.PlaySound(Sound.BulletTime_Out, Player.instance.GetPosition());
            comboActive = false;
            directionArrow.gameObject.SetActive(false);

            FunctionTimer.NewTimer(Hide, 1f);
        }
    }

    public static void CancelCombo(bool hideInstant = false) {
        instance.CancelCombo_Instance(hideInstant);
    }

    private void CancelCombo_Instance(bool hideInstant) {
        // Does nothing unless an attempt is in progress. hideInstant hides the window at once
        // instead of after one second.
        if (IsActive()) {
            ComboClear();
            Sound_Manager.PlaySound(Sound.BulletTime_Out, Player.instance.GetPosition());
            TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
            comboActive = false;
            directionArrow.gameObject.SetActive(false);

            if (hideInstant) {
                Hide_Instance();
            }
            else {
                FunctionTimer.NewTimer(Hide, 1f);
            }
        }
    }

    private bool IsComboCorrect(params Player.GamepadButton[] buttons) {
        // A match needs the same length and the same button at every position.
        if (gamepadButtons.Count == buttons.Length) {
            for (int i = 0; i < gamepadButtons.Count; i++) {
                if (gamepadButtons[i] != buttons[i]) return false;
            }
            return true;
        }
        else {
            return false;
        }
    }

    private Player.Combo? ComboGetCompleted() {
        // The first known combo in GetKnownCombos order whose buttons match is returned, or null
        // if none matches.
        foreach(Player.Combo combo in GameState.comboInfo.GetKnownCombos()) {
            if (IsComboCorrect(GameState.ComboInfo.GetComboButtons(combo))) return combo;
        }
        return null;
    }

    private void ComboClear() {
        gamepadButtons.Clear();
    }

    private bool TryComboComplete(out Player.Combo? ret) {
        ret = ComboGetCompleted();
        if(ret != null) {
            // TestEnoughComboBars is called before CanActivateCombo, and a match that cannot be
            // activated becomes null.
            Player.instance.TestEnoughComboBars((Player.Combo)ret);
        }
        if(ret != null && !Player.instance.CanActivateCombo((Player.Combo)ret)) {
            ret = null;
        }
        return ret != null;
    }

}
