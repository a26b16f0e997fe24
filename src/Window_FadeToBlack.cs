/*
 * Fades a full-screen black overlay linearly between two alpha values over a set time, reached
 * through static calls on the instance stored in Awake; a fade that ends at or below zero
 * deactivates the overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_FadeToBlack : MonoBehaviour {
	private static Window_FadeToBlack instance;

	private Image black;
	private Color color;
	private bool isActive;
	private float inc;
	private float start, end;

	private void Awake() {
		instance = this;
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		GetComponent<RectTransform>().offsetMin = Vector2.zero;
		GetComponent<RectTransform>().offsetMax = Vector2.zero;

		black = transform.Find("Black").GetComponent<Image>();
		color = new Color(0, 0, 0, 1);

		Hide_Instance();
	}

	private void Update() {
		if (!isActive) {
			return;
		}

		// Unscaled time keeps the fade running when the time scale is slowed or zero.
		color.a += inc * Time.unscaledDeltaTime;
		if (inc > 0) {
			if (color.a >= end) {
				isActive = false;
				color.a = end;
			}
		} else {
			if (color.a <= end) {
				isActive = false;
				color.a = end;

				// Only a fade that ends fully transparent hides the object; a fade to a partial
				// alpha leaves it visible.
				if (end <= 0) {
					Hide_Instance();
				}
			}
		}
		black.color = color;
	}

	private void Show_Instance(float timer, float start, float end) {
		gameObject.SetActive(true);
		this.start = start;
		this.end = end;

		color.a = start;
		black.color = color;

		float diff = end - start;
		// Rate in alpha per second: timer 0.5, start 0, end 1 gives inc 2, so the fade completes
		// after half a real second.
		inc = diff / timer;

		isActive = true;
	}
	public static void Hide() {
		instance.Hide_Instance();
	}
	private void Hide_Instance() {
		gameObject.SetActive(false);
	}
	public static void Show(float timer, float start, float end) {
		instance.Show_Instance(timer, start, end);
	}
	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
