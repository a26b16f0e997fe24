/*
 * Runs unit spawning and unit bookkeeping for one side of a battle map, with one instance per side
 * kept in a shared static list. The constructor picks spawn offsets for the current map type and
 * registers for events. On First_Tick the instance fills its squads, capture points and idle pool.
 * After that, Update_Static drives a per-instance timer that spawns a new wave each time it runs
 * out. Spawned units are tracked in an idle list, in per-capture-point lists and in a wilderness
 * list, and a unit's death removes it from all three. Init_Static must run before any constructor,
 * because the constructor appends to the static list.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

/*
 * Creates units
 * 
 */
public class Headquarters {

    /// <summary>
    /// Every constructed instance, filled by the constructor and walked by Update_Static and
    /// GetHeadquarters.
    /// </summary>
    private static List<Headquarters> instanceList;

    private Vector3 position;
    private bool m_isEnemy;

    /// <summary>
    /// Offsets relative to position, not world points. GetSquadSpawnPosition walks them
    /// round-robin.
    /// </summary>
    private List<Vector3> spawnPositionList;
    private List<Vector3> idlePositionList;     // positions for units when they are idling when no soldiers to spawn
    public List<Squad> squadList;
    /// <summary>
    /// Round-robin cursor into spawnPositionList. It only grows during a wave and is reset to 0
    /// around each timed wave. Its quotient by the list size also sets how long a new unit waits.
    /// </summary>
    private int nextSpawnPosition;
    private List<Unit> wildernessUnitList;
    /// <summary>
    /// Roamers assigned to each capture point. A key is added in the constructor for every capture
    /// point that exists then, so later lookups assume those keys are present.
    /// </summary>
    private Dictionary<CapturePoint, List<Unit>> unitDic;
    private List<Unit> unitIdleList;
    /// <summary>
    /// Target share of each unit type, passed to GameHandler.GetNextSpawnType together with the
    /// list the new unit will join.
    /// </summary>
    private Dictionary<Unit.Type, float> dicUnitRatioEnemy;
    private Dictionary<Unit.Type, float> dicUnitRatioFriendly;

    /// <summary>
    /// Units spawned in the current wave, compared against unitsPerSpawnWave. It is set to -9999 on
    /// First_Tick so the wave cap does not limit the initial fill.
    /// </summary>
    private int spawnedAmount;
    private int unitsMax;
    private int unitsMaxPerCapturePoint;
    private int unitsPerSpawnWave;

    private int heroSquadIndex;

    /// <summary>
    /// Counts down in Update. When it reaches zero, capturePointDefendersSpawnTimerMax is added
    /// back and a wave is spawned.
    /// </summary>
    private float capturePointDefendersSpawnTimer;
    private float capturePointDefendersSpawnTimerMax;


