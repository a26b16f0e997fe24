using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// The knight the player steers in battle. Attacks are the gamepad buttons X/Y (dash A, counter
/// B), which the victims check against their health buttons; All matches any expected button.
/// Each hit that lands fills the specials counter, and a full counter gives a specials bar, which
/// the combos spend. Select opens the battle map. MyAwake is its init, called by GameHandler.
/// </summary>
public class Player : MonoBehaviour, ITargetable {

    public enum GamepadButton {
        X,
        Y,
        A,
        B,
        All,
    }

    /// <summary>
    /// Each name must equal the child object name of its upgrade entry (Window_PlayerUpgrades).
    /// </summary>
    public enum Combo {
        Spike,
        Whirlwind,
        Healing,
        Shield,
        Flurry,
        Inspire,
        Earthshatter,
        SuperSlash,
    }

    private const float ATTACK_RANGE = 40f;
    private const float DASH_SPEED = 300f;
    private const float DASH_TIME = .15f;
    private const int ATTACKERS_MAX = 5;
    private const float RESPAWN_TIME = 3f;

    public static Player instance;

    public bool b_Invulnerable;

    private UnitSkeleton unitSkeleton;
    private UnitAnimType activeAnimType;
    private int activeAngle = -1;
    private Vector3 lastMoveDir = new Vector3(0, -1);
    private Vector3 moveVector;
    private float moveSpeed;
    private int health;
    private int healthMax;
    private float stunnedTimer;
    private float dashTimer;
    private float dashRechargeTimer;
    private Vector3 dashDir;
    private Vector3 spawnPosition;
    private int specialsBars;
    private int specialsCounter;
    private int attackerCount;
    private AudioSource soundFootsteps;

    public void MyAwake() {
        instance = this;
        Transform body = transform.Find("Body");
        body.GetComponent<MeshRenderer>().material.mainTexture = GameState.playerInfo.GetSkeletonSpriteSheet();
        unitSkeleton = body.GetComponent<UnitSkeleton>();
        unitSkeleton.Init(new Sprite_Tiles(), 1f);

        healthMax = GameState.playerInfo.GetHealth();
        health = healthMax;
        moveSpeed = GameState.playerInfo.GetMovementSpeed();

        soundFootsteps = Sound_Manager.PlaySound(Sound.Footsteps_Hero, GetPosition(), null);
        soundFootsteps.transform.parent = transform;
        soundFootsteps.pitch = GameState.playerInfo.GetMovementSpeed_FootstepSoundPitch();
        soundFootsteps.Pause();
    }

    /// <summary>
    /// The battle has placed the knight at its start by now; it comes back there after a death.
    /// </summary>
    private void Start() {
        spawnPosition = transform.position;
    }

    /// <summary>
    /// Runs only while the battle gives the player control; a dash and a stun play out first. While
    /// the combo window is open the face buttons go to it.
    /// </summary>
    private void Update() {
        dashRechargeTimer -= Time.deltaTime;
        moveVector = Vector3.zero;
        if (IsDead()) return;
        if (dashTimer > 0f) {
            dashTimer -= Time.deltaTime;
            TryMove(dashDir * DASH_SPEED * Time.deltaTime);
            return;
        }
        if (stunnedTimer > 0f) {
            stunnedTimer -= Time.deltaTime;
            return;
        }
        if (!GameHandler.activeControls) {
            StopSoundFootsteps();
            return;
        }
        if (Window_Map.IsVisible_Static()) {
            // The open map takes the keys; with its cursor on, Select closes it from the map itself.
            StopSoundFootsteps();
            if (!Window_Map.IsCursorEnabled() && InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
                Window_Map.Hide();
            }
            return;
        }
        if (Window_Combo.IsActive()) {
            HandleComboInput();
            return;
        }
        HandleMovement();
        HandleActions();
    }

