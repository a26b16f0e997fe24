using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Base of every soldier (Enemy_* and Friendly_*). Holds the shared fields the subclasses drive,
/// the alive lists, the target queries and the movement helpers. Each subclass runs its own state
/// machine and takes damage in its own way, so the damage, stun and counter entry points are
/// abstract. With no target a unit follows its behaviour type: it walks to the point it was sent
/// to (Manual), roams the positions its headquarters, capture point or list gives it, or keeps
/// with its squad.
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

    private const float FIND_TARGET_RANGE = 130f;
    private const int ATTACKERS_MAX = 3;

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
    /// <summary>
    /// Units that never set their own deal the melee soldiers' amounts: 20 to the player, 1 to
    /// everything else.
    /// </summary>
    public Damage_Info damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
    protected int health;
    protected List<Player.GamepadButton> healthButtons;
    protected float waitTimer;
    protected GameObject visualUnit_Stopped;
    protected UnitAnimation_Base unitAnimation;
    protected UnitWalker unitWalker;
    protected UnitSkeleton unitSkeleton;
    protected Transform healthButtonsTrans;
    protected bool tester;

    private bool dead;
    private int attackerCount;
    private float baseSpeed;
    private float getBetterTargetTimer;
    private BehaviourType behaviourType;
    private ExtraCapturePoint extraCapturePoint;
    private Squad squad;
    private bool stopFindTarget;
    private bool ignoreTargetsBehindWalls;
    private bool hasMoveTo;
    private Vector3 moveTo;
    private List<Vector3> roamPositionList;
    private bool roamAdvance;
    private bool hasRoamPosition;
    private Vector3 roamPosition;
    private float roamTimer;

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
        visualUnit_Stopped.SetActive(false);
    }

    /// <summary>
    /// Units without their own Start use the plain unit tiles at rate 1, as the overrides do.
    /// </summary>
    protected virtual void Start() {
        unitSkeleton.Init(new Sprite_Tiles(0, 0, 0, 0), 1f);
    }

    /// <summary>
    /// Every state of a unit lives in its subclass; the base has nothing to run each frame.
    /// </summary>
    protected virtual void Update() {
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

    /// <summary>
    /// The closest enemy unit or enemy knight within range that can take one more attacker.
    /// </summary>
    public static ITargetable GetEnemyTarget(Vector3 pos, float range, ITargetable ignore = null, bool ignoreBehindWalls = false) {
        return GetClosestTarget(pos, range, true, ignore, ignoreBehindWalls, true);
    }

    /// <summary>
    /// The closest friendly unit, friendly knight or the player within range that can take one
    /// more attacker.
    /// </summary>
    public static ITargetable GetFriendlyTarget(Vector3 pos, float range, ITargetable ignore = null, bool ignoreBehindWalls = false) {
        return GetClosestTarget(pos, range, false, ignore, ignoreBehindWalls, true);
    }

    /// <summary>
    /// Like GetFriendlyTarget, but the player is only chosen when no unit or knight is in range.
    /// </summary>
    public static ITargetable GetFriendlyTargetPrioritizeUnits(Vector3 pos, float range) {
        ITargetable target = GetClosestTarget(pos, range, false, null, false, false);
        if (target == null) {
            target = GetClosestTarget(pos, range, false, null, false, true);
        }
        return target;
    }

    private static ITargetable GetClosestTarget(Vector3 pos, float range, bool teamIsEnemy, ITargetable ignore, bool ignoreBehindWalls, bool includePlayer) {
        List<ITargetable> candidateList = new List<ITargetable>(teamIsEnemy ? enemyList : friendlyList);
        foreach (Hero hero in Hero.instanceList) {
            if (hero.IsEnemy() == teamIsEnemy) candidateList.Add(hero);
        }
        if (includePlayer && !teamIsEnemy && Player.instance != null) {
            candidateList.Add(Player.instance);
        }

        ITargetable closest = null;
        float closestDistance = range;
        foreach (ITargetable candidate in candidateList) {
            if (candidate == ignore || candidate.IsDead() || !candidate.CanBeTargeted() || !candidate.CanAddAttacker()) continue;
            float distance = Vector3.Distance(pos, candidate.GetPosition());
            if (distance > closestDistance) continue;
            if (ignoreBehindWalls && Physics2D.Raycast(pos, candidate.GetPosition() - pos, distance, GameHandler.layerMaskObstacles)) continue;
            closest = candidate;
            closestDistance = distance;
        }
        return closest;
    }

    /// <summary>
    /// The closest opposing unit, knight or player, else the closest opposing building. The target
    /// returned has been given AddAttacker. Nothing is found while target finding is stopped.
    /// </summary>
    protected ITargetable FindTarget(ITargetable ignore = null) {
        if (stopFindTarget) {
            return null;
        }
        ITargetable target;
        if (IsEnemy()) {
            target = GetFriendlyTarget(GetPosition(), FIND_TARGET_RANGE, ignore, ignoreTargetsBehindWalls);
        } else {
            target = GetEnemyTarget(GetPosition(), FIND_TARGET_RANGE, ignore, ignoreTargetsBehindWalls);
        }
        if (target == null) {
            target = Building.GetTarget(GetPosition(), FIND_TARGET_RANGE, !IsEnemy(), ignore);
        }
        if (target != null) {
            target.AddAttacker();
        }
        return target;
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
    /// Switches to a closer unit within 100 (in sight, for a unit that ignores targets behind
    /// walls), or to a closer mini turret. It only switches if the new target is closer than the
    /// current one, and it releases the old target's attacker count.
    /// </summary>
    private void TryGetBetterTarget(ref ITargetable target) {
        ITargetable newTarget;
        if (target.IsEnemy()) {
            newTarget = GetEnemyTarget(GetPosition(), 100f, target, ignoreTargetsBehindWalls);
        } else {
            newTarget = GetFriendlyTarget(GetPosition(), 100f, target, ignoreTargetsBehindWalls);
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

    // Stop Moving
    protected bool TryStopMoving() {
        if (CanStopHere(GetPosition())) {
            StopMoving();
            return true;
        }
        return false;
    }

    /// <summary>
    /// A spot is taken while another stopped unit of the same side covers it: the stopped markers
    /// show red for enemies and green for friendlies to the CameraMap probe. This unit's own marker
    /// is hidden first, so it never blocks itself.
    /// </summary>
    private bool CanStopHere(Vector3 pos) {
        visualUnit_Stopped.SetActive(false);
        if (Physics2D.Raycast(pos, new Vector3(0, 0, -1), 2f, GameHandler.layerMaskObstacles)) {
            return false;
        }
        return IsEnemy() ? CameraMap.CanStopHereR(pos) : CameraMap.CanStopHereG(pos);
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

    /// <summary>
    /// Tries each radius with each angle, turned from the side of the target this unit stands on,
    /// and gives the first free spot.
    /// </summary>
    protected bool TryRelocateAroundTarget(ITargetable target, float[] radii, int[] angles, out Vector3 relocatePosition) {
        Vector3 dirFromTarget = (GetPosition() - target.GetPosition()).normalized;
        if (dirFromTarget == Vector3.zero) {
            dirFromTarget = new Vector3(0, -1);
        }
        foreach (float radius in radii) {
            foreach (int angle in angles) {
                relocatePosition = target.GetPosition() + MyUtils.ApplyRotationToVector(dirFromTarget, angle) * radius;
                if (CanStopHere(relocatePosition)) {
                    return true;
                }
            }
        }
        relocatePosition = GetPosition();
        return false;
    }

    /// <summary>
    /// Steps 6 to 12 units in a random direction and tries to stop again on arrival.
    /// </summary>
    protected void RelocateAroundHere() {
        Vector3 dir = MyUtils.ApplyRotationToVector(new Vector3(1, 0), Random.Range(0, 360));
        ForceMoveTo(GetPosition() + dir * Random.Range(6f, 12f), "RelocateAroundHere");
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

    /// <summary>
    /// Units without their own Wait stand still; their state machine carries on.
    /// </summary>
    public virtual void Wait(float waitTime) {
        waitTimer = waitTime;
        StopMoving();
    }

    /// <summary>
    /// Caught by a combo: the unit stops where it stands, its attack can no longer be countered,
    /// and it waits for the blow (the subclasses then do nothing).
    /// </summary>
    public virtual void PrepareToDieFromCombo() {
        StopMoving();
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    /// <summary>
    /// Maps a generic animation type (Idle, Walk, Victory) to this unit's own clip type.
    /// </summary>
    protected virtual UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        return unitAnimType;
    }

    /// <summary>
    /// Restarts the unit's own clip of that type, facing the way it last walked.
    /// </summary>
    public void PlayAnimForced(UnitAnimType animType) {
        unitAnimation.PlayAnimForced(GetUnitAnimType(animType), unitWalker.GetLastMoveDir());
    }

    /// <summary>
    /// The point a Manual unit walks to whenever it has no target.
    /// </summary>
    public void MoveTo(Vector3 pos) {
        moveTo = pos;
        hasMoveTo = true;
    }

    /// <summary>
    /// Leaves the alive list, counts the death in the results, tells every listener (UnitDied
    /// with this unit) and removes the object at the end of the frame.
    /// </summary>
    protected void DestroySelf() {
        dead = true;
        if (IsEnemy()) {
            enemyList.Remove(this);
            MapResults.Trigger(MapResults.Type.EnemyDeath);
        } else {
            friendlyList.Remove(this);
            MapResults.Trigger(MapResults.Type.FriendlyDeath);
        }
        GameHandler.counterList.Remove(this);
        Event_Speaker.Broadcast(Event_Trigger.UnitDied, this);
        Destroy(gameObject);
    }

    public void DestroySquadIcon() {
        Destroy(transform.Find("SquadIcon").gameObject);
    }

    public void SetBehaviourType(BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
        hasRoamPosition = false;
    }

    /// <summary>
    /// Called while the unit has no target: it walks to its behaviour position and, once there,
    /// stops and idles. A roaming unit picks another position after idling 1 to 4 s, or at once
    /// when it is advancing.
    /// </summary>
    protected void UpdateBehaviourType() {
        Vector3 behaviourPosition;
        if (behaviourType == BehaviourType.Manual) {
            if (!hasMoveTo) {
                if (IsStopped() || TryStopMoving()) {
                    unitAnimation.PlayAnim(GetUnitAnimType(UnitAnimType.Idle));
                }
                return;
            }
            behaviourPosition = moveTo;
        } else {
            if (!hasRoamPosition) {
                roamPosition = GetBehaviourPosition(false);
                hasRoamPosition = true;
                roamTimer = roamAdvance ? 0f : Random.Range(1f, 4f);
            }
            behaviourPosition = roamPosition;
        }

        if (Vector3.Distance(GetPosition(), behaviourPosition) > 10f) {
            visualUnit_Stopped.SetActive(false);
            unitWalker.MoveToDelay1s(behaviourPosition);
            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
        } else if (IsStopped() || TryStopMoving()) {
            unitAnimation.PlayAnim(GetUnitAnimType(UnitAnimType.Idle));
            if (behaviourType != BehaviourType.Manual) {
                roamTimer -= Time.deltaTime;
                if (roamTimer <= 0f) {
                    hasRoamPosition = false;
                }
            }
        } else {
            RelocateAroundHere();
        }
    }

    /// <summary>
    /// Where the behaviour sends the unit: a position of its own list when it has one, else one
    /// its headquarters, capture point or extra capture point gives, or a spot by its squad's
    /// point or knight.
    /// </summary>
    private Vector3 GetBehaviourPosition(bool firstRequest) {
        if (roamPositionList != null && roamPositionList.Count > 0) {
            return roamPositionList[Random.Range(0, roamPositionList.Count)];
        }
        switch (behaviourType) {
            default:
            case BehaviourType.Roamer:
                return Headquarters.GetHeadquarters(IsEnemy()).GetRoamPosition(this, firstRequest);
            case BehaviourType.Wilderness:
                return Headquarters.GetHeadquarters(IsEnemy()).GetWildernessPosition(this);
            case BehaviourType.Defender:
                return Headquarters.GetHeadquarters(IsEnemy()).GetDefenderPosition(this);
            case BehaviourType.ExtraCapturePointDefender:
                return extraCapturePoint.GetRoamPosition(this, firstRequest);
            case BehaviourType.Squad:
                return squad.GetMoveTo() + GetRandomOffset();
            case BehaviourType.FollowFollowable:
                return squad.GetPosition() + GetRandomOffset();
        }
    }

    /// <summary>
    /// A spot up to 40 from a squad's point, so its units spread around it.
    /// </summary>
    private static Vector3 GetRandomOffset() {
        return MyUtils.ApplyRotationToVector(new Vector3(Random.Range(0f, 40f), 0), Random.Range(0, 360));
    }

    public void TeleportToBehaviourPosition() {
        roamPosition = GetBehaviourPosition(true);
        hasRoamPosition = true;
        roamTimer = Random.Range(1f, 4f);
        transform.position = roamPosition;
    }

    /// <summary>
    /// advance: on arrival the unit heads straight on to another position of the list instead of
    /// idling there first.
    /// </summary>
    public void SetRoamPositionList(List<Vector3> positionList, bool advance) {
        roamPositionList = positionList;
        roamAdvance = advance;
        hasRoamPosition = false;
    }

    public void SetSquad(Squad squad) {
        this.squad = squad;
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

    /// <summary>
    /// Only enemies have health buttons to show.
    /// </summary>
    public void SetHealthButtonsVisible(bool visible) {
        if (healthButtonsTrans != null) {
            healthButtonsTrans.gameObject.SetActive(visible);
        }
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

    /// <summary>
    /// A combo takes every health button at once, so the kill counts as the player's.
    /// </summary>
    public void DamagePlayerCombo(Player.Combo combo) {
        while (Damage(Player.GamepadButton.All)) {
        }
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
        return !dead;
    }

    public void AddAttacker() {
        attackerCount++;
    }

    public void RemAttacker() {
        attackerCount--;
    }

    /// <summary>
    /// At most 3 attackers per unit, counted through AddAttacker and RemAttacker.
    /// </summary>
    public bool CanAddAttacker() {
        return attackerCount < ATTACKERS_MAX;
    }

    /// <summary>
    /// A soldier winding up an attack can be countered from 40 away, after knights, traps and
    /// projectiles.
    /// </summary>
    public float GetMaxCounterDistance() {
        return 40f;
    }

    public int GetCounterPriority() {
        return 5;
    }

    public abstract void GetCountered();

    public bool CanBeCountered() {
        return !dead;
    }
}
