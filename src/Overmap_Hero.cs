/*
 * Drives one hero army on the overmap: for a computer-controlled hero, Update runs a per-frame
 * state machine that roams a region, chases and engages weaker opposing armies, joins ongoing
 * battles, and walks back to a friendly castle to refill its soldiers. The player's hero is
 * skipped by Update and only reacts to BeginOvermapBattle and EndOvermapBattle. FindTarget and
 * ShouldAttack choose targets, GoGrabReinforcements and PickBetterNodeToGrabReinforcements choose
 * castles, and all movement steps position by speed times Overmap.deltaTime. Save and the string
 * constructor round-trip the hero, with references resolved later through SaveLoad.LinkReferences.
 */
using System.Collections.Generic;
using UnityEngine;

public class Overmap_Hero : IArmyHolder, IGoingToReinforce, IOvermapBattleable, IOvermapUnit {

    /// <summary>
    /// The chase stops once the target is nearer than this. GetTimeToArriveAtReinforceNode passes
    /// it negated so its travel estimate uses the same stopping distance.
    /// </summary>
    private const float DISTANCE_TO_ENGAGE = 15f;

    public Army army;
    public Vector2 position;

    private Overmap_Battle overmapBattle;

    /// <summary>
    /// Units per unit of Overmap.deltaTime; with deltaTime 0.1 a hero moves 2 units per Update.
    /// </summary>
    private float speed = 20f;

    /// <summary>
    /// Set only by the player constructor or by a saved "1". Update returns at once for the player,
    /// and loading takes its army and skeleton from GameState.playerInfo.
    /// </summary>
    private bool isPlayer;
    private bool isEnemy;

    public GameState.Skeleton skeleton;

    private Region roamRegion;
    private Vector3 roamPosition;
    /// <summary>
    /// Countdown that runs only while the hero waits at its roam position; when it goes below zero,
    /// 3 to 8 seconds are added back and a new position is picked.
    /// </summary>
    private float roamTimer;

    public enum State {
        Roaming,
        GoingToReinforceNode,
        ChasingTarget,
        EngagedInOvermapBattle,
        GoingToGrabReinforcements,
    }

    private OvermapNode reinforceNode;

    private OvermapNode nodeToGrabReinforcements;
    private float grabReinforcementsTimer;

    private IOvermapBattleable target;
    /// <summary>
    /// Full strength: the refill loop stops at it, and falling below half of it sends the hero to a
    /// castle.
    /// </summary>
    private int initialSoldierAmount;

    public Hero_Info heroInfo;

    /// <summary>
    /// Time spent at the castle; it resets whenever a soldier is taken, so it only reaches 10 when
    /// the castle yields nothing for 10 seconds in a row.
    /// </summary>
    private float timerWaitingToGrabReinforcements;

    public State state;

    /// <summary>
    /// Player hero: the army and skeleton are supplied, while roamRegion, heroInfo and
    /// initialSoldierAmount are left unset because Update never drives this hero.
    /// </summary>
    public Overmap_Hero(Vector2 position, Army army, GameState.Skeleton skeleton) {
        this.position = position;
        this.army = army;
        this.skeleton = skeleton;
        isPlayer = true;
        isEnemy = false;
    }

    /// <summary>
    /// Computer hero: builds its own army and skeleton and picks a first roam position, so
    /// roamRegion must have at least one roamer area. The hero also gets the FovAttack action.
    /// </summary>
    public Overmap_Hero(Vector2 position, bool isEnemy, int soldierAmount, Region roamRegion, int difficulty) {
        this.position = position;
        this.isEnemy = isEnemy;
        initialSoldierAmount = soldierAmount;
        army = new Army(this, Army.Type.Hero, soldierAmount);
        skeleton = new GameState.Skeleton(isEnemy);

        this.roamRegion = roamRegion;
        SetupNewRoamPosition();

        heroInfo = new Hero_Info(this, isEnemy);
        heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);

