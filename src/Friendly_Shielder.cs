/*
 * A friendly melee unit whose behaviour is a per-frame state machine in Update. It walks to a
 * target, attacks on a random timer once close, and deflects nearby opposing projectiles until it
 * has deflected three in total. It can be stunned or countered, and it dies from damage or from a
 * gamepad button sequence. Attack only switches to Attacking. Damage is dealt later in Attack_Hit,
 * and OnAnimComplete returns the unit to Chasing, so both must be called from outside Update for
 * an attack to land and end. Damage and button input only set State.Dead; the next Update does the
 * cleanup.
 */
using System.Collections.Generic;
using myNameSpace;
using UnityEngine;

public class Friendly_Shielder : Friendly {

	private enum State {
		Wait,
		ForcedMovement,
		LookingForTarget,
		Chasing,
		RelocatingAroundTarget,
		Attacking,
		Stunned,
		Dead,
	}
	
	
	/// <summary>
	/// Counts down only while the target is inside attack range during Chasing, and Attack re-rolls
	/// it to 0.5–2 s.
	/// </summary>
	private float attackTimer;
	private float stunnedTimer;
	private int shieldHealth;
	private Sprite_Tiles spriteTiles;
	/// <summary>
	/// One budget shared by arrows, turret shots and mini turret shots; it is private and never
	/// reset here, so after three deflections TryDeflectArrows does nothing.
	/// </summary>
	private int arrowsDeflected;
	private int arrowsDeflectedMax = 3;
	private ITargetable target;
	private State state;
	
	protected override void Awake() {
		base.Awake();
		shieldHealth = 1;
		// Damage(GamepadButton) consumes this list from the front, so the player must press Y, X,
		// X in that order to kill the unit.
		healthButtons = new List<Player.GamepadButton>() {
			Player.GamepadButton.Y,
			Player.GamepadButton.X,
			Player.GamepadButton.X,
		};
		// Read by both Damage overloads; reaching 0 or below switches to State.Dead.
		health = 4;
		attackTimer = Random.Range(.5f, 2f);
		stunnedTimer = 0f;
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_FShielder>().friendly = this;
		// Combined with the 35 used by Friendly_Trapper, this shielder is the slower walker of the
		// two.
		SetBaseSpeed(28f);
	}

	protected override void Start() {
		this.spriteTiles = new Sprite_Tiles(0, 0, 0, 0);
		this.unitSkeleton.Init(this.spriteTiles);
	}

	/// <summary>
	/// Any other arrival string leaves the state at ForcedMovement. For "RelocateAroundHere", the
	/// unit keeps relocating until TryStopMoving succeeds.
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
	public override void ForceMoveTo(Vector3 pos, string str) {
		// The base call runs first, so the ForcedMovement set next is the state that holds.
		base.ForceMoveTo(pos, str);
		state = State.ForcedMovement;
	}	
	
	protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
		switch (unitAnimType) {
			case UnitAnimType.Idle:		return UnitAnimType.Shielder_Idle;
			case UnitAnimType.Walk:		return UnitAnimType.Shielder_Walk;
			case UnitAnimType.Victory:		return UnitAnimType.Shielder_Victory;
		}
		// Types without a shielder variant pass through unchanged.
		return unitAnimType;
	}

	public override void Wait(float waitTime) {
	    waitTimer = waitTime;
	    state = State.Wait;
	    StopMoving();
	}
	
	protected override void Update() {
		base.Update();
		switch (state) {
		case State.Wait:
			// Faces down while idling until waitTimer runs out.
			unitAnimation.MovementDir(new Vector3(0, -1), GetUnitAnimType(UnitAnimType.Idle));
			waitTimer -= Time.deltaTime;
			if (waitTimer <= 0f) {
			    state = State.LookingForTarget;
			}
		    break;
		case State.ForcedMovement:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
			break;
		case State.LookingForTarget:
			// A target chosen earlier by RelocateAroundTarget's FindTarget(target) is kept rather
			// than searched again.
			if (target == null) {
				target = FindTarget();
			}
			if (target == null) {
				// With no target, the unit still deflects projectiles each frame.
				UpdateBehaviourType();
				TryDeflectArrows();
			} else {
				state = State.Chasing;
			}
			break;
		    case State.Chasing:
                if (IsTargetDead(target)) {
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    TryGetBetterTargetTimer(ref target);
                    Vector3 diff1 = target.GetPosition() - transform.position;
                    Vector3 moveDir = diff1.normalized;
                    // Walk range and attack range overlap. With target size 5, the unit walks
                    // while farther than 20, but the attack timer already counts below 35. So
                    // between 20 and 35 it walks while the timer runs, and when the timer fires it
                    // tries to stop and attack.
                    if (diff1.magnitude > target.GetSize() + 15f) {
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveTo(target.GetPosition());
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
                    } else {
                        if (IsStopped()) {
                            unitAnimation.MovementDir(moveDir, UnitAnimType.Shielder_Idle);
                        } else {
                            if (TryStopMoving()) {
                                unitAnimation.MovementDir(moveDir, UnitAnimType.Shielder_Idle);
                            } else {
                                RelocateAroundTarget();
                                // Leaving the switch here skips the attack check and deflection
                                // for this frame.
                                break;
                            }
                        }
                    }
                    if (diff1.magnitude < target.GetSize() + 30f) {
                        attackTimer -= Time.deltaTime;
                        if (attackTimer <= 0f) {
                            // Try Attack
                            if (IsStopped()) {
                                // Attack only changes state. The hit itself comes later through
                                // Attack_Hit.
                                Attack();
                                unitAnimation.MovementDir(moveDir, UnitAnimType.Shielder_Attack);
                            } else {
                                if (TryStopMoving()) {
                                    Attack();
                                    unitAnimation.MovementDir(moveDir, UnitAnimType.Shielder_Attack);
                                } else {
                                    RelocateAroundTarget();
                                    break;
                                }
                            }
                        }
                    }
                    TryDeflectArrows();
                }
                break;
            case State.RelocatingAroundTarget:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
                TryDeflectArrows();
                break;
		    case State.Attacking:
                if (IsTargetDead(target)) {
                    CancelAttack();
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    // Animation
                    if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f) {
                        CancelAttack();
                    } else {
                        Vector3 diff = target.GetPosition() - transform.position;
                        Vector3 moveDir = diff.normalized;
                        unitAnimation.UpdateAnimDir(moveDir, UnitAnimType.Shielder_Attack);
                    }
                    TryDeflectArrows();
                }
                break;
		    case State.Stunned:
			    stunnedTimer -= Time.deltaTime;
			    if (stunnedTimer <= 0f) {
				    StunOver();
			    }
			    break;
		    case State.Dead:
		        if (target != null) {
		            // Releases this unit's claim on the target before removal; the body mesh is
		            // spawned at the last position.
		            target.RemAttacker();
		        }
		        DestroySelf();
		        Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 3, 0f, new Vector3(6, 6, 0), false);
		        break;
		}
	}

	/// <summary>
	/// Deflects all arrows near him, up to a max
	/// </summary>
	private void TryDeflectArrows() {
	    // The same check runs over three projectile lists in turn. A projectile is skipped if it
	    // is on this unit's side or cannot be countered. Otherwise it is countered when closer
	    // than 20 units. Every counter uses the shared budget, and reaching the cap ends the
	    // method, by return in the first two loops and by break in the last.
	    if (arrowsDeflected < arrowsDeflectedMax) {
	        foreach (Object_Arrow arrow in Object_Arrow.instanceList) {
	            if (IsEnemy() == arrow.IsFromEnemy()) {
	                // Is from me - don't deflect
	            } else if (!arrow.CanBeCountered()) {
	                // Can't be countered
	                continue;
	            } else {
	                if (Vector3.Distance(arrow.GetPosition(), GetPosition()) < 20f) {
	                    arrow.GetCountered();
	                    arrowsDeflected++;
	                    if (arrowsDeflected >= arrowsDeflectedMax) { return; }
	                }
	            }
	        }
	        // Deflect Turrets
	        foreach (Object_TurretProjectile item in Object_TurretProjectile.instanceList) {
	            if (IsEnemy() == item.IsFromEnemy()) {
	                // Is from me - don't deflect
	            } else if (!item.CanBeCountered()) {
	                // Can't be countered
	                continue;
	            } else {
	                if (Vector3.Distance(item.GetPosition(), GetPosition()) < 20f) {
	                    item.GetCountered();
	                    arrowsDeflected++;
	                    if (arrowsDeflected >= arrowsDeflectedMax) { return; }
	                }
	            }
	        }
	        // Deflect Mini Turrets
	        foreach (Object_MiniTurretProjectile item in Object_MiniTurretProjectile.instanceList) {
	            if (IsEnemy() == item.IsFromEnemy()) {
	                // Is from me - don't deflect
	            } else if (!item.CanBeCountered()) {
	                // Can't be countered
	                continue;
	            } else {
	                if (Vector3.Distance(item.GetPosition(), GetPosition()) < 20f) {
	                    item.GetCountered();
	                    arrowsDeflected++;
	                    if (arrowsDeflected >= arrowsDeflectedMax) { break; }
	                }
	            }
	        }
	    }
	}

	private void RelocateAroundTarget() {
		Vector3 moveToPos;
		// Tries radii 10, 14 and 18 at the listed angle offsets around the target. On success the
		// unit walks there immediately, and the arrival callback puts it back to Chasing.
		if (TryRelocateAroundTarget(target, new float[] { 10f, 14f, 18f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out moveToPos)) {
			unitWalker.MoveToImmediate(moveToPos, delegate {
				state = State.Chasing;
			});
			state = State.RelocatingAroundTarget;
		} else {
			// Try new target
			target.RemAttacker();
			target = FindTarget(target);
		    state = State.LookingForTarget;
		}
	}

	public void OnAnimComplete(UnitAnimType unitAnimtype) {
		switch (unitAnimtype) {
		case UnitAnimType.Shielder_Attack:
			// Checks for Dead so a death that happens mid-swing is not overwritten by Chasing.
			if (state != State.Dead) this.state = State.Chasing;
			break;
		}
	}
	public void Attack_Hit() {
		if (target != null) {
			// Damage is applied only when the hit callback runs; the sound plays even if the
			// target was cleared.
			target.Damage(this, damageInfo);
		}
		Sound_Manager.PlaySound(Sound.Minion_Sword, GetPosition());
	}
	
	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		// The stun lasts 4 s and is counted down by the Stunned case; StopMoving runs first so the
		// unit does not drift.
		stunnedTimer = 4f;
		transform.Find("Stunned").gameObject.SetActive(true);
		unitAnimation.PlayAnim(UnitAnimType.Shielder_Idle);	
	}
	private void StunOver() {
		// Resumes Chasing with whatever target is still stored.
		state = State.Chasing;
		transform.Find("Stunned").gameObject.SetActive(false);
	}
	public override void GetStunned() {
		StunStart();
	}
	public override void GetCountered() {
	    if (state == State.Attacking) CancelAttack();
		Sound_Manager.PlaySound(Sound.Countered, GetPosition());
        Vector3 dirToPlayer = Player.instance.transform.position - transform.position;
	    // Pushes the unit 20 units directly away from the player, then stuns it. For example, with
	    // the player 50 units to the right, the unit moves 20 units left.
	    transform.position += -dirToPlayer.normalized * 20f;
        StunStart();
	}

	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
	    // Uses the shielder damage field. Unlike the ITargetable overload, this path adds no
	    // minion bonus and broadcasts no death events.
	    int damage = damageInfo.shielder;
	    health -= damage;
	    Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
		if (health <= 0) {
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
			state = State.Dead;
			
		} else {
			BodyFlashRed();
		}
	}
	public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
	    int damage = damageInfo.shielder;
	    if (attacker is Enemy_Minion) {
	        // An Enemy_Minion deals one extra point. With a shielder value of 1, each minion hit
	        // removes 2, so 4 health lasts two hits.
	        damage++;
        }
	    health -= damage;
	    Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
		if (health <= 0) {
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
			state = State.Dead;
		    if (attacker is Hero) {
		        // A hero kill broadcasts UnitDied_ByHero first, then every kill broadcasts
		        // UnitDied_By.
		        Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, this, attacker);
		    }
		    Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, this, attacker);
		} else {
			BodyFlashRed();
		}
	}
	public override bool Damage(Player.GamepadButton gamepadButton) {
		// Player attacker
		if (state == State.Attacking) CancelAttack();
		if (healthButtons[0] == gamepadButton) {
			healthButtons.RemoveAt(0);
			if (healthButtons.Count <= 0) {
				state = State.Dead;
			}
			return true;
		} else {
			// A wrong button leaves the sequence untouched, and false reports the miss.
			return false;
		}
	}	
	private void BreakShield() {
	}

	private void CancelAttack() {
		state = State.Chasing;
	}
	private void Attack() {
		// The timer is re-rolled here, so the next attack waits 0.5–2 s of in-range time after
		// this one.
		attackTimer = Random.Range(.5f, 2f);
		state = State.Attacking;
	}

}
