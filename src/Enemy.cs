using UnityEngine;

/// <summary>
/// Base of the enemy-side soldiers (Enemy_*). Enemy units show the gamepad buttons the player must
/// press to kill them, and can warn that an attack is about to land.
/// </summary>
public abstract class Enemy : Unit {

    protected void SetupVisualHealthButtons() {
        throw new System.NotImplementedException();
    }

    protected void UpdateVisualHealthButtons() {
        throw new System.NotImplementedException();
    }

    protected void FlashWrongHealthButton() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Called by the attack animation's ATTACK_IMMINENT event, just before the hit frame.
    /// </summary>
    public virtual void Attack_Imminent() {
        throw new System.NotImplementedException();
    }
}
