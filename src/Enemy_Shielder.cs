/*
 * Runs a shielded melee enemy with the same state machine as the minion: find a target, chase to
 * the target's size plus 15, relocate when it cannot stop, and attack within size plus 30 when its
 * random timer has expired, finishing through Attack_Hit and OnAnimComplete. It differs in using
 * shielder animations, moving more slowly, having four health and the button order Y, X, Y, and
 * starting in Chasing. It also deflects player projectiles within 20 units through
 * TryDeflectArrows while searching without a target, chasing, relocating or attacking, and while
 * stunned, waiting or being force-moved it does not deflect. The count of deflected projectiles is
 * shared across all three projectile lists and is never reset, so each shielder deflects at most
 * three projectiles in its lifetime.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeMonkey.Utils;
using myNameSpace;

public class Enemy_Shielder: Enemy 
{	
	private float attackTimer;
	private float stunnedTimer;
	private int shieldHealth;
	/// <summary>
	/// The lifetime limit on deflections, compared against arrowsDeflected, which only ever grows.
	/// </summary>
	private int arrowsDeflectedMax = 3;
	private Sprite_Tiles spriteTiles;
	private int arrowsDeflected;
	private ITargetable target;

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
		shieldHealth = 1;
		healthButtons = new List<Player.GamepadButton>{
			Player.GamepadButton.Y,Player.GamepadButton.X,Player.GamepadButton.Y
		};
		health = 4;
		// Randomizing the first attack delay keeps a group of shielders from swinging in step.
		attackTimer = Random.Range(0.5f, 2f);
		stunnedTimer = 0;
		// Begins in Chasing rather than LookingForTarget, with target still unset.
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_Shielder>().enemy = this;
		SetupVisualHealthButtons();
		SetBaseSpeed((20 + 8));
	}



    /// <summary>
    /// Runs after Awake and sets up unitSkeleton with a new Sprite_Tiles at scale 1.
    /// </summary>
    protected override void Start() {
		spriteTiles = new Sprite_Tiles(0,0,0,0);
		unitSkeleton.Init(spriteTiles, 1f);
    }

	/// <summary>
	/// If it can stop at a "RelocateAroundHere" spot it searches again, and otherwise it keeps
	/// asking for new spots.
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

    public override void Wait(float waitTime) {
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

	/// <summary>
	/// Idle, Walk and Victory map to shielder clips, and other types pass through unchanged.
	/// </summary>
	protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
		switch(unitAnimType) {
			default: return unitAnimType;
			case UnitAnimType.Idle: return UnitAnimType.Shielder_Idle;
			case UnitAnimType.Walk: return UnitAnimType.Shielder_Walk;
			case UnitAnimType.Victory: return UnitAnimType.Shielder_Victory;
			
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
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
			break;
			case State.LookingForTarget:
			if(target == null) {
				target = FindTarget(null);
			}
			if(target == null) {
				UpdateBehaviourType();
				// Deflection also runs while it stands around with no target, not only in combat.
				TryDeflectArrows();
			} else {
				state = State.Chasing;
			}
			break;

			case State.Chasing:
			// A dead target is only dropped, while a live but distant one is first released with
			// RemAttacker.
			if(IsTargetDeadOrTooFar(target)) {
				if(!IsTargetDead(target)) target.RemAttacker();
				target = null;
				state = State.LookingForTarget;
				break;
			}
			
			TryGetBetterTargetTimer(ref target);
			
			Vector3 dirToTarget = target.GetPosition() - transform.position;
			Vector3 dirToTargetNormalized = dirToTarget.normalized;

			// Example with target size 10: it walks while farther than 25 and may swing inside 40.
			if(dirToTarget.magnitude > target.GetSize() + 15) {
				visualUnit_Stopped.SetActive(false);
				unitWalker.MoveTo(target.GetPosition());
				unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
			} else {
				if(IsStopped()) {
					unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Shielder_Idle);
				} else {
					if(TryStopMoving()) {
						unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Shielder_Idle);
					} else {
						// This break also skips the deflection at the end of the case for this
						// frame.
						RelocateAroundTarget();
						break;
					}
				}
			}

			attackTimer -= Time.deltaTime;
			// The timer falls even out of range, so an expired timer fires on the first stopped
			// frame in reach.
			if(dirToTarget.magnitude < target.GetSize()+30) {
				if(attackTimer <= 0) {
					if(IsStopped()) {
						Attack();
						unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Shielder_Attack);
					} else {
						if(TryStopMoving()) {
							Attack();
							unitAnimation.MovementDir(dirToTargetNormalized, UnitAnimType.Shielder_Attack);
						} else {
							RelocateAroundTarget();
							break;
						}
					}
				}
			}
			// Reached only when neither relocation branch broke out earlier in this case.
			TryDeflectArrows();
			break;
			case State.RelocatingAroundTarget:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
			TryDeflectArrows();
			break;

			case State.Attacking:
			if(IsTargetDead(target)) {
				CancelAttack();
				target = null;
				state = State.LookingForTarget;
				break;
			}

			// Leaving size plus 30 cancels the swing back to Chasing, and otherwise only the
			// facing is updated.
			if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f) {
				CancelAttack();
			} else {

				Vector3 dirToTarget2 = target.GetPosition() - transform.position;
                Vector3 dirToTargetNormalized2 = dirToTarget2.normalized;
                unitAnimation.UpdateAnimDir(dirToTargetNormalized2, UnitAnimType.Shielder_Attack);
			}
			// Deflection keeps running during a swing, so projectiles can be turned aside
			// mid-attack.
			TryDeflectArrows();
			break;

			// There is no deflection while stunned, which gives the player a window to land
			// projectiles.
			case State.Stunned:
            stunnedTimer -= Time.deltaTime;
			if (stunnedTimer <= 0) {
				StunOver();
			}
			break;

			// Releases the target's attacker slot, destroys the unit and places body mesh variant
			// 2.
			case State.Dead:
			if (target != null) {
				target.RemAttacker();
			}
			DestroySelf();
			Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 2, 0f, new Vector3(6,6,0), false);
			break;
		}
	}

	/// <summary>
	/// The three projectile types share one budget. Scanning stops as soon as the cap is reached,
	/// and the outer check skips all scanning once it is spent.
	/// </summary>
	private void TryDeflectArrows(){
		// Example: with two deflections already used, the next projectile within 20 units raises
		// the count to 3 and the method returns.
		if(arrowsDeflected < arrowsDeflectedMax) {
			foreach(Object_Arrow arrow in Object_Arrow.instanceList) {
				if (arrow.IsFromEnemy()) continue;
				if(!arrow.CanBeCountered()) continue;
				// The distance test is strict, so a projectile at exactly 20 units is not
				// deflected.
				if(Vector3.Distance(arrow.GetPosition(), GetPosition()) < 20f) {
					arrow.GetCountered();
					arrowsDeflected++;
					if (arrowsDeflected >= arrowsDeflectedMax) return;
				}
			}

			// Turret Bullet
			foreach(Object_TurretProjectile arrow in Object_TurretProjectile.instanceList) {
				if (arrow.IsFromEnemy()) continue;
				if(!arrow.CanBeCountered()) continue;
				if(Vector3.Distance(arrow.GetPosition(), GetPosition()) < 20f) {
					arrow.GetCountered();
					arrowsDeflected++;
					if (arrowsDeflected >= arrowsDeflectedMax) return;
				}
			}

			// Mini Turret 
			foreach(Object_MiniTurretProjectile arrow in Object_MiniTurretProjectile.instanceList) {
				if (arrow.IsFromEnemy()) continue;
				if(!arrow.CanBeCountered()) continue;
				if(Vector3.Distance(arrow.GetPosition(), GetPosition()) < 20f) {
					arrow.GetCountered();
					arrowsDeflected++;
					// This break ends the last loop, which has the same effect as the returns
					// above.
					if (arrowsDeflected >= arrowsDeflectedMax) break;
				}
			}
		}
	}

	private void RelocateAroundTarget() {
		Vector3 relocatePosition;
		// Searches distances 10, 14 and 18 at the listed angles, and reaching the spot puts it
		// back into Chasing.
		if(TryRelocateAroundTarget(target, new float[]{10,14,18}, new int[]{45,-45,90,-90,135,-135,180}, out relocatePosition)) {
			unitWalker.MoveToImmediate(relocatePosition, delegate () {
				state = State.Chasing;
			});
			state = State.RelocatingAroundTarget;
		} else {
			target.RemAttacker();
			target = FindTarget(target);
			state = State.LookingForTarget;
		}
	}

	/// <summary>
	/// Called by UnitAnimation_Shielder, which receives this enemy in Awake. The Dead check keeps a
	/// death during the swing in place.
	/// </summary>
	public void OnAnimComplete(UnitAnimType unitAnimtype) {
		switch(unitAnimtype) {
			case UnitAnimType.Shielder_Attack:
			if(state != State.Dead) state = State.Chasing;
			break;
		}
	}

	/// <summary>
	/// Leaving counterList after the hit closes the window in which this attack can be countered.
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
	/// Update counts the six seconds down, and StunOver returns it to Chasing with the same target.
	/// </summary>
	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		stunnedTimer = 6;
		transform.Find("Stunned").gameObject.SetActive(true);
		unitAnimation.PlayAnim(UnitAnimType.Shielder_Idle);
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
    /// CancelAttack sets Chasing, and StunStart then overrides it with Stunned after a knockback of
    /// 10 away from the player.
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
    /// Object hits use the shielder value with no bonus.
    /// </summary>
    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		int damageAmount = damageInfo.shielder;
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
		// Returning early for a dead shielder keeps a second hit from raising the death events
		// again.
		if(state == State.Dead) {
			return;
		}
		int damageAmount = damageInfo.shielder;
		// Minion attackers deal one extra point: with a shielder value of 1, each minion hit
		// removes 2, so two hits kill from 4 health.
		if(attacker is Enemy_Minion) {
			
			damageAmount += 1;
		}
		health -= damageAmount;

		Blood_Handler.SpawnBlood(this.GetPosition(), this.GetPosition() - attacker.GetPosition());
		
		if (health <= 0) {				// Dead
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());

			state = State.Dead;

			if(attacker is Hero) {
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
		// The order matters: with Y,X,Y a first press of X is wrong, while All always takes the
		// front button.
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

	private void BreakShield() {
		
	}

	/// <summary>
	/// Always leaves it in Chasing, so callers that need another state set it afterwards.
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

	/// <summary>
	/// Reshuffles the attack delay, enters Attacking, shows the marker and joins counterList until
	/// Attack_Hit or CancelAttack removes it.
	/// </summary>
	private void Attack() {
		attackTimer = Random.Range(0.5f, 2f);
        state = State.Attacking;
        transform.Find("Attacking").gameObject.SetActive(true);
		GameHandler.counterList.Add(this);
	}

	
}
