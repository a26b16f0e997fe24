// Stands in for the engine's UnityEngine.EventSystems: the handler interfaces, PointerEventData,
// RaycastResult and EventSystem. There is no real pointer: the host's click/hover/unhover/drag
// commands call the static Send* methods, which deliver the events as the engine would, to the
// components of the nearest object up from the target that handles them. The pointer is over the
// object last hovered and not yet unhovered.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems {

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData {
        public Vector2 position;
        public Vector2 delta;

        public PointerEventData(EventSystem eventSystem) {
        }
    }

    public struct RaycastResult {
        public GameObject gameObject;
    }

    public class EventSystem : MonoBehaviour {
        static EventSystem currentSystem;
        static GameObject hovered;
        static Vector2 dragPosition;

        // A scene's EventSystem, else one made on first use.
        public static EventSystem current {
            get {
                if (currentSystem == null) {
                    currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return currentSystem;
            }
            set { currentSystem = value; }
        }

        private void Awake() {
            currentSystem = this;
        }

        static bool IsHovering() {
            return hovered != null && hovered.activeInHierarchy;
        }

        public bool IsPointerOverGameObject() {
            return IsHovering();
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
            raycastResults.Clear();
            if (IsHovering()) {
                RaycastResult result = new RaycastResult();
                result.gameObject = hovered;
                raycastResults.Add(result);
            }
        }

        // ---- dispatcher for the host ----

        static PointerEventData Data(Vector2 position, Vector2 delta) {
            PointerEventData data = new PointerEventData(null);
            data.position = position;
            data.delta = delta;
            return data;
        }

        static Vector2 PointerPosition() {
            Vector3 mouse = Input.mousePosition;
            return new Vector2(mouse.x, mouse.y);
        }

        // The nearest object from target up its parents with a component handling T; every such
        // component on it gets the event.
        static void Execute<T>(GameObject target, Action<T> call) where T : class, IEventSystemHandler {
            Transform t = target.transform;
            while (t != null) {
                List<T> handlers = new List<T>();
                foreach (Component c in t.gameObject.components) {
                    if (c is T handler && (!(c is Behaviour b) || b.enabled)) handlers.Add(handler);
                }
                if (handlers.Count > 0) {
                    foreach (T handler in handlers) {
                        try {
                            call(handler);
                        } catch (Exception e) {
                            Debug.LogError(e.ToString());
                        }
                    }
                    return;
                }
                t = t.parent;
            }
        }

        // Pointer down, up, then click.
        public static void SendClick(GameObject target) {
            PointerEventData data = Data(PointerPosition(), Vector2.zero);
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        public static void SendEnter(GameObject target) {
            hovered = target;
            PointerEventData data = Data(PointerPosition(), Vector2.zero);
            Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        public static void SendExit(GameObject target) {
            if (hovered == target) hovered = null;
            PointerEventData data = Data(PointerPosition(), Vector2.zero);
            Execute<IPointerExitHandler>(target, h => h.OnPointerExit(data));
        }

        // A drag spans frames as in the engine: SendDragBegin (pointer down, begin drag), then
        // SendDragMove (drag by delta screen pixels), then at least one frame, then SendDragEnd
        // (end drag, pointer up).
        public static void SendDragBegin(GameObject target) {
            dragPosition = PointerPosition();
            PointerEventData data = Data(dragPosition, Vector2.zero);
            Execute<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            Execute<IBeginDragHandler>(target, h => h.OnBeginDrag(data));
        }

        public static void SendDragMove(GameObject target, Vector2 delta) {
            dragPosition = dragPosition + delta;
            PointerEventData data = Data(dragPosition, delta);
            Execute<IDragHandler>(target, h => h.OnDrag(data));
        }

        public static void SendDragEnd(GameObject target) {
            PointerEventData data = Data(dragPosition, Vector2.zero);
            Execute<IEndDragHandler>(target, h => h.OnEndDrag(data));
            Execute<IPointerUpHandler>(target, h => h.OnPointerUp(data));
        }
    }
}
