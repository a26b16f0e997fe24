/*
 * Drives a trap-laying enemy through a per-frame state machine. It finds a target and walks toward
 * it with a delayed move until it is within the target's size plus 60 units. Once stopped, it
 * places a trap whenever its five-second cooldown has run out. When the trap animation completes,
 * the enemy walks to a random spot 30 to 59 units from the target and lays the next trap once the
 * cooldown expires again. Stuns, relocation and forced moves change the state from outside Update,
 * and a Dead state is acted on by the next Update.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class Enemy_Trapper : Enemy {

	private float attackTimer;
	private float stunnedTimer;
	private float trapPlaceTimer;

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

	private Sprite_Tiles spriteTiles;
	private ITargetable target;
	private State state;

	protected override void Awake() {
		base.Awake();
		// Damage(GamepadButton) expects the buttons in the order X, X, Y. The health value of 3 is
		// tracked separately by the Damage_Info overloads.
		healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.Y };
		health = 3;
		attackTimer = UnityEngine.Random.Range(0.5f, 2f);
		stunnedTimer = 0f;
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_Trapper>().enemy = this;
		unitWalker.SetSpeed(35f);

		SetupVisualHealthButtons();
	}

	protected override void Start() {
		spriteTiles = new Sprite_Tiles(0, 0, 0, 0);
		unitSkeleton.Init(spriteTiles, 1f);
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
		// Counts down in every state, including while stunned or placing a trap. It starts at
		// zero, so the first trap goes down as soon as the enemy is stopped in range.
		trapPlaceTimer -= Time.deltaTime;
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
			if (IsTargetDeadOrTooFar(target)) {
				// Lost target
				if (!IsTargetDead(target)) target.RemAttacker();
				target = null;
				state = State.LookingForTarget;
			} else {
				// Has target in range, is approaching target
				Vector3 vectorToTarget = target.GetPosition() - transform.position;
				Vector3 dirToTarget = vectorToTarget.normalized;

				// For example, a target of size 10 keeps the trapper walking until it is within 70
				// units.
				if (vectorToTarget.magnitude > target.GetSize() + 60f) {
					// Out of range still
					visualUnit_Stopped.SetActive(false);
					// Unlike the Stunner, chasing uses MoveToDelay1s instead of MoveTo.
					unitWalker.MoveToDelay1s(target.GetPosition());
					unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Trapper_Walk);
				} else {
					// In range
					if (IsStopped()) {
						// Stopped
						unitAnimation.MovementDir(dirToTarget, UnitAnimType.Trapper_Idle);

						if (trapPlaceTimer <= 0f) {
							// Place trap
							PlaceTrapStart();
							// The countdown keeps running during the trap animation, so the next
							// trap can come 5 seconds after this one starts.
							trapPlaceTimer = 5f;
						}
					} else {
						// Moving
						if (TryStopMoving()) {
							// Force stopped
							unitAnimation.MovementDir(dirToTarget, UnitAnimType.Trapper_Idle);
						} else {
							// Pass too close, move around
							RelocateAroundTarget();
						}
					}
				}
			}
			break;

		case State.RelocatingAroundTarget:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Trapper_Walk);
			break;

		case State.PlacingTrap:
			break;

		case State.MovingToNextTrap:
			// Only the target's death ends this state early. Unlike Chasing, distance is not
			// checked here and no RemAttacker call is made.
			if (IsTargetDead(target)) {
				// Lost target
				target = null;
				state = State.LookingForTarget;
			} else {
				// Still has target alive
				unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), unitWalker.IsWalking() ? UnitAnimType.Trapper_Walk : UnitAnimType.Trapper_Idle);
				// Even after arriving, the enemy idles until the cooldown ends. It then stops and
				// lays the next trap, or relocates if it cannot stop.
				if (trapPlaceTimer <= 0f) {
					if (TryStopMoving()) {
						PlaceTrapStart();
						trapPlaceTimer = 5f;
					} else {
						// Pass too close, move around
						RelocateAroundTarget();
					}
				}
			}
			break;

		case State.Stunned:
			stunnedTimer -= Time.deltaTime;
			if (stunnedTimer <= 0f) {
				// Stunned wore off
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
		Vector3 moveTo;
		// Passes distances of 55, 40 and 30 with the listed angle offsets. Arrival returns the
		// enemy to Chasing.
		if (TryRelocateAroundTarget(target, new float[] { 55f, 40f, 30f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out moveTo)) {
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
		// Reached when the trap animation finishes. TrapPlaced, which spawns the trap object, is
		// not called here.
		case UnitAnimType.Trapper_Trap:
			// Placed trap
			if (IsTargetDead(target)) {
				// Target died
				target = null;
				state = State.LookingForTarget;
			} else {
				// Move to next trap
				Vector3 dirToNextTrap = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
				// Random.Range with ints yields 30 to 59. For example, direction (0.6, 0.8) with a
				// distance of 40 places the next trap at target + (24, 32).
				Vector3 trapPos = target.GetPosition() + dirToNextTrap * UnityEngine.Random.Range(30, 60);
				visualUnit_Stopped.SetActive(false);
				// Moves without the one-second delay that chasing uses.
				unitWalker.MoveToImmediate(trapPos);
				state = State.MovingToNextTrap;
			}
			break;
		}
	}

	private void PlaceTrapStart() {
		// Play start animation
		unitAnimation.PlayAnim(UnitAnimType.Trapper_Trap);
		// Update does nothing in PlacingTrap; the state waits for OnAnimComplete to pick the next
		// spot.
		state = State.PlacingTrap;
	}

	public void TrapPlaced() {
		Object_Trap.Spawn(this);
	}


	private void StunStart() {
		unitWalker.StopMoving();
		state = State.Stunned;
		// Four seconds. StunOver always resumes Chasing, whatever state the stun interrupted.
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
		Vector3 dirToPlayer = (Player.instance.transform.position - transform.position);
		// Pushes the enemy 20 units straight away from the player before stunning it.
		transform.position += -dirToPlayer.normalized * 20f;
		StunStart();
	}

	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		// Both Damage_Info overloads use only the minion field, so with a value of 1 the third hit
		// kills.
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
		// The front button must match, while All removes the front button regardless of which one
		// it is.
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
