/*
 * Represents a capture point with one turret building and a set of defending units, tracked in a
 * static list that Init_Static must create before any constructor runs. The constructor spawns the
 * turret, builds an even spawn ratio over three unit types and subscribes to Event_Speaker. The
 * First_Tick event then spawns the defenders. A Building_Demolished event for the turret clears
 * enemyControlled and is rebroadcast as ExtraCapturePoint_Destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtraCapturePoint {

	public static List<ExtraCapturePoint> instanceList;

	public class Info {
		public string Name;
		public Vector3 pos;
		public int defenderCount;

		public Info(string Name, Vector3 pos, int defenderCount) {
			this.Name = Name;
			this.pos = pos;
			this.defenderCount = defenderCount;
		}
	}

	public Vector3 pos;
	public bool enemyControlled;

	public string Name;

	public List<Building> innerBuildingList;

	public List<Vector3> roamPositions;

	private int defenderCount;
	private Dictionary<Unit.Type, float> dicUnitRatio;
	private List<Unit> unitList;

	public ExtraCapturePoint(Info info) {
		instanceList.Add(this);
		Name = info.Name;
		pos = info.pos;
		defenderCount = info.defenderCount;
		enemyControlled = true;

		innerBuildingList = new List<Building>();
		Transform tr = MonoBehaviour.Instantiate(GameHandler.pfBuilding_ExtraCapturePointTurret, pos, Quaternion.identity).transform;
		innerBuildingList.Add(tr.GetComponent<Building>());
		foreach (Building building in innerBuildingList) {
			building.Setup(enemyControlled);
		}

		dicUnitRatio = new Dictionary<Unit.Type, float>();
		List<Unit.Type> baseList = new List<Unit.Type> { Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder };
		// Each of the three types gets 1/3. The ContainsKey step lets a repeated type accumulate,
		// so a type listed twice would get 2/3.
		float baseAmount = 1f / baseList.Count;
		foreach (Unit.Type unitType in baseList) {
			if (!dicUnitRatio.ContainsKey(unitType)) {
				dicUnitRatio[unitType] = 0f;
			}
			dicUnitRatio[unitType] += baseAmount;
		}

		Event_Speaker.Add_Listener(Event_Callback, "ExtraCapturePoint");
	}

	public static void Init_Static() {
		instanceList = new List<ExtraCapturePoint>();
	}

	private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
		switch (trigger) {
		case myNameSpace.Event_Trigger.First_Tick:
			unitList = new List<Unit>();
			for (int i = 0; i < defenderCount; i++) {
				// GetNextSpawnType receives the units spawned so far together with the ratios. The
				// list is rebuilt on each First_Tick.
				Unit unit = GameHandler.instance.SpawnUnit(GameHandler.GetNextSpawnType(unitList, dicUnitRatio), Vector3.zero, Unit.BehaviourType.ExtraCapturePointDefender);
				unit.SetExtraCapturePoint(this);
				unit.TeleportToBehaviourPosition();
				unitList.Add(unit);
			}
			break;
		case myNameSpace.Event_Trigger.Building_Demolished:
			Building building = (Building)obj;
			// Only the turret at index 0 counts; demolishing any other building leaves control
			// unchanged.
			if (building == innerBuildingList[0]) {
				enemyControlled = false;

				Event_Speaker.Broadcast(myNameSpace.Event_Trigger.ExtraCapturePoint_Destroyed, this);
			}
			break;
		}
	}

	public bool IsDead() {
		return !enemyControlled;
	}

	public void SetRoamPositions(List<Vector3> roamPositions) {
		this.roamPositions = roamPositions;
		// Edits the caller's list in place, dropping points within 70 units of the capture point.
		// The i-- revisits the index that RemoveAt shifted down.
		for (int i = 0; i < roamPositions.Count; i++) {
			if (Vector3.Distance(pos, roamPositions[i]) < 70f) {
				roamPositions.RemoveAt(i);
				i--;
			}
		}
	}

	public bool IsEnemy() {
		return enemyControlled;
	}

	public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
		// The integer Random.Range excludes its upper bound, so every stored index can be picked;
		// the list must hold at least one position.
		return roamPositions[UnityEngine.Random.Range(0, roamPositions.Count)];
	}

	public Vector3 GetPosition() {
		return pos;
	}
}