    /// <summary>
    /// Init_Static must have been called first, since this appends to instanceList. Event_Callback
    /// is subscribed here, so First_Tick and the unit events reach every instance.
    /// </summary>
    public Headquarters(Info info, bool isEnemy) {
        instanceList.Add(this);
        Event_Speaker.Add_Listener(Event_Callback, "Headquarters");

        position = info.position;
        m_isEnemy = isEnemy;

        // Four default offsets, 20 and 60 units either side of the headquarters. Castle and any
        // map type not handled below keep these.
        spawnPositionList = new List<Vector3> {
            new Vector3(-20, 0),
            new Vector3(20, 0),
            new Vector3(-60, 0),
            new Vector3(60, 0),
        };

        // Replaces the default offsets for some map types. The counts chosen here set how many
        // units can leave distinct points before GetSquadSpawnPosition wraps around.
        switch (GameHandler.overmapNode.type) {
            case OvermapNode.Type.Outpost:
                spawnPositionList.Clear();
                int unitSpawnerAmount = 12;
                switch (GameHandler.overmapNode.nodeMap) {
                    case OvermapNode.NodeMap.Outpost_1:     unitSpawnerAmount = 6;  break;
                }
                // Adds one offset on each side per step, alternating right then left. With 6
                // spawners the offsets are ±20, ±50, ... ±170, which gives 12 positions.
                for (int i = 0; i < unitSpawnerAmount; i++) {
                    spawnPositionList.Add(new Vector3(20 + 30 * i, 0f));
                    spawnPositionList.Add(new Vector3(-20 - 30 * i, 0f));
                }
                break;
            case OvermapNode.Type.Wilderness:
                spawnPositionList.Clear();
                int wildernessUnitSpawners = 12;
                switch (GameHandler.overmapNode.nodeMap) {
                    case OvermapNode.NodeMap.Wilderness_Small:  wildernessUnitSpawners = 7;     break;
                    case OvermapNode.NodeMap.Wilderness_Medium: wildernessUnitSpawners = 12;    break;
                    case OvermapNode.NodeMap.Wilderness_Large:  wildernessUnitSpawners = 16;    break;
                }
                // Same pattern as the outpost. For example, Wilderness_Small's 7 spawners give 14
                // positions from ±20 out to ±200.
                for (int i = 0; i < wildernessUnitSpawners; i++) {
                    spawnPositionList.Add(new Vector3(20 + 30 * i, 0f));
                    spawnPositionList.Add(new Vector3(-20 - 30 * i, 0f));
                }
                break;
            case OvermapNode.Type.Convoy:
                // An attacking convoy side spawns on a ring around its headquarters. The defending
                // side uses fixed offsets near buildings.
                if (IsAttacking()) {
                    spawnPositionList.Clear();
                    int spawnAmount = 30;
                    Vector3 dir = new Vector3(0f, 1f);
                    // 360 / 30 = 12, so position i is the upward vector rotated by 12 * i.
                    int angleStep = 360 / spawnAmount;
                    for (int i = 0; i < spawnAmount; i++) {
                        Vector3 spawnDirection = MyUtils.ApplyRotationToVector(dir, angleStep * i);
                        // This local shadows the position field. The value is an offset 450 units
                        // from the headquarters, which GetSquadSpawnPosition later adds to the
                        // field.
                        Vector3 position = spawnDirection * 450f;
                        spawnPositionList.Add(position);
                    }
                } else {
                    spawnPositionList.Clear();
                    spawnPositionList.Add(new Vector3(-53, -15f));     // left top
                    spawnPositionList.Add(new Vector3(-53, -3f));     // left bottom
                    spawnPositionList.Add(new Vector3(-58, -7.5f));     // left middle

                    spawnPositionList.Add(new Vector3(50, 53));     // right top
                    spawnPositionList.Add(new Vector3(50, 64));     // right bottom
                    spawnPositionList.Add(new Vector3(45, 57));     // right middle

                    spawnPositionList.Add(new Vector3(92, -60));     // right bottom
                    spawnPositionList.Add(new Vector3(92, -47));     // right bottom
                    spawnPositionList.Add(new Vector3(87, -54));     // right bottom
                }
                break;
            case OvermapNode.Type.Castle:
                break;
        }


        // calculate how many units can spawn at the same time based on total enemy army size
        unitsMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(IsEnemy());
        unitsPerSpawnWave = GameHandler.overmapNode.GetUnitsToSpawnPerWave(IsEnemy());

        heroSquadIndex = 0;
        nextSpawnPosition = 0;
        squadList = new List<Squad>();
        wildernessUnitList = new List<Unit>();

        unitDic = new Dictionary<CapturePoint, List<Unit>>();
        unitIdleList = new List<Unit>();
        // Only capture points that exist at construction get a list. CapturePoint.instanceList
        // must already be populated by this point.
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            unitDic[capturePoint] = new List<Unit>();
        }

        dicUnitRatioEnemy = new Dictionary<Unit.Type, float>();
        List<Unit.Type> typeList = new List<Unit.Type> { Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder };
        // With three types each gets 1/3. The ContainsKey check makes a type listed twice get a
        // double share rather than throw.
        float avg = 1f / typeList.Count;
        foreach (Unit.Type type in typeList) {
            if (!dicUnitRatioEnemy.ContainsKey(type)) dicUnitRatioEnemy[type] = 0f;
            dicUnitRatioEnemy[type] += avg;
        }

        dicUnitRatioFriendly = new Dictionary<Unit.Type, float>();
        typeList = new List<Unit.Type> { Unit.Type.FMinion, Unit.Type.FArrow, Unit.Type.FShielder };
        avg = 1f / typeList.Count;
        foreach (Unit.Type type in typeList) {
            if (!dicUnitRatioFriendly.ContainsKey(type)) dicUnitRatioFriendly[type] = 0f;
            dicUnitRatioFriendly[type] += avg;
        }