    private void HandleMovement() {
        Vector3 moveDir = InputHandler.GetMovementVectorNormalized();
        if (moveDir == Vector3.zero) {
            StopSoundFootsteps();
            PlayAnim(lastMoveDir, UnitAnimType.Idle);
            return;
        }
        moveVector = moveDir;
        lastMoveDir = moveDir;
        TryMove(moveDir * moveSpeed * Time.deltaTime);
        PlayAnim(moveDir, UnitAnimType.Walk);
        if (!soundFootsteps.isPlaying) soundFootsteps.Play();
    }

    /// <summary>
    /// Walls stop the knight 2 units short; blocked on the diagonal, it slides along the free axis.
    /// </summary>
    private void TryMove(Vector3 moveAmount) {
        foreach (Vector3 tryMove in new Vector3[] { moveAmount, new Vector3(moveAmount.x, 0), new Vector3(0, moveAmount.y) }) {
            if (tryMove == Vector3.zero) continue;
            if (!Physics2D.Raycast(GetPosition(), tryMove, tryMove.magnitude + 2f, GameHandler.layerMaskObstacles)) {
                transform.position += tryMove;
                return;
            }
        }
    }

    private void HandleActions() {
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) {
            Attack(GamepadButton.X);
        } else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) {
            Attack(GamepadButton.Y);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) {
            Dash();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) {
            Counter();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
            Window_Map.Show();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
            // The opening tutorial keeps the window shut until it teaches it.
            if (!GameState_Tutorial.active || GameState_Tutorial.CanOpenComboWindow()) {
                Window_Combo.Show();
            }
        }
    }

    private void HandleComboInput() {
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
            Window_Combo.CancelCombo();
            return;
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) Window_Combo.AddGamepadButton(GamepadButton.X);
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) Window_Combo.AddGamepadButton(GamepadButton.Y);
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) Window_Combo.AddGamepadButton(GamepadButton.A);
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) Window_Combo.AddGamepadButton(GamepadButton.B);
    }

    // Attacks

    /// <summary>
    /// Strikes the closest enemy within reach with the button; the victim decides whether the
    /// button was the right one. A hit that lands fills the specials counter.
    /// </summary>
    private void Attack(GamepadButton gamepadButton) {
        if (!GameState_Tutorial.CanUseAttack(gamepadButton)) return;
        ITargetable target = GetClosestEnemy(ATTACK_RANGE);
        if (target == null) {
            PlayAnimForced(lastMoveDir, UnitAnimType.Sword);
            return;
        }
        lastMoveDir = (target.GetPosition() - GetPosition()).normalized;
        PlayAnimForced(lastMoveDir, UnitAnimType.Sword);
        if (target.Damage(gamepadButton)) {
            AddSpecialsCounter();
        }
    }

    /// <summary>
    /// The closest living enemy unit, enemy knight or enemy building within range.
    /// </summary>
    private ITargetable GetClosestEnemy(float range) {
        List<ITargetable> candidateList = GetEnemiesInRange(range);
        ITargetable building = Building.GetTarget(GetPosition(), range, true);
        if (building != null) candidateList.Add(building);
        return GetClosest(candidateList);
    }

    private ITargetable GetClosest(List<ITargetable> candidateList) {
        ITargetable closest = null;
        foreach (ITargetable candidate in candidateList) {
            if (closest == null || Vector3.Distance(GetPosition(), candidate.GetPosition()) < Vector3.Distance(GetPosition(), closest.GetPosition())) {
                closest = candidate;
            }
        }
        return closest;
    }

    /// <summary>
    /// Living enemy units and knights within range.
    /// </summary>
    private List<ITargetable> GetEnemiesInRange(float range) {
        List<ITargetable> list = new List<ITargetable>();
        foreach (Unit unit in Unit.enemyList) {
            if (!unit.IsDead() && Vector3.Distance(GetPosition(), unit.GetPosition()) <= range) list.Add(unit);
        }
        foreach (Hero hero in Hero.instanceList) {
            if (hero.IsEnemy() && !hero.IsDead() && Vector3.Distance(GetPosition(), hero.GetPosition()) <= range) list.Add(hero);
        }
        return list;
    }

    /// <summary>
    /// A quick burst of movement in the walking direction, then a recharge of the upgrade's
    /// length. Hits do not land while dashing.
    /// </summary>
    private void Dash() {
        // At a side passage of a castle it defends, the knight takes the passage instead.
        Vector3 passageExit;
        if (GameState_CastleSiege.PlayerTryUseSidePassage(GetPosition(), out passageExit)) {
            transform.position = passageExit;
            return;
        }
        if (dashRechargeTimer > 0f) return;
        dashRechargeTimer = GameState.playerInfo.GetDashRecharge();
        dashDir = lastMoveDir;
        dashTimer = DASH_TIME;
    }

    /// <summary>
    /// Counters the counterable thing in reach with the highest priority, the closest on a tie.
    /// </summary>
    private void Counter() {
        ICounterable best = null;
        foreach (ICounterable counterable in GameHandler.counterList) {
            if (counterable.IsDead() || !counterable.CanBeCountered()) continue;
            float distance = Vector3.Distance(GetPosition(), counterable.GetPosition());
            if (distance > counterable.GetMaxCounterDistance()) continue;
            if (best == null || counterable.GetCounterPriority() > best.GetCounterPriority()
                || (counterable.GetCounterPriority() == best.GetCounterPriority() && distance < Vector3.Distance(GetPosition(), best.GetPosition()))) {
                best = counterable;
            }
        }
        if (best != null) {
            PlayAnimForced(best.GetPosition() - GetPosition(), UnitAnimType.Counter);
            best.GetCountered();
        }
    }

    // Combos

    /// <summary>
    /// Hits that land count up to the upgrade's counter maximum, which gives a bar, up to the
    /// upgrade's number of bars.
    /// </summary>
    private void AddSpecialsCounter() {
        if (specialsBars >= GameState.playerInfo.GetSpecialsBarsMax()) return;
        specialsCounter++;
        if (specialsCounter >= GameState.playerInfo.GetSpecialsCounterMax()) {
            specialsCounter = 0;
            specialsBars++;
        }
    }

    /// <summary>
    /// A null combo is a failed combo. The slow motion ends either way; a completed combo spends
    /// its bars, takes effect and is announced (Combo_Complete).
    /// </summary>
    public static void ComboCompleted(Player.Combo? completedCombo) {
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
        if (completedCombo == null) {
            return;
        }
        instance.ActivateCombo((Player.Combo)completedCombo);
        Event_Speaker.Broadcast(Event_Trigger.Combo_Complete, completedCombo);
    }

    private void ActivateCombo(Player.Combo combo) {
        specialsBars -= GameState.ComboInfo.GetComboBarCost(combo);
        Vector3 aimDir = InputHandler.GetMovementVectorNormalized();
        if (aimDir == Vector3.zero) aimDir = lastMoveDir;
        switch (combo) {
            case Combo.Spike:
                // The effect is the reach and the width of the wedge in front of the knight.
                float[] spike = (float[])GameState.comboInfo.GetEffect(Combo.Spike);
                PlayAnimForced(aimDir, UnitAnimType.ComboSpike);
                List<ITargetable> targetList = new List<ITargetable>();
                foreach (ITargetable target in GetEnemiesInRange(spike[0])) {
                    if (MyUtils.IsPosInsideFov(GetPosition(), aimDir, target.GetPosition(), spike[1])) targetList.Add(target);
                }
                KillWithCombo(targetList, combo);
                break;
            case Combo.Whirlwind:
                // The effect is the reach all around the knight.
                PlayAnimForced(aimDir, UnitAnimType.ComboWhirlwind);
                KillWithCombo(GetEnemiesInRange((float)GameState.comboInfo.GetEffect(Combo.Whirlwind)), combo);
                break;
            case Combo.Flurry:
                // A flurry of blows on the closest enemy in reach; a knight takes one hit per the
                // effect's count (Hero.DamagePlayerCombo).
                PlayAnimForced(aimDir, UnitAnimType.ComboFlurry);
                ITargetable closest = GetClosest(GetEnemiesInRange(ATTACK_RANGE));
                if (closest != null) KillWithCombo(new List<ITargetable> { closest }, combo);
                break;
            case Combo.Healing:
                PlayAnimForced(aimDir, UnitAnimType.ComboHeal);
                health = Mathf.Min(healthMax, health + (int)GameState.comboInfo.GetEffect(Combo.Healing));
                break;
            case Combo.Shield:
                // The effect is how many seconds the barrier stands.
                PlayAnimForced(aimDir, UnitAnimType.ComboShield);
                Combo_Shield.Spawn(transform, (float)GameState.comboInfo.GetEffect(Combo.Shield));
                break;
            case Combo.Inspire:
                // The effect is the reach and the health the friendly soldiers in it are given.
                float[] inspire = (float[])GameState.comboInfo.GetEffect(Combo.Inspire);
                PlayAnimForced(aimDir, UnitAnimType.ComboBoostMinions);
                foreach (Unit unit in Unit.friendlyList) {
                    if (Vector3.Distance(GetPosition(), unit.GetPosition()) <= inspire[0]) unit.SetHealth((int)inspire[1]);
                }
                break;
            case Combo.Earthshatter:
                // The effect is the reach and how far the enemies in it are thrown before they
                // lie stunned.
                float[] earthshatter = (float[])GameState.comboInfo.GetEffect(Combo.Earthshatter);
                PlayAnimForced(aimDir, UnitAnimType.ComboEarthshatter);
                GameHandler.ShakeCamera(2f, .3f);
                foreach (ITargetable target in GetEnemiesInRange(earthshatter[0])) {
                    target.Knockback(GetPosition(), earthshatter[1]);
                    target.GetStunned();
                }
                break;
            case Combo.SuperSlash:
                PlayAnimForced(aimDir, UnitAnimType.ComboSuperSlashStart);
                new Combo_SuperSlash(aimDir, (float)GameState.comboInfo.GetEffect(Combo.SuperSlash));
                break;
        }
    }

    /// <summary>
    /// Soldiers caught stop and wait; the blow lands 0.3 s later, on knights as well.
    /// </summary>
    public static void KillWithCombo(List<ITargetable> targetList, Player.Combo combo) {
        foreach (ITargetable target in targetList) {
            if (target is Unit) ((Unit)target).PrepareToDieFromCombo();
        }
        FunctionTimer.NewTimer(() => {
            foreach (ITargetable target in targetList) {
                if (!target.IsDead()) target.DamagePlayerCombo(combo);
            }
        }, .3f);
    }

    /// <summary>
    /// A matched combo the bars cannot pay for sounds wrong.
    /// </summary>
    public void TestEnoughComboBars(Player.Combo combo) {
        if (!CanActivateCombo(combo)) {
            Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
        }
    }

    public bool CanActivateCombo(Player.Combo combo) {
        return specialsBars >= GameState.ComboInfo.GetComboBarCost(combo);
    }

    public int GetSpecialsBars() {
        return specialsBars;
    }

    // Hits taken

    /// <summary>
    /// Damage from a trap.
    /// </summary>
    public static void Damage() {
        instance.TakeDamage(10, instance.GetPosition());
    }

    /// <summary>
    /// Hits do nothing while invulnerable, dashing or dead.
    /// </summary>
    private void TakeDamage(int amount, Vector3 from) {
        if (b_Invulnerable || dashTimer > 0f || IsDead()) return;
        health -= amount;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - from);
        if (health <= 0) {
            Die();
        }
    }

    /// <summary>
    /// The fallen knight counts as a player death and the battle goes on in slow motion until he
    /// comes back at his start, 3 s later, for 20 of the army's soldiers. Once the battle is over
    /// he stays down.
    /// </summary>
    private void Die() {
        MapResults.Trigger(MapResults.Type.PlayerDeath);
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.Player_Dead);
        Window_Combo.CancelCombo(true);
        StopSoundFootsteps();
        transform.localScale = Vector3.zero;
        FunctionTimer.NewTimer(() => {
            if (MapResults.IsMapOver()) return;
            TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
            GameHandler.mapArmiesFighting.armyPlayer.PlayerRespawned();
            Window_Info.RefreshReinforcementAmount();
            health = healthMax;
            transform.position = spawnPosition;
            transform.localScale = Vector3.one;
        }, RESPAWN_TIME, true);
    }

    /// <summary>
    /// A wrong button against a dueling knight's attack: his blow stuns.
    /// </summary>
    public void GetStunnedHero() {
        GetStunned();
    }

    /// <summary>
    /// A dueling knight waking up throws the player back out of his reach (15).
    /// </summary>
    public void GetKnockedBackByHero() {
        KnockbackFromDuelingHeroes(15f);
    }

    /// <summary>
    /// Touching an idle dueling knight: the caller deals the damage, and the touch pushes the
    /// player back a little.
    /// </summary>
    public void GetAttackedByHeroIdle() {
        KnockbackFromDuelingHeroes(5f);
    }

    private void KnockbackFromDuelingHeroes(float distance) {
        foreach (Hero hero in Hero.instanceList) {
            if (hero.IsDueling()) Knockback(hero.GetPosition(), distance);
        }
    }

    public static void StopSoundFootsteps() {
        if (instance != null && instance.soundFootsteps.isPlaying) {
            instance.soundFootsteps.Pause();
        }
    }

    /// <summary>
    /// Plays the knight's clip of that type facing dir; asking again for the same clip leaves it
    /// running.
    /// </summary>
    public void PlayAnim(Vector3 dir, UnitAnimType animType) {
        if (animType == activeAnimType && UnitAnimation_Base.GetAngleFromVector(dir) == activeAngle) {
            return;
        }
        PlayAnimForced(dir, animType);
    }

    private void PlayAnimForced(Vector3 dir, UnitAnimType animType) {
        activeAnimType = animType;
        activeAngle = UnitAnimation_Base.GetAngleFromVector(dir);
        unitSkeleton.PlayAnim(UnitAnimation_Base.GetUnitAnim(animType, activeAngle), false, 1f);
    }

    public void SetLastMovementVector(Vector3 moveDir) {
        lastMoveDir = moveDir;
    }

    // ITargetable

    public bool IsEnemy() {
        return false;
    }

    public bool IsPlayer() {
        return true;
    }

    public bool IsDead() {
        return health <= 0;
    }

    public bool IsNeutral() {
        return false;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public float GetSize() {
        return 0f;
    }

    /// <summary>
    /// The player's own buttons never hit the player.
    /// </summary>
    public bool Damage(Player.GamepadButton gamepadButton) {
        return false;
    }

    public void DamagePlayerCombo(Player.Combo combo) {
    }

    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        TakeDamage(damageInfo.player, attacker.GetPosition());
    }

    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        TakeDamage(damageInfo.player, attackerObject.GetPosition());
    }

    /// <summary>
    /// The push is cut short at the first obstacle, as for units.
    /// </summary>
    public void Knockback(Vector3 from, float distance) {
        Vector3 dir = (GetPosition() - from).normalized;
        dir.z = 0;
        RaycastHit2D raycastHit2d = Physics2D.Raycast(GetPosition(), dir, distance, GameHandler.layerMaskExceptObjects);
        if (raycastHit2d.collider != null) {
            distance = raycastHit2d.distance;
        }
        transform.position += dir * distance;
    }

    /// <summary>
    /// A stun holds the knight for 1 s and cancels a combo being entered.
    /// </summary>
    public void GetStunned() {
        if (b_Invulnerable) return;
        stunnedTimer = 1f;
        Window_Combo.CancelCombo(true);
    }

    public float GetMoveSpeed() {
        return moveSpeed;
    }

    public Vector3 GetMoveVector() {
        return moveVector;
    }

    public Transform GetTransform() {
        return transform;
    }

    public bool CanBeTargeted() {
        return !IsDead();
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

    /// <summary>
    /// At most 5 attackers, as for the knights.
    /// </summary>
    public bool CanAddAttacker() {
        return attackerCount < ATTACKERS_MAX;
    }
}
