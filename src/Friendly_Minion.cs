/*
 * A melee friendly unit run by a per-frame state machine in Update: it finds a target, walks until
 * it is close, stops, counts down and attacks. Attack() switches to Attacking, Attack_Hit deals
 * the damage, and OnAnimComplete returns the unit to Chasing. When the unit cannot stop in place,
 * it relocates around the target through unitWalker, and arrival callbacks set the state again.
 * The Damage overloads lower health or pop healthButtons and set Dead; cleanup happens in the next
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;
using Pathfinding;

public class Friendly_Minion : Friendly {

    /// <summary>
    /// Counts down while the unit is within attack range, and each attack resets it to a random
    /// 0.5–2 s.
    /// </summary>
    float attackTimer;
    float stunnedTimer;

    ITargetable target;
    State state;
    /// <summary>
    /// Update switches on the state every frame, and Dead set elsewhere is processed on the next
    /// frame.
    /// </summary>
    enum State {
        Wait,
        ForcedMovement,
        LookingForTarget,
        Chasing,
        RelocatingAroundTarget,
        Attacking,
        Stunned,
        Dead,
    }

    protected override void Awake() {
        base.Awake();

        // health is used by the object and unit Damage overloads, while healthButtons is consumed
        // separately by gamepad Damage, so two matching X presses kill the unit.
        health = 3;
        healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.X, Player.GamepadButton.X, };
        attackTimer = Random.Range(0.5f, 2f);
        stunnedTimer = 0f;
        state = State.LookingForTarget;

        // Each named child must exist, because a null Find result would throw here.
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);

        transform.GetComponent<UnitAnimation_FMinion>().friendly = this;

        SetBaseSpeed(35f);
    }

    /// <summary>
    /// For "RelocateAroundHere", the unit keeps relocating until it can stop; any other string
    /// leaves the state at ForcedMovement.
    /// </summary>
    protected override void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            case "MovingAwayFromBuilding":
            state = State.LookingForTarget;
            break;

            case "RelocateAroundHere":
            if (TryStopMoving()) {
                state = State.LookingForTarget;
            } else {
                RelocateAroundHere();
            }
            break;
        }
    }

    /// <summary>
    /// Update only animates the walk until ArrivedAtForceMoveTo sets a new state.
    /// </summary>
    public override void ForceMoveTo(Vector3 pos, string str) {
        base.ForceMoveTo(pos, str);
        state = State.ForcedMovement;
    }

    public override void Wait(float waitTime) {
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

    /// <summary>
    /// Only Victory gets a minion-specific animation; every other type passes through.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            default: return unitAnimType;
            case UnitAnimType.Victory: return UnitAnimType.Minion_Victory;
        }
    }

    protected override void Update() {
        base.Update();
        switch (state) {
            // Unknown states fall into Wait, which idles facing down until waitTimer runs out.
            default:
            case State.Wait:
            unitAnimation.MovementDir(new Vector3(0, -1), GetUnitAnimType(UnitAnimType.Idle));
            waitTimer -= Time.deltaTime;
            if (waitTimer <= 0f) {
                state = State.LookingForTarget;
            }
            break;

            case State.ForcedMovement:
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
            break;

            case State.LookingForTarget:
            if (target == null) {
                target = FindTarget();
            }
            if (target == null) {
                UpdateBehaviourType();
            } else {
                state = State.Chasing;
            }
            break;

            case State.Chasing:
            if (IsTargetDead(target)) {
                target = null;
                state = State.LookingForTarget;
                break;
            }

            TryGetBetterTargetTimer(ref target);
            Vector3 dir = target.GetPosition() - transform.position;
            Vector3 dirNormalized = dir.normalized;
            // With target size 10, beyond 25 the unit walks at the target, and at 25 or closer it
            // tries to stop.
            if (dir.magnitude > target.GetSize() + 15f) {
                visualUnit_Stopped.SetActive(false);

                unitWalker.MoveTo(target.GetPosition());
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
            } else {
                if (IsStopped()) {
                    unitAnimation.MovementDir(dirNormalized, UnitAnimType.Idle);
                } else if (TryStopMoving()) {
                    unitAnimation.MovementDir(dirNormalized, UnitAnimType.Idle);
                } else {
                    // If the unit cannot stop, it relocates, and the break skips the attack
                    // countdown.
                    RelocateAroundTarget();
                    break;
                }
            }

            // The countdown runs within size+30, which also covers the last part of the walking
            // band, so the attack tries to stop the unit first.
            if (dir.magnitude < target.GetSize() + 30f) {
                attackTimer -= Time.deltaTime;
                if (attackTimer <= 0f) {
                    if (IsStopped()) {
                        Attack();
                        unitAnimation.MovementDir(dirNormalized, UnitAnimType.Minion_Attack);
                    } else if (TryStopMoving()) {
                        Attack();
                        unitAnimation.MovementDir(dirNormalized, UnitAnimType.Minion_Attack);
                    } else {
                        RelocateAroundTarget();
                        break;
                    }
                }
            }
            break;

            case State.RelocatingAroundTarget:
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
            break;

            case State.Attacking:
            if (IsTargetDead(target)) {
                CancelAttack();
                target = null;
                state = State.LookingForTarget;
                break;
            }

            // Leaving the same size+30 range cancels the attack; otherwise the unit keeps facing
            // the target.
            if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f) {
                CancelAttack();
            } else {
                dir = target.GetPosition() - transform.position;
                dirNormalized = dir.normalized;
                unitAnimation.UpdateAnimDir(dirNormalized, UnitAnimType.Minion_Attack);
            }
            break;

            case State.Stunned:
            stunnedTimer -= Time.deltaTime;
            if (stunnedTimer <= 0f) {
                StunOver();
            }
            break;

            // Releases the attacker slot on the target, removes the unit and leaves a body mesh.
            case State.Dead:
            if (target != null) {
                target.RemAttacker();
            }
            DestroySelf();
            Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 3, 0f, new Vector3(6, 6), false);
            break;
        }
    }

    /// <summary>
    /// Tries fixed close radii of 10, 14 and 18 at angle offsets up to 180. If none succeeds, it
    /// releases the target and asks FindTarget for a replacement, passing the old target.
    /// </summary>
    void RelocateAroundTarget() {
        Vector3 newPos;
        if (TryRelocateAroundTarget(target, new float[] { 10f, 14f, 18f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out newPos)) {
            unitWalker.MoveToImmediate(newPos, () => {
                state = State.Chasing;
            });
            state = State.RelocatingAroundTarget;
        } else {
            target.RemAttacker();
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }

    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Minion_Attack: {
                // The Dead state is kept so that a death set during the swing is still processed.
                if (state != State.Dead) state = State.Chasing;
                break;
            }
        }
    }

    /// <summary>
    /// Damages the current target, if there is one, plays the hit sound and hides the "Attacking"
    /// child.
    /// </summary>
    public void Attack_Hit() {
        if (target != null) { 
            target.Damage(this, damageInfo);
        }
        Sound_Manager.PlaySound(Sound.Minion_Sword, GetPosition());
        transform.Find("Attacking").gameObject.SetActive(false);
    }

    /// <summary>
    /// Freezes the unit for 4 s, counted down by Update in the Stunned state.
    /// </summary>
    void StunStart() {
        unitWalker.StopMoving();
        state = State.Stunned;
        stunnedTimer = 4f;
        unitAnimation.PlayAnim(UnitAnimType.Idle);
        transform.Find("Stunned").gameObject.SetActive(true);
    }

    void StunOver() {
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned() {
        StunStart();
    }

    public override void GetCountered() {
        if (state == State.Attacking) {
            CancelAttack();
        }
        Sound_Manager.PlaySound(Sound.Countered, GetPosition());
        Vector3 dirToPlayer = Player.instance.transform.position - transform.position;
        // Pushes the unit 20 units away from the player before stunning it.
        transform.position += -dirToPlayer.normalized * 20f;
        StunStart();
    }

    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        int damageToDeal = damageInfo.minion;
        // Arrow projectiles deal one extra point. For example, a minion value of 1 becomes 2, so
        // with health 3 a second arrow kills the unit.
        if (attackerObject is Object_Arrow) {
            damageToDeal++;
        }
        health -= damageToDeal;

        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());

        if (health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
        } else {
            BodyFlashRed();
        }
    }

    /// <summary>
    /// Unit attackers deal the plain minion value and trigger the death broadcasts, with the
    /// hero-specific event first.
    /// </summary>
    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        int damageToDeal = damageInfo.minion;
        health -= damageToDeal;

        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());

        if (health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
            if (attacker is Hero) {
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, this, attacker);
            }
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, this, attacker);
        } else {
            BodyFlashRed();
        }
    }

    /// <summary>
    /// Any press cancels an attack in progress. Only a press matching the front button removes it,
    /// and the return value reports whether it matched.
    /// </summary>
    public override bool Damage(Player.GamepadButton gamepadButton) {
        if (state == State.Attacking) {
            CancelAttack();
        }
        if (healthButtons[0] == gamepadButton) {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                // Death
                state = State.Dead;
            }
            return true;
        } else {
            return false;
        }
    }

    void CancelAttack() {
        state = State.Chasing;
    }

    void Attack() {
        attackTimer = Random.Range(0.5f, 2f);
        state = State.Attacking;
    }

}