        // The first wave fires 7 seconds after construction. An enemy headquarters can lengthen
        // later intervals when extra capture points are destroyed.
        capturePointDefendersSpawnTimerMax = 7f;
        capturePointDefendersSpawnTimer = capturePointDefendersSpawnTimerMax;
    }

    public static void Init_Static() {
        instanceList = new List<Headquarters>();
    }

    /// <summary>
    /// Handles broadcast events. Several spawn triggers are received here but do nothing.
    /// </summary>
    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.First_Tick:
                switch (GameHandler.overmapNode.type) {
                    default:
                        CalculateUnitsMaxPerCapturePoint();
                        // With spawnedAmount at -9999, the check spawnedAmount < unitsPerSpawnWave
                        // stays true, so the initial fill is bounded only by unitsMax, the capture
                        // point cap and squad needs. Update resets it to 0 at the first wave.
                        spawnedAmount = -9999;  // forces the initial spawn of enough for each squad and extra but cancels the rest (cancels capture point defenders until roten spawn)
                        // The order matters. Roamers fill capture points or the idle pool first.
                        // SpawnInitialSquadUnits then swaps idle units into squads, and
                        // teleporting puts the survivors at their posts before
                        // ReassignUnitsToSquads moves the rest.
                        SpawnRoamers(true);
                        SpawnInitialSquadUnits();

                        foreach (Unit unit in unitIdleList) {
                            unit.TeleportToBehaviourPosition();
                        }

                        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                            foreach(Unit unit in unitDic[capturePoint]) {
                                unit.TeleportToBehaviourPosition();
                            }
                        }
                        ReassignUnitsToSquads();
                        break;
                    case OvermapNode.Type.Wilderness:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;  // forces the initial spawn of enough for each squad and extra but cancels the rest (cancels capture point defenders until roten spawn)
                        SpawnWildernessUnits();
                        break;
                    case OvermapNode.Type.Convoy:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;  // forces the initial spawn of enough for each squad and extra but cancels the rest (cancels capture point defenders until roten spawn)
                        SpawnConvoyUnits();
                        break;
                    case OvermapNode.Type.Castle:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;  // forces the initial spawn of enough for each squad and extra but cancels the rest (cancels capture point defenders until roten spawn)
                        SpawnCastleUnits();

                        // Attackers are first pointed at the idle positions and teleported there.
                        // Only then are they given the attacker route, so they start at an idle
                        // spot and march from it. This relies on SetIdlePositionList having been
                        // called before First_Tick.
                        if (IsAttacking()) {
                            foreach (Unit unit in unitIdleList) {
                                unit.SetRoamPositionList(idlePositionList, true);
                                unit.TeleportToBehaviourPosition();
                                unit.SetRoamPositionList(GameState_CastleSiege.GetAttackerMoveToList(), true);
                            }
                        } else {
                            foreach (Unit unit in unitIdleList) {
                                unit.TeleportToBehaviourPosition();
                            }
                        }
                        break;
                    case OvermapNode.Type.Tutorial:
                        CalculateUnitsMaxPerCapturePoint();
                        // The tutorial overrides the computed caps, which makes a wave, the
                        // capture point cap and the total cap all equal 50.
                        unitsMax = 50;
                        unitsPerSpawnWave = 50;
                        unitsMaxPerCapturePoint = 50;
                        spawnedAmount = -9999;  // forces the initial spawn of enough for each squad and extra but cancels the rest (cancels capture point defenders until roten spawn)
                        SpawnTutorialUnits();
                        break;
                }
                Window_Info.RefreshReinforcementAmount();
                break;
            case Event_Trigger.SquadReinforcementsSpawn:
                break;
            case Event_Trigger.SquadReinforcementsSpawn_Late:
                break;
            case Event_Trigger.CapturePointDefendersSpawn:
                break;
            case Event_Trigger.CapturePointDefendersSpawn_Late:
                break;
            case Event_Trigger.UnitDied:
                // remove unit from lists
                Unit diedUnit = (Unit)obj;
                wildernessUnitList.Remove(diedUnit);
                unitIdleList.Remove(diedUnit);
                foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                    unitDic[capturePoint].Remove(diedUnit);
                }
                break;
            case Event_Trigger.ExtraCapturePoint_Destroyed:
                if (IsEnemy()) {
                    // Counts every dead extra capture point, not just the one from this event. For
                    // example, 2 dead points give 15 + 5*2 = 25 seconds between waves. The new
                    // value takes effect at the next timer reset.
                    int destroyedExtraCapturePoints = 0;
                    foreach (ExtraCapturePoint extraCapturePoint in ExtraCapturePoint.instanceList) {
                        if (extraCapturePoint.IsDead()) destroyedExtraCapturePoints++;
                    }
                    capturePointDefendersSpawnTimerMax = 15f + 5f * destroyedExtraCapturePoints;
                }

                // Linked capture points may have changed, so the per-point share is recomputed for
                // both sides.
                CalculateUnitsMaxPerCapturePoint();
                break;
            case Event_Trigger.CapturePointTaken:
                CalculateUnitsMaxPerCapturePoint();
                break;
        }
    }

    private bool IsAttacking() {
        // Delegates to the overmap node, which decides from this side whether it is the attacker.
        return GameHandler.overmapNode.IsAttacking(IsEnemy());
    }

    private bool IsDefending() {
        return !IsAttacking();
    }

    public void SetIdlePositionList(List<Vector3> idlePositionList) {
        this.idlePositionList = idlePositionList;
    }

    /// <summary>
    /// The army strength is soldiers still in reserve plus units alive on the map. Caps are only
    /// ever raised, so losses never shrink the spawn limits.
    /// </summary>
    public void ReCalculateUnitsMax() {
        // recalculate units max per army strength
        int newArmyStrength = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) + GameHandler.GetAliveUnitCount(IsEnemy());
        int newUnitsMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(newArmyStrength);
        if (newUnitsMax > unitsMax) {
            Debug.Log("Updated units max: " + unitsMax + " -> " + newUnitsMax);
            unitsMax = newUnitsMax;
            unitsPerSpawnWave = GameHandler.overmapNode.GetUnitsToSpawnPerWave(newArmyStrength);
            CalculateUnitsMaxPerCapturePoint();
        }
    }

    /// <summary>
    /// Splits what is left of unitsMax after squad quotas evenly across this side's capture points
    /// that are linked to the opponent. For example, unitsMax 60 with squads of 20 and 15 leaves
    /// 25, and 2 points give 25 / 2 = 12. With no such point the divisor becomes 1, so the whole
    /// remainder goes to the idle pool.
    /// </summary>
    private void CalculateUnitsMaxPerCapturePoint() {
        int validCapturePointCount = 0;
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            if (capturePoint.IsEnemy() == IsEnemy() && capturePoint.IsLinkedToOpponent()) validCapturePointCount++;
        }
        if (validCapturePointCount == 0) validCapturePointCount = 1;

        int remainingUnits = unitsMax;
        foreach (Squad squad in squadList) {
            remainingUnits -= squad.GetSquadMaxAmount();
        }

        // Integer division drops the remainder. The result goes negative if squad quotas exceed
        // unitsMax, and then every spawn loop guarded by it stops.
        unitsMaxPerCapturePoint = remainingUnits / validCapturePointCount;
    }

    /// <summary>
    /// Gives every squad the same quota and adds the leftover to the last one, so the quotas sum to
    /// unitsMax when called with the split from CalculateMaxUnitsPerHeroSquad.
    /// </summary>
    public void SetMaxUnitsPerSquad(int unitsMaxSquad, int remaining) {
        foreach (Squad squad in squadList) {
            squad.SetSquadMaxAmount(unitsMaxSquad);
        }
        if (squadList.Count > 0) {
            squadList[squadList.Count - 1].SetSquadMaxAmount(unitsMaxSquad + remaining);
        }
        CalculateUnitsMaxPerCapturePoint();
    }

    public void CalculateMaxUnitsPerHeroSquad(int unitsMax) {
        // The first branch runs when the cap is below 5 per squad, and the quota is then split
        // evenly. Otherwise each hero squad starts at its hero's size and is trimmed toward the
        // cap.
        if (unitsMax < squadList.Count * 5) {
            // minimum squad size is bigger than squad max size

            int maxUnitsPerSquad = unitsMax / squadList.Count;  // if 5 squads and 16 unitsMax, 16 / 5 = 3, so maxUnitsPerSquad = 3

            // remaining = 1 => last squad = 3 + 1 = 4 (16 total units now)
            int remaining = unitsMax - squadList.Count * maxUnitsPerSquad;
            SetMaxUnitsPerSquad(maxUnitsPerSquad, remaining);
        } else {
            // make sum of units ~= unitsMax

            List<int> squadSizeList = new List<int>();
            foreach (Squad squad in squadList) {
                if (squad.IsHeroSquad()) {
                    squadSizeList.Add(squad.GetHero().GetSquadUnitMaxAmount());
                } else {
                    squadSizeList.Add(0);
                }
            }

            int commanderSquadTotalSize = 0;
            foreach (int squadSize in squadSizeList) {
                commanderSquadTotalSize += squadSize;
            }

            int squadIndex = 0;
            // Walks the squads round-robin, taking one unit from any squad above 5 until the total
            // fits. For example, sizes 20 and 12 with a cap of 28 trim to 19, 11, 18, 10. The loop
            // ends because this branch guarantees unitsMax >= 5 * count, and squads at 5 or fewer
            // can never exceed that.
            while (commanderSquadTotalSize > unitsMax) {
                if (squadSizeList[squadIndex] > 5) {
                    squadSizeList[squadIndex]--;
                    commanderSquadTotalSize--;
                }

                squadIndex = (squadIndex + 1) % squadSizeList.Count;
            }

            for (int i = 0; i < squadList.Count; i++) {
                squadList[i].SetSquadMaxAmount(squadSizeList[i]);
            }

            CalculateUnitsMaxPerCapturePoint();
        }
    }

    public Vector3 GetPosition() {
        return position;
    }

    /// <summary>
    /// Reads the "RoamPositions" list from the map's special areas. The list is returned itself,
    /// not a copy.
    /// </summary>
    public List<Vector3> GetWildernessRoamPositionList() {
        return MapAreas.specialAreasDic["RoamPositions"];
    }

    /// <summary>
    /// Returns a point at the unit's x, 100 units short of the opponent headquarters' y, on the
    /// unit's side of it. dirY is reduced to +1 or -1, so only the sign of the y gap matters.
    /// </summary>
    public Vector3 GetWildernessPosition(Unit unit) {
        Headquarters opponent = GetHeadquarters(!IsEnemy());
        float dirY = opponent.GetPosition().y - unit.GetPosition().y;
        dirY = dirY / Mathf.Abs(dirY);
        return new Vector3(unit.GetPosition().x, opponent.GetPosition().y - dirY * 100f);
    }

    #region Castle Map

    /// <summary>
    /// Spawns castle units into the idle list, and stops when the idle pool would exceed unitsMax
    /// or the army runs out. The inner loop does the spawning. The outer loop only repeats the cap
    /// checks, since the inner loop's conditions are already false after its first run.
    /// </summary>
    private void SpawnCastleUnits() {
        if (unitIdleList.Count > unitsMax) return;
        if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) return;

        for (int i = 0; i < unitsPerSpawnWave; i++) {
            while (unitIdleList.Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                Unit unit;

                if (IsDefending()) {
                    // 1. Determine location ( NorthCapturePoint, SouthCapturePoint, GateTowerCapturePoint, NorthInnerAllyNexus, SouthInnerAllyNexus )
                    // 2. Spawn where the location need and move where the location needs

                    Vector3 spawnPosition;
                    List<Vector3> moveToPositionList;
                    GameState_CastleSiege.Location location;

                    // GameState_CastleSiege chooses which defended location needs units, given the
                    // per-point cap. It returns where to spawn and the route to walk.
                    GameState_CastleSiege.GetDefenderSpawnInfo(unitsMaxPerCapturePoint, out location, out spawnPosition, out moveToPositionList);

                    unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitIdleList, IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), spawnPosition, Unit.BehaviourType.Roamer);
                    unit.SetRoamPositionList(moveToPositionList, true);

                    // Registers the unit with the chosen location so later calls to
                    // GetDefenderSpawnInfo see it counted.
                    GameState_CastleSiege.DefenderSpawned(unit, location);
                } else {
                    Vector3 spawnPosition = GetSquadSpawnPosition();
                    unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitIdleList, IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), spawnPosition, Unit.BehaviourType.Roamer);

                    unit.SetRoamPositionList(GameState_CastleSiege.GetAttackerMoveToList(), true);
                    GameState_CastleSiege.AttackerSpawned(unit);
                }
                unitIdleList.Add(unit);

                spawnedAmount++;

                // Each spawn draws one soldier from this side's reserve. At zero the Army_Depleted
                // broadcast is sent and spawning stops mid-wave.
                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                    return;
                }
            }

            if (unitIdleList.Count > unitsMax) return;
        }
    }

    #endregion

    #region Tutorial Map

    /// <summary>
    /// Same shape as SpawnCastleUnits, but spawn points and routes come from GameState_Tutorial and
    /// no reserve soldiers are used up.
    /// </summary>
    private void SpawnTutorialUnits() {
        if (unitIdleList.Count > unitsMax) return;

        for (int i = 0; i < unitsPerSpawnWave; i++) {
            while (unitIdleList.Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                Unit unit;

                Vector3 spawnPosition;
                List<Vector3> moveToPositionList;

                GameState_Tutorial.GetSpawnInfo(IsEnemy(), out spawnPosition, out moveToPositionList);

                unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitIdleList, IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), spawnPosition, Unit.BehaviourType.Roamer);
                unit.SetRoamPositionList(moveToPositionList, true);

                GameState_Tutorial.UnitSpawned(unit);

                unitIdleList.Add(unit);
                spawnedAmount++;
            }

            if (unitIdleList.Count > unitsMax) return;
        }
    }

    #endregion

    #region Convoy Map

    /// <summary>
    /// Convoy spawns use the rotating spawn offsets and fill the idle pool up to the per-point cap,
    /// bounded by the wave size and the reserve.
    /// </summary>
    private void SpawnConvoyUnits() {
        if (unitIdleList.Count > unitsMax) return;
        if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) return;

        for (int i = 0; i < unitsPerSpawnWave; i++) {
            while (unitIdleList.Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                Vector3 spawnPosition = GetSquadSpawnPosition();
                Unit unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitIdleList, IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), spawnPosition, Unit.BehaviourType.Roamer);
                // The delay is the number of full laps the spawn cursor has made. With 9 offsets,
                // the 10th through 18th calls wait 1 second, which staggers units that share a
                // point.
                unit.Wait(1f * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));

                if (IsDefending()) {
                    // Defenders are pushed 30 units to the right of their spawn point.
                    unit.ForceMoveTo(spawnPosition + new Vector3(30f, 0f), "MovingAwayFromBuilding");
                }

                unitIdleList.Add(unit);

                spawnedAmount++;

                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                    return;
                }
            }

            if (unitIdleList.Count > unitsMax) return;
        }
    }

    #endregion

    #region Wilderness

    /// <summary>
    /// Unlike the other spawners this ignores spawnedAmount. Each call spawns up to
    /// unitsPerSpawnWave units and stops once the list is larger than unitsMax, the reserve
    /// empties, or the wave is done.
    /// </summary>
    private void SpawnWildernessUnits() {
        if (wildernessUnitList.Count > unitsMax) return;
        if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) return;

        for (int i = 0; i < unitsPerSpawnWave; i++) {
            Unit unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(wildernessUnitList, IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), GetSquadSpawnPosition(), Unit.BehaviourType.Wilderness);
            unit.DestroySquadIcon();
            wildernessUnitList.Add(unit);

            GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
            if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                return;
            }
            if (wildernessUnitList.Count > unitsMax) return;
        }
    }

    #endregion

    #region Castle Map, Default Map ( Squads and Roamers )

    /// <summary>
    /// For every squad short of units, while fewer than unitsMax of this side are alive, spawns a
    /// unit at the squad. The oldest idle unit is then handed over rather than the new one.
    /// </summary>
    private void SpawnInitialSquadUnits() {
        if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) return;

        foreach (Squad squad in squadList) {
            if (!squad.NeedsUnits()) continue;

            while (squad.NeedsUnits() && GameHandler.GetAliveUnitCount(IsEnemy()) < unitsMax) {
                Unit unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(GameHandler.GetAliveUnitList(IsEnemy()), IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), squad.GetPosition(), Unit.BehaviourType.Roamer);

                unit.Wait(1f * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));

                unitIdleList.Add(unit);

                spawnedAmount++;

                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                    return;
                }

                // The idle list acts first-in, first-out. A roamer from SpawnRoamers may join the
                // squad while the new unit stays idle, and the handed-over unit is teleported to
                // its new post at once.
                Unit reassignedUnit = unitIdleList[0];
                unitIdleList.Remove(reassignedUnit);
                squad.ReceiveReassignedUnit(reassignedUnit);

                reassignedUnit.TeleportToBehaviourPosition();
            }
        }
    }

    /// <summary>
    /// Tops up every own capture point linked to the opponent up to unitsMaxPerCapturePoint. When
    /// there are none, units go to the idle pool instead.
    /// </summary>
    private void SpawnRoamers(bool spawnFullAmountIgnoreSquadNeeds) {
        if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) return;

        bool noCapturePoints = true;
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            if (capturePoint.IsEnemy() == IsEnemy() && capturePoint.IsLinkedToOpponent()) {
                noCapturePoints = false;
                while (unitDic[capturePoint].Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                    Unit unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitDic[capturePoint], IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), GetSquadSpawnPosition(), Unit.BehaviourType.Roamer);
                    unit.Wait(1f * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));
                    unitDic[capturePoint].Add(unit);

                    spawnedAmount++;

                    GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                    if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                        Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                        return;
                    }
                }
            }
        }

        if (noCapturePoints) {
            // On the initial call the idle pool may grow to the full unitsMax. During later waves
            // it is capped at the per-point share, as if the pool were one more capture point.
            while ((spawnFullAmountIgnoreSquadNeeds && unitIdleList.Count < unitsMax
                || !spawnFullAmountIgnoreSquadNeeds && unitIdleList.Count < unitsMaxPerCapturePoint)
                && spawnedAmount < unitsPerSpawnWave) {
                Unit unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitIdleList, IsEnemy() ? dicUnitRatioEnemy : dicUnitRatioFriendly), GetSquadSpawnPosition(), Unit.BehaviourType.Roamer);
                unit.Wait(1f * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));

                unitIdleList.Add(unit);

                spawnedAmount++;

                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// For each squad short of units, takes units from the nearest own capture point that has any,
    /// whether linked or not. Only if no such point exists does it take from the idle pool.
    /// Distance ties keep the point found first.
    /// </summary>
    private void ReassignUnitsToSquads() {
        foreach (Squad squad in squadList) {
            if (!squad.NeedsUnits()) continue;

            CapturePoint closestCapturePointWithExtraUnits = null;
            foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                if (capturePoint.IsEnemy() == IsEnemy() && unitDic[capturePoint].Count > 0) {
                    if (closestCapturePointWithExtraUnits == null) {
                        closestCapturePointWithExtraUnits = capturePoint;
                    } else if (Vector3.Distance(squad.GetPosition(), capturePoint.GetPosition()) < Vector3.Distance(squad.GetPosition(), closestCapturePointWithExtraUnits.GetPosition())) {
                        closestCapturePointWithExtraUnits = capturePoint;
                    }
                }
            }

            if (closestCapturePointWithExtraUnits != null) {
                while (squad.NeedsUnits() && unitDic[closestCapturePointWithExtraUnits].Count > 0) {
                    // Receive Unit from CapturePoint
                    Unit unit = unitDic[closestCapturePointWithExtraUnits][0];
                    unitDic[closestCapturePointWithExtraUnits].Remove(unit);
                    squad.ReceiveReassignedUnit(unit);
                }
            } else {
                while (squad.NeedsUnits() && unitIdleList.Count > 0) {
                    // Receive Unit from IdleList
                    Unit unit = unitIdleList[0];
                    unitIdleList.Remove(unit);
                    squad.ReceiveReassignedUnit(unit);
                }
            }
        }
    }

    /// <summary>
    /// For each own capture point, finds the nearest other own capture point and moves units from
    /// it until this point reaches the cap or the source is empty. The idle pool is used only when
    /// there is no other own point. Points are processed in list order, so an earlier point can
    /// lose units to a later one.
    /// </summary>
    private void ReassignUnitsToCapturePoints() {
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            if (capturePoint.IsEnemy() == IsEnemy()) {
                CapturePoint closestCapturePointWithExtraUnits = null;
                for (int i = 0; i < CapturePoint.instanceList.Count; i++) {
                    CapturePoint CapturePointEval = CapturePoint.instanceList[i];
                    if (capturePoint == CapturePointEval) continue;
                    if (CapturePointEval.IsEnemy() == IsEnemy()) {
                        if (closestCapturePointWithExtraUnits == null) {
                            closestCapturePointWithExtraUnits = CapturePointEval;
                        } else if (Vector3.Distance(capturePoint.GetPosition(), CapturePointEval.GetPosition()) < Vector3.Distance(capturePoint.GetPosition(), closestCapturePointWithExtraUnits.GetPosition())) {
                            closestCapturePointWithExtraUnits = CapturePointEval;
                        }
                    }
                }
                if (closestCapturePointWithExtraUnits != null) {
                    while (unitDic[capturePoint].Count < unitsMaxPerCapturePoint && unitDic[closestCapturePointWithExtraUnits].Count > 0) {
                        // Receive Unit from CapturePoint
                        Unit unit = unitDic[closestCapturePointWithExtraUnits][0];
                        unitDic[closestCapturePointWithExtraUnits].Remove(unit);
                        unitDic[capturePoint].Add(unit);
                    }
                } else {
                    while (unitDic[capturePoint].Count < unitsMaxPerCapturePoint && unitIdleList.Count > 0) {
                        // Receive Unit from IdleList
                        Unit unit = unitIdleList[0];
                        unitIdleList.Remove(unit);
                        unitDic[capturePoint].Add(unit);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the headquarters position plus the next offset and advances the shared cursor. The
    /// modulo wraps the cursor, for example the 5th call with 4 offsets reuses offset 0.
    /// </summary>
    public Vector3 GetSquadSpawnPosition() {
        Vector3 spawnPosition = position + spawnPositionList[nextSpawnPosition % spawnPositionList.Count];
        nextSpawnPosition++;
        return spawnPosition;
    }

    /// <summary>
    /// Also gives the squad a back reference. Squad quotas added later count in
    /// CalculateUnitsMaxPerCapturePoint the next time it runs.
    /// </summary>
    public void AddSquad(Squad squad) {
        squadList.Add(squad);
        squad.SetHeadquarters(this);
    }

    /// <summary>
    /// Hands out squads in turn and wraps after the last. This assumes squadList is not empty.
    /// </summary>
    public Squad GetHeroSquad() {
        Squad squad = squadList[heroSquadIndex];
        heroSquadIndex = (heroSquadIndex + 1) % squadList.Count;
        return squad;
    }

    public bool IsEnemy() {
        return m_isEnemy;
    }

    /// <summary>
    /// Units in a capture point list roam around that point. Any other unit gets a random idle
    /// position, since Random.Range with ints excludes its upper bound.
    /// </summary>
    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        CapturePoint capturePoint = GetCapturePointFromUnit(unit);
        if (capturePoint == null) {
            return idlePositionList[Random.Range(0, idlePositionList.Count)];
        }
        return capturePoint.GetRoamPosition(unit, firstRequest);
    }

    public Vector3 GetDefenderPosition(Unit unit) {
        CapturePoint capturePoint = GetCapturePointFromUnit(unit);
        if (capturePoint == null) {
            return idlePositionList[Random.Range(0, idlePositionList.Count)];
        }
        return capturePoint.GetDefenderPosition(unit);
    }

    /// <summary>
    /// A linear search through every capture point list. Idle, squad and wilderness units return
    /// null.
    /// </summary>
    private CapturePoint GetCapturePointFromUnit(Unit unit) {
        foreach (CapturePoint capturePoint in unitDic.Keys) {
            if (unitDic[capturePoint].IndexOf(unit) != -1) {
                return capturePoint;
            }
        }
        return null;
    }

    /// <summary>
    /// Includes every capture point this side holds, linked or not.
    /// </summary>
    public List<CapturePoint> GetCapturePointList() {
        List<CapturePoint> capturePointList = new List<CapturePoint>();
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            if (capturePoint.IsEnemy() == IsEnemy()) {
                capturePointList.Add(capturePoint);
            }
        }
        return capturePointList;
    }

    /// <summary>
    /// Uses the same filter as the divisor in CalculateUnitsMaxPerCapturePoint and the top-up loop
    /// in SpawnRoamers.
    /// </summary>
    public List<CapturePoint> GetCapturePointListLinkedToOpponent() {
        List<CapturePoint> capturePointList = new List<CapturePoint>();
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            if (capturePoint.IsEnemy() == IsEnemy() && capturePoint.IsLinkedToOpponent()) {
                capturePointList.Add(capturePoint);
            }
        }
        return capturePointList;
    }

    #endregion

    /// <summary>
    /// Not called by Unity, since the class is no MonoBehaviour. It runs only through
    /// Update_Static.
    /// </summary>
    private void Update() {
        capturePointDefendersSpawnTimer -= Time.deltaTime;
        if (capturePointDefendersSpawnTimer <= 0f) {
            // Adding the max back, rather than setting it, keeps the overshoot past zero so waves
            // do not drift.
            capturePointDefendersSpawnTimer += capturePointDefendersSpawnTimerMax;

            nextSpawnPosition = 0;
            // Resets the wave budget, and also turns the -9999 from First_Tick into a normal
            // budget at the first wave. The reset happens even when the map is over.
            spawnedAmount = 0;

            if (GameHandler.IsMapOver()) return;

            switch (GameHandler.overmapNode.type) {
                default:
                    // Units are rebalanced before spawning. Squads then spend the shared wave
                    // budget through the ref parameter, and roamers get whatever is left.
                    ReassignUnitsToSquads();
                    ReassignUnitsToCapturePoints();
                    foreach (Squad squad in squadList) {
                        squad.TriggerSpawnSquadReinforcements(unitsPerSpawnWave, ref spawnedAmount);
                    }
                    SpawnRoamers(false);
                    Window_Info.RefreshReinforcementAmount();
                    break;
                case OvermapNode.Type.Wilderness:
                    // Reordering the offsets varies which points get used first, since the cursor
                    // restarts at 0 each wave.
                    ShuffleSpawnPositionList();
                    SpawnWildernessUnits();
                    Window_Info.RefreshReinforcementAmount();
                    break;
                case OvermapNode.Type.Convoy:
                    ShuffleSpawnPositionList();
                    SpawnConvoyUnits();
                    Window_Info.RefreshReinforcementAmount();
                    break;
                case OvermapNode.Type.Castle:
                    SpawnCastleUnits();
                    Window_Info.RefreshReinforcementAmount();
                    break;
                case OvermapNode.Type.Tutorial:
                    SpawnTutorialUnits();
                    break;
            }
            // Reset again so unit delays outside a wave start from zero laps.
            nextSpawnPosition = 0;
        }
    }

    private void ShuffleSpawnPositionList() {
        // Swaps each slot with a random slot, which may be itself, and leaves the contents of the
        // list unchanged.
        for (int i = 0; i < spawnPositionList.Count; i++) {
            int j = Random.Range(0, spawnPositionList.Count);
            if (j == i) continue;
            Vector3 value = spawnPositionList[j];
            spawnPositionList[j] = spawnPositionList[i];
            spawnPositionList[i] = value;
        }
    }

    #region Static

    // Static Update Method
    public static void Update_Static() {
        // Must be called once per frame by the owner of the game loop to advance every instance's
        // wave timer.
        foreach (Headquarters headquarters in instanceList) {
            headquarters.Update();
        }
    }

    // Get Player Headquarters
    public static Headquarters GetHeadquarters(bool isEnemy) {
        // Returns the first instance on the given side, or null if none is registered.
        foreach (Headquarters headquarters in instanceList) {
            if (headquarters.IsEnemy() == isEnemy) {
                return headquarters;
            }
        }
        return null;
    }

    /// <summary>
    /// On convoy maps a hero on the node's side starts at the defend position, and any other hero
    /// at the attack position. Other map types use the headquarters position of the hero's side.
    /// </summary>
    public static Vector3 GetHeroSpawnPosition(Overmap_Hero overmapHero) {
        switch (GameHandler.overmapNode.type) {
            case OvermapNode.Type.Convoy:
                if (overmapHero.IsEnemy() == GameHandler.overmapNode.IsEnemy()) {
                    return GameHandler.overmapNode.playerStartPosition_Defend;
                } else {
                    return GameHandler.overmapNode.playerStartPosition_Attack;
                }
        }

        Headquarters headquarters = GetHeadquarters(overmapHero.IsEnemy());
        return headquarters.position;
    }

    /// <summary>
    /// Always uses the headquarters position, whatever the map type.
    /// </summary>
    public static Vector3 GetHeroSpawnPosition(Hero_Info heroInfo) {
        Headquarters headquarters = GetHeadquarters(heroInfo.IsEnemy());
        return headquarters.position;
    }

    #endregion

    /// <summary>
    /// Construction data. Only the position is carried.
    /// </summary>
    public class Info {
        public Vector3 position;

        public Info(Vector3 position) {
            this.position = position;
        }
    }

}
