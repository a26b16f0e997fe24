/*
 * Contract for a combat target: side, death and neutrality flags, position, size and motion. It
 * offers Damage overloads for a gamepad button, a targetable or a targetable object, plus combos,
 * knockback and stun. It also keeps an attacker count through AddAttacker, RemAttacker and
 * CanAddAttacker.
 */
using UnityEngine;
using System.Linq;


public interface ITargetable {

    bool IsEnemy();

    bool IsPlayer();

    bool IsDead();

    bool IsNeutral();

    Vector3 GetPosition();

    float GetSize();

    bool Damage (Player.GamepadButton gamepadButton);

    void DamagePlayerCombo(Player.Combo combo);

    void Damage (ITargetable attacker, Damage_Info damageInfo);

    void Damage (ITargetableObject attackerObject, Damage_Info damageInfo);

    void Knockback (Vector3 from, float distance);

    void GetStunned();

    float GetMoveSpeed();

    Vector3 GetMoveVector();

    Transform GetTransform();

    bool CanBeTargeted();

    void AddAttacker();

    void RemAttacker();

    bool CanAddAttacker();
}
