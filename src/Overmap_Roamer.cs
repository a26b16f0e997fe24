/*
 * Moves an army-carrying unit across the overmap through a per-update state machine: it wanders
 * between positions picked from a list, chases the nearest beatable opposing battleable within
 * range, travels to nodes it was sent to reinforce, and waits while a battle runs. Overmap and
 * Overmap_Battle drive it from outside: Update advances movement, BeginOvermapBattle and
 * EndOvermapBattle or BattleOver switch it in and out of battle, and the reinforce and raid
 * methods redirect it. Its home castle is both its fallback reinforcement target and where its
 * death is reported. Save writes five fields into one delimited string, and the string constructor
 * rebuilds them, linking the castle and roam positions in later callbacks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

/*
 * Unit that roams in the Overmap
 * */
public class Overmap_Roamer : IArmyHolder, IGoingToReinforce, IOvermapBattleable, IOvermapUnit {

    /// <summary>
    /// Overmap units per second of Overmap.deltaTime; for example, with deltaTime 0.5 each movement
    /// step covers 4 units.
    /// </summary>
    private float speed = 8f;
    public enum State { Roaming, GoingToReinforceNode, ChasingTarget, EngagedInOvermapBattle }
    public OvermapNode castle;
    public bool isEnemy;
    public Army army;

    public Vector2 position;
    /// <summary>
    /// Drawn once per instance from 10000 up to 98999, because the integer Random.Range excludes
    /// its upper bound.
    /// </summary>
    public int instanceId = UnityEngine.Random.Range(10000, 99000);
    List<Vector3> roamPositionList;
    Vector3 roamPosition;
    /// <summary>
    /// Counts down only while the roamer sits within 5 units of its roam position, so whatever time
    /// is left carries over to the next arrival.
    /// </summary>
    float roamTimer;

    OvermapNode reinforceNode;
    IOvermapBattleable target;
    Overmap_Battle overmapBattle;

    /// <summary>
    /// Soldier count at creation, kept so EndOvermapBattle can compare the surviving army against
    /// half of it.
    /// </summary>
    int initialSoldierAmount;

    public State state;

    /// <summary>
    /// Starts at the castle's position on the castle's side, in Roaming state, and picks a first
    /// roam position right away so Update has a destination.
    /// </summary>
    public Overmap_Roamer(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
        this.castle = castle;
        this.roamPositionList = roamPositionList;
        this.position = castle.GetPosition();
        this.isEnemy = castle.IsEnemy();
        this.state = State.Roaming;
        this.initialSoldierAmount = soldierAmount;

        this.army = new Army(this, Army.Type.Roamers, soldierAmount);
        this.SetupNewRoamPosition();


    }

    /// <summary>
    /// The list must not be empty, or the index lookup fails.
    /// </summary>
    void SetupNewRoamPosition() {
        this.roamPosition = roamPositionList[UnityEngine.Random.Range(0, roamPositionList.Count)];
    }

    public void SetRoamPosition(Vector2 pos) {
        this.roamPosition = pos;
    }

    public void TeleportToRoamPosition() {
        this.position = roamPosition;
    }

