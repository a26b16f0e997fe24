using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra Turret that spawns with the CapturePoint
/// </summary>
public class Building_ExtraCapturePointTurret : Building, IJammable {

    public static List<Building_ExtraCapturePointTurret> turretsInstanceList;


    private ITargetable target;
    private float fireRate;
    private bool playerIsJamming;

    private float grabNewTargetTimer;
    private float attackTimer;


    public static void Init_Static() {
        turretsInstanceList = new List<Building_ExtraCapturePointTurret>();
    }

    protected override void Awake() {
        turretsInstanceList.Add(this);
        base.Awake();
    }

    public override void Setup(bool m_isEnemy) {
        target = null;
        // Update fires at this interval while a target is held.
        if (m_isEnemy) { fireRate = .5f; } else { fireRate = .75f; }
        playerIsJamming = false;

        healthMax = 50;
        base.Setup(m_isEnemy);
    }

    public override float GetSize() {
        return 8f;
    }

    public override int GetPriority() {
        return 90;
    }

    /// <summary>
    /// Unlike the base class, destruction removes the turret entirely, so it cannot be Rebuilt.
    /// </summary>
    protected override void DamagedToDeath() {
        Demolish();
    }

    protected override void Update() {
        if (dead || playerIsJamming)
            return;

        // Targets are searched up to 160 units away and dropped beyond 170, a 10-unit margin as
        // with the other turrets.
        if (target != null && IsTargetDeadOrTooFar(target))
            target = null;

        // A retarget is attempted only every 0.2 s, and only if there is no target or the current
        // one is the player, so units are preferred over the player.
        if (Time.time >= grabNewTargetTimer) {
            if (target == null || target.IsPlayer()) {
                if (IsEnemy()) {
                    // I'm Enemy
                    target = Unit.GetFriendlyTargetPrioritizeUnits(transform.position, 160f);
                } else {
                    // I'm Not Enemy
                    target = Unit.GetEnemyTarget(transform.position, 160f);
                }
                grabNewTargetTimer = Time.time + .2f;
            }
        }

        if (Time.time >= attackTimer) {
            if (target != null) {
                attackTimer = Time.time + fireRate;
                // Shots go out every fireRate seconds while a target is held; jamming or death
                // stops both targeting and firing.
                Object_TurretProjectile.Spawn(this, target, true);
            }
        }
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        return target == null || target.IsDead() || Vector3.Distance(target.GetPosition(), GetPosition()) > 170f;
    }

    #region Jamming
    public void StartJamming() {
        playerIsJamming = true;
    }

    public void StopJamming() {
        playerIsJamming = false;
    }

    #endregion
}
