using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Base of every soldier (Enemy_* and Friendly_*). Holds the shared fields the subclasses drive,
/// the alive lists, the target queries and the movement helpers. Each subclass runs its own state
/// machine and takes damage in its own way, so the damage, stun and counter entry points are
/// abstract.
/// </summary>
public abstract class Unit : MonoBehaviour, ITargetable, ICounterable {

    public enum Type {
        Minion,
        Arrow,
        Shielder,
        Stunner,
        Trapper,
        Cart,
        FMinion,
        FArrow,
        FShielder,
        FStunner,
        FTrapper,
    }

    public enum BehaviourType {
        Roamer,
        Defender,
        Manual,
        Wilderness,
        Squad,
        FollowFollowable,
        ExtraCapturePointDefender,
    }

    /// <summary>
    /// Living units of each side. Every unit adds itself in Awake, so Init_Static must run before
    /// the first unit wakes.
    /// </summary>
    public static List<Unit> enemyList;
    public static List<Unit> friendlyList;

    public static void Init_Static() {
        enemyList = new List<Unit>();
        friendlyList = new List<Unit>();
    }

    /// <summary>
    /// Set on each unit prefab.
    /// </summary>
    public Type type;
    public Damage_Info damageInfo;
    protected int health;
    protected List<Player.GamepadButton> healthButtons;
    protected float waitTimer;
    protected GameObject visualUnit_Stopped;
    protected UnitAnimation_Base unitAnimation;
    protected UnitWalker unitWalker;
    protected UnitSkeleton unitSkeleton;
    protected bool tester;

    private bool dead;
    private int attackerCount;
    private float baseSpeed;
    private float getBetterTargetTimer;
    private BehaviourType behaviourType;
    private ExtraCapturePoint extraCapturePoint;
    private bool stopFindTarget;
    private bool ignoreTargetsBehindWalls;

    /// <summary>
    /// Registers the unit in its side's alive list and caches the Body skeleton, the animation
    /// component, the walker and the VisualUnit_Stopped child.
    /// </summary>
    protected virtual void Awake() {
        if (IsEnemy()) {
            enemyList.Add(this);
        } else {
            friendlyList.Add(this);
        }
        dead = false;

        unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
        unitAnimation = transform.GetComponent<UnitAnimation_Base>();
        unitWalker = transform.GetComponent<UnitWalker>();
        visualUnit_Stopped = transform.Find("VisualUnit_Stopped").gameObject;
    }

    /// <summary>
    /// Units without their own Start use the plain unit tiles at rate 1, as the overrides do.
    /// </summary>
    protected virtual void Start() {
        unitSkeleton.Init(new Sprite_Tiles(0, 0, 0, 0), 1f);
    }

    protected virtual void Update() {
        throw new System.NotImplementedException();
    }

    public static Transform GetPrefab(Type unitType) {
        switch (unitType) {
            default:
            case Type.Minion:       return GameHandler.instance.m_pfEnemy_Minion;
            case Type.Arrow:        return GameHandler.instance.m_pfEnemy_Arrow;
            case Type.Shielder:     return GameHandler.instance.m_pfEnemy_Shielder;
            case Type.Stunner:      return GameHandler.instance.m_pfEnemy_Stunner;
            case Type.Trapper:      return GameHandler.instance.m_pfEnemy_Trapper;
            case Type.Cart:         return GameHandler.instance.m_pfEnemy_Cart;
            case Type.FMinion:      return GameHandler.instance.m_pfFriendly_Minion;
            case Type.FArrow:       return GameHandler.instance.m_pfFriendly_Arrow;
            case Type.FShielder:    return GameHandler.instance.m_pfFriendly_Shielder;
            case Type.FStunner:     return GameHandler.instance.m_pfFriendly_Stunner;
            case Type.FTrapper:     return GameHandler.instance.m_pfFriendly_Trapper;
        }
    }

    public static ITargetable GetEnemyTarget(Vector3 pos, float range, ITargetable ignore = null, bool ignoreBehindWalls = false) {
        throw new System.NotImplementedException();
    }

    public static ITargetable GetFriendlyTarget(Vector3 pos, float range, ITargetable ignore = null, bool ignoreBehindWalls = false) {
        throw new System.NotImplementedException();
    }

    public static ITargetable GetFriendlyTargetPrioritizeUnits(Vector3 pos, float range) {
        throw new System.NotImplementedException();
    }

    protected ITargetable FindTarget(ITargetable ignore = null) {
        throw new System.NotImplementedException();
    }

    protected bool IsTargetDead(ITargetable target) {
        return target == null || target.IsDead();
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        return target == null || target.IsDead() || Vector3.Distance(target.GetPosition(), GetPosition()) > 200f;
    }

    /// <summary>
    /// Throttled so a better target is looked for at most once every 0.2 s of game time.
    /// </summary>
    protected void TryGetBetterTargetTimer(ref ITargetable target) {
        const float GET_BETTER_TARGET_TIMER_MAX = 0.2f;
        if (Time.time - getBetterTargetTimer > 0) {
            TryGetBetterTarget(ref target);
            getBetterTargetTimer = Time.time + GET_BETTER_TARGET_TIMER_MAX;
        }
    }