    public void Update() {
        
        // A zero delta, as when the overmap is paused, skips the whole state machine so no
        // movement or target search happens.
        if (Overmap.deltaTime == 0) {
            return;
        }

        // While its army is in a battle the roamer neither moves nor retargets, whatever its
        // state.
        if(Overmap.IsCurrentlyEngagedInBattle(GetArmy())) {
            return;
        }

        switch (state) {
            case State.Roaming:
                // Target search runs before any movement, so a roamer that spots something
                // switches to chasing and does not move until the next update.
                FindRoamerTarget();
                if (target != null) {
                    state = State.ChasingTarget;
                } else {
                    float reachedPositionDistance = 5f;
                    if (Vector3.Distance(GetPosition(), roamPosition) > reachedPositionDistance) {
                        Vector2 dir = (roamPosition - (Vector3)position);
                        dir.Normalize();
                        // Each step uses the normalised direction, so speed stays the same
                        // whatever the distance; the roamer stops once it is within 5 units.
                        position += (dir * speed * Overmap.deltaTime);
                        
                    } else {

                        //Reached roaming position
                        roamTimer -= Overmap.deltaTime;
                        if (roamTimer < 0f) {
                            roamTimer += UnityEngine.Random.Range(3f, 8f);
                            SetupNewRoamPosition();
                        }
                    }
                }
                break;
            case State.GoingToReinforceNode:
                
                // A temporary node that has already finished sends the roamer back to roaming
                // before it arrives.
                if(reinforceNode.IsTemporaryNode() && reinforceNode.IsTemporaryNodeFinished()) {
                    Debug.Log("Finished");
                    reinforceNode = null;
                    state = State.Roaming;
                } else {

                    float reachedPositionDistance = 5f;
                    if (Vector3.Distance(GetPosition(), reinforceNode.GetPosition()) > reachedPositionDistance) {
                        Vector2 dir = (reinforceNode.GetPosition() - (Vector3)position);
                        dir.Normalize();
                        position += (dir * speed * Overmap.deltaTime);

                    } else {
                        bool shouldReturnToCastle;

                        // Wilderness nodes keep the roamer there to fight, convoys keep it only
                        // when the convoy is on the other side, and every other node type takes
                        // the roamer back in.
                        switch (reinforceNode.type) {
                            default:
                                shouldReturnToCastle = true;
                                break;
                            case OvermapNode.Type.Wilderness:
                                shouldReturnToCastle = false;
                                break;
                            case OvermapNode.Type.Convoy:
                                shouldReturnToCastle = (IsEnemy() == reinforceNode.IsEnemy());
                                break;
                        }


                        if (shouldReturnToCastle) {
                            castle.RemoveRoamer(this);
                        } else {
                            state = State.EngagedInOvermapBattle;
                        }

                        //Reached Reinforce Node
                        Overmap.RoamerReinforcedNode(this, reinforceNode, shouldReturnToCastle);
                    }
                }
                break;
            case State.ChasingTarget:
                FindRoamerTarget();

                // While the village attack is being forced, the player is dropped as a target even
                // in the middle of a chase.
                if(target != null && target.IsPlayer() && GameState.ShouldForceAttackVillage()) {
                    target = null;
                }

                if (target == null) {
                    //Lost chase target
                    state = State.Roaming;
                } else {
                    // The chase ends 10 units from the target, twice the reach distance used for
                    // roaming and reinforcing.
                    float reachedPositionDistance = 10f;
                    if (Vector3.Distance(GetPosition(), target.GetPosition()) > reachedPositionDistance) {
                        Vector2 dir = (target.GetPosition() - (Vector3)position);
                        dir.Normalize();
                        position += (dir * speed * Overmap.deltaTime);

                    } else {
                        // If the target is already fighting, the roamer waits in place and starts
                        // no second battle until FindRoamerTarget drops that target.
                        if (!Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                            Overmap_Battle.BeginBattle(this, target);
                        }
                    }
                }
                break;
            case State.EngagedInOvermapBattle:
                //Engaged in overmap battle, wait until it is over
                break;
        }

    }


