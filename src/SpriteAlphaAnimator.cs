using UnityEngine;

/// <summary>
/// Pulses the alpha of a SpriteRenderer (the overmap region overlay).
/// </summary>
public class SpriteAlphaAnimator : MonoBehaviour {

    public void Setup(SpriteRenderer spriteRenderer, Color color, float speed) {
        throw new System.NotImplementedException();
    }
}
