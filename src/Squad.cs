using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A group of units in battle: a player squad bound to a gamepad button (sent by the battle map),
/// or an enemy knight's follower squad. Its headquarters fills it with units.
/// </summary>
public class Squad {

    private static List<Squad> squadList;

    public static void Init_Static() {
        squadList = new List<Squad>();
    }

    public static Squad GetSquadWithButton(Player.GamepadButton gamepadButton) {
        foreach (Squad squad in squadList) {
            if (squad.gamepadButton == gamepadButton) {
                return squad;
            }
        }
        return null;
    }

    private Player.GamepadButton gamepadButton;
    private Color squadColor;
    private Headquarters headquarters;
    /// <summary>
    /// A squad not yet sent anywhere holds its move-to point (its headquarters).
    /// </summary>
    private Unit.BehaviourType behaviourType = Unit.BehaviourType.Squad;
    private IFollowable followable;
    private Vector3 moveTo;
    private int squadMaxAmount;
    private List<Hero> heroList = new List<Hero>();
    private List<Unit> unitList = new List<Unit>();

    public Squad(Player.GamepadButton gamepadButton, Color squadColor) {
        this.gamepadButton = gamepadButton;
        this.squadColor = squadColor;
        squadList.Add(this);
        Event_Speaker.Add_Listener(Event_Callback, "Squad");
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        if (trigger == Event_Trigger.UnitDied) {
            unitList.Remove((Unit)obj);
        }
    }

    public Player.GamepadButton GetGamepadButton() {
        return gamepadButton;
    }

    public void SetHeadquarters(Headquarters headquarters) {
        this.headquarters = headquarters;
    }

    public bool IsEnemy() {
        return headquarters.IsEnemy();
    }

    /// <summary>
    /// The units take the new behaviour at once.
    /// </summary>
    public void SetBehaviourType(Unit.BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
        foreach (Unit unit in unitList) {
            unit.SetBehaviourType(behaviourType);
        }
    }

    public void SetFollowable(IFollowable followable) {
        this.followable = followable;
    }

    /// <summary>
    /// The units head for the new point at once.
    /// </summary>
    public void SetMoveTo(Vector3 moveTo) {
        this.moveTo = moveTo;
        SetBehaviourType(behaviourType);
    }

    public Vector3 GetMoveTo() {
        return moveTo;
    }

    /// <summary>
    /// Where the squad stands: on its knight when it follows one, else at its move-to point.
    /// </summary>
    public Vector3 GetPosition() {
        if (followable != null) {
            return followable.GetPosition();
        }
        return moveTo;
    }

    public void SetSquadMaxAmount(int squadMaxAmount) {
        this.squadMaxAmount = squadMaxAmount;
    }

    public int GetSquadMaxAmount() {
        return squadMaxAmount;
    }

    // Units

    public bool NeedsUnits() {
        return unitList.Count < squadMaxAmount;
    }

    public void ReceiveReassignedUnit(Unit unit) {
        unitList.Add(unit);
        unit.SetSquad(this);
        unit.SetBehaviourType(behaviourType);
    }

    /// <summary>
    /// Spawns at the headquarters what the squad lacks, out of the wave's quota, each a soldier of
    /// the army, in the basic mix of minions, archers and shielders its headquarters spawns.
    /// </summary>
    public void TriggerSpawnSquadReinforcements(int unitsPerSpawnWave, ref int spawnedAmount) {
        while (NeedsUnits() && spawnedAmount < unitsPerSpawnWave && GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) > 0) {
            Unit.Type unitType = IsEnemy() ? GameHandler.GetRandomBasicEnemyType() : GameHandler.GetRandomBasicFriendlyType();
            ReceiveReassignedUnit(GameHandler.instance.SpawnUnit(unitType, headquarters.GetSquadSpawnPosition(), behaviourType));
            spawnedAmount++;

            GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
            if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
            }
        }
    }

    public void TeleportToBehaviourPosition() {
        foreach (Unit unit in unitList) {
            unit.TeleportToBehaviourPosition();
        }
    }

    /// <summary>
    /// Fraction of the squad's units within 100 of where the squad stands.
    /// </summary>
    public float GetUnitRatioAtPosition() {
        return GetUnitRatioAtPosition(GetPosition(), 100f);
    }

    /// <summary>
    /// A squad without units counts as all there.
    /// </summary>
    public float GetUnitRatioAtPosition(Vector3 position, float range) {
        if (unitList.Count == 0) {
            return 1f;
        }
        int unitsInRange = 0;
        foreach (Unit unit in unitList) {
            if (Vector3.Distance(unit.GetPosition(), position) <= range) {
                unitsInRange++;
            }
        }
        return unitsInRange * 1f / unitList.Count;
    }

    // Heroes

    public void AddHeroToSquad(Hero hero) {
        heroList.Add(hero);
    }

    /// <summary>
    /// A knight's own follower squad.
    /// </summary>
    public bool IsHeroSquad() {
        return followable is Hero;
    }

    public Hero GetHero() {
        return followable as Hero;
    }

    /// <summary>
    /// The knights of a player squad stand in a row right of its move-to point, 20 apart.
    /// </summary>
    public Vector3 GetHeroMoveTo(Hero hero) {
        return moveTo + new Vector3(20f * (heroList.IndexOf(hero) + 1), 0f);
    }
}
