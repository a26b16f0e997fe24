/*
 * Runs a two-second screen: a black overlay fades out while more than a second remains, fades back
 * in during the last half second, and then the main menu loads.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey;

public class ControllerRecommendedHandler : MonoBehaviour {

    public Image blackImage;

    private float timer = 2f;
    public Color color = new Color(0f, 0f, 0f, 1f);

    private void Start() {
        color = new Color(0f, 0f, 0f, 1f);
        blackImage.color = color;
    }

    private void Update() {
        // Alpha changes by 3 per second, so each fade takes about a third of a second and is
        // clamped to 0–1.
        if (timer > 1f) {
            color.a -= 3f * Time.deltaTime;
            if (color.a < 0f) {
                color.a = 0f;
            }
            blackImage.color = color;
        }
        if (timer < .5f) {
            color.a += 3f * Time.deltaTime;
            if (color.a > 1f) {
                color.a = 1f;
            }
            blackImage.color = color;
        }

        timer -= Time.deltaTime;
        if (timer <= 0f) {
            Loader.Load("MainMenu");
        }
    }
}
