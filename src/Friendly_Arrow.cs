/*
 * A ranged friendly unit whose behaviour runs as a per-frame state machine in Update: it finds a
 * target, chases it until it has line of sight within a distance band, then counts down and
 * attacks. Attack() only switches to Attacking; FireArrow spawns the projectile, and
 * OnAnimComplete returns the unit to Chasing when the attack animation ends. Movement goes through
 * unitWalker, and arrival callbacks set the state again. The Damage overloads only lower health or
 * pop healthButtons and set Dead; the next Update does the cleanup.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;
using Pathfinding;

public class Friendly_Arrow : Friendly {

    /// <summary>
    /// Counts down only while the unit stands still in range; it starts at 0.5–2 s, and each attack
    /// resets it to 0.5–0.9 s.
    /// </summary>
    float attackTimer;
    float stunnedTimer;
    /// <summary>
    /// Seconds spent backing away from a target that is too close. Reaching 3 ends the retreat; it
    /// is reset to 0 only when LookingForTarget hands over a target.
    /// </summary>
    float runawayTimer;

    ITargetable target;
    State state;
    /// <summary>
    /// Update reads the state every frame. Setting Dead from a damage call defers destruction to
    /// the next Update.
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

        // health is lowered by the object and unit Damage overloads, while healthButtons is a
        // separate list consumed by gamepad Damage, so two matching Y presses kill the unit.
        health = 2;
        healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.Y, Player.GamepadButton.Y, };
        attackTimer = Random.Range(0.5f, 2f);
        stunnedTimer = 0f;
        state = State.Chasing;

        // Both child objects must exist, because Find returns null for a missing child and the
        // .gameObject access would then throw.
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);

        // Gives the animation component a back reference to this unit.
        transform.GetComponent<UnitAnimation_FArrow>().friendly = this;

        SetBaseSpeed(30f);
    }

    /// <summary>
    /// For "RelocateAroundHere", the unit keeps choosing new spots until TryStopMoving succeeds.
    /// Any unlisted string leaves the state at ForcedMovement.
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
    /// The ForcedMovement state makes Update only play the walk animation until
    /// ArrivedAtForceMoveTo changes the state.
    /// </summary>
    public override void ForceMoveTo(Vector3 pos, string str) {
        base.ForceMoveTo(pos, str);
        state = State.ForcedMovement;
    }

    /// <summary>
    /// Swaps generic animation types for the arrow-specific ones, and passes any other type through
    /// unchanged.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            default: return unitAnimType;
            case UnitAnimType.Idle: return UnitAnimType.Arrow_Idle;
            case UnitAnimType.Walk: return UnitAnimType.Arrow_Walk;
            case UnitAnimType.Victory: return UnitAnimType.Arrow_Victory;
        }
    }

    public override void Wait(float waitTime) {
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

    protected override void Update() {
        base.Update();
        switch (state) {
            // Unknown states fall into Wait, which faces down, idles and then resumes searching
            // once waitTimer runs out.
            default:
            case State.Wait:
            unitAnimation.MovementDir(new Vector3(0, -1), GetUnitAnimType(UnitAnimType.Idle));
            waitTimer -= Time.deltaTime;
            if (waitTimer <= 0f) {
                state = State.LookingForTarget;
            }
            break;
            case State.ForcedMovement:
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
            break;

            case State.LookingForTarget:
            // An existing target is kept, for example one that RelocateAroundTarget picked as a
            // replacement.
            if (target == null) {
                target = FindTarget();
            }
            if (target == null) {
                UpdateBehaviourType();
            } else {
                runawayTimer = 0f;
                state = State.Chasing;
            }
            if(tester){ Debug.Log(friendlyList.IndexOf(this)); }
            break;

            case State.Chasing:
            if (IsTargetDead(target)) {
                target = null;
                state = State.LookingForTarget;
                break;
            }

            // The target may be replaced by reference here, so the direction is computed only
            // afterwards.
            TryGetBetterTargetTimer(ref target);
            Vector3 dir = target.GetPosition() - transform.position;
            Vector3 dirNormalized = dir.normalized;
            bool isStopped = false;
            // Distance bands relative to target size: with size 10, beyond 160 the unit walks
            // straight at the target, and at 160 or closer it checks line of sight first.
            if (dir.magnitude > target.GetSize() + 150f) {
                visualUnit_Stopped.SetActive(false);

                unitWalker.MoveTo(target.GetPosition());
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
            } else {
                RaycastHit2D raycastHit = Physics2D.Raycast(GetPosition(), dirNormalized, dir.magnitude);
                // The sight line is clear when the ray hits nothing or hits the target itself.
                if (raycastHit.collider == null || raycastHit.collider.transform == target.GetTransform()) {
                    // When the target is closer than size+40, the unit walks to a point 55 units
                    // from the target on its own side, for at most 3 s of runawayTimer.
                    if (runawayTimer < 3f && dir.magnitude < target.GetSize() + 40f) {
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveTo(target.GetPosition() + (-dirNormalized * 55f));
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);

                        runawayTimer += Time.deltaTime;
                        // Within size+20 the retreat is given up at once, so from the next frame
                        // the unit stops and stands instead of backing away.
                        if (dir.magnitude < target.GetSize() + 20f) {
                            runawayTimer = 3f;
                        }
                    } else {
                        // If the unit cannot stop where it is, it relocates, and the break skips
                        // the attack countdown for this frame.
                        if (IsStopped()) {
                            unitAnimation.MovementDir(dirNormalized, UnitAnimType.Arrow_Idle);
                            isStopped = true;
                        } else if (TryStopMoving()) {
                            unitAnimation.MovementDir(dirNormalized, UnitAnimType.Arrow_Idle);
                            isStopped = true;
                        } else {
                            RelocateAroundTarget();
                            break;
                        }
                    }
                } else {
                    visualUnit_Stopped.SetActive(false);
                    unitWalker.MoveTo(target.GetPosition());
                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
                }
            }

            // isStopped is set only in the stand-and-shoot branch, so attacks never start while
            // the unit is walking.
            if (isStopped && dir.magnitude < target.GetSize() + 160f) {
                attackTimer -= Time.deltaTime;
                if (attackTimer <= 0f) {
                    if (IsStopped()) {
                        Attack();
                        unitAnimation.MovementDir(dirNormalized, UnitAnimType.Arrow_Attack);
                    } else if (TryStopMoving()) {
                        Attack();
                        unitAnimation.MovementDir(dirNormalized, UnitAnimType.Arrow_Attack);
                    } else {
                        RelocateAroundTarget();
                        break;
                    }
                }
            }
            break;

            // MoveToImmediate's callback switches the state back to Chasing when the unit arrives.
            case State.RelocatingAroundTarget:
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
            break;

            case State.Attacking:
            if (IsTargetDead(target)) {
                CancelAttack();
                target = null;
                state = State.LookingForTarget;
                break;
            }

            // The cancel distance of size+180 is wider than the 150 approach band, so small drift
            // does not break an attack in progress.
            if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 180f) {
                CancelAttack();
            } else {
                RaycastHit2D raycastHit = Physics2D.Raycast(GetPosition(), target.GetPosition() - GetPosition(), Vector3.Distance(target.GetPosition(), GetPosition()));
                if (raycastHit.collider == null || raycastHit.collider.transform == target.GetTransform()) {
                    dir = target.GetPosition() - transform.position;
                    dirNormalized = dir.normalized;
                    unitAnimation.UpdateAnimDir(dirNormalized, UnitAnimType.Arrow_Attack);
                } else {
                    CancelAttack();
                }
            }
            break;

            case State.Stunned:
            stunnedTimer -= Time.deltaTime;
            if (stunnedTimer <= 0f) {
                StunOver();
            }
            break;

            // Releases this unit's attacker slot on the target, removes the unit and leaves a body
            // mesh at its position.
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
    /// The search radius is at least 100. For example, at distance 70 the radii tried are 100, 84
    /// and 68, at angle offsets of ±10, ±20 and ±30.
    /// </summary>
    void RelocateAroundTarget() {
        float maxDist = Mathf.Max(Vector3.Distance(GetPosition(), target.GetPosition()), 100f);
        Vector3 newPos;
        if (TryRelocateAroundTarget(target, new float[] { maxDist, maxDist - 16f, maxDist - 32f }, new int[] { 10, 20, 30, -10, -20, -30 }, out newPos)) {
            unitWalker.MoveToImmediate(newPos, () => {
                state = State.Chasing;
            });
            state = State.RelocatingAroundTarget;
        } else {
            // If no free spot is found, the attacker slot is released and FindTarget is asked for
            // a replacement, with the old target passed in.
            target.RemAttacker();
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }

    public void FireArrow() {
        // The target may have died since the attack began, so it is checked again before an arrow
        // is spawned.
        if (IsTargetDead(target)) {
            CancelAttack();
            target = null;
            state = State.LookingForTarget;
            return;
        }

        Sound_Manager.PlaySound(Sound.Arrow_Fire, GetPosition());
        Object_Arrow.Spawn(this, target, true);
    }

    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Arrow_Attack: {
                // The Dead state is never overwritten, so a death set during the animation is
                // still processed.
                if (state != State.Dead) state = State.Chasing;
                break;
            }
        }
    }

    /// <summary>
    /// Stops movement and freezes the unit for 4 s, which Update counts down in the Stunned state.
    /// </summary>
    void StunStart() {
        unitWalker.StopMoving();
        state = State.Stunned;
        stunnedTimer = 4f;
        transform.Find("Stunned").gameObject.SetActive(true);
        unitAnimation.PlayAnim(UnitAnimType.Arrow_Idle);
    }

    /// <summary>
    /// Chasing keeps the current target, and Chasing itself handles a dead one.
    /// </summary>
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
        // Pushes the unit 20 units directly away from the player before the stun.
        transform.position += -dirToPlayer.normalized * 20f;
        StunStart();
    }

    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        // Object hits subtract damageInfo.arrow; with health 2 and a value of 1, two hits kill the
        // unit. Unlike the unit overload, this one broadcasts no death events.
        health -= damageInfo.arrow;

        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());

        if (health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
        } else {
            BodyFlashRed();
        }
    }

    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        health -= damageInfo.arrow;

        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());

        if (health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
            // The hero-specific event is sent before the general death event.
            if (attacker is Hero) {
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, this, attacker);
            }
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, this, attacker);
        } else {
            BodyFlashRed();
        }
    }

    /// <summary>
    /// Any press cancels an attack in progress. Only the button at the front of the list counts,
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
        attackTimer = Random.Range(0.5f, 0.9f);
        state = State.Attacking;
    }

}
