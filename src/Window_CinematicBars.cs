/*
 * Animates two letterbox bars, "Top" and "Bot", by changing their sizeDelta height at a fixed rate
 * each frame. Show sets the rate from a target height and a duration. Update moves both bars until
 * they reach the target or zero, then stops, and after a hide it deactivates the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_CinematicBars : MonoBehaviour {

    public enum State {
        Show,
        Hide,
    }

    private static Window_CinematicBars instance;

    private RectTransform topTransform;
    private RectTransform botTransform;
    private Vector3 sizeDelta;
    private float timer;
    private float sizeIncPerSecond;
    private float maxSize;
    private bool isActive;
    private State state;

    void Awake() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        topTransform = transform.Find("Top").GetComponent<RectTransform>();
        botTransform = transform.Find("Bot").GetComponent<RectTransform>();
        sizeDelta = Vector2.zero;
        topTransform.sizeDelta = sizeDelta;
        botTransform.sizeDelta = sizeDelta;

        // Hide goes through instance, so it must come after the assignment above.
        Hide();
    }

    void Update() {
        if (!isActive) return;

        // Both bars get the unclamped value first; the switch below corrects any overshoot in the
        // same frame.
        sizeDelta.y += sizeIncPerSecond * Time.deltaTime;
        topTransform.sizeDelta = sizeDelta;

        botTransform.sizeDelta = sizeDelta;

        switch (state) {
            case State.Show:
                if (sizeDelta.y >= maxSize) {
                    sizeDelta.y = maxSize;
                    topTransform.sizeDelta = sizeDelta;
                    botTransform.sizeDelta = sizeDelta;
                    isActive = false;
                }
                break;
            case State.Hide:
                if (sizeDelta.y <= 0) {
                    sizeDelta.y = 0;
                    topTransform.sizeDelta = sizeDelta;
                    botTransform.sizeDelta = sizeDelta;
                    isActive = false;

                    Hide();
                }
                break;
        }
    }

    private void Show_Instance(float timer, float maxSize, State state) {
        gameObject.SetActive(true);

        if (state == State.Hide) {
            // Hiding aims at minus the current height, so the rate is negative and the bars shrink
            // to zero over timer seconds: from 150 with timer 0.5 the rate is -300 per second. At
            // height zero the rate is 0, and the next Update hides the window at once.
            maxSize = -sizeDelta.y;
        }

        this.timer = timer;
        this.maxSize = maxSize;
        this.state = state;
        // For example, timer 0.5 and maxSize 150 give a growth rate of 300 per second.
        sizeIncPerSecond = maxSize / timer;
        isActive = true;

        if(state == State.Show) {
            // Showing always restarts the bars from zero height.
            sizeDelta = Vector2.zero;
            topTransform.sizeDelta = sizeDelta;
            botTransform.sizeDelta = sizeDelta;
        }
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(float timer, float maxSize, State state) {
        instance.Show_Instance(timer, maxSize, state);
    }

    public static void Show(float timer, State state) {
        instance.Show_Instance(timer, 150f, state);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
