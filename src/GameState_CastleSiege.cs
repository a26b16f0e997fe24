/*
 * Runs a castle siege as a sequence of stages that advance when gates fall. Init reads named map
 * areas, spawns the gate rings and registers an event listener, and the first late tick moves the
 * siege to Outside. Defender and attacker units are tracked in shared static lists that the spawn
 * callbacks fill and the UnitDied event empties. When every gate of the current stage's ring is
 * dead, NextState demolishes dead gates, refreshes pathfinding over them and retargets attackers.
 * After the courtyard ring falls the siege is over and all tracked units are sent to one area.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public static class GameState_CastleSiege {

	/// <summary>
	/// Stage order is Init, Outside, then Inside only on Castle_1 maps, then Courtyard; NextState
	/// does each advance except the first.
	/// </summary>
	public enum State {
		Init,
		Outside,
		Inside,
		Courtyard,
	}

	public enum Location {
		OuterCity,
		InnerCity,
		Courtyard,
	}

	/// <summary>
	/// active is true only after Init ran on a castle node; siegeOver becomes true when the
	/// courtyard ring falls.
	/// </summary>
	public static bool active;
	public static bool siegeOver;
	public static List<Vector3> defenderSpawnCourtyardArea;
	public static List<Vector3> defenderSpawnOuterCityArea;
	/// <summary>
	/// The three inner city lists are assigned only on Castle_1 maps, so elsewhere they keep what
	/// an earlier Init left, or null.
	/// </summary>
	public static List<Vector3> defenderSpawnInnerCityArea;
	public static List<Vector3> outerCityArea;
	public static List<Vector3> innerCityArea;
	public static List<Vector3> courtyardArea;
	public static List<Vector3> outerCityAttackArea;
	public static List<Vector3> innerCityAttackArea;
	public static List<Vector3> courtyardAttackArea;
	public static List<Unit> courtyardDefenderList;
	public static List<Unit> innerCityDefenderList;
	public static List<Unit> outerCityDefenderList;
	public static List<Unit> attackerList;
	/// <summary>
	/// One gate ring per stage: gates_1 holds Gate_11 and Gate_12, gates_2 holds Gate_21 and
	/// Gate_22 on Castle_1 only, gates_3 holds the single courtyard gate.
	/// </summary>
	private static List<Building_Gate> gates_1;
	private static List<Building_Gate> gates_2;
	private static List<Building_Gate> gates_3;


	private static Army defendingArmy;
	private static int defendingArmyStartingSoldierAmount;

	public static State state;

	/// <summary>
	/// Each passage name maps to {entrance, exit}; both directions are registered, so either end
	/// leads to the other.
	/// </summary>
	private static Dictionary<string, Transform[]> sidePassages;
	private static int spawnTicks;
	
	public static void Init() {
		// On non-castle nodes only active is cleared; the other statics keep their previous
		// values.
		if (GameHandler.overmapNode.type == OvermapNode.Type.Castle) {
			active = true;
			siegeOver = false;
			state = State.Init;
			outerCityArea = MapAreas.specialAreasDic["OuterCity"];
			courtyardArea = MapAreas.specialAreasDic["Courtyard"];
			defenderSpawnCourtyardArea = MapAreas.specialAreasDic["DefenderSpawnCourtyard"];
			defenderSpawnOuterCityArea = MapAreas.specialAreasDic["DefenderSpawnOuterCity"];
			outerCityAttackArea = MapAreas.specialAreasDic["OuterCityAttack"];
			courtyardAttackArea = MapAreas.specialAreasDic["CourtyardAttack"];
			// Unknown map types fall through to Castle_Small, which has no inner city.
			switch (GameHandler.overmapNode.nodeMap) {
			default:
			case OvermapNode.NodeMap.Castle_Small:
				break;
			case OvermapNode.NodeMap.Castle_1:
				innerCityArea = MapAreas.specialAreasDic["InnerCity"];
				defenderSpawnInnerCityArea = MapAreas.specialAreasDic["DefenderSpawnInnerCity"];
				innerCityAttackArea = MapAreas.specialAreasDic["InnerCityAttack"];
				break;
			}
			courtyardDefenderList = new List<Unit>();
			innerCityDefenderList = new List<Unit>();
			outerCityDefenderList = new List<Unit>();
			attackerList = new List<Unit>();

			Transform mapSpecialsContainer = GameHandler.GetMapSpecialsContainer();
			// The side passage objects are only enabled when the player is defending, matching the
			// check in PlayerTryUseSidePassage.
			mapSpecialsContainer.Find("CastleSidePassages").gameObject.SetActive(GameHandler.overmapNode.IsDefending());

			sidePassages = new Dictionary<string, Transform[]>();
			sidePassages["SidePasage_ThroneRoom-Courtyard"] = new Transform[]   {mapSpecialsContainer.Find("SidePasage_ThroneRoom-Courtyard"), mapSpecialsContainer.Find("SidePasage_Courtyard-ThroneRoom") };
			sidePassages["SidePasage_Courtyard-ThroneRoom"] = new Transform[]   {mapSpecialsContainer.Find("SidePasage_Courtyard-ThroneRoom"), mapSpecialsContainer.Find("SidePasage_ThroneRoom-Courtyard") };
			sidePassages["SidePasage_Courtyard-InnerCastle"] = new Transform[]  {mapSpecialsContainer.Find("SidePasage_Courtyard-InnerCastle"), mapSpecialsContainer.Find("SidePasage_InnerCastle-Courtyard") };
			sidePassages["SidePasage_InnerCastle-Courtyard"] = new Transform[]  {mapSpecialsContainer.Find("SidePasage_InnerCastle-Courtyard"), mapSpecialsContainer.Find("SidePasage_Courtyard-InnerCastle") };
			sidePassages["SidePasage_InnerCastle-OuterCastle"] = new Transform[]{mapSpecialsContainer.Find("SidePasage_InnerCastle-OuterCastle"), mapSpecialsContainer.Find("SidePasage_OuterCastle-InnerCastle") };
			sidePassages["SidePasage_OuterCastle-InnerCastle"] = new Transform[]{mapSpecialsContainer.Find("SidePasage_OuterCastle-InnerCastle"), mapSpecialsContainer.Find("SidePasage_InnerCastle-OuterCastle") };

			gates_1 = new List<Building_Gate>();
			// Both outer rings use the outer gate health value, while the courtyard gate uses its
			// own value.
			gates_1.Add(Building_Gate.Spawn(mapSpecialsContainer.Find("Gate_11").position, GameHandler.overmapNode.IsEnemy(), 0));
			gates_1[gates_1.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
			gates_1.Add(Building_Gate.Spawn(mapSpecialsContainer.Find("Gate_12").position, GameHandler.overmapNode.IsEnemy(), 1));
			gates_1[gates_1.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());

			gates_2 = new List<Building_Gate>();
			// On Castle_Small gates_2 stays empty, which is safe because the Inside stage is
			// skipped there.
			if (GameHandler.overmapNode.nodeMap == OvermapNode.NodeMap.Castle_1) {
				gates_2.Add(Building_Gate.Spawn(mapSpecialsContainer.Find("Gate_21").position, GameHandler.overmapNode.IsEnemy(), 0));
				gates_2[gates_2.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
				gates_2.Add(Building_Gate.Spawn(mapSpecialsContainer.Find("Gate_22").position, GameHandler.overmapNode.IsEnemy(), 1));
				gates_2[gates_2.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
			}

			gates_3 = new List<Building_Gate>();
			gates_3.Add(Building_Gate.Spawn(mapSpecialsContainer.Find("Gate_31").position, GameHandler.overmapNode.IsEnemy(), 2));
			gates_3[gates_3.Count - 1].SetHealthMax(GameHandler.overmapNode.GetCourtyardGateHealth());

			defendingArmy = GameHandler.mapArmiesFighting.GetArmy(GameHandler.overmapNode.IsEnemy());
			defendingArmyStartingSoldierAmount = defendingArmy.soldierAmount;

			// From here on, Event_Callback drives the siege through ticks, unit deaths and gate
			// deaths.
			Event_Speaker.Add_Listener(Event_Callback, "GameState_CastleSiege");
		} else {
			active = false;
		}
	}

	static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
		switch (trigger) {
		// The move to Outside happens on the first late tick, not in Init.
		case myNameSpace.Event_Trigger.First_Tick_Late:
			StateInitComplete();
			break;
		case myNameSpace.Event_Trigger.Time_Tick:
			spawnTicks++;
			if (spawnTicks < 7) {
				break;
			} else {
				spawnTicks = 0;
			}
			break;
        case myNameSpace.Event_Trigger.UnitDied:
            // The dead unit's list is unknown, so it is removed from all four; List.Remove is a
            // no-op for lists that do not hold it.
            Unit deadUnit = (Unit)obj;
            courtyardDefenderList.Remove(deadUnit);
            innerCityDefenderList.Remove(deadUnit);
            outerCityDefenderList.Remove(deadUnit);
            attackerList.Remove(deadUnit);
            break;
        case myNameSpace.Event_Trigger.Building_DamagedToDeath:
			// Only gate deaths count; the ring checked follows the current state, and Init falls
			// to the default, gates_1.
			if (obj is Building_Gate) {
				List<Building_Gate> gateList;
				switch (state) {
				default:
				case State.Outside:
					gateList = gates_1;
					break;
				case State.Inside:
					gateList = gates_2;
					break;
				case State.Courtyard:
					gateList = gates_3;
					break;
				}
				// Null entries count as dead. For example, with Gate_11 dead and Gate_12 alive
				// nothing happens; when Gate_12 dies the outer ring is clear and NextState runs.
				bool allGatesDead = true;
				foreach (Building_Gate gate in gateList) {
					if (gate != null && !gate.IsDead()) {
						allGatesDead = false;
					}
				}
				if (allGatesDead) {
					NextState();
				}
			}
			break;
		}
	}

	/// <summary>
	/// Only while the siege is active and the player defends, a player within 25 units of any
	/// entrance is moved to its paired exit; the first match in dictionary order wins.
	/// </summary>
	public static bool PlayerTryUseSidePassage(Vector3 playerPosition, out Vector3 newPlayerPosition) {
		if (active && GameHandler.overmapNode.IsDefending()) {
			foreach (Transform[] entrances in sidePassages.Values) {
				if (Vector3.Distance(playerPosition, entrances[0].position) < 25f) {
					newPlayerPosition = entrances[1].position;
					return true;
				}
			}
			newPlayerPosition = Vector3.zero;
			return false;
		} else {
			newPlayerPosition = Vector3.zero;
			return false;
		}
	}

	private static void NextState() {
		// Dead gates from every ring are demolished, and their bounds are collected first; the
		// graph updates run only after every dead gate is gone, so the rescanned areas reflect the
		// openings.
		List<Bounds> destroyedBoundsList = new List<Bounds>();
		foreach (Building_Gate gate in gates_1) {
			if (gate != null && gate.IsDead()) {
				destroyedBoundsList.Add(gate.GetBoxColliderBounds());
				gate.Demolish();
			}
		}
		foreach (Building_Gate gate in gates_2) {
			if (gate != null && gate.IsDead()) {
				destroyedBoundsList.Add(gate.GetBoxColliderBounds());
				gate.Demolish();
			}
		}
		foreach (Building_Gate gate in gates_3) {
			if (gate != null && gate.IsDead()) {
				destroyedBoundsList.Add(gate.GetBoxColliderBounds());
				gate.Demolish();
			}
		}
		foreach (Bounds destroyedBounds in destroyedBoundsList) {
			AstarPath.active.UpdateGraphs(destroyedBounds);
		}

		switch (state) {
		case State.Outside:
			// Castle_Small skips Inside and goes straight to Courtyard.
			if (NodeMapHasStateInside()) {
				state = State.Inside;
			} else {
				state = State.Courtyard;
			}
			foreach (Unit unit in attackerList) {
				// GetAttackerMoveToList is called after state changes, so attackers receive the
				// new stage's attack area.
				unit.SetRoamPositionList(GetAttackerMoveToList(), true);
			}
			break;
		case State.Inside:
			state = State.Courtyard;
			foreach (Unit unit in attackerList) {
				unit.SetRoamPositionList(GetAttackerMoveToList(), true);
			}
			break;
		case State.Courtyard:
			// The final ring fell: everyone, attackers and defenders, gathers in the inner city on
			// Castle_1 or in the courtyard otherwise.
			siegeOver = true;
			List<Vector3> moveToAreaList = innerCityArea;
			if (!NodeMapHasStateInside()) {
				moveToAreaList = courtyardArea;
			}
			foreach (Unit unit in attackerList) {
				unit.SetRoamPositionList(moveToAreaList, false);
			}
			foreach (Unit unit in courtyardDefenderList) {
				unit.SetRoamPositionList(moveToAreaList, false);
			}
			foreach (Unit unit in innerCityDefenderList) {
				unit.SetRoamPositionList(moveToAreaList, false);
			}
			foreach (Unit unit in outerCityDefenderList) {
				unit.SetRoamPositionList(moveToAreaList, false);
			}
			break;
		}
	}

    /// <summary>
    /// Castle_1 is the only map with an inner city stage.
    /// </summary>
    public static bool NodeMapHasStateInside() {
        return GameHandler.overmapNode.nodeMap == OvermapNode.NodeMap.Castle_1;
    }

	public static bool IsSiegeOver() {
		return siegeOver;
	}

	public static void StateInitComplete() {
		state = State.Outside;
	}

	public static void GetDefenderSpawnInfo(int totalMaxUnits, out Location spawnLocation, out Vector3 spawnPosition, out List<Vector3> moveToArea) {
		// Each location's quota is totalMaxUnits times its percentage, rounded. For example, 20
		// units on Castle_1 during Outside gives outer 6, inner 12, courtyard 2.
		int max_Courtyard = Mathf.RoundToInt(totalMaxUnits * GetPercentageDefenders(Location.Courtyard));
		int max_InnerCity = Mathf.RoundToInt(totalMaxUnits * GetPercentageDefenders(Location.InnerCity));
		int max_OuterCity = Mathf.RoundToInt(totalMaxUnits * GetPercentageDefenders(Location.OuterCity));

		int missing_Courtyard = max_Courtyard - courtyardDefenderList.Count;
		int missing_InnerCity = max_InnerCity - innerCityDefenderList.Count;
		int missing_OuterCity = max_OuterCity - outerCityDefenderList.Count;

		// The location with the largest shortfall wins; Courtyard must beat both others strictly,
		// and an InnerCity and OuterCity tie goes to OuterCity. With counts outer 5, inner 8,
		// courtyard 2, shortfalls are 1, 4 and 0, so InnerCity is chosen.
		if (missing_Courtyard > missing_InnerCity && missing_Courtyard > missing_OuterCity) {
			spawnLocation = Location.Courtyard;
		} else if (missing_InnerCity > missing_OuterCity) {
			spawnLocation = Location.InnerCity;
		} else {
			spawnLocation = Location.OuterCity;
		}
		List<Vector3> spawnPositionList = GetDefenderSpawnPositionList(spawnLocation);
		// Random.Range with ints excludes the upper bound, so this picks a valid index; an empty
		// list would throw.
		spawnPosition = spawnPositionList[Random.Range(0, spawnPositionList.Count)];
		moveToArea = GetDefenderMoveToList(spawnLocation);
	}

	/// <summary>
	/// The spawner reports back the location from GetDefenderSpawnInfo so later quota checks count
	/// this unit; unknown values land in the courtyard list.
	/// </summary>
	public static void DefenderSpawned(Unit unit, Location location) {
		switch (location) {
		default:
		case Location.Courtyard:	courtyardDefenderList.Add(unit); break;
		case Location.InnerCity:	innerCityDefenderList.Add(unit); break;
		case Location.OuterCity:	outerCityDefenderList.Add(unit); break;
		}
	}

	/// <summary>
	/// Attackers share one list, used by NextState for retargeting and cleared of dead units by
	/// UnitDied.
	/// </summary>
	public static void AttackerSpawned(Unit unit) {
		attackerList.Add(unit);
	}

	/// <summary>
	/// Returns the fraction of the unit cap wanted at a location for the current map and stage.
	/// </summary>
	public static float GetPercentageDefenders(Location defenderLocation) {
		// Once the siege is over, the whole quota goes to the courtyard.
		if (IsSiegeOver()) {
			// Siege is Over
			switch (defenderLocation) {
			default:
			case Location.OuterCity: return 0f;
			case Location.InnerCity: return 0f;
			case Location.Courtyard: return 1f;
			}
		}
		// Unknown map types use the Castle_1 table.
		switch (GameHandler.overmapNode.nodeMap) {
		default:
		case OvermapNode.NodeMap.Castle_1:
			switch (state) {
			default:
			case State.Init:		// < Impossible: Defenders spawn after State changes to Outside
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.75f;
				case Location.InnerCity:	return 0.25f;
				case Location.Courtyard:	return 0.1f;
				}
			case State.Outside:
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.3f;
				case Location.InnerCity:	return 0.6f;
				case Location.Courtyard:	return 0.1f;
				}
			case State.Inside:
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.2f;
				case Location.InnerCity:	return 0.5f;
				case Location.Courtyard:	return 0.3f;
				}
			case State.Courtyard:
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.1f;
				case Location.InnerCity:	return 0.2f;
				case Location.Courtyard:	return 0.7f;
				}
			}
		case OvermapNode.NodeMap.Castle_Small:
			switch (state) {
			default:
			case State.Init:		// < Impossible: Defenders spawn after State changes to Outside
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.75f;
				case Location.InnerCity:	return 0f;	// < Impossible
				case Location.Courtyard:	return 0.25f;
				}
			case State.Outside:
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.5f;
				case Location.InnerCity:	return 0f;	// < Impossible
				case Location.Courtyard:	return 0.5f;
				}
			case State.Inside:
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.9f;
				case Location.InnerCity:	return 0.9f;
				case Location.Courtyard:	return 0.9f;
				}
			case State.Courtyard:
				switch (defenderLocation) {
				default:
				case Location.OuterCity:	return 0.2f;
				case Location.InnerCity:	return 0f;	// < Impossible
				case Location.Courtyard:	return 0.8f;
				}
			}
		}
	}

	/// <summary>
	/// Returns a reference to the map-area list; the inner city list is only set on Castle_1 maps.
	/// </summary>
	public static List<Vector3> GetDefenderSpawnPositionList(Location location) {
		switch (location) {
		default:
		case Location.Courtyard: return defenderSpawnCourtyardArea;
		case Location.InnerCity: return defenderSpawnInnerCityArea;
		case Location.OuterCity: return defenderSpawnOuterCityArea;
		}
	}

	/// <summary>
	/// After the siege, defenders head for the courtyard attack area instead of their own
	/// location's area.
	/// </summary>
	public static List<Vector3> GetDefenderMoveToList(Location location) {
		if (IsSiegeOver()) {
			return courtyardAttackArea;
		}
		switch (location) {
		default:
		case Location.Courtyard: return courtyardArea;
		case Location.InnerCity: return innerCityArea;
		case Location.OuterCity: return outerCityArea;
		}
	}

	/// <summary>
	/// Init shares the outer city attack area with Outside, so attackers spawned before the first
	/// late tick already head for the outer gates.
	/// </summary>
	public static List<Vector3> GetAttackerMoveToList() {
		if (IsSiegeOver()) {
			return courtyardAttackArea;
		}
		switch (state) {
		default:
		case State.Courtyard:
			return courtyardAttackArea;
		case State.Inside:
			return innerCityAttackArea;
		case State.Init:
		case State.Outside:
			return outerCityAttackArea;
		}
	}

}
