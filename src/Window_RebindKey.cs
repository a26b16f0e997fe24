/*
 * Full-screen main-menu window that only shows and hides; Awake stretches it over its parent by
 * zeroing both offsets and starts it hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_RebindKey : MonoBehaviour, IMainMenuWindow {
	
	private void Awake() {
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.GetComponent<RectTransform>().offsetMin = Vector2.zero;
		transform.GetComponent<RectTransform>().offsetMax = Vector2.zero;

		Hide();
	}
	
	private void Update() {
	}

	public void Show() {
		transform.gameObject.SetActive(true);
	}

	public void Hide() {
		transform.gameObject.SetActive(false);
	}
}
