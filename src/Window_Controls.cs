using UnityEngine;
using UnityEngine.UI;

public class Window_Controls : MonoBehaviour {

    /// <summary>
    /// Shows the back and select icons for the current input device.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("Icon_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("Icon_Select").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }

    private void Start() {
        // Subscribed first and then run once, so the icons are right from the start.
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

}
