/*
 * Shows the child named "Over" while the mouse is over this Button_UI and hides it when the mouse
 * leaves.
 */
using UnityEngine;

public class Button_UI_AddOver : MonoBehaviour {

    private void Awake() {
        GameObject over = transform.Find("Over").gameObject;
        gameObject.GetComponent<Button_UI>().MouseOverOnceFunc += () => { over.SetActive(true); };
        gameObject.GetComponent<Button_UI>().MouseOutOnceFunc += () => { over.SetActive(false); };
    }
}
