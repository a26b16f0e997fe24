/*
 * Shows a single modal text message and runs a callback when it is dismissed. Show stores the
 * callbacks, sizes the background and button to the text's preferred height, then types the text
 * out through Text_Writer. Update dismisses the message either on a Menu_Select or Overmap_A press
 * or, when an auto-click predicate was given, as soon as that predicate returns true. In both
 * cases the window hides before clickFunc runs, so the callback can open another message.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * Print message to Player
 * */
public class Window_Message : MonoBehaviour {

    private static Window_Message instance;

    MyUtils.DelBool autoClickFunc;
    MyUtils.DelVoid clickFunc;
    Text uiText;

    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        uiText = transform.Find("Text").GetComponent<Text>();

        autoClickFunc = null;
        clickFunc = null;

        Hide_Instance();
    }

    /// <summary>
    /// Builds a delegate that, when invoked, shows or hides the Background child of the named child
    /// transform.
    /// </summary>
    MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    void OnChangeInput () {
        transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_A);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {
        if (autoClickFunc == null) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_A)) {
                // Clicked
                Hide_Instance();
                clickFunc();
            }
        } else {
            // With a predicate set, button presses are ignored and the predicate is polled every
            // frame while the window is visible.
            if (autoClickFunc()) {
                autoClickFunc = null;
                Hide_Instance();
                clickFunc();
            }
        }
    }

    private void Show_Instance(string text, MyUtils.DelVoid clickFunc, MyUtils.DelBool autoClickFunc) {
        OnChangeInput();
        gameObject.SetActive(true);
        this.autoClickFunc = autoClickFunc;
        this.clickFunc = clickFunc;

        uiText.text = text;
        // Preferred height is measured with the full text in place, before it is cleared for the
        // typing effect, so the layout fits the finished message.
        float textHeight = LayoutUtility.GetPreferredHeight(transform.Find("Text").GetComponent<RectTransform>());

        // Set background appropriate to text length
        transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(340, 50 + textHeight);
        // Example: a text 60 units tall gives a 340 by 110 background and puts the button at (-33,
        // -237).
        transform.Find("Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-33, -177 - textHeight);
        // The button glyph is shown only when the message waits for a press.
        transform.Find("Button").gameObject.SetActive(autoClickFunc == null);

        uiText.text = "";
        Text_Writer.ClearWriter(uiText);
        Text_Writer.AddWriter(uiText, text, .02f, false, false, null);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(string text, MyUtils.DelVoid clickFunc, MyUtils.DelBool autoClickFunc = null) {
        instance.Show_Instance(text, clickFunc, autoClickFunc);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
