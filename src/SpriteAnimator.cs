using UnityEngine;

/// <summary>
/// Plays a sprite frame animation; onLoop is called each time it wraps around.
/// </summary>
public class SpriteAnimator : MonoBehaviour {

    public MyUtils.DelVoid onLoop;

    /// <summary>
    /// Restarts the animation from its first frame.
    /// </summary>
    public void PlayStart() {
        throw new System.NotImplementedException();
    }
}
