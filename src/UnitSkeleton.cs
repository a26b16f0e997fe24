using UnityEngine;
using myNameSpace;

/// <summary>
/// Mesh-based skeleton animator on a unit's "Body" child. It plays UnitAnim clips and reports
/// their events to the UnitAnimation_Base on the unit: OnAnimTrigger at a clip's event frames and
/// OnAnimComplete at the end of a one-shot clip.
/// </summary>
public class UnitSkeleton : MonoBehaviour {

    private bool useUnscaledTime;

    public static void Init_Static() {
        throw new System.NotImplementedException();
    }

    public void MyAwake() {
        throw new System.NotImplementedException();
    }

    public void Init(Sprite_Tiles spriteTiles) {
        throw new System.NotImplementedException();
    }

    public void Init(Sprite_Tiles spriteTiles, float frameRateMod) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// oneShot is true for attacks and actions, which end with OnAnimComplete; false for loops
    /// such as idle and walk.
    /// </summary>
    public void PlayAnim(UnitAnim unitAnim, bool oneShot, float frameRateMod) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Swaps to another direction's clip while keeping the current frame.
    /// </summary>
    public void PlayAnimContinueFrames(UnitAnim unitAnim, float frameRateMod) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Lets the animation run on unscaled time, so it keeps playing in slow motion or pause.
    /// </summary>
    public void SetUseUnscaledTime(bool useUnscaledTime) {
        this.useUnscaledTime = useUnscaledTime;
    }
}