    /// <summary>
    /// Switches to a closer unit within 100, or to a closer mini turret. It only switches if the
    /// new target is closer than the current one, and it releases the old target's attacker count.
    /// </summary>
    private void TryGetBetterTarget(ref ITargetable target) {
        ITargetable newTarget;
        if (target.IsEnemy()) {
            newTarget = GetEnemyTarget(GetPosition(), 100f, target);
        } else {
            newTarget = GetFriendlyTarget(GetPosition(), 100f, target);
        }
        ITargetable newTargetBuilding = Building.GetTarget(GetPosition(), 100, !IsEnemy(), target);
        if (newTarget == null || (newTargetBuilding is Building_MiniTurret && Vector3.Distance(GetPosition(), newTargetBuilding.GetPosition()) < Vector3.Distance(GetPosition(), newTarget.GetPosition()))) {
            newTarget = newTargetBuilding;
        }
        if (newTarget != null) {
            if (Vector3.Distance(GetPosition(), newTarget.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                target.RemAttacker();
                target = newTarget;
            }
        }
    }

    protected bool TryStopMoving() {
        throw new System.NotImplementedException();
    }

    // Stop Moving instantly
    protected void StopMoving() {
        visualUnit_Stopped.SetActive(true);
        unitWalker.StopMoving();
    }

    /// <summary>
    /// The stopped marker's visibility doubles as the flag for not moving.
    /// </summary>
    protected bool IsStopped() {
        return visualUnit_Stopped.activeSelf;
    }

    protected bool TryRelocateAroundTarget(ITargetable target, float[] radii, int[] angles, out Vector3 relocatePosition) {
        throw new System.NotImplementedException();
    }

    protected void RelocateAroundHere() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Starts the body red and fades it back to white over 0.5 s, raising green and blue together.
    /// </summary>
    protected void BodyFlashRed() {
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

    protected void SetBaseSpeed(float baseSpeed) {
        this.baseSpeed = baseSpeed;
        unitWalker.SetSpeed(baseSpeed);
    }

    /// <summary>
    /// Walks to pos and calls ArrivedAtForceMoveTo(str) on arrival. The walk is started at once, so
    /// the arrival callback is never dropped by the walker's throttle.
    /// </summary>
    public virtual void ForceMoveTo(Vector3 pos, string str) {
        visualUnit_Stopped.SetActive(false);
        unitWalker.MoveToImmediate(pos, delegate () {
            ArrivedAtForceMoveTo(str);
        });
    }

    protected abstract void ArrivedAtForceMoveTo(string str);

    public virtual void Wait(float waitTime) {
        throw new System.NotImplementedException();
    }

    public virtual void PrepareToDieFromCombo() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Maps a generic animation type (Idle, Walk, Victory) to this unit's own clip type.
    /// </summary>
    protected virtual UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        return unitAnimType;
    }

    public void PlayAnimForced(UnitAnimType animType) {
        throw new System.NotImplementedException();
    }

    public void MoveTo(Vector3 pos) {
        throw new System.NotImplementedException();
    }

    protected void DestroySelf() {
        throw new System.NotImplementedException();
    }

    public void DestroySquadIcon() {
        throw new System.NotImplementedException();
    }

    public void SetBehaviourType(BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
    }

    protected void UpdateBehaviourType() {
        throw new System.NotImplementedException();
    }

    public void TeleportToBehaviourPosition() {
        throw new System.NotImplementedException();
    }

    public void SetRoamPositionList(List<Vector3> positionList, bool followInOrder) {
        throw new System.NotImplementedException();
    }

    public void SetExtraCapturePoint(ExtraCapturePoint extraCapturePoint) {
        this.extraCapturePoint = extraCapturePoint;
    }

    public void SetStopFindTarget(bool stop) {
        stopFindTarget = stop;
    }

    public void SetIgnoreTargetsBehindWalls(bool ignore) {
        ignoreTargetsBehindWalls = ignore;
    }

    public void SetHealth(int health) {
        this.health = health;
    }

    public void SetHealthButtonsVisible(bool visible) {
        throw new System.NotImplementedException();
    }

    public bool IsEnemy() {
        return this is Enemy;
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
    /// The null check covers calls made after the GameObject has been destroyed.
    /// </summary>
    public Vector3 GetPosition() {
        if (transform == null) {
            return Vector3.zero;
        }
        return transform.position;
    }

    public virtual float GetSize() {
        return 0f;
    }

    public abstract bool Damage(Player.GamepadButton gamepadButton);

    public void DamagePlayerCombo(Player.Combo combo) {
        throw new System.NotImplementedException();
    }

    public abstract void Damage(ITargetable attacker, Damage_Info damageInfo);

    public abstract void Damage(ITargetableObject attackerObject, Damage_Info damageInfo);

    /// <summary>
    /// The push is cut short at the first obstacle hit by a 2D raycast, so knockback never moves
    /// the unit through a wall. The z component is zeroed to keep the push in the 2D plane.
    /// </summary>
    public void Knockback(Vector3 from, float distance) {
        Vector3 dir = (transform.position - from).normalized;
        dir.z = 0;
        RaycastHit2D raycastHit2d = Physics2D.Raycast(GetPosition(), dir, distance, GameHandler.layerMaskExceptObjects);
        if (raycastHit2d.collider != null) {
            distance = raycastHit2d.distance;
        }

        transform.position += dir * distance;
    }

    public abstract void GetStunned();

    public float GetMoveSpeed() {
        return unitWalker.GetSpeed();
    }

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
        throw new System.NotImplementedException();
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

    public bool CanAddAttacker() {
        throw new System.NotImplementedException();
    }

    public float GetMaxCounterDistance() {
        throw new System.NotImplementedException();
    }

    public int GetCounterPriority() {
        throw new System.NotImplementedException();
    }

    public abstract void GetCountered();

    public bool CanBeCountered() {
        throw new System.NotImplementedException();
    }
}
