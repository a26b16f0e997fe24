using UnityEngine;

/// <summary>
/// Pulses the alpha of a SpriteRenderer (the overmap region overlay) between 0 and the colour's
/// alpha, at speed alpha units per second.
/// </summary>
public class SpriteAlphaAnimator : MonoBehaviour {

    private SpriteRenderer spriteRenderer;
    private Color color;
    private float speed;
    private float alpha;

    public void Setup(SpriteRenderer spriteRenderer, Color color, float speed) {
        this.spriteRenderer = spriteRenderer;
        this.color = color;
        this.speed = speed;
        alpha = color.a;
        spriteRenderer.color = color;
    }

    private void Update() {
        alpha += speed * Time.deltaTime;
        // Turns back at either end.
        if (alpha <= 0f || alpha >= color.a) {
            alpha = Mathf.Min(Mathf.Max(alpha, 0f), color.a);
            speed = -speed;
        }
        spriteRenderer.color = new Color(color.r, color.g, color.b, alpha);
    }
}
