/*
 * A two-state button built on Button_UI. A click flips the state unless CanToggle or CanUntoggle
 * refuses, then swaps the sprite on ToggledImage, fires the matching callbacks and finally
 * ClickFunc. The Manual_ methods set state and sprite without firing any callbacks, and Start uses
 * them to apply toggleOnStart unless runStart is false.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Button_Toggle : Button_UI {

    private bool isToggled;
    public MyUtils.DelVoid OnToggle;
    public MyUtils.DelVoid OnUntoggle;
    public MyUtils.DelBool CanToggle;
    public MyUtils.DelBool CanUntoggle;
    public MyUtils.DelVoid_Bool OnToggleUntoggle;

    public bool toggleOnStart;

    public Image ToggledImage;
    public Sprite ToggledSprite;
    public Sprite UntoggledSprite;
    public bool runStart = true;

    private void Start() {
        if (!runStart) {
            return;
        }

        if (toggleOnStart) {
            Manual_Toggle();
        } else {
            Manual_Untoggle();
        }
    }

    public bool GetState() {
        return isToggled;
    }

    /// <summary>
    /// A refusing CanToggle or CanUntoggle returns before ClickFunc, so a vetoed click runs no
    /// callbacks at all.
    /// </summary>
    public override void OnPointerClick(PointerEventData eventData) {
        if (!isToggled) {
            // Go to toggle
            if (CanToggle != null) {
                if (!CanToggle()) {
                    return;
                }
            }
            Toggle();
        }
        else {
            // Go to untoggle
            if (CanUntoggle != null) {
                if (!CanUntoggle()) {
                    return;
                }
            }
            Untoggle();
        }
        if (ClickFunc != null) 
            ClickFunc();
    }

    /// <summary>
    /// Callbacks run after isToggled is set, so GetState called inside them already reports the new
    /// state.
    /// </summary>
    private void Toggle() {
        ToggledImage.sprite = ToggledSprite;
        isToggled = true;
        if (OnToggle != null) {
            OnToggle();
        }
        if (OnToggleUntoggle != null) {
            OnToggleUntoggle(true);
        }
    }

    private void Untoggle() {
        ToggledImage.sprite = UntoggledSprite;
        isToggled = false;
        if (OnUntoggle != null) {
            OnUntoggle();
        }
        if (OnToggleUntoggle != null) {
            OnToggleUntoggle(false);
        }
    }

    /// <summary>
    /// Sets sprite and state silently: neither OnToggle nor OnToggleUntoggle is raised, which suits
    /// initial setup and syncing from elsewhere.
    /// </summary>
    public void Manual_Toggle() {
        ToggledImage.sprite = ToggledSprite;
        isToggled = true;
    }

    public void Manual_Untoggle() {
        ToggledImage.sprite = UntoggledSprite;
        isToggled = false;
    }

    public void Set_Manual_Toggle(bool toggle) {
        if (toggle) {
            Manual_Toggle();
        } else {
            Manual_Untoggle();
        }
    }
}