    /// <summary>
    /// Two passes: first drop the current target if it is depleted, on the same enemy side, too
    /// strong, no longer alive on the overmap, or in a battle; then scan every battleable and keep
    /// the nearest valid one closer than 80 units. A surviving current target is replaced only by
    /// one strictly closer, and it is kept even when it is beyond 80 units.
    /// </summary>
    void FindRoamerTarget() {
        if(target != null) {
            //Discard targets
            if(target.GetArmy().IsDepleted()) {
                target = null;
            }
            if(target != null && target.IsEnemy() && IsEnemy()) {
                target = null;
            }
            if (target != null && !ShouldAttack(target)) {
                target = null;
            }
            if (target != null && target is IOvermapUnit && !Overmap.OvermapUnitStillAlive((IOvermapUnit) target)) {
                target = null;
            }
            if (target != null) {
                if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy()) || Overmap_Battle.IsArmyEngagedInBattle(target.GetArmy())) {
                    target = null;
                }
            }
        }

        foreach (IOvermapBattleable overmapBattleable in Overmap.GetOvermapBattleableList()) {
            if (this == overmapBattleable) {
                // That'sa me!
                continue;
            }

            if(overmapBattleable.GetArmy().IsDepleted()) {
                //Depleted enemy
                continue;
            }

            if (overmapBattleable.IsPlayer() && GameState.ShouldForceAttackVillage()) {
                continue;
            }

            if(IsEnemy() == overmapBattleable.IsEnemy()) {
                //Same team
                continue;
            }
            if (Overmap.IsCurrentlyEngagedInBattle(overmapBattleable.GetArmy())) {
                //Engaged in battle
                continue;
            }
            
            if (Overmap_Battle.IsArmyEngagedInBattle(overmapBattleable.GetArmy())) {
                //Engaged in battle
                continue;
            }

            if (!ShouldAttack(overmapBattleable)) {
                continue;
            }

            if(!overmapBattleable.CanBeAttacked()) {
                //Can't be attacked
                continue;
            }

            // Enemy roamers leave castle, village and outpost garrisons alone; other node army
            // holders stay eligible.
            if(overmapBattleable is Overmap_NodeArmyHolder) {
                Overmap_NodeArmyHolder overmapNodeArmyHolder = (Overmap_NodeArmyHolder) overmapBattleable;

                if (IsEnemy() && (overmapNodeArmyHolder.overmapNode.type == OvermapNode.Type.Castle || overmapNodeArmyHolder.overmapNode.type == OvermapNode.Type.Village || overmapNodeArmyHolder.overmapNode.type == OvermapNode.Type.Outpost)) {
                    //Don't attack castle nodes
                    continue;
                }
            }

            float chaseDistance = 80f;
            if (Vector3.Distance(GetPosition(), overmapBattleable.GetPosition()) < chaseDistance) {
                // Check if I can go after this one
                if (target == null) {
                    //New target
                    target = overmapBattleable;
                } else {
                    if (Vector3.Distance(GetPosition(), overmapBattleable.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                        //Closer target. Pick priority
                        target = overmapBattleable;
                    }
                }
            }
        }
    }

    public bool IsGoingToReinforce(OvermapNode overmapNode) {
        return state == State.GoingToReinforceNode && GetReinforceNode() == overmapNode;
    }

    public void BattleOver() {
        EndOvermapBattle();
    }

    /// <summary>
    /// A unit counts as too strong when it has more than 1.3 times this army's soldiers; with 100
    /// soldiers, 130 is still attacked but 131 is skipped.
    /// </summary>
    bool ShouldAttack(IOvermapBattleable unit) {
        if(unit.GetArmy().soldierAmount > GetArmy().soldierAmount * 1.3f) {
            //Too much soldiers
            return false;
        }

        return true;
    }

    /// <summary>
    /// A new wilderness node is generated on every call, so each battle fought in the open gets its
    /// own node.
    /// </summary>
    public OvermapNode GetDefendingOvermapNode() {
        return Overmap.GenerateWildernessNode(this);
    }


    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        state = State.EngagedInOvermapBattle;
        this.overmapBattle = overmapBattle;
    }

    /// <summary>
    /// A dead roamer is reported to its castle and to Overmap; a survivor drops its battle and
    /// either goes home or roams again.
    /// </summary>
    public void EndOvermapBattle() {
        target = null;
        if (IsDead()) {
            castle.RoamerDead(this);
            Overmap.RoamerDiedInOvermapBattle(this);
        } else {
            overmapBattle = null;
            // Integer division: with 9 initial soldiers the limit is 4, so 3 survivors send the
            // roamer home while 4 resume roaming.
            if (GetArmy().soldierAmount < initialSoldierAmount / 2) {
                // < 50% troops, go back to castle to reinforce
                GoToReinforceNode(castle);
            } else {
                //Return to roaming
                state = State.Roaming;
            }
        }
    }

    /// <summary>
    /// Roaming roamers can always be sent; chasing ones only when the node is nearer than their
    /// current target; any other state refuses.
    /// </summary>
    public bool CanReinforceNode(OvermapNode node) {
        // Functions which can be interrupted for reinforcement duty
        if(state == State.Roaming) {
            return true;
        }
        if (state == State.ChasingTarget) {
            // Check if reinforce node is closer than target
            if(Vector3.Distance(GetPosition(), node.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                //Target is further away than node, prioritize node
                return true;
            } else {
                //Target is closer
                return false;
            }
        }
        return false;
    }


    public bool IsRoaming() {
        return state == State.Roaming;
    }

    public void GoToReinforceNode(OvermapNode reinforceNode) {
        this.reinforceNode = reinforceNode;
        state = State.GoingToReinforceNode;
    }

    public OvermapNode GetReinforceNode() {
        return reinforceNode;
    }

    public float GetTimeToArriveAtReinforceNode() {
        if (reinforceNode == null) {
            return -1f;
        }

        float reachedPositionDistance = 5f;
        // The negative offset takes off the same 5-unit reach distance that Update uses to decide
        // arrival. Returns -1 when no node is set.
        return Overmap.GetTimeToTravel(GetPosition(), reinforceNode.GetPosition(), speed, -reachedPositionDistance);
    }

    public int GetSecondsToArriveAtReinforceNode() {
        if(reinforceNode == null) {
            return -1;
        }

        float reachedPositionDistance = 5f;
        // Same travel time as GetTimeToArriveAtReinforceNode, rounded to whole seconds, and -1
        // when no node is set.
        return Mathf.RoundToInt(Overmap.GetTimeToTravel(GetPosition(), reinforceNode.GetPosition(), speed, -reachedPositionDistance));
    }

    public void TryGoBackToCastle() {
        if(state == State.Roaming) {
            GoToReinforceNode(castle);
        }
    }


    /// <summary>
    /// Reacts only when the raided node is the home castle while roaming or the current
    /// reinforcement target; a raided castle target sends the roamer to the closest castle on its
    /// side, and other node types it does not list leave the state unchanged.
    /// </summary>
    public void NodeRaided(OvermapNode overmapNode) {
        switch (state) {
            case State.Roaming:
                if(overmapNode == castle) {
                    FindNewCastle();
                }
                break;
            case State.GoingToReinforceNode:
                if(reinforceNode == overmapNode) {

                    switch (overmapNode.type) {
                        case OvermapNode.Type.Wilderness:
                        case OvermapNode.Type.Convoy:
                            
                            // There was a node, there isn't anymore! Go back to roaming
                            reinforceNode = null;
                            state = State.Roaming;

                            break;
                        case OvermapNode.Type.Outpost:
                            
                            reinforceNode = null;
                            state = State.Roaming;
                            break;
                        case OvermapNode.Type.Castle:
                            
                            FindNewCastle();
                            break;
                    }
                }
                break;
        }
    }

    public void StopGoingToReinforce() {
        this.reinforceNode = null;
        state = State.Roaming;
    }

    /// <summary>
    /// When no castle is found the roamer keeps its current state and reinforcement node.
    /// </summary>
    void FindNewCastle() {
        OvermapNode closestCastle = Overmap.GetClosestCastle(GetPosition(), IsEnemy());
        if(closestCastle != null) {
            GoToReinforceNode(closestCastle);
        }
    }

    /// <summary>
    /// Only acts when the army is depleted, telling the reinforced node and the castle that this
    /// roamer is gone.
    /// </summary>
    public void NodeRaided() {
        if (IsDead()) {
            //Roamer inside reinforced node died
            
            if(reinforceNode != null) {
                reinforceNode.RoamerReinforcementDied(this);
            }

            
            //Remove roamer from castle. This disables unit from being reconstructed (resurrection hack)
            castle.RoamerDead(this);
        }
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool IsPlayer() {
        return false;
    }

    public bool IsDead() {
        return army.IsDepleted();
    }

    public Army GetArmy() {
        return army;
    }


    public bool CanBeAttacked() {
        return true;
    }

    #region Save System
    public static string Save_Static(Overmap_Roamer single) { return single.Save(); }

    public string Save() {
        // Order matters: the string constructor reads these by position, so side flag, position,
        // initial soldiers, castle index in Overmap.nodeList and current soldiers must stay in
        // this sequence.
        string[] parts = new string[] {
            isEnemy ? "1" : "0",
            MyUtils.Save_Vector2(position),
            "" + initialSoldierAmount,
            "" + MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, castle),
            "" + army.soldierAmount,
        };
        return string.Join("#OVERMAPROAMER#", parts);
    }

    public static Overmap_Roamer Load(string save) { return new Overmap_Roamer(save); }

    /// <summary>
    /// Target, reinforcement node and battle are not saved, so a loaded roamer always starts out
    /// roaming.
    /// </summary>
    public Overmap_Roamer(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPROAMER#");
        isEnemy = (content[0] == "1");
        position = MyUtils.Load_Vector2(content[1]);
        initialSoldierAmount = int.Parse(content[2]);
        state = State.Roaming;

        army = new Army(this, Army.Type.Roamers, int.Parse(content[4]));

        // The castle index can only be resolved once Overmap.nodeList has been loaded, so it is
        // deferred to the reference-linking callback.
        SaveLoad.LinkReferences += () => {
            castle = MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[3]);
        };

        // Needs the castle set by the earlier handler, because the roam area list comes from the
        // castle's region.
        SaveLoad.LinkReferences_Late += () => {
            roamPositionList = castle.GetRegionRoamerAreas();
            SetupNewRoamPosition();
        };
    }
    #endregion

}
