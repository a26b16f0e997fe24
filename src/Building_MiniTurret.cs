/*
 * Mini turrets hold a target and fire a projectile every 1.5 seconds. At most three exist at once,
 * and spawning another destroys the oldest. Update searches for targets within 120 units, every
 * 0.2 seconds. It searches only when it has no target or its target is the player, so a unit
 * target is kept. A target is dropped once it is dead, untargetable or beyond 130 units.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small Turret that spawns next to the Overmap Player
/// </summary>
public class Building_MiniTurret : Building {

    public static List<Building_MiniTurret> miniTurretsInstanceList;


    private ITargetable target;
    private float grabNewTargetTimer;
    private float attackTimer;


    public static void Init_Static() {
        miniTurretsInstanceList = new List<Building_MiniTurret>();
    }

    protected override void Awake() {
        miniTurretsInstanceList.Add(this);
        base.Awake();
        // Overwrites the default damageInfo that base.Awake set, so this must follow it.
        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
    }

    public override void Setup(bool m_isEnemy) {
        target = null;
        healthMax = 10;
        base.Setup(m_isEnemy);
    }

    public override float GetSize() {
        return 8f;
    }

    public override int GetPriority() {
        return 90;
    }

    protected override void DamagedToDeath() {
        // Removing from the list here keeps index 0 in Spawn pointing at a live turret.
        miniTurretsInstanceList.Remove(this);
        Demolish();
    }

    protected override void Update() {
        if (dead)
            return;

        if (target != null && IsTargetDeadOrTooFar(target))
            target = null;

        if (Time.time >= grabNewTargetTimer) {
            // A player target is always re-searched, so a unit found nearby replaces it.
            if (target == null || target.IsPlayer()) {
                if (IsEnemy()) {
                    // I'm Enemy
                    target = Unit.GetFriendlyTargetPrioritizeUnits(transform.position, 120f);
                } else {
                    // I'm Not Enemy
                    target = Unit.GetEnemyTarget(transform.position, 120f);
                }
                grabNewTargetTimer = Time.time + .2f;
            }
        }

        if (Time.time >= attackTimer) {
            if (target != null) {
                attackTimer = Time.time + 1.5f;
                Object_MiniTurretProjectile.Spawn(this, target, true);
            }
        }
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        return target == null || target.IsDead() || !target.CanBeTargeted() || Vector3.Distance(target.GetPosition(), GetPosition()) > 130f;
    }





    public static void Spawn(ITargetable spawner) {
        // If too many turrets, Blow the 1st one
        if (miniTurretsInstanceList.Count >= 3) {
            miniTurretsInstanceList[0].DamagedToDeath();
        }

        Transform transform = Instantiate(GameHandler.pfBuilding_MiniTurret, spawner.GetPosition(), Quaternion.identity).transform;
        Building_MiniTurret building_MiniTurret = transform.GetComponent<Building_MiniTurret>();
        building_MiniTurret.Setup(spawner.IsEnemy());
    }
}
