using UnityEngine;
using myNameSpace;

/// <summary>
/// One attack of a knight's duel pattern: the button that answers it (A = dash out of a wedge of
/// dodgeAngle degrees), the animation and its speed.
/// </summary>
public class HeroAttack {

    public Player.GamepadButton gamepadButton;
    public UnitAnimType unitAnimType;
    public float animSpeed;
    public int dodgeAngle;
    /// <summary>
    /// When the attack was made: the pattern clones each attack as it begins.
    /// </summary>
    private float startTime;

    public HeroAttack(Player.GamepadButton gamepadButton, UnitAnimType unitAnimType, float animSpeed, int dodgeAngle) {
        this.gamepadButton = gamepadButton;
        this.unitAnimType = unitAnimType;
        this.animSpeed = animSpeed;
        this.dodgeAngle = dodgeAngle;
        startTime = Time.time;
    }

    public HeroAttack Clone() {
        return new HeroAttack(gamepadButton, unitAnimType, animSpeed, dodgeAngle);
    }

    /// <summary>
    /// True while the player may still answer the attack before it hits.
    /// </summary>
    public bool IsStatePreAttack() {
        return Time.time - startTime < UnitSkeleton.GetFirstEventTime(unitAnimType) / animSpeed;
    }
}
