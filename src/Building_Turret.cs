using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A capture-point turret whose fire rate, health and attack range come from the current overmap
/// node. It can be jammed, which stops both targeting and firing. Every 0.2 seconds it searches
/// within attackDistance, but only when it has no target or its target is the player. It drops a
/// target that is dead or beyond attackDistance plus 10 units. While it holds a target, it fires
/// every fireRate seconds.
/// </summary>
public class Building_Turret : Building, IJammable {

    public static List<Building_Turret> turretsInstanceList;


    private ITargetable target;
    private float fireRate;
    private float attackDistance;
    private bool playerIsJamming;

    private float grabNewTargetTimer;
    private float attackTimer;


    public static void Init_Static() {
        turretsInstanceList = new List<Building_Turret>();
    }

    protected override void Awake() {
        turretsInstanceList.Add(this);
        base.Awake();
        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
    }

    public override void Setup(bool m_isEnemy) {
        target = null;
        if (m_isEnemy) { fireRate = .5f; } else { fireRate = .75f; }
        // The node's fire rate replaces the value from the side check on the line before.
        fireRate = GameHandler.overmapNode.GetCapturePointTurretFireRate();
        playerIsJamming = false;

        // Both are set before base.Setup, which copies healthMax into health.
        healthMax = GameHandler.overmapNode.GetCapturePointTurretHealth();
        attackDistance = GameHandler.overmapNode.GetCapturePointTurretAttackDistance();
        base.Setup(m_isEnemy);
    }

    /// <summary>
    /// Calling this after Setup keeps the value; calling it before, Setup overwrites it.
    /// </summary>
    public void SetFireRate(float fireRate) {
        this.fireRate = fireRate;
    }

    public override float GetSize() {
        return 10f;
    }

    public override int GetPriority() {
        return 90;
    }

    public override bool CanAddAttacker() {
        // Allows up to 25 attackers, more than the default 14.
        return attackerCount < 25;
    }

    protected override void Update() {
        if (dead || playerIsJamming)
            return;

        if (target != null && IsTargetDeadOrTooFar(target))
            target = null;

        if (Time.time >= grabNewTargetTimer) {
            if (target == null || target.IsPlayer()) {
                if (IsEnemy()) {
                    // I'm Enemy
                    target = Unit.GetFriendlyTargetPrioritizeUnits(transform.position, attackDistance);
                } else {
                    // I'm Not Enemy
                    target = Unit.GetEnemyTarget(transform.position, attackDistance);
                }
                grabNewTargetTimer = Time.time + .2f;
            }
        }

        if (Time.time >= attackTimer) {
            if (target != null) {
                attackTimer = Time.time + fireRate;
                Object_TurretProjectile.Spawn(this, target, true);
            }
        }
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        // Example: with attackDistance 100, targets are picked within 100 and kept up to 110.
        return target == null || target.IsDead() || Vector3.Distance(target.GetPosition(), GetPosition()) > attackDistance + 10;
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
