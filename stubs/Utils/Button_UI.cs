// Stands in for Button_UI of the outside utility library: a pointer-event receiver that hands
// clicks, pointer entry and pointer exit on to the delegates the game sets.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class Button_UI : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler {

    public Action ClickFunc;
    public Action MouseOverOnceFunc;
    public Action MouseOutOnceFunc;

    public virtual void OnPointerClick(PointerEventData eventData) {
        if (ClickFunc != null) ClickFunc();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (MouseOverOnceFunc != null) MouseOverOnceFunc();
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (MouseOutOnceFunc != null) MouseOutOnceFunc();
    }
}
