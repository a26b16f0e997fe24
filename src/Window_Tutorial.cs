/*
 * A tutorial overlay holding one child per State name, each child being a separate hint. Awake
 * hides every child whose name matches a state, then the window itself. Show turns the window on
 * and activates the child named after the given state without hiding others; Hide(state) turns off
 * one child and Hide() the whole window. OnChangeInput keeps the button icons inside the hints
 * matched to the current input device.
 */
using myNameSpace;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Window_Tutorial : MonoBehaviour {

    private static Window_Tutorial instance;

    /// <summary>
    /// Children are found by the enum value's name, so a child object must be named exactly like
    /// its state.
    /// </summary>
    public enum State {  None, MinionDamage, Controls, ComboBarFull, ComboBarFull_2, ExecuteCombo, VillageNode, VillageNode_OpenMap, VillageNode_Map, VillageNode_MapSendSquad, VillageNode_CloseMap, VillageNode_TakeOver, IncomingReinforcements, VillageNode_TakeOverNextCapturePoint, HeroInvulnAngle }

    private State state;
    
    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Zero offsets put the panel's edges exactly on its anchors.
        transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        // States with no matching child, such as None when absent, are skipped.
        foreach (State state in Enum.GetValues(typeof(State))) {
            if (transform.Find("" + state) != null) {
                transform.Find("" + state).gameObject.SetActive(false);
            }
        }
        Hide_Instance();
    }
    
    /// <summary>
    /// Refreshes icon sprites on each Show and on every input device change.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("ComboBarFull_2").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);

        transform.Find("VillageNode").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("VillageNode_OpenMap").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);
        transform.Find("VillageNode_Map").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);
        transform.Find("VillageNode_MapSendSquad").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X);
        transform.Find("VillageNode_CloseMap").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);

        transform.Find("Controls").Find("Attack_X").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X);
        transform.Find("Controls").Find("Attack_Y").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_Y);
        transform.Find("Controls").Find("Dash").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
        transform.Find("Controls").Find("Counter").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Show_Instance(State state) {
        OnChangeInput();
        gameObject.SetActive(true);
        this.state = state;
        // None only shows the window without activating any hint.
        switch (state) {
        case State.None:
            break;
        default:
            transform.Find("" + state).gameObject.SetActive(true);
            break;
        }
    }

    /// <summary>
    /// Deactivates just that hint; the window itself and other hints stay as they are.
    /// </summary>
    private void Hide_Instance(State state) {
        switch (state) {
        default:
            transform.Find("" + state).gameObject.SetActive(false);
            break;
        }
    }

    /// <summary>
    /// The static calls use instance, which Awake assigns.
    /// </summary>
    public static void Hide(State state) => instance.Hide_Instance(state);
    public static void Hide() => instance.Hide_Instance();
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
    public static void Show(State state) => instance.Show_Instance(state);
    public static bool IsVisible_Static() => instance.IsVisible();
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
