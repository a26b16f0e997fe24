using System;
using UnityEngine;
using myNameSpace;

/// <summary>
/// The knight the player steers in battle. Attacks are the gamepad buttons X/Y (dash A, counter
/// B), which the victims check against their health buttons; All matches any expected button.
/// MyAwake is its init, called by GameHandler.
/// </summary>
public class Player : MonoBehaviour, ITargetable {

    public enum GamepadButton {
        X,
        Y,
        A,
        B,
        All,
    }

    /// <summary>
    /// Each name must equal the child object name of its upgrade entry (Window_PlayerUpgrades).
    /// </summary>
    public enum Combo {
        Spike,
        Whirlwind,
        Healing,
        Shield,
        Flurry,
        Inspire,
        Earthshatter,
        SuperSlash,
    }

    public static Player instance;

    public bool b_Invulnerable;

    private Vector3 lastMoveDir;

    public void MyAwake() {
        throw new NotImplementedException();
    }

    // Combos

    /// <summary>
    /// A null combo is a failed combo.
    /// </summary>
    public static void ComboCompleted(Player.Combo? completedCombo) {
        throw new NotImplementedException();
    }

    public void TestEnoughComboBars(Player.Combo combo) {
        throw new NotImplementedException();
    }

    public bool CanActivateCombo(Player.Combo combo) {
        throw new NotImplementedException();
    }

    public int GetSpecialsBars() {
        throw new NotImplementedException();
    }

    // Hits taken

    /// <summary>
    /// Damage from a trap.
    /// </summary>
    public static void Damage() {
        throw new NotImplementedException();
    }

    public void GetStunnedHero() {
        throw new NotImplementedException();
    }

    public void GetKnockedBackByHero() {
        throw new NotImplementedException();
    }

    public void GetAttackedByHeroIdle() {
        throw new NotImplementedException();
    }

    public static void StopSoundFootsteps() {
        throw new NotImplementedException();
    }

    public void PlayAnim(Vector3 dir, UnitAnimType animType) {
        throw new NotImplementedException();
    }

    public void SetLastMovementVector(Vector3 moveDir) {
        lastMoveDir = moveDir;
    }

    // ITargetable

    public bool IsEnemy() {
        return false;
    }

    public bool IsPlayer() {
        return true;
    }

    public bool IsDead() {
        throw new NotImplementedException();
    }

    public bool IsNeutral() {
        return false;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public float GetSize() {
        throw new NotImplementedException();
    }

    public bool Damage(Player.GamepadButton gamepadButton) {
        throw new NotImplementedException();
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        throw new NotImplementedException();
    }

    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        throw new NotImplementedException();
    }

    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        throw new NotImplementedException();
    }

    public void Knockback(Vector3 from, float distance) {
        throw new NotImplementedException();
    }

    public void GetStunned() {
        throw new NotImplementedException();
    }

    public float GetMoveSpeed() {
        throw new NotImplementedException();
    }

    public Vector3 GetMoveVector() {
        throw new NotImplementedException();
    }

    public Transform GetTransform() {
        return transform;
    }

    public bool CanBeTargeted() {
        throw new NotImplementedException();
    }

    public void AddAttacker() {
        throw new NotImplementedException();
    }

    public void RemAttacker() {
        throw new NotImplementedException();
    }

    public bool CanAddAttacker() {
        throw new NotImplementedException();
    }
}
