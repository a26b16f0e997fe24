/*
 * Runs one ranged enemy as a per-frame state machine. Awake sets its health, a button sequence for
 * the player to press, and a random delay before the first shot. While chasing, Update walks
 * toward the target, backs off when too close, and stops to attack once it has a clear line of
 * sight. Attack switches to Attacking, shows the indicator and joins GameHandler.counterList.
 * FireArrow spawns the projectile and leaves that list, and OnAnimComplete returns the unit to
 * Chasing. Damage arrives through three overloads: two reduce health by the arrow value, and one
 * removes buttons from the sequence.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

public class Enemy_Arrow : Enemy {

    private float attackTimer;
    private float stunnedTimer;
    private float runawayTimer;
    private ITargetable target;
    private State state;

    private enum State {
        Wait,
        DoNothing,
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
        damageInfo = new Damage_Info(15);
        // Health is reduced by damageInfo.arrow in both object-based Damage overloads.
        health = 2;
        // The player must press Y three times. Each correct press removes the front entry, and an
        // empty list means death.
        healthButtons = new List<Player.GamepadButton>() {
            Player.GamepadButton.Y,
            Player.GamepadButton.Y,
            Player.GamepadButton.Y,
        };

        // The first shot is delayed by a random 0.5 to 2 seconds. Later shots use the shorter
        // delay set in Attack.
        attackTimer = UnityEngine.Random.Range(.5f, 2f);
        stunnedTimer = 0f;
        state = State.Chasing;

        // These child indicators are shown and hidden by Attack, CancelAttack, FireArrow,
        // StunStart and StunOver.
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        // Gives the animation component a back reference to this enemy.
        transform.GetComponent<UnitAnimation_Arrow>().enemy = this;

        SetupVisualHealthButtons();

        SetBaseSpeed(30f);
    }

    protected override void Start() {
        unitSkeleton.Init(new Sprite_Tiles(0, 0, 0, 0), 1f);
    }

    protected override void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            case "MovingAwayFromBuilding":
                state = State.LookingForTarget;
                break;
            case "RelocateAroundHere":
                // If the unit cannot stop at the arrival spot, it asks to relocate again. This
                // repeats until a stopping place is found.
                if (TryStopMoving()) {
                    state = State.LookingForTarget;
                } else {
                    RelocateAroundHere();
                }
                break;
        }
    }

    public override void ForceMoveTo(Vector3 pos, string str) {
        // Update only plays the walk animation in ForcedMovement. The state ends only when
        // ArrivedAtForceMoveTo receives a key it handles; any other key leaves the unit in
        // ForcedMovement.
        base.ForceMoveTo(pos, str);
        state = State.ForcedMovement;
    }

    public override void Wait(float waitTime) {
        // waitTimer counts down in Update's Wait case, which then switches to LookingForTarget.
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

    /// <summary>
    /// Maps the generic Idle and Walk animations to their arrow versions. Any other type is
    /// returned unchanged.
    /// </summary>
    protected override myNameSpace.UnitAnimType GetUnitAnimType(myNameSpace.UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            case myNameSpace.UnitAnimType.Idle: return myNameSpace.UnitAnimType.Arrow_Idle;
            case myNameSpace.UnitAnimType.Walk: return myNameSpace.UnitAnimType.Arrow_Walk;
        }
        return unitAnimType;
    }

    public override void PrepareToDieFromCombo() {
        base.PrepareToDieFromCombo();
        // DoNothing makes Update skip all behaviour while the combo death plays out.
        state = State.DoNothing;
    }

    protected override void Update() {
        base.Update();

        switch (state) {
            case State.DoNothing:
                break;

            case State.Wait:
                waitTimer -= Time.deltaTime;
                if (waitTimer <= 0f) {
                    state = State.LookingForTarget;
                }
                break;

            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Arrow_Walk);
                break;

            case State.LookingForTarget:
                //Find target

                if (target == null) {
                    // An existing target is kept, for example the one RelocateAroundTarget picks
                    // as a fallback.
                    target = FindTarget();
                }

                if (target == null) {
                    //No target found
                    UpdateBehaviourType();
                } else {
                    //Target found
                    runawayTimer = 0f;
                    state = State.Chasing;
                }
                break;

            case State.Chasing:
                //Move towards target
                if (IsTargetDeadOrTooFar(target)) {
                    //Target out of range
                    if (!IsTargetDead(target)) target.RemAttacker();
                    target = null;
                    state = State.LookingForTarget;
                    break;
                }

                // May swap in a different target through ref, so the vectors below are computed
                // from the current one.
                TryGetBetterTargetTimer(ref target);

                Vector3 vectorToTarget = target.GetPosition() - transform.position;
                Vector3 dirToTarget = vectorToTarget.normalized;

                bool standingStill = false;
                // Example: with a target size of 20, any distance beyond 170 just walks toward the
                // target with no line-of-sight check.
                if (vectorToTarget.magnitude > target.GetSize() + 150f) {
                    //Far away - dont raycast
                    visualUnit_Stopped.SetActive(false);
                    unitWalker.MoveTo(target.GetPosition());
                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Arrow_Walk);
                } else {
                    //Close enough - raycast
                    RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition(), dirToTarget, vectorToTarget.magnitude, GameHandler.layerMaskObstacles);
                    // Only obstacle layers are tested. The line of sight counts as clear if
                    // nothing was hit or the hit is the target itself.
                    if (raycastHit2D.collider == null || raycastHit2D.transform == target.GetTransform()) {
                        //Target is close without obstructions

                        if (runawayTimer < 3f && vectorToTarget.magnitude < target.GetSize() + 40f) {
                            //Too close! run away
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveTo(target.GetPosition() + -dirToTarget * 55f);
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Arrow_Walk);
                            runawayTimer += Time.deltaTime;

                            // Example: with size 20, a distance under 40 maxes out the timer. From
                            // the next frame on, the archer stops and shoots instead of backing
                            // off.
                            if (vectorToTarget.magnitude < target.GetSize() + 20f) {
                                //to prevent shenanigans with other stuff, instantly ends the runaway
                                runawayTimer = 3f;
                            }
                        } else if (IsStopped()) {
                            //We are close enough to attack!
                            unitAnimation.MovementDir(dirToTarget, myNameSpace.UnitAnimType.Arrow_Idle);
                            standingStill = true;
                        } else if (TryStopMoving()) {
                            //We are close enough to attack!
                            unitAnimation.MovementDir(dirToTarget, myNameSpace.UnitAnimType.Arrow_Idle);
                            standingStill = true;
                        } else {
                            //If we cant stop, relocate around target
                            RelocateAroundTarget();
                            break;
                        }

                    } else {
                        //Target is behind an obstruction
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveTo(target.GetPosition());
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Arrow_Walk);
                    }

                }


                //Within attack range, attack                
                attackTimer -= Time.deltaTime;
                if (standingStill
                    && vectorToTarget.magnitude < target.GetSize() + 160f
                    && attackTimer <= 0f) {
                    //Attack
                    if (IsStopped()) {
                        // Attack resets attackTimer to 0.5 to 0.9 seconds and switches to
                        // Attacking.
                        Attack();
                        unitAnimation.MovementDir(dirToTarget, myNameSpace.UnitAnimType.Arrow_Attack);
                    } else {
                        if (!TryStopMoving()) {
                            //If we cant stop, relocate around target
                            RelocateAroundTarget();
                            break;
                        }
                        Attack();
                        unitAnimation.MovementDir(dirToTarget, myNameSpace.UnitAnimType.Arrow_Attack);
                    }
                }
                break;

            case State.RelocatingAroundTarget:
                // Only animates here. The callback given to MoveToImmediate switches back to
                // Chasing on arrival.
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Arrow_Walk);
                break;

            case State.Attacking:
                // Attacking lasts until FireArrow, OnAnimComplete, a cancel or a stun changes the
                // state.
                if (IsTargetDead(target)) {
                    //Target has died
                    CancelAttack();
                    target = null;
                    state = State.LookingForTarget;
                    break;
                }

                // The leash is size plus 180, which is 20 wider than the size-plus-160 range
                // needed to start. A target stepping just past the start range therefore keeps the
                // attack going.
                if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 180f) {
                    //Target has gotten away
                    CancelAttack();
                } else {
                    RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition(), target.GetPosition() - GetPosition(), Vector3.Distance(target.GetPosition(), GetPosition()), GameHandler.layerMaskObstacles);
                    if (raycastHit2D.collider == null || raycastHit2D.transform == target.GetTransform()) {
                        //Keep attacking target
                        Vector3 attackVectorToTarget = target.GetPosition() - transform.position;
                        Vector3 attackDirToTarget = attackVectorToTarget.normalized;
                        // Keeps the attack animation facing the target as it moves.
                        unitAnimation.UpdateAnimDir(attackDirToTarget, myNameSpace.UnitAnimType.Arrow_Attack);
                    } else {
                        //Target is behind an obstruction
                        CancelAttack();
                    }
                }
                break;

            case State.Stunned:
                // Is Stunned
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) {
                    StunOver();
                }
                break;

            case State.Dead:
                // Releases its hold on the target first, then removes itself and leaves a body
                // mesh 6 by 6 in size at its position.
                if (target != null) {
                    target.RemAttacker();
                }
                DestroySelf();
                Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 1, 0f, new Vector3(6, 6));
                break;
        }
    }

    private void RelocateAroundTarget() {
        // The radius is never below 100. Example: at distance 60 the candidate radii are 100, 84
        // and 68. Each is tried with the six offsets 10, 20, 30, -10, -20 and -30.
        float relocateDistance = Mathf.Max(Vector3.Distance(GetPosition(), target.GetPosition()), 100f);
        if (TryRelocateAroundTarget(target, new float[] { 
            relocateDistance, 
            relocateDistance - 16f,
            relocateDistance - 32f, 
        }, new int[] { 10, 20, 30, -10, -20, -30, }, out Vector3 relocatePosition)) { 
            unitWalker.MoveToImmediate(relocatePosition, () => {
                state = State.Chasing;
            });
            state = State.RelocatingAroundTarget;

        } else {
            //Nowhere to go, fallback to a new target
            target.RemAttacker();
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }

    /// <summary>
    /// Checks the target first, so a target that died during the wind-up cancels the shot instead
    /// of spawning an arrow. The state stays Attacking until OnAnimComplete sets Chasing.
    /// </summary>
    public void FireArrow() {
        if (IsTargetDead(target)) {
            //Target has died
            CancelAttack();
            target = null;
            state = State.LookingForTarget;
            return;
        }
        Sound_Manager.PlaySound(myNameSpace.Sound.Arrow_Fire, GetPosition());
        Object_Arrow.Spawn(this, target);
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    public void OnAnimComplete(myNameSpace.UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case myNameSpace.UnitAnimType.Arrow_Attack:
                //Attack animation completed
                if (state != State.Dead) state = State.Chasing;
                break;
        }
    }

    private void StunStart() {
        unitWalker.StopMoving();
        state = State.Stunned;
        // After 6 seconds StunOver returns to Chasing with the same target.
        stunnedTimer = 6f;
        transform.Find("Stunned").gameObject.SetActive(true);
        unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Arrow_Idle);
    }

    private void StunOver() {
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned() {
        CancelAttackIfAttacking();
        StunStart();
    }

    public override void GetCountered() {
        // Pushes the unit 10 units back from the player's position, then stuns it for 6 seconds.
        if (state == State.Attacking) {
            CancelAttack();
        }
        Sound_Manager.PlaySound(myNameSpace.Sound.Countered, GetPosition()); 
        Knockback(Player.instance.GetPosition(), 10f);
        StunStart();
    }

    /// <summary>
    /// Blood sprays along the line from the attacker to this unit. This overload broadcasts no
    /// death events.
    /// </summary>
    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        health -= damageInfo.arrow;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        if (health <= 0) {
            //Die
            Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Dead, GetPosition());
            state = State.Dead;
        } else {
            //Flash red
            BodyFlashRed();
        }
    }

    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        health -= damageInfo.arrow;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
        if (health <= 0) {
            //Die
            Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Dead, GetPosition());
            state = State.Dead;
            // A Hero kill broadcasts UnitDied_ByHero first. UnitDied_By is broadcast for every
            // kill through this overload, with this unit and the attacker as an object array.
            if (attacker is Hero) {
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.UnitDied_ByHero, new object[] { this, attacker });
            }
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.UnitDied_By, new object[] { this, attacker });
        } else {
            //Flash red
            BodyFlashRed();
        }
    }

    public override bool Damage(Player.GamepadButton gamepadButton) {
        // The Dead check comes first, which also keeps healthButtons[0] from being read after the
        // list has emptied.
        if (state == State.Dead) {
            return false;
        }
        // Example: with Y, Y, Y remaining, a Y press or All leaves Y, Y. The third correct press
        // empties the list and kills the unit. A wrong button returns false and changes nothing.
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            //Damage
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                //Enemy Dead
                Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Kill, GetPosition());
                state = State.Dead;
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.UnitDied_ByPlayer, this);
            } else {
                Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Hit, GetPosition());
            }
            UpdateVisualHealthButtons();
            BodyFlashRed();
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
            return true;
        } else {
            //Wrong button
            FlashWrongHealthButton();
            Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Wrong, GetPosition());
            return false;
        }
    }

    private void CancelAttack() {
        // Always returns to Chasing, whatever state it is called from. It also removes the unit
        // from counterList.
        state = State.Chasing;
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void CancelAttackIfAttacking() {
        if (state == State.Attacking) {
            CancelAttack();
        }
    }

    private void Attack() {
        attackTimer = UnityEngine.Random.Range(.5f, .9f);
        state = State.Attacking;
        transform.Find("Attacking").gameObject.SetActive(true);
        GameHandler.counterList.Add(this);
    }
}
