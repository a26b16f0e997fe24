using UnityEngine;

/// <summary>
/// Plays a sprite frame animation; onLoop is called each time it wraps around.
/// </summary>
public class SpriteAnimator : MonoBehaviour {

    public Sprite[] frameArray;
    // Seconds per frame.
    public float framerate = .1f;
    public MyUtils.DelVoid onLoop;

    private SpriteRenderer spriteRenderer;
    private int currentFrame;
    private float timer;

    private void Awake() {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update() {
        timer += Time.deltaTime;
        while (timer >= framerate) {
            timer -= framerate;
            currentFrame = (currentFrame + 1) % frameArray.Length;
            spriteRenderer.sprite = frameArray[currentFrame];
            if (currentFrame == 0 && onLoop != null) onLoop();
        }
    }

    /// <summary>
    /// Restarts the animation from its first frame.
    /// </summary>
    public void PlayStart() {
        currentFrame = 0;
        timer = 0f;
        spriteRenderer.sprite = frameArray[0];
    }
}
