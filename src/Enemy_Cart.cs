/*
 * Runs one cart enemy that walks to an assigned capture point and is destroyed when it arrives or
 * when its health runs out. DeliverToCapturePoint supplies the destination that Update's
 * DeliveringPayload case reads on every frame. A stun halts it for 4 seconds, and StunOver sends
 * it back along its route. Damage comes as the minion value, with one extra point from arrows, or
 * as a six-button sequence the player must press.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;

public class Enemy_Cart : Enemy {

    private float attackTimer;
    private float stunnedTimer;
    public CapturePoint capturePoint;
    public Building_Mine fromMine;
    public ITargetable target;
    private State state;

    private enum State {
        ForcedMovement,
        DeliveringPayload,
        Stunned,
        Dead,
    }

    protected override void Awake() {
        base.Awake();
        // SET THE HEALTH BUTTONS AND HEALTH HERE
        health = 6;
        // The player must press X, X, Y, Y, X, X in that order. Each correct press removes the
        // front entry, and an empty list destroys the cart.
        healthButtons = new List<Player.GamepadButton>() {
            Player.GamepadButton.X,
            Player.GamepadButton.X,
            Player.GamepadButton.Y,
            Player.GamepadButton.Y,
            Player.GamepadButton.X,
            Player.GamepadButton.X,
        };

        attackTimer = UnityEngine.Random.Range(.5f, 2f);
        stunnedTimer = 0f;
        // Update reads capturePoint.pos in this state, so DeliverToCapturePoint must be called
        // before the first Update.
        state = State.DeliveringPayload;

        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        transform.GetComponent<UnitAnimation_Cart>().enemy = this;

        SetupVisualHealthButtons();

        unitWalker.SetSpeed(16f);
    }

    /// <summary>
    /// Passed to MoveTo as the arrival callback. Reaching the point marks the cart Dead, and Update
    /// then destroys it.
    /// </summary>
    private void ArrivedAtEndOfLane() {
        state = State.Dead;
    }

    protected override void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            // Only this key ends forced movement. Any other key leaves the cart in ForcedMovement.
            case "MovingAwayFromBuilding":
                state = State.DeliveringPayload;
                break;
        }
    }

    public override void ForceMoveTo(Vector3 pos, string str) {
        base.ForceMoveTo(pos, str);
        state = State.ForcedMovement;
    }

    public void DeliverToCapturePoint(CapturePoint capturePoint, Building_Mine fromMine) {
        this.capturePoint = capturePoint;
        this.fromMine = fromMine;
    }

    private void Update() {
        switch (state) {
            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Walk);
                break;

            case State.DeliveringPayload:
                // MoveTo is issued every frame with the same destination and the same arrival
                // callback.
                unitWalker.MoveTo(capturePoint.pos, ArrivedAtEndOfLane);
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Walk);
                break;

            case State.Stunned:
                // Is Stunned
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) {
                    StunOver();
                }
                break;

            case State.Dead:
                // Releases the target if one is set, then removes the cart.
                if (target != null) {
                    target.RemAttacker();
                }
                DestroySelf();
                break;
        }
    }


    public void OnAnimComplete(myNameSpace.UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case myNameSpace.UnitAnimType.Minion_Attack:
                break;
        }
    }

    public void Attack_Hit() {
        // The null-conditional skips the damage when there is no target. The Attacking indicator
        // and counterList are cleared either way.
        target?.Damage(this, damageInfo);
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void StunStart() {
        unitWalker.StopMoving();
        state = State.Stunned;
        // After 4 seconds StunOver returns to DeliveringPayload, so the cart resumes its route.
        stunnedTimer = 4f;
        unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Idle);
        transform.Find("Stunned").gameObject.SetActive(true);
    }

    private void StunOver() {
        state = State.DeliveringPayload;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned() {
        CancelAttackIfAttacking();
        StunStart();
    }

    public override void GetCountered() {
        // The cart is moved directly 20 units away from the player without the walker. If it
        // stands exactly on the player, the normalized vector is zero and it does not move.
        Vector3 dirToPlayer = Player.instance.GetPosition() - transform.position;
        transform.position += -dirToPlayer.normalized * 20f;
        StunStart();
    }

    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        CancelAttackIfAttacking();
        int damage = damageInfo.minion;
        // Example: an arrow carrying minion damage 1 removes 2 health, so three such arrows
        // destroy a full-health cart.
        if (attackerObject is Object_Arrow) {
            damage += 1;
        }
        health -= damage;
        if (health <= 0) {
            //Die
            state = State.Dead;
        } else {
            //Flash red
            BodyFlashRed();
        }
    }

    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        // Unlike the overload above, this one gives no bonus for arrows.
        int damage = damageInfo.minion;
        health -= damage;
        if (health <= 0) {
            //Die
            state = State.Dead;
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
        // A correct press or All removes one entry. Unlike the archer, the cart plays no sound,
        // blood or flash, and a wrong button simply returns false.
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            //Damage
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                //Enemy Dead
                state = State.Dead;
            }
            UpdateVisualHealthButtons();
            return true;
        } else {
            //Wrong button
            return false;
        }
    }

    private void CancelAttack() {
        // Returns to DeliveringPayload, hides the Attacking indicator and removes the cart from
        // counterList.
        state = State.DeliveringPayload;
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void CancelAttackIfAttacking() {
        if (state == State.DeliveringPayload) {
            CancelAttack();
        }
    }

    private void Attack() {
        attackTimer = UnityEngine.Random.Range(.5f, 2f);
        state = State.DeliveringPayload;
        transform.Find("Attacking").gameObject.SetActive(true);
        GameHandler.counterList.Add(this);
    }

    private bool IsTargetDead() {
        return target == null || target.IsDead();
    }
}
