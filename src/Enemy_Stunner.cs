/*
 * Drives a melee enemy through a per-frame state machine. It finds a target and walks until it is
 * within the target's size plus 12 units, then stops. When a random timer runs out it knocks back,
 * damages and stuns the target, then waits in Attacking until the attack animation reports
 * completion. Stuns, relocation and forced moves change the state from callbacks. Any damage path
 * that sets Dead is acted on by the next Update, which releases the target and destroys the enemy.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Enemy_Stunner : Enemy {

	private float attackTimer;
	private float stunnedTimer;
	private ITargetable target;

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

	private Sprite_Tiles spriteTiles;
	private State state;

	protected override void Awake() {
		base.Awake();
		healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.X };
		health = 3;
		// A random start staggers the first attack. The timer counts down only in the Chasing
		// branch, whether the enemy is far or near.
		attackTimer = UnityEngine.Random.Range(0.5f, 2f);
		stunnedTimer = 0f;
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		// Gives the animation component a reference to this enemy. OnAnimComplete is how Attacking
		// returns to Chasing.
		transform.GetComponent<UnitAnimation_Stunner>().enemy = this;

		SetupVisualHealthButtons();
	}

	protected override void Start() {
		spriteTiles = new Sprite_Tiles(0, 0, 0, 0);
		unitSkeleton.Init(spriteTiles, 1f);
	}

	/// <summary>
	/// Only the "MovingAwayFromBuilding" tag resumes targeting; any other tag leaves the enemy in
	/// ForcedMovement.
	/// </summary>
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

		switch (state) {

		case State.ForcedMovement:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir());
			break;

		case State.LookingForTarget:
			if (target == null) {
				// No target, find one
				target = FindTarget(null);
			}
			if (target == null) {
				// Still no target found
			} else {
				// Has target, go chasing
				state = State.Chasing;
			}
		break;

		case State.Chasing:
			// A dead target gets no RemAttacker call, but a live one that is too far is released
			// before searching again.
			if (IsTargetDeadOrTooFar(target)) {
				// Lost target
				if (!IsTargetDead(target)) target.RemAttacker();
				target = null;
				state = State.LookingForTarget;
			} else {
				// Has target in range, is approaching target
				TryGetBetterTargetTimer(ref target);
				Vector3 vectorToTarget = target.GetPosition() - transform.position;
				Vector3 dirToTarget = vectorToTarget.normalized;
				attackTimer -= Time.deltaTime;
				// The stand-off distance: for example, a target of size 8 is approached until the
				// enemy is within 20 units, and then it stops.
				if (vectorToTarget.magnitude > target.GetSize() + 12f) {
					visualUnit_Stopped.SetActive(false);
					unitWalker.MoveTo(target.GetPosition(), null);
					unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Stunner_Walk);
				} else {
					if (IsStopped()) {
						unitAnimation.MovementDir(dirToTarget, UnitAnimType.Stunner_Idle);
						// Attack now!
						if (attackTimer <= 0f) {
							target.Knockback(GetPosition(), 10f);
							unitAnimation.MovementDir(dirToTarget, UnitAnimType.Stunner_Attack);
							target.Damage(this, damageInfo);
							target.GetStunned();
							attackTimer = UnityEngine.Random.Range(1f, 3f);
							state = State.Attacking;
						}
					} else {
						// Not stopped
						if (TryStopMoving()) {
							unitAnimation.MovementDir(dirToTarget, UnitAnimType.Stunner_Idle);
						} else {
							// Can't stop in time, passed target
							RelocateAroundTarget();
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
				// Stunned wore off
				StunOver();
			}
			break;

		case State.Attacking:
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
		Vector3 moveTo;
		// Passes two distances and seven angle offsets around the target to look for a reachable
		// spot. The arrival callback puts the enemy back in Chasing.
		if (TryRelocateAroundTarget(target, new float[] { 10f, 14f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out moveTo)) {
			// Can reach new positon
			unitWalker.MoveToImmediate(moveTo, delegate {
				// Arrived
				state = State.Chasing;
			});
			state = State.RelocatingAroundTarget;
		} else {
			// No valid position found
			target.RemAttacker();
			// When no spot is found, the attacker slot is released and the current target is
			// handed to FindTarget while a new one is picked.
			target = FindTarget(target);
			state = State.LookingForTarget;
		}
	}

	public void OnAnimComplete(UnitAnimType unitAnimtype) {
		switch (unitAnimtype) {
		case UnitAnimType.Stunner_Attack:
			// Keeps a death set by Damage during the attack animation from being overwritten.
			if (state != State.Dead) state = State.Chasing;
			break;
		}
	}

	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		// Four seconds, counted down in the Stunned case. StunOver always resumes Chasing,
		// whatever state the stun interrupted.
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
	public override void GetCountered() {
		Vector3 dirToPlayer = (Player.instance.transform.position - transform.position);
		// Pushes the enemy 20 units straight away from the player before stunning it.
		transform.position += -dirToPlayer.normalized * 20f;
		StunStart();
	}

	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		// Both Damage_Info overloads use only the minion field. With health 3 and a minion value
		// of 1, the third hit sets Dead.
		int dmgAmount = damageInfo.minion;
		// Hit
		health -= dmgAmount;
		if (health <= 0) {
			// Dead!
			state = State.Dead;
		} else {
			BodyFlashRed();
		}
	}

	public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
		int dmgAmount = damageInfo.minion;
		// Hit
		health -= dmgAmount;
		if (health <= 0) {
			// Dead!
			state = State.Dead;
		} else {
			BodyFlashRed();
		}
	}

	public override bool Damage(Player.GamepadButton gamepadButton) {
		if (state == State.Dead) {
			return false;
		}
		// Buttons must be hit in list order. From Y, Y, X, pressing X first returns false, while
		// All removes the front button whatever it is.
		if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
			healthButtons.RemoveAt(0);
			if (healthButtons.Count <= 0) {
				state = State.Dead;
			}
			UpdateVisualHealthButtons();
			return true;
		}
		return false;
	}
}
