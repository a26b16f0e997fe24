/*
 * Moves a UI RectTransform with the pointer. Pointer-down and the end of a drag call optional
 * callbacks. Drag events work out a target anchored position in canvas units, and LateUpdate
 * applies it only while a drag is active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Button_Drag : MonoBehaviour, IPointerEnterHandler, IEventSystemHandler, IPointerExitHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler {

    public MyUtils.DelVoid MouseDownOnceFunc;
    public MyUtils.DelVoid AfterDragFunc;

    public RectTransform dragger;
    private Vector2 offset;
    private Vector2 dragPos;
    public Canvas myCanvas;
    private bool dragging;

    public void OnPointerDown(PointerEventData eventData) {
        if (MouseDownOnceFunc != null) 
            MouseDownOnceFunc();
    }

    public void OnBeginDrag(PointerEventData eventData) {
        dragging = true;
        dragPos = dragger.anchoredPosition;
        // The pointer is in screen pixels, so anchoredPosition is scaled up by the canvas scale
        // factor before subtracting; keeping this offset holds the element at its grab point
        // instead of snapping its anchor under the pointer.
        offset = eventData.position - (dragger.anchoredPosition * myCanvas.scaleFactor);
    }

    public void OnEndDrag(PointerEventData eventData) {
        dragging = false;
        if (AfterDragFunc != null) {
            AfterDragFunc();
        }
    }
    public void OnDrag(PointerEventData eventData) {
        // Dividing by scaleFactor converts screen pixels back to canvas units; e.g. scale 2,
        // pointer 300 and offset 100 give 100.
        dragPos = (eventData.position - offset)/ myCanvas.scaleFactor;
    }

    public void OnPointerEnter(PointerEventData eventData) {
    }

    public void OnPointerExit(PointerEventData eventData) {
    }

    private void LateUpdate() {
        if (dragging) {
            dragger.anchoredPosition = dragPos;
        } 
    }
}
