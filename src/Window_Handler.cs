/*
 * Exposes the canvas RectTransform, stored in Awake, for size queries and for raising UI elements
 * to the front.
 */
using UnityEngine;

public class Window_Handler : MonoBehaviour {
	public static RectTransform canvasRect;

	private void Awake() {
		canvasRect = GetComponent<RectTransform>();
	}

	private void Start() {
		SendToTop(null);
	}

	/// <summary>
	/// The last sibling draws on top; null does nothing.
	/// </summary>
	public static void SendToTop(Transform trans) {
		if (trans != null) {
			trans.SetAsLastSibling();
		}
	}

	public static float GetCanvasWidth() {
		return canvasRect.rect.width;
	}
	public static float GetCanvasHeight() {
		return canvasRect.rect.height;
	}
}
