/*
 * A friendly support unit with a per-frame state machine that chases a target. Once it has stopped
 * within reach, it knocks the target back, damages it and stuns it in a single frame when its
 * attack timer expires. The Attacking state does nothing per frame and lasts until OnAnimComplete
 * reports the attack animation finished, which returns the unit to Chasing. It can itself be
 * stunned or countered, and it dies through health or a Y, Y button sequence.
 */
using System.Collections.Generic;
using myNameSpace;
using UnityEngine;

public class Friendly_Stunner : Friendly {

	private enum State {
		ForcedMovement,
		LookingForTarget,
		Chasing,
		RelocatingAroundTarget,
		Holding,
		Stunned,
		Attacking,
		Dead,
	}
	
	
	private float attackTimer;
	private float stunnedTimer;
	private ITargetable target;
	private Sprite_Tiles spriteTiles;
	private State state;
	
	protected override void Awake() {
		base.Awake();
		// Two correct Y presses through Damage(GamepadButton) kill this unit.
		healthButtons = new List<Player.GamepadButton>() {
			Player.GamepadButton.Y,
			Player.GamepadButton.Y,
		};
		health = 3;
		attackTimer = Random.Range(.5f, 2f);
		stunnedTimer = 0f;
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_FStunner>().friendly = this;
	}

	protected override void Start() {
		this.spriteTiles = new Sprite_Tiles(0, 0, 0, 0);
		this.unitSkeleton.Init(this.spriteTiles);
	}
	
	protected override void ArrivedAtForceMoveTo(string str) {
		switch (str) {
			// Only this arrival string changes the state; any other leaves the unit in
			// ForcedMovement.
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
                    TryGetBetterTargetTimer(ref target);
                    Vector3 diff = target.GetPosition() - transform.position;
                    Vector3 moveDir = diff.normalized;
                    // With target size 5, the unit walks while farther than 17 and otherwise stops
                    // to fight.
                    if (diff.magnitude > target.GetSize() + 12f) {
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveTo(target.GetPosition());
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Stunner_Walk);
                    } else {
                        if (IsStopped()) {
                            unitAnimation.MovementDir(moveDir, UnitAnimType.Stunner_Idle);
                            // Unlike the shielder, the timer counts down only while fully stopped
                            // within reach.
                            attackTimer -= Time.deltaTime;
                            if (attackTimer <= 0f) {
                                // Try Attack
                                target.Knockback(GetPosition(), 10f);
                                unitAnimation.MovementDir(moveDir, UnitAnimType.Stunner_Attack);
                                target.Damage(this, damageInfo);
                                target.GetStunned();
                                // The next attack waits 1–3 s of stopped, in-reach time.
                                attackTimer = UnityEngine.Random.Range(1f, 3f);
                                state = State.Attacking;
                            }
                        } else {
                            if (TryStopMoving()) {
                                unitAnimation.MovementDir(moveDir, UnitAnimType.Stunner_Idle);
                            } else {
                                RelocateAroundTarget();
                                // Leaves the switch at once because relocation has already set a
                                // new state.
                                break;
                            }
                        }
                    }
                }
                break;
            case State.RelocatingAroundTarget:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Stunner_Walk);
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
		// Only the radii 10 and 14 are tried. If no spot is found, the else branch gives up on
		// this target.
		if (TryRelocateAroundTarget(target, new float[] { 10f, 14f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out moveToPos)) {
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
		case UnitAnimType.Stunner_Attack:
			// Checks for Dead so a death that happens before the animation ends is kept.
			if (state != State.Dead) this.state = State.Chasing;
			break;
		}
	}
	
	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		// The stun lasts 4 s and is counted in Update; StunOver resumes Chasing.
		stunnedTimer = 4f;
		transform.Find("Stunned").gameObject.SetActive(true);
		unitAnimation.PlayAnim(UnitAnimType.Stunner_Idle);
	}
	private void StunOver() {
		state = State.Chasing;
		transform.Find("Stunned").gameObject.SetActive(false);
	}
	public override void GetStunned() {
		StunStart();
	}
	/// <summary>
	/// Pushes 20 units away from the player and stuns. There is no attack to cancel, since the hit
	/// was already dealt.
	/// </summary>
	public override void GetCountered() {
        Vector3 dirToPlayer = Player.instance.transform.position - transform.position;
	    transform.position += -dirToPlayer.normalized * 20f;
        StunStart();
	}

	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
	    // Both damage overloads use the minion field, raise no events and ignore the attacker.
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