        // Random.Range with ints excludes its maximum, so difficulty 0 gives each of the five
        // stats 0 or 1, and difficulty 5 gives the first stat 6 to 9 and the rest 5 to 9. Any
        // value outside 0 to 5 falls through default to the difficulty 0 rolls.
        switch (difficulty) {
            default:
            case 0:
                this.heroInfo.Setup(Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2));
                break;
            case 1:
                this.heroInfo.Setup(Random.Range(2, 5), Random.Range(1, 3), Random.Range(1, 3), Random.Range(1, 3), Random.Range(1, 3));
                break;
            case 2:
                this.heroInfo.Setup(Random.Range(3, 6), Random.Range(2, 5), Random.Range(2, 5), Random.Range(2, 5), Random.Range(2, 5));
                break;
            case 3:
                this.heroInfo.Setup(Random.Range(4, 7), Random.Range(3, 7), Random.Range(3, 7), Random.Range(3, 7), Random.Range(3, 7));
                break;
            case 4:
                this.heroInfo.Setup(Random.Range(5, 8), Random.Range(4, 8), Random.Range(4, 8), Random.Range(4, 8), Random.Range(4, 8));
                break;
            case 5:
                this.heroInfo.Setup(Random.Range(6, 10), Random.Range(5, 10), Random.Range(5, 10), Random.Range(5, 10), Random.Range(5, 10));
                break;
        }
    }

    /// <summary>
    /// Recruited hero: team, soldier count, skeleton and heroInfo all come from the recruit info,
    /// and the skeleton is the one held by that heroInfo.
    /// </summary>
    public Overmap_Hero(Vector2 position, Region roamRegion, Hero_Recruit_Info heroRecruitInfo) {
        this.position = position;
        isEnemy = heroRecruitInfo.isEnemy;
        initialSoldierAmount = heroRecruitInfo.soldierAmount;
        army = new Army(this, Army.Type.Hero, heroRecruitInfo.soldierAmount);
        skeleton = heroRecruitInfo.heroInfo.skeleton;

        this.roamRegion = roamRegion;
        SetupNewRoamPosition();

        heroInfo = heroRecruitInfo.heroInfo;
    }

    // Load
    public Overmap_Hero(string save) {
        // Field indices match the array built in Save: 0 position, 1 isPlayer, 2 isEnemy, 3
        // skeleton, 4 initialSoldierAmount, 5 heroInfo, 6 current soldiers, 7 region index. A
        // loaded hero always starts Roaming.
        string[] content = MyUtils.SplitString(save, "#OVERMAPHERO#");
        state = State.Roaming;
        position = MyUtils.Load_Vector2(content[0]);
        isPlayer = content[1] == "1";
        isEnemy = content[2] == "1";
        initialSoldierAmount = int.Parse(content[4]);

        // For the player, fields 3, 5 and 6 are ignored because the army and skeleton are shared
        // with GameState.playerInfo.
        if (!isPlayer) {
            this.skeleton = GameState.Skeleton.Load(content[3]);
            heroInfo = Hero_Info.Load(content[5]);

            int soldierAmount = int.Parse(content[6]);
            army = new Army(this, Army.Type.Hero, soldierAmount);
        }
        // Deferred until every object is loaded, because playerInfo and Overmap.regionList are not
        // ready while this constructor runs.
        SaveLoad.LinkReferences += () => {
            if (isPlayer) {
                army = GameState.playerInfo.army;
                skeleton = GameState.playerInfo.skeleton;
                heroInfo = null;
            } else {
                roamRegion = MyUtils.Load_Index(Overmap.regionList, content[7]);
                SetupNewRoamPosition();
            }
        };
    }

    /// <summary>
    /// Called each frame for every hero. It returns early for the player, while the overmap is
    /// paused (deltaTime 0), or while the army fights in a battle that Overmap tracks.
    /// </summary>
    public void Update() {
        if (IsPlayer()) {
            return;
        }
        if (Overmap.deltaTime == 0f) {
            return;
        }

        if (Overmap.IsCurrentlyEngagedInBattle(GetArmy())) {
            // Currently fighting something, do nothing
            return;
        }

        switch (state) {
            case State.Roaming:
                // Spawned in
                if (GetArmy().IsDepleted() || GetArmy().soldierAmount < initialSoldierAmount * 0.50f) {
                    // Half-strength rule: with initialSoldierAmount 20, 9 soldiers trigger a
                    // refill and 10 do not.
                    GoGrabReinforcements();
                } else {
                    FindTarget();
                    if (target != null) {
                        state = State.ChasingTarget;
                    } else {
                        // Walks until within 5 units of the roam spot, then idles there until
                        // roamTimer expires.
                        if (Vector3.Distance(GetPosition(), roamPosition) > 5f) {
                            Vector2 moveDir = ((Vector2)roamPosition - position);
                            moveDir.Normalize();
                            position += moveDir * speed * Overmap.deltaTime;
                        } else {
                            roamTimer -= Overmap.deltaTime;
                            if (roamTimer < 0f) {
                                roamTimer += Random.Range(3f, 8f);
                                SetupNewRoamPosition();
                            }
                        }
                    }
                }
                break;

            case State.GoingToReinforceNode:
                // Only a temporary node can end this state early; reaching the node hands the hero
                // to Overmap.HeroReinforcedNode without merging into it.
                if (reinforceNode.IsTemporaryNode() && reinforceNode.IsTemporaryNodeFinished()) {
                    // Finished battle action in the world
                    Debug.Log("Finished");
                    reinforceNode = null;
                    state = State.Roaming;
                } else {
                    if (Vector3.Distance(GetPosition(), reinforceNode.GetPosition()) > 5f) {
                        Vector2 moveDir = ((Vector2)reinforceNode.GetPosition() - position);
                        moveDir.Normalize();
                        position += moveDir * speed * Overmap.deltaTime;
                    } else {
                        const bool mergeIntoDestinationNode = false;
                        // Reached node!
                        state = State.EngagedInOvermapBattle;
                        Overmap.HeroReinforcedNode(this, reinforceNode, mergeIntoDestinationNode);
                    }
                }
                break;

            case State.ChasingTarget:
                FindTarget();
                if (target == null) {
                    // No target, roam
                    state = State.Roaming;
                } else {
                    // Has Target
                    // Moving towards field target
                    if (Vector3.Distance(GetPosition(), target.GetPosition()) > DISTANCE_TO_ENGAGE) {
                        // Normalizing before scaling keeps the step length at speed times
                        // deltaTime whatever the distance.
                        Vector2 moveDir = ((Vector2)target.GetPosition() - position);
                        moveDir.Normalize();
                        position += moveDir * speed * Overmap.deltaTime;
                    } else {
                        // Reached target!
                        if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                            // Unit in battle with somebody
                            state = State.EngagedInOvermapBattle;
                            // The target is fighting a battle that Overmap tracks, so the hero
                            // joins at GameHandler.overmapNode. If the target is instead in an
                            // Overmap_Battle, it joins at that battle's location node; otherwise
                            // it opens a new battle against the target.
                            Overmap.HeroReinforcedNode(this, GameHandler.overmapNode, false);
                        } else if (Overmap_Battle.IsArmyEngagedInBattle(target.GetArmy())) {
                            // Backup
                            // Unit engaged in battle, reinforce
                            Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(target);

                            bool mergeIntoDestinationNode = false;
                            state = State.EngagedInOvermapBattle;
                            Overmap.HeroReinforcedNode(this, overmapBattle.battleLocationOvermapNode, mergeIntoDestinationNode);
                        } else {
                            // Start battle
                            Overmap_Battle.BeginBattle(this, target);
                        }
                    }
                }
                break;

            case State.EngagedInOvermapBattle:
                // Battle in progress
                break;

            case State.GoingToGrabReinforcements:
                // Stops 10 units from the castle, a wider radius than the 5 used for roaming and
                // reinforcing.
                if (Vector3.Distance(GetPosition(), nodeToGrabReinforcements.GetPosition()) > 10f) {
                    // Not there yet
                    Vector2 moveDir = ((Vector2)nodeToGrabReinforcements.GetPosition() - position);
                    moveDir.Normalize();
                    position += moveDir * speed * Overmap.deltaTime;
                } else {
                    // Pick up reinforcements
                    timerWaitingToGrabReinforcements += Overmap.deltaTime;
                    if (timerWaitingToGrabReinforcements >= 10f) {
                        // Waiting for 10s here, pick a better node to grab reinforcements
                        PickBetterNodeToGrabReinforcements();
                    } else {
                        grabReinforcementsTimer -= Overmap.deltaTime;
                        if (grabReinforcementsTimer <= 0) {
                            // Take
                            grabReinforcementsTimer += 0.25f;
                            int taken = nodeToGrabReinforcements.TryTakeUnits(1);
                            if (taken > 0) {
                                timerWaitingToGrabReinforcements = 0f;
                            }
                            GetArmy().AddSoldierAmount(taken);
                            // Reached max reinforcemnts, resume roaming
                            if (GetArmy().soldierAmount >= initialSoldierAmount) {
                                // Refill is complete once the count reaches initialSoldierAmount;
                                // the hero returns to Roaming and may pick a target on the next
                                // Update.
                                nodeToGrabReinforcements = null;
                                state = State.Roaming;
                            }
                        }
                    }
                }

                // Check grab node
                if (state == State.GoingToGrabReinforcements && nodeToGrabReinforcements != null) {
                    // Runs after the move and take step, so a castle that changed owner is swapped
                    // for another even while the hero is still walking toward it.
                    if (nodeToGrabReinforcements.IsEnemy() != IsEnemy()) {
                        // Node is no longer friendly, find another
                        GoGrabReinforcements();
                    }
                }
                break;
        }
    }

    /// <summary>
    /// True only for a roaming or chasing hero whose target is in a battle tracked by Overmap, and
    /// only when the asked node is GameHandler.overmapNode.
    /// </summary>
    public bool IsGoingToReinforce(OvermapNode overmapNode) {
        if (target != null) {
            // Check if unit is going to the target
            if (state == State.ChasingTarget ||
                state == State.Roaming) {
                if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                    // Target is in battle, check if we will attack a node
                    return overmapNode == GameHandler.overmapNode;
                }
            }
        }
        return false;
    }

    public int GetMaxSoldierAmount() {
        return initialSoldierAmount;
    }

    public void BattleOver() {
        EndOvermapBattle();
    }

    /// <summary>
    /// First drops the current target if its army is depleted, it is on the same team, it is too
    /// strong, or it is a unit no longer alive. Every listed battleable is then checked, and the
    /// nearest one within 80 units wins. A kept target takes part in that comparison but is never
    /// dropped for distance alone. A change of target is broadcast with the hero, the old target
    /// and the new one.
    /// </summary>
    void FindTarget() {
        IOvermapBattleable oldTarget = target;

        // Check to drop current target
        if (target != null) {
            if (target.GetArmy().IsDepleted()) {
                // Target army is depleted, find another target
                target = null;
            }
            if (target != null && target.IsEnemy() == IsEnemy()) {
                // Target has changed teams, find another target
                target = null;
            }
            // Target is too strong, get new target
            if (target != null && !ShouldAttack(target)) {
                target = null;
            }
            // Player is dead, don't chase
            if (target != null && target is IOvermapUnit && !Overmap.OvermapUnitStillAlive((IOvermapUnit)target)) {
                target = null;
            }
        }

        foreach (IOvermapBattleable unit in Overmap.GetOvermapBattleableList()) {
            if (this == unit) {
                // Don't check itself
                continue;
            }
            if (unit.GetArmy().IsDepleted()) {
                // Dead army
                continue;
            }
            // While the game forces a village attack, the player is never picked as a new target.
            if (unit.IsPlayer() && GameState.ShouldForceAttackVillage()) {
                continue;
            }
            if (IsEnemy() == unit.IsEnemy()) {
                // Same team, ignore
                continue;
            }
            if (!ShouldAttack(unit)) {
                // Army too strong, ignore
                continue;
            }
            if (!unit.CanBeAttacked()) {
                continue;
            }

            // Special checks for certain types
            if (unit is Overmap_NodeArmyHolder) {
                // Enemy heroes skip castles, villages and outposts, and player-side heroes skip
                // only castles, so node targets are otherwise whatever node types remain.
                Overmap_NodeArmyHolder overmapNodeArmyHolder = (Overmap_NodeArmyHolder)unit;
                OvermapNode overmapNode = overmapNodeArmyHolder.overmapNode;
                if (IsEnemy()) {
                    // Enemy targetting player
                    if (overmapNode.type == OvermapNode.Type.Castle) {
                        continue;
                    }
                    if (overmapNode.type == OvermapNode.Type.Village) {
                        continue;
                    }
                    if (overmapNode.type == OvermapNode.Type.Outpost) {
                        continue;
                    }
                } else {
                    // Player targetting enemy
                    if (overmapNode.type == OvermapNode.Type.Castle) {
                        // Ignore castles
                        continue;
                    }
                }
            }

            // Only new candidates within 80 units are considered. Among them a strictly closer
            // unit replaces the current pick, so on equal distance the earlier one stays.
            float maxTargetDistFromBase = 80f;
            if (Vector3.Distance(GetPosition(), unit.GetPosition()) < maxTargetDistFromBase) {
                // Found target
                if (target == null) {
                    target = unit;
                } else {
                    if (Vector3.Distance(GetPosition(), unit.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                        target = unit;
                    }
                }
            }
        }

        if (target != oldTarget) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.OvermapHero_ChangedTarget, new object[] { this, oldTarget, target });
        }
    }

    /// <summary>
    /// Returns -1 unless the target is in a battle tracked by Overmap, the same case in which
    /// IsGoingToReinforce can report true.
    /// </summary>
    public float GetTimeToArriveAtReinforceNode() {
        if ((target != null) && Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
            return Overmap.GetTimeToTravel(GetPosition(), target.GetPosition(), speed, -DISTANCE_TO_ENGAGE);
        }
        return -1;
    }

    /// <summary>
    /// A unit is refused only when it has more than 1.3 times this hero's soldiers. With 10
    /// soldiers, a 13-soldier army is attacked and a 14-soldier one is not; smaller armies of any
    /// size are always accepted.
    /// </summary>
    bool ShouldAttack(IOvermapBattleable unit) {
        // Pick targets with a lesser sized army
        // Don't ignore an army due to being too small, this makes them feel sentient
        if (unit.GetArmy().soldierAmount > GetArmy().soldierAmount * 1.30f) {
            // Unit is bigger army than X1.30 current unit
            return false;
        }
        return true;
    }


    
    public Region GetRegion() {
        return roamRegion;
    }
    public void SetRoamRegion(Region roamRegion) {
        this.roamRegion = roamRegion;
    }

    /// <summary>
    /// With roamTimer at zero, the first idle Update at the new spot makes the timer negative and
    /// picks yet another spot without waiting.
    /// </summary>
    public void SetupNewRoamPositionImmediate() {
        SetupNewRoamPosition();
        roamTimer = 0f;
    }

    void SetupNewRoamPosition() {
        // The int Random.Range excludes its maximum, so any index from 0 to Count minus 1 can be
        // chosen; an empty roamerAreas list cannot be indexed.
        roamPosition = roamRegion.roamerAreas[Random.Range(0, roamRegion.roamerAreas.Count)];
    }

    public void TeleportToRoamPosition() {
        position = roamPosition;
    }

    public Texture2D GetSkeletonSpriteSheet() {
        return skeleton.spriteSheet;
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        return skeleton.GetSkeletonSpriteSheetOvermap();
    }

    public void AddSoldierAmount(int amount) {
        army.AddSoldierAmount(amount);
    }

    public void RemoveSoldierAmount(int amount) {
        army.RemoveSoldierAmount(amount);
    }

    /// <summary>
    /// The player's hero only disables overmap controls and opens the battle window. A computer
    /// hero drops its target and waits in EngagedInOvermapBattle until EndOvermapBattle.
    /// </summary>
    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        this.overmapBattle = overmapBattle;
        if (IsPlayer()) {
            // Show Battle UI
            OvermapControls.isEnabled = false;
            OvermapWindow_Battle.Show(overmapBattle.battleLocationOvermapNode, overmapBattle.GetFriendlyArmies(), overmapBattle.GetEnemyArmies(), Region.GetRegionWithPosition(position), true);
        } else {
            target = null;
            state = State.EngagedInOvermapBattle;
        }
    }

    public void EndOvermapBattle() {
        target = null;
        overmapBattle = null;
        if (!IsPlayer()) {
            if (GetArmy().IsDepleted() || GetArmy().soldierAmount < initialSoldierAmount * 0.50f) {
                // Roaming first: with no friendly castle GoGrabReinforcements changes nothing, and
                // Roaming tries it again.
                state = State.Roaming;
                GoGrabReinforcements();
            } else {
                state = State.Roaming;
            }
        }
    }

    /// <summary>
    /// Moves to the nearest other friendly castle that still has soldiers. If there is none, the
    /// current castle is kept, and the reset timer means another 10 seconds of waiting before the
    /// next search.
    /// </summary>
    void PickBetterNodeToGrabReinforcements() {
        List<OvermapNode> castleListSorted = Overmap.GetCastleListSortedByClosest(GetPosition(), IsEnemy());
        for (int i = 0; i < castleListSorted.Count; i++) {
            if (castleListSorted[i] == nodeToGrabReinforcements) {
                continue;
            } else {
                // Not the current reinforcement node
                if (castleListSorted[i].GetArmy().soldierAmount > 0) {
                    // Grab from this node
                    nodeToGrabReinforcements = castleListSorted[i];
                    break;
                }
            }
        }
        timerWaitingToGrabReinforcements = 0f;
    }

    /// <summary>
    /// Picks the nearest friendly castle, or if that one is depleted, the nearest with soldiers. If
    /// none has soldiers, it stays with the nearest; with no castles at all, nothing changes.
    /// </summary>
    void GoGrabReinforcements() {
        List<OvermapNode> castleListSorted = Overmap.GetCastleListSortedByClosest(GetPosition(), IsEnemy());
        if (castleListSorted.Count <= 0) {
            return;
        }
        nodeToGrabReinforcements = castleListSorted[0];
        if (nodeToGrabReinforcements.GetArmy().IsDepleted()) {
            for (int i = 1; i < castleListSorted.Count; i++) {
                if (castleListSorted[i].GetArmy().soldierAmount > 0) {
                    nodeToGrabReinforcements = castleListSorted[i];
                    break;
                }
            }
        }
        timerWaitingToGrabReinforcements = 0f;
        state = State.GoingToGrabReinforcements;
    }

    public OvermapNode GetDefendingOvermapNode() {
        // Hero is defending in the field, spawn a wilderness node
        return Overmap.GenerateWildernessNode(this);
    }


    /// <summary>
    /// IOvermapBattleable
    /// </summary>
    public Vector3 GetPosition() {
        // The Vector2 is widened to a Vector3 with z equal to 0, so the Vector3.Distance checks
        // here ignore depth.
        return position;
    }
    public bool IsPlayer() {
        return isPlayer;
    }
    public bool IsEnemy() {
        return isEnemy;
    }
    public Army GetArmy() {
        return army;
    }
    public bool CanBeAttacked() {
        return true;
    }

    /// <summary>
    /// Raiding has no effect on a hero.
    /// </summary>
    public void NodeRaided() {
    }

    /// <summary>
    /// SaveLoad
    /// </summary>
    public static Overmap_Hero GetHeroWithArmy(Army army) {
        // Linear search by reference over Overmap.heroList; returns null when no hero owns the
        // army.
        foreach (Overmap_Hero hero in Overmap.heroList) {
            if (hero.GetArmy() == army) {
                return hero;
            }
        }
        return null;
    }

    public static string Save_Static(Overmap_Hero single) {
        return single.Save();
    }

    /// <summary>
    /// The order here is the contract with the string constructor. The player's heroInfo is null
    /// and is saved as an empty string, while skeleton and army must be non-null.
    /// </summary>
    public string Save() {
        string[] content = {
            MyUtils.Save_Vector2(position),
            isPlayer ? "1" : "0",
            isEnemy ? "1" : "0",
            skeleton.Save(),
            "" + initialSoldierAmount,
            heroInfo == null ? "" : heroInfo.Save(),

            "" + army.soldierAmount,

            "" + MyUtils.Save_Index(Overmap.regionList, roamRegion),
        };
        // The separator must not appear inside any nested saved field, or the split on load would
        // shift the indices.
        return string.Join("#OVERMAPHERO#", content);
    }

    public static Overmap_Hero Load(string save) {
        return new Overmap_Hero(save);
    }
}
