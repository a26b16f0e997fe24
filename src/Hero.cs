/*
 * Drives one hero unit through battlefield AI that follows orders, chases and attacks targets,
 * retreats and respawns. Enemy heroes also have a button-sequence health that the player must type
 * in to wound them, and any hero can fight a staged duel against the player. Setup runs Awake,
 * then SetOvermapHero or SetHeroInfo (which calls MyAwake and SetupStarterValues), then Start,
 * which takes a first order from RequestOrder. Each frame Update runs UpdateTimers and then acts
 * on the single state field, while Event_Callback re-checks the order on periodic ticks. Every
 * hero joins the static instanceList, which the static queries at the end scan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;
using Pathfinding;

public class Hero : MonoBehaviour, ICounterable, IFollowable, ITargetable {

    /// <summary>
    /// Registry of heroes of both teams. Awake adds each hero to it, and the static queries at the
    /// end of the class iterate it. Some of those queries skip dead heroes and some do not.
    /// </summary>
    public static List<Hero> instanceList;

    /// <summary>
    /// Has to run before any hero's Awake, because Awake adds to this list. Calling it again
    /// replaces the list, so every hero registered before is dropped from the static queries.
    /// </summary>
    public static void Init_Static() {
        instanceList = new List<Hero>();
    }

    /// <summary>
    /// A value type, so assigning it to activeOrder copies pos and the capturePoint reference,
    /// while posList still refers to the same list.
    /// </summary>
    public struct Order {
        /// <summary>
        /// Decides which branch of UpdateBehaviourType and of the Time_Tick_10 handler applies.
        /// </summary>
        public OrderBehaviour orderBehaviour;
        /// <summary>
        /// Null for wilderness and convoy patrols and for the hold-in-place fallback.
        /// UpdateBehaviourType then stops the hero on the default and village node branches instead
        /// of walking to pos.
        /// </summary>
        public CapturePoint capturePoint;

        /// <summary>
        /// Current destination. Roaming and TeleportBehaviourType overwrite it in place on
        /// activeOrder.
        /// </summary>
        public Vector3 pos;
        /// <summary>
        /// Pool of roam destinations, set only by the patrol branches that roam. Code that picks
        /// from it indexes with Random.Range(0, Count), so the list must not be empty.
        /// </summary>
        public List<Vector3> posList;
    }

    public enum OrderBehaviour {
        Patrol,
        Defend,
        Attack,
        Follow,
    }

    /// <summary>
    /// Update switches on this every frame. Dead lasts one frame only, because its branch calls
    /// DestroySelf, which moves the hero to Dead_Already.
    /// </summary>
    private enum State {
        Wait,
        ForcedMovement,
        LookingForTarget,
        Chasing,
        Attacking,
        Stunned,
        Dead,
        Dead_Already,
        Retreating,
        PlayingAnimForced,
        DuelingPlayer_Idle,
        DuelingPlayer_Attacking,
        DuelingPlayer_Vulnerable,
        DuelingPlayer_WakeUp,
        Executing_Hero_Action,
    }

    private Overmap_Hero overmapHero;
    private Headquarters headquarters;
    /// <summary>
    /// Set true by DestroySelf and cleared by Respawn. IsDead reads this flag rather than the
    /// state.
    /// </summary>
    public bool dead;
    private float waitTimer;
    /// <summary>
    /// Can drop below zero, since the Damage overloads subtract without a clamp.
    /// FlashHealthBarDamage clamps only its own copy.
    /// </summary>
    private int health;
    private int healthMax;
    private float healthRegenTimer;
    private float arrowsDeflectedRecoveryTimer;
    /// <summary>
    /// Projectiles deflected in the current window. TryDeflectArrows raises it up to
    /// arrowsDeflectedMax, and UpdateTimers lowers it by one every 3 seconds.
    /// </summary>
    private int arrowsDeflected;
    private int arrowsDeflectedMax;
    private float baseSpeed;
    private Vector3 spawnPos;
    private Vector3 retreatPos;
    private UnitSkeleton unitSkeleton;
    private UnitAnimation_Hero unitAnimation;
    private UnitWalker unitWalker;
    protected GameObject visualUnit_Stopped;
    protected Transform healthButtonsTrans;
    /// <summary>
    /// Counts down only in the Chasing branch. A new hero action can start only once it reaches
    /// zero.
    /// </summary>
    private float attackTimer;
    private float stunnedTimer;
    private float roamTimer;
    private Hero_Action activeHeroAction;
    private Damage_Info damageInfo;
    public ITargetable target;
    private State state;
    private List<HeroAttack> activeAttackPattern;
    private List<List<HeroAttack>> attackPatternList;
    private HeroAttack activeHeroAttack;
    private HeroVulnerability activeHeroVulnerability;
    private List<HeroVulnerability> heroVulnerabilityList;
    private Hero_Health activeHeroHealth;
    /// <summary>
    /// Length of each random X/Y health sequence that SetupHeroHealth builds.
    /// </summary>
    private int heroHealthSize;
    /// <summary>
    /// Hit points removed each time the player completes a whole health sequence or lands a combo.
    /// </summary>
    private int heroHealthAmountPerCombo;
    private float duelingVulnerableTimer;
    private Vector3 aimDir;
    /// <summary>
    /// Written by SetAttackAngle, SetInvulnerableAngle, ActivateNextAttack and the duel-attacking
    /// branch of Update. The vulnerable check in PlayerPressed reads whichever of them wrote last.
    /// </summary>
    private int aimAngle;
    /// <summary>
    /// Width in degrees of the invulnerable cone. Damage(GamepadButton) and the vulnerable check in
    /// PlayerPressed both read it.
    /// </summary>
    private int angleInvuln;
    private Vector3 invulnAimDir;
    private Vector3 lastPlayerAttackDir;
    private float refreshHeroInvulnAngleTimer;
    private AudioSource soundFootsteps;
    private Transform invulnerableAngleTrans;
    private AngleMeshMaker invulnerableAngleMeshMaker;
    private Transform attackAngleTrans;
    private AngleMeshMaker attackAngleMeshMaker;
    private Transform dodgeAngleTrans;
    private int dodgeAngle;
    private int dodgeAngleAmount;
    private float idleTimer;
    private float wakeUpTimer;
    private float difficultyModifierAttackSpeed;
    /// <summary>
    /// A per-phase step that PlayerPressed adds to difficultyModifierAttackSpeed each time a
    /// vulnerability phase is beaten.
    /// </summary>
    private float difficultyModifierPerPhaseAttackSpeed;
    private float difficultyModifierVulnerableTimer;
    private float difficultyModifierPerPhaseVulnerableTimer;
    /// <summary>
    /// Added to difficultyModifierVulnerableTimer whenever a vulnerable window runs out.
    /// ActivateNextAttack divides the window length by that modifier.
    /// </summary>
    private float difficultyModifierFailAddition;
    private float minionAttackSpeed;
    private Squad playerSquad;
    private IFollowable followable;
    private Squad followerSquad;
    private float respawnTimer;
    private Order activeOrder;
    public Hero_Info heroInfo;
    /// <summary>
    /// Multicast delegate rebuilt by each SetupVisualHealthButtons call. It holds one
    /// sprite-refresh closure per displayed button.
    /// </summary>
    private MyUtils.DelVoid singleOnChangeInput;
    protected int attackerCount;
    /// <summary>
    /// Holds the next Time.time at which a target re-evaluation is allowed. It is not a countdown.
    /// </summary>
    private float getBetterTargetTimer;

    /// <summary>
    /// Registers the instance and caches child objects by name. The children Body,
    /// InvulnerableAngle, AttackAngle, DodgeAngle, Attacking and Stunned must exist, because Find
    /// returning null throws here. VisualUnit_Stopped is looked up with a null check, but the
    /// movement helpers later use it without one.
    /// </summary>
    private void Awake() {
        // Init_Static must have created instanceList before the first hero wakes, or this Add
        // throws.
        instanceList.Add(this);
        dead = false;

        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();

        unitAnimation = transform.GetComponent<UnitAnimation_Hero>();
        unitWalker = transform.GetComponent<UnitWalker>();

        // Setup visual health buttons
        GameObject healthButtonsGO = new GameObject();
        healthButtonsGO.name = "HealthButtons";
        healthButtonsTrans = healthButtonsGO.transform;
        healthButtonsTrans.parent = transform;
        healthButtonsTrans.localPosition = Vector3.zero;
        healthButtonsTrans.localScale = Vector3.one;

        if (transform.Find("VisualUnit_Stopped") != null) {
            visualUnit_Stopped = transform.Find("VisualUnit_Stopped").gameObject;
        }
        if (visualUnit_Stopped != null) {
            visualUnit_Stopped.SetActive(false);
        }

        invulnerableAngleTrans = transform.Find("InvulnerableAngle");
        invulnerableAngleMeshMaker = invulnerableAngleTrans.GetComponent<AngleMeshMaker>();
        invulnerableAngleTrans.gameObject.SetActive(false);

        attackAngleTrans = transform.Find("AttackAngle");
        attackAngleMeshMaker = attackAngleTrans.GetComponent<AngleMeshMaker>();
        attackAngleTrans.gameObject.SetActive(false);

        dodgeAngleTrans = transform.Find("DodgeAngle");
        dodgeAngleTrans.gameObject.SetActive(false);

        // A random start delay of 0 to 0.5 seconds keeps heroes spawned together from starting
        // their first action on the same frame.
        attackTimer = UnityEngine.Random.Range(0f, 0.5f);
        stunnedTimer = 0f;

        state = State.LookingForTarget;

        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);

        transform.GetComponent<UnitAnimation_Hero>().hero = this;

        // At most four projectiles deflected per window. UpdateTimers restores one slot every 3
        // seconds.
        arrowsDeflectedMax = 4;

        // Event_Callback receives the First_Tick and Time_Tick_10 events through this. OnDestroy
        // removes the same listener.
        Event_Speaker.Add_Listener(Event_Callback, "Hero");
    }

    /// <summary>
    /// Reads heroInfo, so it can only run after SetHeroInfo has stored it. It is called at the end
    /// of that method's own setup.
    /// </summary>
    public void MyAwake() {
        healthMax = heroInfo.health;
        heroHealthSize = heroInfo.heroHealthSize;
        heroHealthAmountPerCombo = heroInfo.healthAmountPerCombo;
        // Bar width grows with max health: healthMax 40 gives an x scale of 5, and healthMax 8
        // gives 1.
        transform.Find("HPBar").localScale = new Vector3(healthMax / 8f, transform.Find("HPBar").localScale.y);

        transform.Find("Minimap").GetComponent<SpriteRenderer>().material = IsEnemy() ? SpriteHolder.instance.m_Minimap_Purple : SpriteHolder.instance.m_Minimap_Cyan;

        // Must come before SetupVisualHealthButtons, because SetupStarterValues creates
        // activeHeroHealth through SetupHeroHealth and the button display reads it.
        SetupStarterValues();

        SetupVisualHealthButtons();
    }

    public int GetSquadUnitMaxAmount() {
        return heroInfo.squadMaxUnitAmount;
    }

    /// <summary>
    /// Builds a new random sequence of heroHealthSize buttons, each X or Y with even odds. For
    /// example, size 3 can give X, Y, X. It then also rotates the invulnerable cone to a new random
    /// direction.
    /// </summary>
    private void SetupHeroHealth() {
        List<Player.GamepadButton> healthButtons = new List<Player.GamepadButton>();
        for (int i = 0; i < heroHealthSize; i++) {
            healthButtons.Add(UnityEngine.Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y);
        }
        activeHeroHealth = new Hero_Health(healthButtons);

        SetupHeroInvulnerableAngle();
    }

    private void SetupHeroInvulnerableAngle() {
        // This local aimAngle hides the field of the same name. The value only goes to
        // SetInvulnerableAngle, which turns it back into a vector.
        int aimAngle = MyUtils.GetAngleFromVector(new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)));

        SetInvulnerableAngle(GetInvulnerableAngle(), aimAngle);
    }

    private int GetInvulnerableAngle() {
        // Centers a random spread on invulnAngle. For invulnAngle 90 and a random range of 40,
        // this gives 70 plus a random amount from the 0..40 range, rounded, so roughly 70 to 110
        // degrees.
        return Mathf.RoundToInt(heroInfo.invulnAngle - heroInfo.invulnAngleRandomRange / 2f + UnityEngine.Random.Range(0, heroInfo.invulnAngleRandomRange));
    }

    /// <summary>
    /// Called after each accepted hit, so the cone keeps its direction for a full refresh period
    /// while the player keeps landing hits.
    /// </summary>
    private void ResetRefreshHeroInvulnAngleTimer() {
        refreshHeroInvulnAngleTimer = heroInfo.invulnAngleRefreshTimer;
    }

    private void Start() {
        // Marks the hero as stopped at once. IsStopped reads visualUnit_Stopped, so the movement
        // checks start from a known state.
        unitSkeleton.Init(new Sprite_Tiles(), 1f);

        StopMoving();

        // Button sprites are redrawn when the input device changes. OnDestroy unsubscribes again,
        // so destroyed heroes are not called.
        InputHandler.onChangeInput += OnChangeInput;

        // Get starting order
        ActivateOrder(RequestOrder());
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        Event_Speaker.Remove_Listener(Event_Callback, "Hero");
    }

    /// <summary>
    /// Resets everything a fresh or respawned hero needs. It puts health back to max, resets both
    /// difficulty modifiers to 1, and rebuilds the four duel vulnerability phases. It also restores
    /// the respawn countdown and rolls a new health sequence.
    /// </summary>
    private void SetupStarterValues() {
        health = healthMax;

        difficultyModifierAttackSpeed = 1f;
        difficultyModifierVulnerableTimer = 1f;

        // Dueling
        heroVulnerabilityList = new List<HeroVulnerability>();
        heroVulnerabilityList.Add(new HeroVulnerability(new List<Player.GamepadButton>{
            Player.GamepadButton.X,
            Player.GamepadButton.X,
            Player.GamepadButton.X,
        }, 90, 2f));
        heroVulnerabilityList.Add(new HeroVulnerability(new List<Player.GamepadButton>{
            Player.GamepadButton.Y,
            Player.GamepadButton.Y,
            Player.GamepadButton.Y,
        }, 90, 2f));
        heroVulnerabilityList.Add(new HeroVulnerability(new List<Player.GamepadButton>{
            Player.GamepadButton.Y,
            Player.GamepadButton.X,
            Player.GamepadButton.Y,
        }, 180, 2f));
        heroVulnerabilityList.Add(new HeroVulnerability(new List<Player.GamepadButton>{
            Player.GamepadButton.X,
            Player.GamepadButton.X,
            Player.GamepadButton.Y,
            Player.GamepadButton.Y,
        }, 180, 2.5f));

        // Reset here as well as on first setup, so each death gets the full countdown again.
        respawnTimer = heroInfo.respawnTimer;

        lastPlayerAttackDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

        SetupHeroHealth();
        // Refreshes the bar to full immediately. Without this, a respawned hero would keep the
        // empty bar from its death.
        UpdateHealthBar();
    }

    /// <summary>
    /// Respawn and DestroySelf both move the hero to this point. Unless it is set, the point is the
    /// zero vector.
    /// </summary>
    public void SetSpawnPosition(Vector3 spawnPos) {
        this.spawnPos = spawnPos;
    }

    /// <summary>
    /// Keeping the overmap hero lets DestroySelf and AddKill report to MapResults. Without it,
    /// deaths and kills go unrecorded.
    /// </summary>
    public void SetOvermapHero(Overmap_Hero overmapHero) {
        this.overmapHero = overmapHero;
        SetHeroInfo(overmapHero.heroInfo);
    }

    public void SetHeroInfo(Hero_Info heroInfo) {
        this.heroInfo = heroInfo;

        transform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = heroInfo.GetSkeletonSpriteSheet();
        if (!heroInfo.IsEnemy()) {
            transform.Find("AttackAngle").GetComponent<MeshRenderer>().material = SpriteHolder.instance.m_AttackAngleFriendly;
        }

        // Taken from the team, so it has to be set after heroInfo is stored. RequestOrder,
        // StartRetreating and TryShouldRetreatFurther all read it.
        headquarters = Headquarters.GetHeadquarters(IsEnemy());
        damageInfo = heroInfo.damageInfo;

        MyAwake();

        SetBaseSpeed(heroInfo.speed);

        // Scales the walk cycle with speed: 70 plays it at the normal rate, and 35 plays it at
        // half rate.
        unitAnimation.SetWalkFrameRateModModifier(heroInfo.speed / 70f);

        // The footstep loop is parented to the hero so it follows them, and it starts paused. The
        // end of Update plays or pauses it depending on whether unitWalker is walking.
        soundFootsteps = Sound_Manager.PlaySound(Sound.Footsteps_Hero, GetPosition(), null);
        soundFootsteps.transform.parent = transform;
        soundFootsteps.transform.localPosition = Vector3.zero;
        soundFootsteps.pitch = heroInfo.GetMovementSpeed_FootstepSoundPitch();
        soundFootsteps.Pause();
    }

    /// <summary>
    /// Has to run before health is reduced, because it reads the current health. With healthMax 10,
    /// health 6 and damage 2, oldCut is 0.6, newCut 0.4 and damagedCut 0.2. The white strip is 0.2
    /// wide, centered at -0.5 + 0.4 + 0.1 = 0 in bar space, which runs from -0.5 to 0.5.
    /// </summary>
    private void FlashHealthBarDamage(int damage) {
        int newHealth = Mathf.Max(0, this.health - damage);
        float oldCut = this.health * 1f / this.healthMax;
        float newCut = newHealth * 1f / this.healthMax;
        float damagedCut = oldCut - newCut;
        MyUtils.CreateSpriteFadeOut(transform.Find("HPBar"), new Vector3(damagedCut, 1.2f), new Vector3(-0.5f + newCut + damagedCut / 2f, 0), SpriteHolder.instance.s_White, 10160, new Color(1f, 1f, 1f), 0.5f);
    }

    private void UpdateHealthBar() {
        // Inner bar width is the health fraction. For example, 6 of 10 gives an x scale of 0.6.
        transform.Find("HPBar").Find("HPBarIn").localScale = new Vector3(health * 1f / healthMax, 1f);
    }

    /// <summary>
    /// Replays each button's closure so it picks the sprite matching the new input device.
    /// </summary>
    private void OnChangeInput() {
        if (singleOnChangeInput != null) {
            singleOnChangeInput();
        }
    }

    // Used for initial health buttons and counering
    private void SetupVisualHealthButtons() {
        // Friendly heroes show no health buttons.
        if (!IsEnemy()) return;
        SetupVisualHealthButtons(activeHeroHealth.healthButtonsTotal, activeHeroHealth.GetHealthButtonsAlpha());
    }

    /// <summary>
    /// Lays buttons out every 6 units (5 wide plus a 1-unit gap). Three buttons sit at 0, 6 and 12,
    /// and the container then shifts to x = -6 so they appear at -6, 0 and 6, centered 12 units
    /// above the hero. buttonsAlpha is indexed in step with healthButtons, so it needs at least as
    /// many entries.
    /// </summary>
    protected void SetupVisualHealthButtons(List<Player.GamepadButton> healthButtons, float[] buttonsAlpha) {
        if (healthButtons == null) healthButtons = new List<Player.GamepadButton>();

        int xPosCounter = 0;
        float size = 5f;

        // Cleared before the old sprites are destroyed, so closures for removed buttons are not
        // replayed on the next input change.
        singleOnChangeInput = null;

        // Clean up
        MyUtils.DestroyChildren(healthButtonsTrans);

        foreach (Player.GamepadButton gamepadButton in healthButtons) {
            GameObject go = new GameObject();
            go.transform.parent = healthButtonsTrans;
            go.name = "HealthButton";
            go.transform.localScale = new Vector3(size, size);
            go.transform.localPosition = new Vector3(xPosCounter * (size + 1), 0, 0);
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();

            InputHandler.ButtonAction inputButton;
            switch (gamepadButton) {
                // Any button other than the four listed falls through to the X case.
                default:
                case Player.GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
            }

            // inputButton and spriteRenderer are declared inside the loop, so each closure keeps
            // its own button. The null test also catches a renderer Unity has already destroyed.
            singleOnChangeInput += () => {
                if (spriteRenderer != null) spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
            };
            spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
            spriteRenderer.color = new Color(1f, 1f, 1f, buttonsAlpha[xPosCounter]);
            // Drawn above the red flash square, which uses 10140, so the flash shows as a backdrop
            // behind the button.
            spriteRenderer.sortingOrder = 10150;

            xPosCounter++;
        }

        healthButtonsTrans.localPosition = new Vector3(-((xPosCounter - 1) * (size + 1)) / 2f, 12f);
    }

    /// <summary>
    /// Flashes red behind the first button drawn at full alpha, then stops. The square is 1.5 times
    /// the button size, and its alpha drops by 4 per second, so it fades out in about 0.25 seconds.
    /// </summary>
    protected void FlashWrongHealthButton() {
        foreach (Transform buttonTrans in healthButtonsTrans) {
            Color buttonColor = buttonTrans.GetComponent<SpriteRenderer>().color;
            if (buttonColor.a >= 1) {
                GameObject go = new GameObject();
                go.transform.parent = buttonTrans;
                go.name = "HealthButton_Flash";
                go.transform.localScale = new Vector3(1.5f, 1.5f);
                go.transform.localPosition = Vector3.zero;
                SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
                spriteRenderer.sprite = SpriteHolder.instance.s_White;
                spriteRenderer.sortingOrder = 10140;

                Color flashColor = new Color(1f, 0f, 0f, 1f);

                FunctionUpdater.NewFunc(() => {
                    // The flash is a child of the button, so a rebuilt button row also destroys
                    // it. Returning true then ends the per-frame callback.
                    if (go == null) {
                        return true;
                    }
                    flashColor.a -= 4 * Time.deltaTime;
                    spriteRenderer.color = flashColor;
                    if (flashColor.a <= 0) {
                        GameObject.Destroy(go);
                        return true;
                    }
                    return false;
                });

                break;
            }
        }
    }

    /// <summary>
    /// Duel version: every button is drawn fully opaque, with sorting order 150 instead of 10150. A
    /// null list just clears the row, which the duel code uses to hide the buttons.
    /// </summary>
    protected void SetupVisualHealthButtons(List<Player.GamepadButton> healthButtons) {
        if (healthButtons == null) healthButtons = new List<Player.GamepadButton>();

        int xPosCounter = 0;
        float size = 5f;

        singleOnChangeInput = null;

        // Clean up
        MyUtils.DestroyChildren(healthButtonsTrans);

        foreach (Player.GamepadButton gamepadButton in healthButtons) {
            GameObject go = new GameObject();
            go.transform.parent = healthButtonsTrans;
            go.name = "HealthButton";
            go.transform.localScale = new Vector3(size, size);
            go.transform.localPosition = new Vector3(xPosCounter * (size + 1), 0, 0);
            SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();

            InputHandler.ButtonAction inputButton;
            switch (gamepadButton) {
                default:
                case Player.GamepadButton.X: inputButton = InputHandler.ButtonAction.Attack_X; break;
                case Player.GamepadButton.Y: inputButton = InputHandler.ButtonAction.Attack_Y; break;
                case Player.GamepadButton.A: inputButton = InputHandler.ButtonAction.Dash; break;
                case Player.GamepadButton.B: inputButton = InputHandler.ButtonAction.Counter; break;
            }

            singleOnChangeInput += () => {
                if (spriteRenderer != null) spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
            };
            spriteRenderer.sprite = InputHandler.GetSprite(inputButton);
            spriteRenderer.sortingOrder = 150;

            xPosCounter++;
        }

        healthButtonsTrans.localPosition = new Vector3(-((xPosCounter - 1) * (size + 1)) / 2f, 12f);
    }

    /// <summary>
    /// Looks for hostile units within 130 units first and falls back to hostile buildings in the
    /// same radius. Any target found is registered with AddAttacker, so the caller must call
    /// RemAttacker when it lets the target go.
    /// </summary>
    private ITargetable FindTarget(ITargetable ignore = null) {
        ITargetable target = null;

        if (target == null) {
            if (IsEnemy()) {
                target = Unit.GetFriendlyTarget(transform.position, 130, ignore, false);
            } else {
                target = Unit.GetEnemyTarget(transform.position, 130, ignore, false);
            }
        }

        if (target == null) {
            target = Building.GetTarget(GetPosition(), 130, !IsEnemy(), ignore);
        }

        if (target != null) {
            target.AddAttacker();
        }
        return target;
    }
    
    /// <summary>
    /// Counters projectiles from the other team within 20 units. It covers arrows, turret shots and
    /// mini-turret shots, up to the shared budget of arrowsDeflectedMax. With four arrows arriving
    /// together, all four are countered and a fifth gets through until UpdateTimers frees a slot 3
    /// seconds later.
    /// </summary>
    private void TryDeflectArrows() {
        if (arrowsDeflected < arrowsDeflectedMax) {
            foreach (Object_Arrow arrow in Object_Arrow.instanceList) {
                if (arrow.IsEnemy() == IsEnemy()) continue;
                if (!arrow.CanBeCountered()) continue;

                if (Vector3.Distance(arrow.GetPosition(), GetPosition()) < 20f) {
                    arrow.GetCountered();
                    arrowsDeflected++;

                    if (arrowsDeflected >= arrowsDeflectedMax) {
                        return;
                    }
                }
            }

            foreach (Object_TurretProjectile turretProjectile in Object_TurretProjectile.instanceList) {
                if (turretProjectile.IsEnemy() == IsEnemy()) continue;
                if (!turretProjectile.CanBeCountered()) continue;

                if (Vector3.Distance(turretProjectile.GetPosition(), GetPosition()) < 20f) {
                    turretProjectile.GetCountered();
                    arrowsDeflected++;

                    if (arrowsDeflected >= arrowsDeflectedMax) {
                        return;
                    }
                }
            }

            foreach (Object_MiniTurretProjectile miniTurretProjectile in Object_MiniTurretProjectile.instanceList) {
                if (miniTurretProjectile.IsEnemy() == IsEnemy()) continue;
                if (!miniTurretProjectile.CanBeCountered()) continue;

                if (Vector3.Distance(miniTurretProjectile.GetPosition(), GetPosition()) < 20f) {
                    miniTurretProjectile.GetCountered();
                    arrowsDeflected++;

                    if (arrowsDeflected >= arrowsDeflectedMax) {
                        break;
                    }
                }
            }
        }
    }
    
    private float GetHealthPercent() {
        // Multiplying by 1f forces float division: 3 of 10 gives 0.3, not 0.
        return health * 1f / healthMax;
    }

    /// <summary>
    /// Reverses death. It moves the hero back to the spawn point, clears the deflection and
    /// attacker counts, and restores health, buttons and scale. The scale was set to zero by the
    /// Dead branch of Update.
    /// </summary>
    private void Respawn() {
        transform.position = spawnPos;
        arrowsDeflected = 0;
        attackerCount = 0;
        dead = false;

        SetupStarterValues();
        SetupVisualHealthButtons();

        state = State.LookingForTarget;

        transform.localScale = new Vector3(1, 1, 1);
    }

    private bool IsRetreating() {
        return state == State.Retreating;
    }

    /// <summary>
    /// Heads for the own capture point nearest the hero. The list is expected to hold at least one
    /// point for retreatPos to be set.
    /// </summary>
    private void StartRetreating() {
        state = State.Retreating;
        List<CapturePoint> capturePointList = headquarters.GetCapturePointList();
        CapturePoint retreatCapturePoint = null;

        foreach (CapturePoint capturePoint in capturePointList) {
            if (retreatCapturePoint == null) {
                retreatCapturePoint = capturePoint;
            }
            else {
                if (Vector3.Distance(GetPosition(), capturePoint.GetPosition()) < 
                    Vector3.Distance(GetPosition(), retreatCapturePoint.GetPosition())) {
                    retreatCapturePoint = capturePoint;
                }
            }
        }
        retreatPos = retreatCapturePoint.GetPosition();
    }

    private bool ShouldRetreat() {
        // Together with the 0.8 threshold in CanStopRetreating this forms a gap, so the hero does
        // not flip between states. With healthMax 10, a retreat starts at 2 health (0.3 is not
        // below 0.3) and ends at 9.
        return GetHealthPercent() < 0.3f;
    }

    private bool CanStopRetreating() {
        // Also waits until 80% of the follower squad is within 100 units, so the hero does not
        // leave its units behind. A hero with no squad only needs the health condition.
        return GetHealthPercent() > 0.8f && 
            (followerSquad == null || followerSquad.GetUnitRatioAtPosition(GetPosition(), 100) > 0.8f);
    }
    
    /// <summary>
    /// Acts only while a hostile unit is within 130 units. It then moves retreatPos to the nearest
    /// own capture point at least 50 units away, which skips the point the hero is standing on.
    /// </summary>
    private void TryShouldRetreatFurther() {
        ITargetable target;
        if (IsEnemy()) {
            target = Unit.GetFriendlyTarget(GetPosition(), 130, null, false);
        } else {
            target = Unit.GetEnemyTarget(GetPosition(), 130, null, false);
        }
        if (target != null) {
            List<CapturePoint> capturePointList = headquarters.GetCapturePointList();

            // There's just one so it should remain there
            if (capturePointList.Count <= 1) return;

            CapturePoint retreatCapturePoint = null;

            foreach (CapturePoint capturePoint in capturePointList) {
                if (Vector3.Distance(GetPosition(), capturePoint.GetPosition()) < 50) {
                    // Too close, therefore ignore it
                }
                else {
                    if (retreatCapturePoint == null) {
                        retreatCapturePoint = capturePoint;
                    } else {
                        if (Vector3.Distance(GetPosition(), capturePoint.GetPosition()) <
                            Vector3.Distance(GetPosition(), retreatCapturePoint.GetPosition())) {
                            retreatCapturePoint = capturePoint;
                        }
                    }
                }
            }
            retreatPos = retreatCapturePoint.GetPosition();
        }
    }

    /// <summary>
    /// Friendly heroes patrol the wilderness roam list on wilderness nodes and get Follow on every
    /// other node type. Enemy heroes choose by node type, and the early returns set the priority:
    /// attack, then defend, then patrol. Every posList pick assumes a non-empty list.
    /// </summary>
    private Order RequestOrder() {
        Order order = new Order();

        if (!IsEnemy()) {
            switch (GameHandler.overmapNode.type) {
                case OvermapNode.Type.Wilderness: {
                    order.orderBehaviour = OrderBehaviour.Patrol;
                    order.posList = headquarters.GetWildernessRoamPositionList();
                    order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
                } break;
                default: {
                    order.orderBehaviour = OrderBehaviour.Follow;
                } break;
            }
        } else {
            switch (GameHandler.overmapNode.type) {
                // The default case covers every node type not listed below. Attack targets are
                // drawn from all capture points of the other team, not just those linked to
                // headquarters.
                default: {
                    // Attack the closest capture point held by the opponent
                    List<CapturePoint> attackCapturePointList = new List<CapturePoint>();
                    foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                        if (capturePoint.IsEnemy() != IsEnemy()) {
                            attackCapturePointList.Add(capturePoint);
                        }
                    }
                    if (attackCapturePointList.Count > 0) {
                        CapturePoint closestCapturePoint = null;
                        foreach (CapturePoint candidate in attackCapturePointList) {
                            if (closestCapturePoint == null ||
                                Vector3.Distance(GetPosition(), candidate.GetPosition()) < Vector3.Distance(GetPosition(), closestCapturePoint.GetPosition())) {
                                closestCapturePoint = candidate;
                            }
                        }
                        order.orderBehaviour = OrderBehaviour.Attack;
                        order.capturePoint = closestCapturePoint;
                        order.pos = order.capturePoint.GetPosition();
                        return order;
                    }

                    // Defend the closest capture point that needs defending
                    List<CapturePoint> defendCapturePointList = new List<CapturePoint>();
                    foreach (CapturePoint capturePoint in headquarters.GetCapturePointList()) {
                        if (capturePoint.NeedsDefending()) {
                            defendCapturePointList.Add(capturePoint);
                        }
                    }
                    if (defendCapturePointList.Count > 0) {
                        CapturePoint closestCapturePoint = null;
                        foreach (CapturePoint candidate in defendCapturePointList) {
                            if (closestCapturePoint == null ||
                                Vector3.Distance(GetPosition(), candidate.GetPosition()) < Vector3.Distance(GetPosition(), closestCapturePoint.GetPosition())) {
                                closestCapturePoint = candidate;
                            }
                        }
                        order.orderBehaviour = OrderBehaviour.Defend;
                        order.capturePoint = closestCapturePoint;
                        order.pos = order.capturePoint.GetPosition();
                        return order;
                    }

                    // Patrol around one of our own capture points
                    List<CapturePoint> capturePointList = headquarters.GetCapturePointList();
                    order.orderBehaviour = OrderBehaviour.Patrol;
                    if (capturePointList.Count == 0) {
                        // None of our own (a castle): hold where we stand
                        order.pos = GetPosition();
                        return order;
                    }
                    order.capturePoint = capturePointList[UnityEngine.Random.Range(0, capturePointList.Count)];
                    // A random direction scaled to 30–80 units, so each patrol lands on a ring
                    // around the chosen point rather than on it.
                    order.pos = order.capturePoint.GetPosition() + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * UnityEngine.Random.Range(30f, 80f);
                } break;
                // Villages never attack. They defend their own points first and otherwise patrol
                // the roam positions of a point linked to the opponent.
                case OvermapNode.Type.Village: {
                    // Is base under attack?
                    List<CapturePoint> defendCapturePointList = new List<CapturePoint>();
                    foreach (CapturePoint capturePoint in headquarters.GetCapturePointList()) {
                        if (capturePoint.NeedsDefending()) {
                            defendCapturePointList.Add(capturePoint);
                        }
                    }
                    if (defendCapturePointList.Count > 0) {
                        // Yes, defend the closest one
                        CapturePoint closestCapturePoint = null;
                        foreach (CapturePoint candidate in defendCapturePointList) {
                            if (closestCapturePoint == null ||
                                Vector3.Distance(GetPosition(), candidate.GetPosition()) < Vector3.Distance(GetPosition(), closestCapturePoint.GetPosition())) {
                                closestCapturePoint = candidate;
                            }
                        }
                        order.orderBehaviour = OrderBehaviour.Defend;
                        order.capturePoint = closestCapturePoint;
                        order.pos = order.capturePoint.GetPosition();
                        return order;
                    }

                    // No, patrol near the opponent
                    List<CapturePoint> capturePointList = headquarters.GetCapturePointListLinkedToOpponent();
                    order.orderBehaviour = OrderBehaviour.Patrol;
                    if (capturePointList.Count == 0) {
                        order.pos = GetPosition();
                        return order;
                    }
                    order.capturePoint = capturePointList[UnityEngine.Random.Range(0, capturePointList.Count)];
                    order.posList = order.capturePoint.roamPositions;
                    order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
                } break;
                case OvermapNode.Type.Wilderness:
                case OvermapNode.Type.Convoy: {
                    order.orderBehaviour = OrderBehaviour.Patrol;
                    order.posList = headquarters.GetWildernessRoamPositionList();
                    order.pos = order.posList[UnityEngine.Random.Range(0, order.posList.Count)];
                } break;
            }
        }

        return order;
    }

    /// <summary>
    /// Reacts to the global ticks that hero setup subscribes to.
    /// </summary>
    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.First_Tick: {
                // The defending side starts already in place. The hero jumps to its order position
                // and its squad follows, so it does not have to walk there on the first tick.
                if (GameHandler.overmapNode.IsDefending(IsEnemy())) {
                    switch (GameHandler.overmapNode.type) {
                        case OvermapNode.Type.Castle:
                        case OvermapNode.Type.Village:
                        case OvermapNode.Type.Outpost:
                        case OvermapNode.Type.Convoy:
                            TeleportBehaviourType();
                            if (followerSquad != null) {
                                followerSquad.TeleportToBehaviourPosition();
                            }
                            break;
                    }
                }
            } break;
            case Event_Trigger.Time_Tick_10: {
                // Orders are re-examined only while the hero is idle searching, not dead and not
                // dueling. This keeps a new order from cutting into a fight or a duel.
                if (state == State.LookingForTarget && CanRequestNewOrder()) {
                    float followerUnitDistanceRatio = followerSquad == null ? 1 : followerSquad.GetUnitRatioAtPosition(GetPosition(), 100);
                    // Waits for 80% of followers within 100 units of the hero. A hero without a
                    // squad counts as 1 and always passes.
                    if (followerUnitDistanceRatio >= 0.8f) {
                        switch (activeOrder.orderBehaviour) {
                            case OrderBehaviour.Follow:
                                break;
                            case OrderBehaviour.Patrol: {
                                    Order newOrder = RequestOrder();
                                    // Orders match on behaviour and capture point only. Wilderness
                                    // patrols have a null capture point both times, so this path
                                    // never replaces them, and the current roam target is kept.
                                    if (newOrder.orderBehaviour == activeOrder.orderBehaviour && newOrder.capturePoint == activeOrder.capturePoint) {
                                        // Do nothing, same Order
                                    } else {
                                        ActivateOrder(newOrder);
                                    }
                                }
                                break;
                            case OrderBehaviour.Defend:
                                // Once the point no longer needs defending, the hero takes a fresh
                                // order, which may be another defence, an attack or a patrol.
                                if (!activeOrder.capturePoint.NeedsDefending()) {
                                    ActivateOrder(RequestOrder());
                                }
                                break;
                            case OrderBehaviour.Attack:
                                // The target point now belongs to the hero's own team, so the
                                // attack is over.
                                if (activeOrder.capturePoint.IsEnemy() == IsEnemy()) {
                                    // No longer attacking, Request new order
                                    ActivateOrder(RequestOrder());
                                }
                                break;
                        }
                    }
                }
            } break;
            case Event_Trigger.CapturePointTaken: {

            } break;
        }
    }

    private bool CanRequestNewOrder() {
        return !IsDead() && !IsDueling();
    }

    /// <summary>
    /// Replaces the whole struct, so the destination of an order already in progress is lost.
    /// </summary>
    private void ActivateOrder(Order order) {
        activeOrder = order;
    }

    /// <summary>
    /// Only the "MovingAwayFromBuilding" key returns the hero to target searching. Any other key
    /// leaves the state as it is.
    /// </summary>
    private void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            case "MovingAwayFromBuilding": {
                    state = State.LookingForTarget;
                } break;
        }
    }

    /// <summary>
    /// Only switches state. In ForcedMovement, Update just plays the walk animation, and the state
    /// ends when ArrivedAtForceMoveTo receives "MovingAwayFromBuilding".
    /// </summary>
    public void ForceMoveTo(Vector3 pos, string str) {
        state = State.ForcedMovement;
    }

    /// <summary>
    /// Update counts waitTimer down in the Wait branch and then goes back to target searching.
    /// </summary>
    public void Wait(float waitTime) {
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

    /// <summary>
    /// Its presence adds the 80%-gathered condition to order changes and to leaving a retreat.
    /// </summary>
    public void SetFollowerSquad(Squad squad) {
        this.followerSquad = squad;
    }

    /// <summary>
    /// Supplies formation points for Follow orders when no followable is set.
    /// </summary>
    public void SetPlayerSquad(Squad squad) {
        this.playerSquad = squad;
    }

    public void SetFollowable(IFollowable followable) {
        this.followable = followable;
    }
    
    private Vector3 GetDirToPlayer() {
        // Normalized, so it gives a zero vector when the hero and the player share a position.
        return (Player.instance.GetPosition() - GetPosition()).normalized;
    }

    private Vector3 GetDirFromPlayer() {
        return (GetPosition() - Player.instance.GetPosition()).normalized;
    }

    /// <summary>
    /// While dueling, CanBeTargeted returns false, so other units skip the hero, and
    /// CanRequestNewOrder blocks order changes.
    /// </summary>
    public bool IsDueling() {
        return state == State.DuelingPlayer_Attacking || 
            state == State.DuelingPlayer_Idle ||
            state == State.DuelingPlayer_Vulnerable ||
            state == State.DuelingPlayer_WakeUp;
    }

    /// <summary>
    /// Clears attacker registrations and slows the hero to 20 for the idle phase of the duel.
    /// </summary>
    public void StartDuelingPlayer() {
        attackerCount = 0;
        StopMoving();

        SetBaseSpeed(20f);

        SetStateDuelingIdle();
    }

    private void StopDuelingPlayer() {
        // Sets a fixed speed of 35 instead of reapplying heroInfo.speed.
        SetBaseSpeed(35f);

        state = State.LookingForTarget;
        dodgeAngleTrans.gameObject.SetActive(false);
        invulnerableAngleTrans.gameObject.SetActive(false);
        SetupVisualHealthButtons(null);

        unitAnimation.PlayAnimForced(UnitAnimType.Hero_Idle, GetDirToPlayer());
    }

    private void SetStateDuelingIdle() {
        state = State.DuelingPlayer_Idle;
        SetupVisualHealthButtons(null);
        // The hero wanders for a random 2 to 8 seconds before the next attack pattern begins.
        idleTimer = UnityEngine.Random.Range(2f, 8f);
    }

    private void SetStateDuelingWakeUp() {
        state = State.DuelingPlayer_WakeUp;
        // For 2 seconds the player is pushed back if within 15 units (see the WakeUp branch of
        // Update). After that the duel returns to idle.
        wakeUpTimer = 2f;
        SetupVisualHealthButtons(null);

        unitAnimation.PlayAnimForced(UnitAnimType.Hero_Wake_Up, GetDirToPlayer());
        transform.Find("Stunned").gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Shows the attack cone with the given width and length and rotates it toward aimDir. It also
    /// overwrites the shared aimAngle field.
    /// </summary>
    public void SetAttackAngle(int angle, Vector3 aimDir, float distance) {
        attackAngleTrans.gameObject.SetActive(true);
        attackAngleMeshMaker.Setup(angle, distance);
        aimAngle = MyUtils.GetAngleFromVector(aimDir);
        attackAngleTrans.localEulerAngles = new Vector3(0, 0, aimAngle);
    }
    
    public void SetInvulnerableAngle(int angleInvuln, int aimAngle) {
        SetInvulnerableAngle(angleInvuln, MyUtils.GetVectorFromAngle(aimAngle));
    }

    /// <summary>
    /// Does nothing for friendly heroes. Otherwise it stores the width and direction that
    /// Damage(GamepadButton) tests against, and draws the cone with a 15-unit radius.
    /// </summary>
    public void SetInvulnerableAngle(int angleInvuln, Vector3 aimDir) {
        if (!IsEnemy()) return;

        this.angleInvuln = angleInvuln;
        this.invulnAimDir = aimDir;
        invulnerableAngleTrans.gameObject.SetActive(true);
        invulnerableAngleMeshMaker.Setup(angleInvuln, 15f);
        aimAngle = MyUtils.GetAngleFromVector(aimDir);
        invulnerableAngleTrans.localEulerAngles = new Vector3(0, 0, aimAngle);
    }

    public void HideInvulnerableAngle() {
        invulnerableAngleTrans.gameObject.SetActive(false);
    }
    public bool IsInvulnerableAngleActive() {
        // The cone's visibility also serves as its on/off switch for damage checks.
        return invulnerableAngleTrans.gameObject.activeSelf;
    }

    /// <summary>
    /// Blends the cone from white to its blue over 0.5 seconds. Each frame it adds the color
    /// difference times deltaTime / 0.5, then snaps to the exact end color so rounding does not
    /// leave it off.
    /// </summary>
    private void FlashInvulnerableAngle() {
        Material invulnMaterial = invulnerableAngleTrans.GetComponent<MeshRenderer>().renderer.material;
        Color colorStart = new Color(1, 1, 1, 1);
        Color colorEnd = MyUtils.GetColor255(13,95,255, 170);
        Color colorChanger = colorEnd - colorStart;
        invulnMaterial.color = colorStart;

        float timer = 0.5f;

        FunctionUpdater.NewFunc(() => {
            timer -= Time.deltaTime;
            colorStart += colorChanger / 0.5f * Time.deltaTime;
            invulnMaterial.color = colorStart;

            if (timer <= 0) {
                invulnMaterial.color = colorEnd;
                return true;
            }
            return false;
        });
    }
    
    public void HideAttackAngle() {
        attackAngleTrans.gameObject.SetActive(false);
    }

    private void SetDodgeAngle(int dodgeAngleAmount) {
        this.dodgeAngleAmount = dodgeAngleAmount;
        // Exactly 90 selects the 90-degree sprite. Any other value shows the 180-degree one.
        if (dodgeAngleAmount == 90) {
            dodgeAngleTrans.GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetSprite("Angle90");
        } else {
            dodgeAngleTrans.GetComponent<SpriteRenderer>().sprite = SpriteHolder.GetSprite("Angle180");
        }
    }

    private Vector3 GetDuelingIdlePosition() {
        // A point between 5 and 40 units from the center of the hero circle, in a random
        // direction.
        Vector3 randomDir = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized;
        return GameHandler.instance.GetHeroCirclePosition() + randomDir * UnityEngine.Random.Range(5f, 40f);
    }   

    /// <summary>
    /// Builds a pattern of three attacks. Each gets a random button from X, Y, B and A, a random
    /// shield-bash or sword animation, animation speed 1, and a dodge cone of 90 or 180 degrees at
    /// even odds.
    /// </summary>
    private void BeginAttackPattern() {
        Player.GamepadButton[] possibleButtons = new Player.GamepadButton[] { Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.B, Player.GamepadButton.A };
        UnitAnimType[] possibleAnims = new UnitAnimType[] { UnitAnimType.Hero_Shield_Bash, UnitAnimType.Hero_Sword };

        activeAttackPattern = new List<HeroAttack>();
        for (int i = 0; i < 3; i++) {
            activeAttackPattern.Add(new HeroAttack(possibleButtons[UnityEngine.Random.Range(0, possibleButtons.Length)], possibleAnims[UnityEngine.Random.Range(0, possibleAnims.Length)], 1, UnityEngine.Random.Range(0, 2) == 0 ? 90 : 180));
        }

        ActivateNextAttack();
    }

    /// <summary>
    /// Takes the next attack from the front of the pattern. When none are left, the hero becomes
    /// vulnerable instead.
    /// </summary>
    private void ActivateNextAttack() {
        if (activeAttackPattern.Count == 0) {
            // Vulnerable
            ActivateNextVulnerableHealthButtons();

            unitAnimation.PlayAnimForced(UnitAnimType.Hero_Stunned, GetDirToPlayer());
            transform.Find("Stunned").gameObject.SetActive(true);
            state = State.DuelingPlayer_Vulnerable;

            aimDir = GetDirToPlayer();
            // Overwrites the value SetInvulnerableAngle just stored. The angle check in
            // PlayerPressed compares against this form.
            aimAngle = MyUtils.GetAngleFromVector180(aimDir);
            dodgeAngleTrans.gameObject.SetActive(false);
            invulnerableAngleTrans.gameObject.SetActive(true);
            invulnerableAngleTrans.localEulerAngles = new Vector3(0, 0, aimAngle);
            // Harder phases shrink the window. A 2-second phase with modifier 1 lasts 2 seconds,
            // and with modifier 1.5 it lasts about 1.33 seconds.
            duelingVulnerableTimer = activeHeroVulnerability.vulnerableTimer / difficultyModifierVulnerableTimer;
        } else {
            // Next attack
            activeHeroAttack = activeAttackPattern[0].Clone();
            activeAttackPattern.RemoveAt(0);

            // Setup attack button visual
            List<Player.GamepadButton> healthButtons = new List<Player.GamepadButton>();
            healthButtons.Add(activeHeroAttack.gamepadButton);
            SetupVisualHealthButtons(healthButtons);

            // The animation speed multiplies by difficultyModifierAttackSpeed, so each beaten
            // phase speeds up later attacks when the per-phase step is positive.
            unitAnimation.PlayAnimForced(activeHeroAttack.unitAnimType, GetDirToPlayer(), activeHeroAttack.animSpeed * difficultyModifierAttackSpeed);
            // A dodge attack (A) shows the dodge cone pointed at the player. The player avoids it
            // by leaving that cone, not by countering.
            if (activeHeroAttack.gamepadButton == Player.GamepadButton.A) {
                SetDodgeAngle(activeHeroAttack.dodgeAngle);
                dodgeAngleTrans.gameObject.SetActive(true);

                aimDir = GetDirToPlayer();
                dodgeAngle = MyUtils.GetAngleFromVector180(aimDir);
                dodgeAngleTrans.localEulerAngles = new Vector3(0, 0, dodgeAngle);
            } else {
                dodgeAngleTrans.gameObject.SetActive(false);
            }
        }
    }

    private void ActivateNextVulnerableHealthButtons() {
        // Always uses the first remaining phase. Phases are removed only when completed, so a
        // timed-out phase comes back at the next vulnerable state.
        activeHeroVulnerability = heroVulnerabilityList[0].Clone();

        SetInvulnerableAngle(activeHeroVulnerability.angle, aimDir);

        SetupVisualHealthButtons(activeHeroVulnerability.healthButtons);
    }

    /// <summary>
    /// Receives a button press from the player and acts only in the vulnerable and attacking duel
    /// states.
    /// </summary>
    public void PlayerPressed(Player.GamepadButton gamepadButton) {
        switch (state) {
            case State.DuelingPlayer_Vulnerable: {
                    // Dueling Vulnerable
                    int playerAimAngle = MyUtils.GetAngleFromVector180(GetDirToPlayer());
                    // The difference is wrapped into -180..180: a player at 170 and a cone at -170
                    // give 340, which becomes -20.
                    int diff = playerAimAngle - aimAngle;
                    if (diff > 180) diff -= 360;
                    if (diff < -180) diff += 360;

                    // Is the player outside the invulnerable angle?
                    if (!(diff < angleInvuln / 2f && diff > -angleInvuln / 2f)) {
                        // Yes
                        if (gamepadButton == activeHeroVulnerability.healthButtons[0]) {
                            // Correct Button

                            BodyFlashRed();
                            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());

                            activeHeroVulnerability.healthButtons.RemoveAt(0);

                            if (activeHeroVulnerability.healthButtons.Count == 0) {
                                // Beat this vulnerable state, no more buttons
                                heroVulnerabilityList.RemoveAt(0);
                                if (heroVulnerabilityList.Count == 0) {
                                    // Destroy Hero
                                    state = State.Dead;
                                    transform.Find("Stunned").gameObject.SetActive(false);
                                } else {
                                    // Beat a Vulnerable state
                                    difficultyModifierAttackSpeed += difficultyModifierPerPhaseAttackSpeed;
                                    difficultyModifierVulnerableTimer += difficultyModifierPerPhaseVulnerableTimer;
                                    SetStateDuelingWakeUp();
                                    invulnerableAngleTrans.gameObject.SetActive(false);
                                }
                            } else {
                                // Show next button in health buttons
                                SetupVisualHealthButtons(activeHeroVulnerability.healthButtons);
                            }
                        } else {
                            // Wrong Button
                        }
                    }
                } break;
            case State.DuelingPlayer_Attacking: {
                    // Dueling Attacking
                    if (activeHeroAttack != null && activeHeroAttack.IsStatePreAttack()) {
                        if (activeHeroAttack.gamepadButton == gamepadButton) {
                            // Correct button
                            if (gamepadButton == Player.GamepadButton.A) {
                                // Dash, correct!
                            } else {
                                // Not Dash, successful Counter
                                SetupVisualHealthButtons(null);
                                unitAnimation.PlayAnimForced(UnitAnimType.Hero_Countered, GetDirToPlayer());
                            }
                        } else if (gamepadButton != Player.GamepadButton.A) {
                            // Wrong button
                            if (activeHeroAttack.gamepadButton == Player.GamepadButton.A) {
                                // Attack on 90/180 Angle, is the player outside the dodge angle?
                                int playerAimAngle = MyUtils.GetAngleFromVector180(GetDirToPlayer());
                                int diff = playerAimAngle - dodgeAngle;

                                if (diff > 180) diff -= 360;
                                if (diff < -180) diff += 360;

                                if (!(diff < dodgeAngleAmount / 2f && diff > -dodgeAngleAmount / 2f)) {
                                    SetupVisualHealthButtons(null);
                                    unitAnimation.PlayAnimForced(UnitAnimType.Hero_Countered, GetDirToPlayer());
                                }
                            } else {
                                // Get hit
                                Player.instance.GetStunnedHero();
                                SetupVisualHealthButtons(null);
                                unitAnimation.PlayAnimForced(UnitAnimType.Hero_Defend, GetDirToPlayer());
                            }
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// The hero jumps to the current order position, then picks the next one from posList when the
    /// order has one (the patrols of a village, a wilderness or a convoy).
    /// </summary>
    private void TeleportBehaviourType() {
        transform.position = activeOrder.pos;
        if (activeOrder.posList != null) {
            activeOrder.pos = activeOrder.posList[UnityEngine.Random.Range(0, activeOrder.posList.Count)];
        }
    }

    /// <summary>
    /// Moves the hero toward its order, depending on the node type. In each case the hero stops
    /// within 15 units of the destination and plays the idle animation there. The default node
    /// branch handles only Patrol, Defend and Attack, and an order with no capture point stands
    /// still on the default and village branches.
    /// </summary>
    private void UpdateBehaviourType() {
        switch (GameHandler.overmapNode.type) {
            default: {
                    switch (activeOrder.orderBehaviour) {
                        case OrderBehaviour.Patrol:
                        case OrderBehaviour.Defend:
                        case OrderBehaviour.Attack: {
                                if (activeOrder.capturePoint == null) {
                                    StopMoving();
                                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                } else {
                                    if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f) {
                                        if (TryStopMoving()) {
                                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                        }
                                    } else {
                                        visualUnit_Stopped.SetActive(false);
                                        unitWalker.MoveTo(activeOrder.pos);
                                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                                    }
                                }
                            } break;
                    }
                } break;
            case OvermapNode.Type.Village:
            case OvermapNode.Type.Outpost: {
                    switch (activeOrder.orderBehaviour) {
                        // With a followable, the hero restarts only when it falls more than 60
                        // units behind and stops within 15. The gap keeps it from starting and
                        // stopping every frame.
                        case OrderBehaviour.Follow: {
                                if (followable != null) {
                                    // Follow a specific target
                                    if (IsStopped()) {
                                        if (Vector3.Distance(GetPosition(), followable.GetPosition()) > 60f) {
                                            visualUnit_Stopped.SetActive(false);
                                            unitWalker.MoveTo(followable.GetPosition());
                                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                                        } else {
                                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                        }
                                    } else {
                                        if (Vector3.Distance(GetPosition(), followable.GetPosition()) < 15f) {
                                            if (TryStopMoving()) {
                                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                            } else {

                                            }
                                        } else {
                                            visualUnit_Stopped.SetActive(false);
                                            unitWalker.MoveTo(followable.GetPosition());
                                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                                        }
                                    }
                                } else {
                                    // Follow a point in the squad formation
                                    Vector3 posToFollow = playerSquad.GetHeroMoveTo(this);
                                    if (Vector3.Distance(GetPosition(), posToFollow) > 5f) {
                                        visualUnit_Stopped.SetActive(false);
                                        unitWalker.MoveTo(posToFollow, StopOnArrival);
                                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                                    } else {
                                        if (IsStopped() || TryStopMoving()) {
                                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                        }
                                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                    }
                                }
                            } break;
                        case OrderBehaviour.Patrol:
                        case OrderBehaviour.Defend:
                        case OrderBehaviour.Attack: {
                                if (activeOrder.capturePoint == null) {
                                    StopMoving();
                                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                } else {
                                    if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f) {
                                        if (TryStopMoving()) {
                                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                                        } else {

                                        }
                                    } else {
                                        visualUnit_Stopped.SetActive(false);
                                        unitWalker.MoveTo(activeOrder.pos);
                                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                                    }
                                }
                            } break;
                    } 
                } break;
            // Roam patrols walk to pos. roamTimer is only decremented here, so once it has reached
            // zero each arrival picks a new roam position at once.
            case OvermapNode.Type.Wilderness:
            case OvermapNode.Type.Convoy: {
                    if (Vector3.Distance(GetPosition(), activeOrder.pos) < 15f) {
                        if (TryStopMoving()) {
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                        } else {

                        }

                        roamTimer -= Time.deltaTime;
                        if (roamTimer <= 0f) {
                            activeOrder.pos = activeOrder.posList[UnityEngine.Random.Range(0, activeOrder.posList.Count)];
                        }
                    } else {
                        visualUnit_Stopped.SetActive(false);
                        // The path callback replaces pos with the last point of the computed path.
                        // The 15-unit arrival check then measures against where the path really
                        // ends, even when the chosen roam point cannot be reached.
                        unitWalker.MoveTo(activeOrder.pos, StopOnArrival, SetFinalMovePosition((Vector3 pos) => {
                            activeOrder.pos = pos;
                        }));
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                    }
                } break;
        }
    }

    /// <summary>
    /// Wraps a position setter into a path-calculated callback. A null path leaves the position
    /// unchanged.
    /// </summary>
    private UnitWalker.DelOnPathCalculated SetFinalMovePosition(MyUtils.DelVoid_Vector3 SetPos) {
        return (Path p) => {
            if (p != null) {
                SetPos(p.vectorPath[p.vectorPath.Count-1]);
            }
        };
    }

    private void StopOnArrival() {
        // Uses the generic Idle animation rather than Hero_Idle.
        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Idle);
    }

    /// <summary>
    /// Runs every frame before the state logic, in every state including death.
    /// </summary>
    private void UpdateTimers() {
        // -- Recover from arrows deflected
        arrowsDeflectedRecoveryTimer -= Time.deltaTime;
        if (arrowsDeflectedRecoveryTimer <= 0f) {
            // Adding 3 instead of assigning keeps any overshoot, so one deflection slot comes back
            // every 3 seconds on average.
            arrowsDeflectedRecoveryTimer += 3f;

            if (arrowsDeflected > 0) {
                arrowsDeflected--;
            }
        }

        healthRegenTimer -= Time.deltaTime;
        // -- Regen
        if (healthRegenTimer <= 0f) {
            // Regains 1 health every 2 seconds while retreating, otherwise every 5. From 2 to 9 of
            // 10 during a retreat takes 7 × 2 = 14 seconds.
            if (IsRetreating()) {
                healthRegenTimer += 2f;
            } else {
                healthRegenTimer += 5f;
            }
            if (health < healthMax) {
                health++;
            }
        }

        refreshHeroInvulnAngleTimer -= Time.deltaTime;
        // Turns the invulnerable cone to a new random direction and width each period, unless a
        // successful hit has reset the timer first.
        if (refreshHeroInvulnAngleTimer <= 0f) {
            refreshHeroInvulnAngleTimer += heroInfo.invulnAngleRefreshTimer;
            SetupHeroInvulnerableAngle();
        }

        // Is dead?
        if (IsDead() && !MapResults.IsMapOver()) {
            respawnTimer -= Time.deltaTime;
            if (respawnTimer <= 0f) {
                Respawn();
            }
        }
    }

    /// <summary>
    /// The per-frame state machine. Each branch either carries out the current state or switches to
    /// another. The footstep sound is synced to walking at the end, whatever the state.
    /// </summary>
    private void Update() {
        UpdateTimers();

        switch (state) {
            case State.DuelingPlayer_Vulnerable: {
                    // Vulnerable
                    duelingVulnerableTimer -= Time.deltaTime;
                    if (duelingVulnerableTimer <= 0) {
                        // Ran outta time
                        difficultyModifierVulnerableTimer += difficultyModifierFailAddition;
                        SetStateDuelingWakeUp();
                        invulnerableAngleTrans.gameObject.SetActive(false);
                    }
                } break;
            case State.DuelingPlayer_WakeUp: {
                    wakeUpTimer -= Time.deltaTime;
                    if (wakeUpTimer <= 0f) {
                        SetStateDuelingIdle();
                    } else {
                        // Checked every frame of the wake-up, so a player standing within 15 units
                        // is knocked back repeatedly.
                        if (Vector3.Distance(Player.instance.GetPosition(), GetPosition()) < 15) {
                            Player.instance.GetKnockedBackByHero();
                        }
                    }
                } break;
            case State.DuelingPlayer_Idle: {
                    idleTimer -= Time.deltaTime;
                    // When idle time ends, the hero stands still and starts a new three-attack
                    // pattern.
                    if (idleTimer <= 0) {
                        // Ran outta time, start Attacking
                        StopMoving();
                        state = State.DuelingPlayer_Attacking;
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                        BeginAttackPattern();
                    } else {
                        // Player damage is applied every frame the player stays within 15 units,
                        // so contact during the idle phase costs health each frame.
                        if (Vector3.Distance(Player.instance.GetPosition(), GetPosition()) < 15) {
                            Player.instance.GetAttackedByHeroIdle();
                            Player.instance.Damage(this, damageInfo);
                        } else {
                            // Move around randomly
                            if (IsStopped()) {
                                visualUnit_Stopped.SetActive(false);
                                // Wanders to a random spot near the hero circle and stops on
                                // arrival. The next random spot is chosen only once IsStopped
                                // reports true.
                                unitWalker.MoveTo(GetDuelingIdlePosition(), () => {
                                    StopMoving();
                                });
                            } else {
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                            }
                        }
                    }
                } break;
            case State.DuelingPlayer_Attacking: {
                    // Dueling Attacking
                    aimDir = GetDirToPlayer();
                    aimAngle = MyUtils.GetAngleFromVector180(aimDir);
                    
                    if (activeHeroAttack.gamepadButton == Player.GamepadButton.A) {
                        if (activeHeroAttack.IsStatePreAttack()) {
                        }
                    }
                }
                break;
            case State.PlayingAnimForced: {

                } break;
            // The hero action is stepped each frame. When its Update returns true, the target is
            // released and the hero searches again.
            case State.Executing_Hero_Action: {
                    TryDeflectArrows();
                    if (activeHeroAction.Update()) {
                        activeHeroAction = null;
                        if (target != null) target.RemAttacker();
                        target = null;
                        state = State.LookingForTarget;
                    }
                } break;
            case State.Retreating: {
                    // The hero stays at the retreat point until CanStopRetreating allows it to
                    // leave. Hostiles within 130 units can push it on to another capture point.
                    if (Vector3.Distance(GetPosition(), retreatPos) < 15f) {
                        // Arrived at retreat pos
                        if (TryStopMoving()) {
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Idle);
                        } else {

                        }

                        // Should continue retreating
                        if (CanStopRetreating()) {
                            state = State.LookingForTarget;
                        } else {
                            // Should Retreat Further
                            TryShouldRetreatFurther();
                        }
                    } else {
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveTo(retreatPos);
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                    }
                } break;
            case State.Wait: {
                    waitTimer -= Time.deltaTime;
                    if (waitTimer <= 0f) {
                        state = State.LookingForTarget;
                    }
                } break;
            case State.ForcedMovement: {
                    unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                } break;
            case State.LookingForTarget: {
                    // A target kept from an earlier state is reused. Otherwise FindTarget
                    // searches, and on success Chasing starts on the next frame.
                    if (target == null) {
                        target = FindTarget();
                    }
                    if (target != null) {
                        state = State.Chasing;
                    } else {
                        UpdateBehaviourType();
                        TryDeflectArrows();
                    }
                } break;
            case State.Chasing: {
                    // The target is dropped if dead or more than 200 units away. RemAttacker is
                    // skipped for a dead target.
                    if (IsTargetDeadOrTooFar(target)) {
                        if (!IsTargetDead(target)) target.RemAttacker();
                        target = null;
                        state = State.LookingForTarget;
                    } else {
                        TryGetBetterTargetTimer(ref target);

                        Vector3 dirToTarget = target.GetPosition() - transform.position;
                        Vector3 dir = dirToTarget.normalized;

                        // Approaches to within size + 15 and allows actions within size + 30, so a
                        // stopped hero is already in action range. A hero target has size 0:
                        // approach to 15 units, act within 30.
                        if (dirToTarget.magnitude > target.GetSize() + 15) {
                            // Get closer
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveTo(target.GetPosition());
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Hero_Walk);
                        } else {
                            // Stop here
                            if (IsStopped()) {
                                unitAnimation.MovementDir(dir, UnitAnimType.Hero_Idle);
                            } else {
                                if (TryStopMoving()) {
                                    unitAnimation.MovementDir(dir, UnitAnimType.Hero_Idle);
                                } else {
                                    // Leaves the Chasing branch for this frame, skipping the
                                    // attack check and deflection.
                                    break;
                                }
                            }
                        }

                        attackTimer -= Time.deltaTime;
                        if (dirToTarget.magnitude < target.GetSize() + 30 && attackTimer <= 0f) {
                            if (IsStopped()) {
                                // Starts an action only once attackTimer has reached zero, and
                                // only after the hero has stopped.
                                PickNewHeroAction();
                            } else {
                                if (TryStopMoving()) {
                                    PickNewHeroAction();
                                } else {
                                    break;
                                }
                            }
                        }

                        TryDeflectArrows();
                    }
               } break;
            case State.Attacking: {
                    if (IsTargetDead(target)) {
                        CancelAttack();
                        target = null;
                        state = State.LookingForTarget;
                    } else {
                        unitWalker.StopMoving();

                        // A target beyond size + 30 ends the attack and sends the hero back to
                        // chasing.
                        if (Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30) {
                            CancelAttack();
                        } else {
                            Vector3 dirToTarget = target.GetPosition() - transform.position;
                            Vector3 dir = dirToTarget.normalized;

                            unitAnimation.UpdateAnimDir(UnitAnimType.Hero_Sword, dir, minionAttackSpeed);
                        }

                        TryDeflectArrows();
                    }
                } break;
            case State.Stunned: {
                    stunnedTimer -= Time.deltaTime;
                    if (stunnedTimer <= 0f) {
                        // StunOver returns to Chasing with the target kept.
                        StunOver();
                    }
                } break;
            case State.Dead: {
                    // Remove attacker
                    if (target != null) target.RemAttacker();
                    target = null;

                    DestroySelf();
                    // Zero scale hides the hero until Respawn restores it.
                    transform.localScale = Vector3.zero;
                    Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 0, 0, new Vector3(6, 6, 0));
                } break;
            case State.Dead_Already: {

                } break;
        }

        if (unitWalker.IsWalking()) {
            if (!soundFootsteps.isPlaying) soundFootsteps.Play();
        } else {
            if (soundFootsteps.isPlaying) soundFootsteps.Pause();
        }
    }

    /// <summary>
    /// Plays the intro on unscaled time, so it runs even when the game's time scale is zero.
    /// OnAnimComplete for Hero_Intro then returns the hero to target searching.
    /// </summary>
    public void PlayAnimHeroIntro() {
        // Clean up
        activeHeroAction = null;
        if (target != null) target.RemAttacker();
        target = null;

        state = State.PlayingAnimForced;
        unitAnimation.PlayAnimForced(UnitAnimType.Hero_Intro, new Vector3(0, -1));
        unitAnimation.SetUseUnscaledTime(true);
    }

    // Access General Anim CallBack functions
    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        if (activeHeroAction != null) {
            activeHeroAction.OnAnimComplete(unitAnimtype);
        } else {
            switch (unitAnimtype) {
                case UnitAnimType.Hero_Sword: {
                        unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
                    }
                    break;
                case UnitAnimType.Hero_Intro: {
                        Debug.Log("Hero Intro end");
                        state = State.LookingForTarget;
                        unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
                    }
                    break;
            }
        }
    }

    // Access General Anim CallBack functions
    public void OnAnimTrigger(string trigger) {
        if (activeHeroAction != null) {
            activeHeroAction.OnAnimTrigger(trigger);
        } else {
            switch (trigger) {
                case "SHIELD_BASH_HIT":
                case "SWORD_HIT":
                    Attack_Hit();
                    break;
            }
        }
    }

    /// <summary>
    /// heroInfo builds the action from this hero, its animation and the current target. The
    /// Executing_Hero_Action branch of Update then steps it each frame.
    /// </summary>
    public void PickNewHeroAction() {
        StopMoving();
        activeHeroAction = heroInfo.SpawnHeroAction(this, unitAnimation, target);
        state = State.Executing_Hero_Action;
    }
    
    /// <summary>
    /// Damages the current target with the hero's damageInfo, if there is one, and hides the attack
    /// indicator.
    /// </summary>
    public void Attack_Hit() {
        if (target != null) {
            target.Damage(this, damageInfo);
        }
        transform.Find("Attacking").gameObject.SetActive(false);
    }

    /// <summary>
    /// Stops the hero for 6 seconds and drops any running action and both cones.
    /// </summary>
    private void StunStart() {
        unitWalker.StopMoving();

        state = State.Stunned;
        stunnedTimer = 6f;
        activeHeroAction = null;

        HideInvulnerableAngle();
        HideAttackAngle();

        unitAnimation.PlayAnim(UnitAnimType.Hero_Idle);
        transform.Find("Stunned").gameObject.SetActive(true);
    }

    private void StunOver() {
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    private bool CanGetStunned() {
        // Returns false in every case, so the bodies of GetStunned and GetCountered are skipped.
        return false;
    }
    
    public void GetStunned() {
        if (CanGetStunned()) {
            CancelAttackIfAttacking();
            StunStart();
        }
    }

    /// <summary>
    /// Would push the hero 20 units directly away from the player before stunning it.
    /// </summary>
    public void GetCountered() {
        if (CanGetStunned()) {
            if (state == State.Attacking) {
                CancelAttack();
            }

            Vector3 aimDir = Player.instance.GetPosition() - transform.position;

            transform.position += -aimDir.normalized * 20;

            StunStart();
        }
    }

    public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        Damage(attackerObject, damageInfo.hero);
    }

    /// <summary>
    /// Arrows deal 1 extra damage. Reaching zero health sets Dead, and the next Update finishes the
    /// death.
    /// </summary>
    public void Damage(ITargetableObject attackerObject, int dmgAmount) {
        if (attackerObject is Object_Arrow) {
            dmgAmount += 1;
        }

        FlashHealthBarDamage(dmgAmount);
        health -= dmgAmount;
        UpdateHealthBar();

        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());

        if (health <= 0) {
            state = State.Dead;
        } else {
            BodyFlashRed();
        }
    }

    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        Damage(attacker, damageInfo.hero);
    }

    /// <summary>
    /// Same as the overload above, without the arrow bonus. Damage(GamepadButton) and
    /// DamagePlayerCombo route their per-combo damage through this method.
    /// </summary>
    public void Damage(ITargetable attacker, int dmgAmount) {
        FlashHealthBarDamage(dmgAmount);
        health -= dmgAmount;
        UpdateHealthBar();

        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());

        if (health <= 0) {
            state = State.Dead;
        } else {
            BodyFlashRed();
        }
    }

    /// <summary>
    /// A sword press from the player. Returns true only when the press counts as a hit.
    /// </summary>
    public bool Damage(Player.GamepadButton gamepadButton) {
        if (IsDead()) return false;

        // Damage Hero's health
        if (!IsInvulnerableAngleActive() || 
            !MyUtils.IsPosInsideFov(GetPosition(), invulnAimDir, Player.instance.GetPosition(), angleInvuln)) {
            if (activeHeroHealth.Damage(gamepadButton)) {
                ResetRefreshHeroInvulnAngleTimer();
                lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();

                SetupVisualHealthButtons();

                // A completed sequence removes heroHealthAmountPerCombo health. With 10 health and
                // 2 per sequence, the fifth completed sequence kills the hero, and each earlier
                // one rolls a fresh sequence.
                if (activeHeroHealth.IsDepleted()) {
                    Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
                    Damage(Player.instance, heroHealthAmountPerCombo);
                    if (IsDead()) {
                        // Nothing here
                    } else {
                        SetupHeroHealth();
                        SetupVisualHealthButtons();
                    }
                } else {
                    Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
                }

                return true;
            } else {
                FlashWrongHealthButton();
                Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
                return false;
            }
        } else {
            FlashInvulnerableAngle();
            Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
            Player.instance.Knockback(GetPosition(), 5f);
            return false;
        }
    }

    /// <summary>
    /// Combos skip both the invulnerable cone and the button sequence and deal per-combo damage
    /// directly.
    /// </summary>
    public void DamagePlayerCombo(Player.Combo combo) {
        switch (combo) {
            case Player.Combo.Spike: {
                    ResetRefreshHeroInvulnAngleTimer();
                    lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
                    Damage(Player.instance, heroHealthAmountPerCombo);
                } break;
            case Player.Combo.Whirlwind: {
                    ResetRefreshHeroInvulnAngleTimer();
                    lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
                    Damage(Player.instance, heroHealthAmountPerCombo);
                } break;
            case Player.Combo.Flurry: {
                    ResetRefreshHeroInvulnAngleTimer();
                    lastPlayerAttackDir = Player.instance.GetPosition() - GetPosition();
                    // The Flurry effect is cast to int before multiplying, so 2.5 becomes 2.
                    Damage(Player.instance, heroHealthAmountPerCombo * (int)GameState.comboInfo.GetEffect(Player.Combo.Flurry));
                } break;
        }
    }

    /// <summary>
    /// Returns to Chasing rather than target searching, so the current target is kept.
    /// </summary>
    private void CancelAttack() {
        state = State.Chasing;
        transform.Find("Attacking").gameObject.SetActive(false);
    }

    private void CancelAttackIfAttacking() {
        if (state == State.Attacking) {
            CancelAttack();
        }
    }

    /// <summary>
    /// Sets a random 0.5 to 2 second delay before the next action and shows the attack indicator at
    /// half opacity.
    /// </summary>
    private void Attack() {
        attackTimer = UnityEngine.Random.Range(0.5f, 2f);
        state = State.Attacking;
        transform.Find("Attacking").localScale = new Vector3(3, 3, 1.0f);
        transform.Find("Attacking").GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
        transform.Find("Attacking").gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the cones and buttons, moves the hero to the spawn point, records the death with
    /// MapResults when an overmap hero is set, and broadcasts Hero_Died. Dead_Already keeps this
    /// from running again on later frames.
    /// </summary>
    protected void DestroySelf() {
        dead = true;
        HideInvulnerableAngle();
        HideAttackAngle();

        transform.Find("Attacking").gameObject.SetActive(false);
        // Send it back to spawn
        transform.position = spawnPos;

        SetupVisualHealthButtons(null);

        state = State.Dead_Already;

        if (overmapHero != null) {
            MapResults.AddDeathOvermapHero(overmapHero);
        }

        Event_Speaker.Broadcast(Event_Trigger.Hero_Died, this);
    }

    public void AddKill() {
        if (overmapHero != null)
            MapResults.AddKillOvermapHero(overmapHero);
    }
    
    public void SetBaseSpeed(float baseSpeed) {
        this.baseSpeed = baseSpeed;
        unitWalker.SetSpeed(baseSpeed);
    }

    public bool CanBeCountered() {
        return true;
    }

    public Vector3 GetPosition() {
        // Unity's null check catches a destroyed transform and returns the origin.
        if (transform == null) {
            return Vector3.zero;
        }
        return transform.position;
    }

    /// <summary>
    /// Player counters reach this hero from up to 40 units away.
    /// </summary>
    public float GetMaxCounterDistance() {
        return 40f;
    }

    public int GetCounterPriority() {
        return 10;
    }

    public bool IsEnemy() {
        return heroInfo.isEnemy;
    }

    public bool IsPlayer() {
        return false;
    }

    public bool IsDead() {
        return dead;
    }

    public bool IsNeutral() {
        return false;
    }

    /// <summary>
    /// Range checks in Chasing use this as the extra reach. Other heroes add 0, unless a subclass
    /// overrides it.
    /// </summary>
    public virtual float GetSize() {
        return 0f;
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

    /// <summary>
    /// At most five attackers can register with the hero at once.
    /// </summary>
    public bool CanAddAttacker() {
        return attackerCount < 5;
    }
    
    public float GetMoveSpeed() {
        return unitWalker.GetSpeed();
    }

    /// <summary>
    /// Zero while stopped, otherwise the walker's last step direction.
    /// </summary>
    public Vector3 GetMoveVector() {
        if (IsStopped()) {
            return Vector3.zero;
        }
        return unitWalker.GetLastMoveDir();
    }

    public Transform GetTransform() {
        return transform;
    }

    public bool CanBeTargeted() {
        return !IsDueling();
    }

    /// <summary>
    /// Pushes away from the given point in the 2D plane. The distance is cut to the raycast hit, so
    /// the hero stops at a wall instead of passing through it.
    /// </summary>
    public void Knockback(Vector3 from, float distance) {
        Vector3 dir = (transform.position - from).normalized;
        dir.z = 0;
        RaycastHit2D raycastHit2d = TestRaycast(dir, distance);
        if (raycastHit2d.collider != null) {
            distance = raycastHit2d.distance;
        }

        transform.position += dir * distance;
    }

    private RaycastHit2D TestRaycast(Vector3 dir, float distance) {
        return TestRaycast(GetPosition(), dir, distance);
    }

    private RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance) {
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskExceptObjects);
    }

    /// <summary>
    /// Tints the body pure red, then raises green and blue by 2 per second, so it returns to white
    /// in 0.5 seconds.
    /// </summary>
    private void BodyFlashRed() {
        float otherColor = 0f;
        Color bodyColor = new Color(1, 0, 0);
        Material mat = transform.Find("Body").GetComponent<MeshRenderer>().material;
        FunctionUpdater.NewFunc(() => {
            otherColor += 2 * Time.deltaTime;
            bodyColor.g = otherColor;
            bodyColor.b = otherColor;
            mat.color = bodyColor;
            return otherColor >= 1f;
        });
    }

    // Stop Moving
    private bool TryStopMoving() {
        if (CanStopHere()) {
            StopMoving();
            return true;
        }
        return false;
    }

    // Stop Moving instantly
    private void StopMoving() {
        // IsStopped reads this marker's active state, so every stop has to go through here.
        visualUnit_Stopped.SetActive(true);
        unitWalker.StopMoving();
    }

    private bool IsStopped() {
        return visualUnit_Stopped.activeSelf;
    }

    /// <summary>
    /// Hides the marker and returns true in every case, so TryStopMoving always ends with
    /// StopMoving switching the marker back on.
    /// </summary>
    private bool CanStopHere() {
        visualUnit_Stopped.SetActive(false);
        return true;
    }

    protected bool IsTargetDead(ITargetable target) {
        return target == null || target.IsDead();
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        // Targets more than 200 units away are treated as lost.
        return target == null || target.IsDead() || Vector3.Distance(target.GetPosition(), GetPosition()) > 200f;
    }

    protected void TryGetBetterTargetTimer(ref ITargetable target) {
        const float GET_BETTER_TARGET_TIMER_MAX = 0.2f;
        // getBetterTargetTimer stores the earliest allowed time, so targets are re-checked at most
        // every 0.2 seconds.
        if (Time.time - getBetterTargetTimer > 0) {
            TryGetBetterTarget(ref target);
            getBetterTargetTimer = Time.time + GET_BETTER_TARGET_TIMER_MAX;
        }
    }

    /// <summary>
    /// Searches within 100 units for a unit on the same side as the current target, and for a
    /// hostile building. A mini turret is preferred when it is closer than that unit. It switches
    /// only to something closer than the current target and moves the attacker registration along.
    /// </summary>
    protected void TryGetBetterTarget(ref ITargetable target) {
        ITargetable newTarget;
        if (target.IsEnemy()) {
            newTarget = Unit.GetEnemyTarget(GetPosition(), 100f, target);
            ITargetable newTargetBuilding = Building.GetTarget(GetPosition(), 100, !IsEnemy(), target);
            if (newTarget == null || (newTargetBuilding is Building_MiniTurret && Vector3.Distance(GetPosition(), newTargetBuilding.GetPosition()) < Vector3.Distance(GetPosition(), newTarget.GetPosition()))) {
                newTarget = newTargetBuilding;
            }
        } else {
            newTarget = Unit.GetFriendlyTarget(GetPosition(), 100f, target);
            ITargetable newTargetBuilding = Building.GetTarget(GetPosition(), 100, !IsEnemy(), target);
            if (newTarget == null || (newTargetBuilding is Building_MiniTurret && Vector3.Distance(GetPosition(), newTargetBuilding.GetPosition()) < Vector3.Distance(GetPosition(), newTarget.GetPosition()))) {
                newTarget = newTargetBuilding;
            }
        }
        if (newTarget != null) {
            if (Vector3.Distance(GetPosition(), newTarget.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                target.RemAttacker();
                target = newTarget;
                target.AddAttacker();
            }
        }
    }

    /// <summary>
    /// The nearest living hero of the given team within maxDistance. When two are equally near, the
    /// one found first is kept.
    /// </summary>
    public static ITargetable GetClosestTarget(Vector3 pos, float maxDistance, bool targetTeamIsEnemy) {
        ITargetable closestTarget = null;

        foreach (Hero targetHero in instanceList) {
            if (targetHero.IsDead()) continue;
            if (targetHero.IsEnemy() != targetTeamIsEnemy) continue;

            if (Vector3.Distance(pos, targetHero.GetPosition()) < maxDistance) {
                if (closestTarget == null) {
                    closestTarget = targetHero;
                } else {
                    if (Vector3.Distance(pos, targetHero.GetPosition()) < Vector3.Distance(pos, closestTarget.GetPosition())) {
                        closestTarget = targetHero;
                    }
                }
            }
        }

        return closestTarget;
    }

    /// <summary>
    /// Heroes of the team that are inside the cone and within distance, inclusive. Dead heroes are
    /// not filtered out.
    /// </summary>
    public static List<ITargetable> GetHeroesInsideFovArea(Vector3 pos, Vector3 aimVector, float fov, float distance, bool teamIsEnemy) {
        List<ITargetable> list = new List<ITargetable>();
        int aimAngle = MyUtils.GetAngleFromVector180(aimVector);

        foreach (Hero targetHero in instanceList) {
            if (targetHero.IsEnemy() != teamIsEnemy) continue;
            if (MyUtils.IsPosInsideFov(pos, aimVector, targetHero.GetPosition(), fov)) {
                if (Vector3.Distance(pos, targetHero.GetPosition()) <= distance) {
                    list.Add(targetHero);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Every hero of the team within distance, dead ones included.
    /// </summary>
    public static List<ITargetable> GetHeroesInsideAoeArea(Vector3 pos, float distance, bool teamIsEnemy) {
        List<ITargetable> list = new List<ITargetable>();

        foreach (Hero targetHero in instanceList) {
            if (targetHero.IsEnemy() != teamIsEnemy) continue;
            if (Vector3.Distance(pos, targetHero.GetPosition()) <= distance) {
                list.Add(targetHero);
            }
        }
        return list;
    }

    /// <summary>
    /// Returns true when the team has no heroes at all.
    /// </summary>
    public static bool AreAllHeroesDead(bool teamIsEnemy) {
        foreach (Hero hero in instanceList) {
            if (hero.IsEnemy() == teamIsEnemy) {
                if (!hero.IsDead()) {
                    return false;
                }
            }
        }
        return true;
    }
}
