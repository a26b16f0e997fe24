/*
 * A friendly unit that keeps its distance from a target and lays traps around it on a 5 s
 * cooldown. PlaceTrapStart only starts the trap animation. TrapPlaced spawns the trap, and
 * OnAnimComplete then walks the unit to a random point near the target in MovingToNextTrap, where
 * it places the next trap once the cooldown expires. The cooldown drops every frame in every
 * state, so time spent stunned or walking still counts toward it.
 */
using System.Collections.Generic;
using myNameSpace;
using UnityEngine;

public class Friendly_Trapper : Friendly {

	private enum State {
		ForcedMovement,
		LookingForTarget,
		Chasing,
		RelocatingAroundTarget,
		Stunned,
		MovingToNextTrap,
		PlacingTrap,
		Dead,
	}
	
	
	private float attackTimer;
	private float stunnedTimer;
	private float trapPlaceTimer;
	private Sprite_Tiles spriteTiles;
	private ITargetable target;
	private State state;
	
	protected override void Awake() {
		base.Awake();
		// Two X presses through Damage(GamepadButton) kill this unit.
		healthButtons = new List<Player.GamepadButton>() {
			Player.GamepadButton.X,
			Player.GamepadButton.X,
		};
		health = 3;
		attackTimer = Random.Range(.5f, 2f);
		stunnedTimer = 0f;
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_FTrapper>().friendly = this;
		// Speed is set on the walker directly.
		unitWalker.SetSpeed(35f);
	}

	protected override void Start() {
		this.spriteTiles = new Sprite_Tiles(0, 0, 0, 0);
		this.unitSkeleton.Init(this.spriteTiles);
	}
	
	protected override void ArrivedAtForceMoveTo(string str) {
		switch (str) {
			case "MovingAwayFromBuilding":
				state = State.LookingForTarget;
				break;
		}
	}
	public override void ForceMoveTo(Vector3 pos, string str) {
		base.ForceMoveTo(pos, str);
		state = State.ForcedMovement;
	}	
	
	private void Update() {
	    // The timer starts at 0, so the first trap is placed as soon as the unit is stopped in
	    // range.
	    trapPlaceTimer -= Time.deltaTime;
		switch (state) {
		case State.ForcedMovement:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
			break;
		case State.LookingForTarget:
			if (target == null) {
				target = FindTarget();
			}
			if (target != null) {
				state = State.Chasing;
			}
			break;
		    case State.Chasing:
                if (IsTargetDead(target)) {
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    Vector3 diff = target.GetPosition() - transform.position;
                    Vector3 moveDir = diff.normalized;
                    // The standoff range is wide. With target size 5, the unit walks only while
                    // farther than 65 and otherwise holds position to trap.
                    if (diff.magnitude > target.GetSize() + 60f) {
                        visualUnit_Stopped.SetActive(false);
                        // Uses the delayed move variant when closing in.
                        unitWalker.MoveToDelay1s(target.GetPosition());
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Trapper_Walk);
                    } else {
                        if (IsStopped()) {
                            unitAnimation.MovementDir(moveDir, UnitAnimType.Trapper_Idle);
                            if (trapPlaceTimer <= 0f) {
                                // Try Attack
                                PlaceTrapStart();
                                // The 5 s cooldown is set when the trap animation starts, not when
                                // the trap appears.
                                trapPlaceTimer = 5f;
                            }
                        } else {
                            if (TryStopMoving()) {
                                unitAnimation.MovementDir(moveDir, UnitAnimType.Trapper_Idle);
                            } else {
                                RelocateAroundTarget();
                                break;
                            }
                        }
                    }
                }
                break;
            case State.RelocatingAroundTarget:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Trapper_Walk);
                break;
		    case State.PlacingTrap:
                // Nothing happens per frame here. OnAnimComplete for Trapper_Trap moves the unit
                // on.
                break;
		    case State.MovingToNextTrap:
                if (IsTargetDead(target)) {
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    // Shows walking while the walker is moving and idle after arrival, facing the
                    // last move direction.
                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), unitWalker.IsWalking() ? UnitAnimType.Trapper_Walk : UnitAnimType.Trapper_Idle);
                    // Once the cooldown expires, the unit tries to stop wherever it is and trap
                    // there, even before reaching the chosen point.
                    if (trapPlaceTimer <= 0f) {
                        // Try To place trap
                        if (TryStopMoving()) {
                            PlaceTrapStart();
                            trapPlaceTimer = 5f;
                        } else {
                            RelocateAroundTarget();
                            break;
                        }
                    }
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
		            target.RemAttacker();
		        }
                DestroySelf();
		        break;
		}
	}

	private void RelocateAroundTarget() {
		Vector3 moveToPos;
		// The radii run from far to near (55, 40, 30) to suit the wide standoff range.
		if (TryRelocateAroundTarget(target, new float[] { 55f, 40f, 30f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out moveToPos)) {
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
		    case UnitAnimType.Trapper_Trap:
		        if (IsTargetDead(target)) {
		            target = null;
		            state = State.LookingForTarget;
		        } else {
		            // Move to next position
		            Vector3 dir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized;
		            // Random.Range with int arguments yields 30 to 59, so the next spot lies 30–59
		            // units from the target in a random direction.
		            Vector3 targetPosition = target.GetPosition() + (dir * Random.Range(30, 60));
                    visualUnit_Stopped.SetActive(false);
		            // No arrival callback is given, so the state stays MovingToNextTrap until the
		            // cooldown triggers the next trap.
		            unitWalker.MoveToImmediate(targetPosition);
		            state = State.MovingToNextTrap;
		        }
			    break;
		}
	}

	private void PlaceTrapStart() {
		unitAnimation.PlayAnim(UnitAnimType.Trapper_Trap);
		state = State.PlacingTrap;
	}
	public void TrapPlaced() {
        // This is the only place a trap is spawned. It runs when called, separately from
        // PlaceTrapStart.
        Object_Trap.Spawn(this);
	}

	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		// The stun lasts 4 s; StunOver resumes Chasing with the stored target.
		stunnedTimer = 4f;
		transform.Find("Stunned").gameObject.SetActive(true);
		unitAnimation.PlayAnim(UnitAnimType.Trapper_Idle);
	}
	private void StunOver() {
		state = State.Chasing;
		transform.Find("Stunned").gameObject.SetActive(false);
	}
	public override void GetStunned() {
		StunStart();
	}
	public override void GetCountered() {
        Vector3 dirToPlayer = Player.instance.transform.position - transform.position;
	    // Pushes 20 units away from the player, then stuns.
	    transform.position += -dirToPlayer.normalized * 20f;
        StunStart();
	}

	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
	    // Both damage overloads use the minion field and ignore the attacker.
	    int damage = damageInfo.minion;
	    health -= damage;
		if (health <= 0) {
			state = State.Dead;
		} else {
			BodyFlashRed();
		}
	}
	public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
	    int damage = damageInfo.minion;
	    health -= damage;
		if (health <= 0) {
			state = State.Dead;
		} else {
			BodyFlashRed();
		}
	}
	public override bool Damage(Player.GamepadButton gamepadButton) {
		// The list is consumed from the front, and a wrong button returns false without change.
		if (healthButtons[0] == gamepadButton) {
			healthButtons.RemoveAt(0);
			if (healthButtons.Count <= 0) {
				state = State.Dead;
			}
			return true;
		} else {
			return false;
		}
	}	
}
