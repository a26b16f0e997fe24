/*
 * Pairs the player and enemy sides of one battle. It keeps each side's ArmyCombined and the Army
 * taken from it at construction, and routes armies, soldier counts and depletion checks to one
 * side using IsEnemy or an isEnemy flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapArmiesFighting {

    public ArmyCombined armyPlayerCombined;
    public ArmyCombined armyEnemyCombined;
    public Army armyPlayer;
    public Army armyEnemy;

    public MapArmiesFighting(ArmyCombined armyPlayerCombined, ArmyCombined armyEnemyCombined) {
        this.armyPlayerCombined = armyPlayerCombined;
        this.armyEnemyCombined = armyEnemyCombined;
        // Captured once here. Later AddArmy calls change the combined objects but not these two
        // fields.
        armyPlayer = armyPlayerCombined.army;
        armyEnemy = armyEnemyCombined.army;
    }

    public List<Overmap_Hero> GetHeroesInBattle() {
        List<Overmap_Hero> heroesInBattle = new List<Overmap_Hero>();
        // The list holds player-side heroes first, then enemy-side heroes.
        foreach (Overmap_Hero hero in armyPlayerCombined.GetHeroesInArmies()) {
            heroesInBattle.Add(hero);
        }
        foreach (Overmap_Hero hero in armyEnemyCombined.GetHeroesInArmies()) {
            heroesInBattle.Add(hero);
        }
        return heroesInBattle;
    }

    public void AddArmy(Army army) {
        if (army.IsEnemy()) {
            armyEnemyCombined.AddArmy(army);
        } else {
            armyPlayerCombined.AddArmy(army);
        }
    }

    /// <summary>
    /// Adds the given army's soldierAmount to this side's Army rather than adding the army itself
    /// to the combined group.
    /// </summary>
    public void AddArmySoldierAmount(Army army) {
        if (army.IsEnemy()) {
            armyEnemy.AddSoldierAmount(army.soldierAmount);
        } else {
            armyPlayer.AddSoldierAmount(army.soldierAmount);
        }
    }

    public void BattleOver() {
        armyPlayerCombined.BattleOver();
        armyEnemyCombined.BattleOver();
    }

    public bool ContainsArmy(Army army) {
        return armyPlayerCombined.ContainsArmy(army) || armyEnemyCombined.ContainsArmy(army);
    }

    public Army GetArmy(bool isEnemy) {
        return isEnemy ? armyEnemy : armyPlayer;
    }

    public int GetSoldierAmount(bool isEnemy) {
        return GetArmy(isEnemy).soldierAmount;
    }

    public void UnitSpawned(bool isEnemy) {
        GetArmy(isEnemy).UnitSpawned();
    }

    /// <summary>
    /// True as soon as either side reports IsDepleted.
    /// </summary>
    public bool IsAnyArmyDepleted() {
        return GetArmy(true).IsDepleted() || GetArmy(false).IsDepleted();
    }

    public bool IsArmyDepleted(bool isEnemy) {
        return GetArmy(isEnemy).IsDepleted();
    }
}
