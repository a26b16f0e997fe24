/*
 * Runs a melee enemy as a per-frame state machine in Update: it finds a target, walks until it is
 * within the target's size plus 15, then either stands still or relocates around the target when
 * it cannot stop there. Within size plus 30, and once its random attack timer has run out, it
 * starts an attack, joins GameHandler.counterList and shows the "Attacking" marker. The animation
 * component finishes the swing through Attack_Hit, which deals damage and leaves the counter list,
 * and OnAnimComplete, which returns it to Chasing. Health drops through object hits, unit hits or
 * correct gamepad buttons, and reaching zero sets Dead, which the next Update resolves.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeMonkey.Utils;
using myNameSpace;

public class Enemy_Minion: Enemy 
{	
	/// <summary>
	/// Counts down only in the Chasing case, and is reset to a random 0.5 to 2 seconds in Awake and
	/// on each Attack, so nearby minions do not all swing together.
	/// </summary>
	private float attackTimer;
	private float stunnedTimer;
	private bool thrownDrone;
	/// <summary>
	/// Whenever this unit drops a live target or dies holding one, it calls RemAttacker on that
	/// target.
	/// </summary>
	public ITargetable target;

	private enum State{
		Wait,
		DoNothing,
		ForcedMovement,
		LookingForTarget,
		Chasing,
		RelocatingAroundTarget,
		Attacking,
		Stunned,
		Dead
	}
	private State state;

	protected override void Awake() {
		base.Awake();
		damageInfo = new Damage_Info(20,1,1,1,1,1);
		health = 3;
		// Gamepad kills are tracked apart from health: three correct X presses kill the minion
		// whatever its health value is.
		healthButtons = new List<Player.GamepadButton>{
			Player.GamepadButton.X,Player.GamepadButton.X,Player.GamepadButton.X
		};
		attackTimer = Random.Range(0.5f, 2f);
		stunnedTimer = 0;
		state = State.LookingForTarget;
		// The markers are found by child name, so renaming a child makes Find return null and this
		// line throw.
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_Minion>().enemy = this;
		SetupVisualHealthButtons();
		SetBaseSpeed((20 + 15));
	}

	/// <summary>
	/// After a "RelocateAroundHere" move, it resumes searching if it can stop at that spot, and
	/// otherwise asks for another spot, repeating until a stop succeeds.
	/// </summary>
	protected override void ArrivedAtForceMoveTo(string str) {
        switch(str) {
			case "MovingAwayFromBuilding":
			state = State.LookingForTarget;
			break;
			case "RelocateAroundHere":
			if(TryStopMoving()) {
				state = State.LookingForTarget;
			} else {
				RelocateAroundHere();
			}
			break;
		}
    }

    public override void ForceMoveTo(Vector3 pos, string str) {
		base.ForceMoveTo(pos, str);
		state = State.ForcedMovement;
	}

    /// <summary>
    /// Update counts the inherited waitTimer down and then switches back to LookingForTarget.
    /// </summary>
    public override void Wait(float waitTime) {
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

    /// <summary>
    /// Only Victory is swapped for the minion's own clip, and every other type passes through
    /// unchanged.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
		switch(unitAnimType) {
			default: return unitAnimType;
			case UnitAnimType.Victory: return UnitAnimType.Minion_Victory;
			
		}
	}

    public override void PrepareToDieFromCombo() {
		base.PrepareToDieFromCombo();
		state = State.DoNothing;
    }

    protected override void Update() {
		base.Update();

		switch(state) {
			case State.DoNothing:
			break;
			case State.Wait:
			waitTimer -= Time.deltaTime;
            if (waitTimer <= 0f) {
                state = State.LookingForTarget;
            }
			break;
			case State.ForcedMovement:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
			break;
			case State.LookingForTarget:
			// A target set before this state is kept, such as the replacement that
			// RelocateAroundTarget picks when relocation fails.
			if(target == null) {
				target = FindTarget(null);
			}
			if(target == null) {
				UpdateBehaviourType();
			} else {
				state = State.Chasing;
			}
			break;

			case State.Chasing:
			// A dead target is only dropped, while a live target that has moved too far is first
			// released with RemAttacker.
			if(IsTargetDeadOrTooFar(target)) {
				if(!IsTargetDead(target)) target.RemAttacker();
				target = null;
				state = State.LookingForTarget;
			break;
			}
			
			// Passed by ref, so this call may replace target before the distances below are
			// measured.
			TryGetBetterTargetTimer(ref target);
			
			Vector3 dirToTarget = target.GetPosition() - transform.position;
			Vector3 dirToTargetNormalized = dirToTarget.normalized;

			// Example with target size 10: it walks while farther than 25 and may attack inside
			// 40, so a small push away does not force it to walk again before swinging.
			if(dirToTarget.magnitude > target.GetSize() + 15) {
				visualUnit_Stopped.SetActive(false);
				unitWalker.MoveTo(target.GetPosition());
				unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
			} else {
				if(IsStopped()) {
					unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Idle);
				} else {
					if(TryStopMoving()) {
						unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Idle);
					} else {
						// When it cannot stop here it relocates, and the break skips this frame's
						// attack check.
						RelocateAroundTarget();
						break;
					}
				}
			}

			// The timer keeps falling even while out of range, so a minion that arrives with an
			// expired timer attacks on its first stopped frame.
			attackTimer -= Time.deltaTime;
			if(dirToTarget.magnitude < target.GetSize()+30) {
				if(attackTimer <= 0) {
					if(IsStopped()) {
						Attack();
						unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Minion_Attack);
					} else {
						if(TryStopMoving()) {
							Attack();
							unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Minion_Attack);
						} else {
							RelocateAroundTarget();
							break;
						}
					}
				}
			}
			break;
			case State.RelocatingAroundTarget:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
			break;

			// The walker is stopped each frame so the swing stays in place. If the target leaves
			// size plus 30, CancelAttack returns it to Chasing; otherwise only the facing is
			// updated.
			case State.Attacking:
			if(IsTargetDead(target)) {
				CancelAttack();
				target = null;
				state = State.LookingForTarget;
				break;
			}
			unitWalker.StopMoving();

			if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f) {
				CancelAttack();
			} else {

				Vector3 dirToTarget2 = target.GetPosition() - transform.position;
                Vector3 dirToTargetNormalized2 = dirToTarget2.normalized;
                unitAnimation.UpdateAnimDir(dirToTargetNormalized2, UnitAnimType.Minion_Attack);
			}
			break;
			case State.Stunned:
            stunnedTimer -= Time.deltaTime;
			if (stunnedTimer <= 0) {
				StunOver();
			}
			break;
			// Releases the attacker slot on the target, destroys the unit and leaves a body mesh
			// at scale 6 by 6.
			case State.Dead:
			if (target != null) {
				target.RemAttacker();
			}
			DestroySelf();
			Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 0, 0f, new Vector3(6,6,0), false);
			break;
		}
	}

	private void RelocateAroundTarget() {
		Vector3 relocatePosition;
		// Tries distances 10, 14 and 18 and the listed angle offsets around the target. On success
		// it walks there, and the arrival callback puts it back into Chasing.
		if(TryRelocateAroundTarget(target, new float[]{10,14,18}, new int[]{45,-45,90,-90,135,-135,180}, out relocatePosition)) {
			unitWalker.MoveToImmediate(relocatePosition, delegate () {
				state = State.Chasing;
			});
			state = State.RelocatingAroundTarget;
		} else {
			// With no free spot it releases the current target and asks FindTarget for another,
			// passing the current one in.
			target.RemAttacker();
			target = FindTarget(target);
			state = State.LookingForTarget;
		}
	}

	/// <summary>
	/// Called by UnitAnimation_Minion, which receives this enemy in Awake. The Dead check stops a
	/// death during the swing from being overwritten.
	/// </summary>
	public void OnAnimComplete(UnitAnimType unitAnimtype) {
		switch(unitAnimtype) {
			case UnitAnimType.Minion_Attack:
			if(state != State.Dead) state = State.Chasing;
			break;
		}
	}
	
	/// <summary>
	/// Damage lands only if a target is still set, but the sound plays either way. Leaving
	/// counterList here ends the window in which this attack can be countered.
	/// </summary>
	public void Attack_Hit() {
		if(target != null) {
			target.Damage(this, damageInfo);
		}

		Sound_Manager.PlaySound(Sound.Minion_Sword, GetPosition());

		transform.Find("Attacking").gameObject.SetActive(false);

		GameHandler.counterList.Remove(this);
	}

	/// <summary>
	/// Update counts the six seconds down, and StunOver then resumes Chasing with the same target.
	/// </summary>
	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		stunnedTimer = 6;
		unitAnimation.PlayAnim(UnitAnimType.Idle);
		transform.Find("Stunned").gameObject.SetActive(true);
	}

	private void StunOver() {
		state = State.Chasing;
		transform.Find("Stunned").gameObject.SetActive(false);
	}

	public override void GetStunned() {
        CancelAttackIfAttacking();
        StunStart();
    }

    /// <summary>
    /// CancelAttack sets Chasing first, and StunStart then overrides it with Stunned after a
    /// knockback of 10 away from the player.
    /// </summary>
    public override void GetCountered() {
        if (state == State.Attacking) {
			CancelAttack();
		}
		// Stop Moving / Stop Attack
		Sound_Manager.PlaySound(Sound.Countered, GetPosition());
		Knockback(Player.instance.GetPosition(), 10);
        StunStart();
    }

    /// <summary>
    /// Arrows deal one extra point: with a minion value of 1, an arrow removes 2 of the 3 starting
    /// health.
    /// </summary>
    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		int damageAmount = damageInfo.minion;
		if(attackerObject is Object_Arrow) {
			damageAmount += 1;
		}
		health -= damageAmount;

		Blood_Handler.SpawnBlood(this.GetPosition(), this.GetPosition() - attackerObject.GetPosition());
		
		if (health <= 0) {				// Dead
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());

			state = State.Dead;
		} else {						// Hit
			BodyFlashRed();
		}
	}

	public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
		int damageAmount = damageInfo.minion;
		health -= damageAmount;

		Blood_Handler.SpawnBlood(this.GetPosition(), this.GetPosition() - attacker.GetPosition());
		
		if (health <= 0) {				// Dead
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());

			state = State.Dead;

			if(attacker is Hero) {
				// A hero kill raises UnitDied_ByHero and then UnitDied_By, so listeners to the
				// general event see every killer.
				Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, new object[]{this, attacker});
			}
			Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, new object[]{this, attacker});
		} else {						// Hit
			BodyFlashRed();
		}
	}

	public override bool Damage(Player.GamepadButton gamepadButton) {
		if(state == State.Dead) {
			return false;
		}
		// Only the first remaining button or All counts. With X,X,X, three correct presses empty
		// the list and kill, while a wrong press changes nothing and returns false.
		if(healthButtons[0]==gamepadButton || gamepadButton==Player.GamepadButton.All) {
			healthButtons.RemoveAt(0);
			if(healthButtons.Count <= 0) {      // Dead
				Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
				state = State.Dead;
				Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByPlayer, this);
			} else {							// Hurt
				Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
			}
			
			UpdateVisualHealthButtons();
				
			BodyFlashRed();

			Blood_Handler.SpawnBlood(this.GetPosition(), this.GetPosition() - Player.instance.GetPosition());
			return true;

		} else {
			FlashWrongHealthButton();
			Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
			return false;
		}
	}
	
	/// <summary>
	/// Always leaves the minion in Chasing, so callers that want another state must set it
	/// afterwards.
	/// </summary>
	private void CancelAttack() {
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
		attackTimer = Random.Range(0.5f, 2f);
        state = State.Attacking;
        // The marker is rescaled and tinted to half alpha on every attack before it is shown.
        transform.Find("Attacking").localScale = new Vector3(3, 3, 1);
        transform.Find("Attacking").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, .5f);
        transform.Find("Attacking").gameObject.SetActive(true);
		GameHandler.counterList.Add(this);
	}
	
}
