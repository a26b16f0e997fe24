/*
 * Resolves fights on the overmap automatically between units that implement IOvermapBattleable.
 * Each battle sorts its units into friendly and enemy lists by IsEnemy. Every second of sim time,
 * each unit loses soldiers based on the other side's total, and depleted units are told their
 * battle ended and are dropped. The static instanceList holds every running battle. BeginBattle
 * creates and registers one, Update_Static ticks them all and then removes finished ones and
 * reports the result to the node, and LoadedOvermap settles battles that saved data already
 * decides. Init_Static must run before any battle is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Overmap_Battle {

    /// <summary>
    /// Shared registry of live battles, which is null until Init_Static runs.
    /// </summary>
    public static List<Overmap_Battle> instanceList;
    public OvermapNode battleLocationOvermapNode;

    public List<IOvermapBattleable> friendlyList;
    public List<IOvermapBattleable> enemyList;
    /// <summary>
    /// Set only when one side is wiped out; it is true when the side that owns the battle node is
    /// the one left standing.
    /// </summary>
    private bool defendersWon;
    /// <summary>
    /// Counts down in sim seconds, and one damage round fires each time it reaches zero.
    /// </summary>
    public float tickTimer = 1f;

    /// <summary>
    /// Adds itself to instanceList, so Init_Static must have run first. Both units land on the same
    /// side if they report the same IsEnemy.
    /// </summary>
    public Overmap_Battle(IOvermapBattleable unitA, IOvermapBattleable unitB, OvermapNode overmapNode) {
        this.battleLocationOvermapNode = overmapNode;
        instanceList.Add(this);

        friendlyList = new List<IOvermapBattleable>();
        enemyList = new List<IOvermapBattleable>();
        AddUnit(unitA);
        AddUnit(unitB);
    }

    public static void Init_Static() {
        instanceList = new List<Overmap_Battle>();
    }

    private bool DidDefendersWin() {
        return defendersWon;
    }

    public void AddUnit(IOvermapBattleable unit) {
        if (unit.IsEnemy()) {
            enemyList.Add(unit);
        } else {
            friendlyList.Add(unit);
        }
    }

    /// <summary>
    /// Adds soldiers to the first unit's army on that side, so that side must still hold at least
    /// one unit.
    /// </summary>
    public void ReceiveReinforcements(bool isEnemy, int soldierAmount) {
        if (isEnemy) {
            enemyList[0].GetArmy().AddSoldierAmount(soldierAmount);
        } else {
            friendlyList[0].GetArmy().AddSoldierAmount(soldierAmount);
        }
    }


    public List<Army> GetFriendlyArmies() {
        List<Army> armyList = new List<Army>();
        foreach (var a in friendlyList) {
            armyList.Add(a.GetArmy());
        }
        return armyList;
    }

    public List<Army> GetEnemyArmies() {
        List<Army> armyList = new List<Army>();
        foreach (var e in enemyList) {
            armyList.Add(e.GetArmy());
        }
        return armyList;
    }

    /// <summary>
    /// Skips the whole tick, including the timer, while any army involved is in a battle that
    /// Overmap reports as current.
    /// </summary>
    private void Update(float deltaTime) {
        if (IsAnyoneEngagedInPlayerBattle()) return;
        tickTimer -= deltaTime;
        if (tickTimer <= 0f) {
            // Adds to the timer instead of resetting it, so extra elapsed time carries over. With
            // a deltaTime of 2.5 the timer goes from 1 to -1.5 to -0.5 and fires again on the next
            // call, since only one round runs per call.
            tickTimer += 1f;
            
            // Calculate damage
            int friendlyDamageDone = 0, enemyDamageDone = 0;
            foreach (IOvermapBattleable unit in friendlyList) {
                enemyDamageDone += unit.GetArmy().soldierAmount;
            }
            foreach (IOvermapBattleable unit in enemyList) {
                friendlyDamageDone += unit.GetArmy().soldierAmount;
            }
            friendlyDamageDone = Mathf.RoundToInt(friendlyDamageDone / 20f);
            enemyDamageDone = Mathf.RoundToInt(enemyDamageDone / 20f);
            if (friendlyDamageDone < 1) friendlyDamageDone = 1;
            if (enemyDamageDone < 1) enemyDamageDone = 1;

            // Apply damage
            for (int i=0; i<friendlyList.Count; i++) {
                IOvermapBattleable friendlyUnit = friendlyList[i];
                friendlyUnit.GetArmy().RemoveSoldierAmount(friendlyDamageDone);
                if (friendlyUnit.GetArmy().IsDepleted()) {
                    friendlyUnit.EndOvermapBattle();
                    friendlyList.Remove(friendlyUnit);
                    i--;
                }
            }
            for (int i = 0; i < enemyList.Count; i++) {
                IOvermapBattleable enemyUnit = enemyList[i];
                enemyUnit.GetArmy().RemoveSoldierAmount(enemyDamageDone);
                if (enemyUnit.GetArmy().IsDepleted()) {
                    enemyUnit.EndOvermapBattle();
                    enemyList.Remove(enemyUnit);
                    i--;
                }
            }
            
            // If both sides are wiped out in the same round, this branch runs first. The enemy
            // side is the one left, so the defenders won only if the node is enemy-owned.
            if (friendlyList.Count == 0) {
                defendersWon = battleLocationOvermapNode.IsEnemy();
                // Survivors also get EndOvermapBattle, which leaves both lists empty.
                foreach (IOvermapBattleable enemyUnit in enemyList) {
                    enemyUnit.EndOvermapBattle();
                }
                enemyList.Clear();
            } else if (enemyList.Count == 0) {
                defendersWon = !battleLocationOvermapNode.IsEnemy();
                foreach (IOvermapBattleable friendlyUnit in friendlyList) {
                    friendlyUnit.EndOvermapBattle();
                }
                friendlyList.Clear();
            }
        }

    }

    /// <summary>
    /// Searches every battle and both sides in turn, comparing armies with ==.
    /// </summary>
    public static bool IsArmyEngagedInBattle(Army army) {
        foreach (Overmap_Battle battle in instanceList) {
            foreach (IOvermapBattleable friendly in battle.friendlyList) {
                if (friendly.GetArmy() == army) {
                    return true;
                }
            }
            foreach (IOvermapBattleable enemy in battle.enemyList) {
                if (enemy.GetArmy() == army) {
                    return true;
                }
            }
        }
        return false;
    }

    private bool IsAnyoneEngagedInPlayerBattle() {
        foreach(IOvermapBattleable unit in friendlyList) {
            if(Overmap.IsCurrentlyEngagedInBattle(unit.GetArmy())) {
                return true;
            }
        }
        foreach (IOvermapBattleable unit in enemyList) {
            if (Overmap.IsCurrentlyEngagedInBattle(unit.GetArmy())) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same removal and outcome logic as Update but deals no damage, so it only settles
    /// battles whose armies are already depleted.
    /// </summary>
    void TestBattleSoldierAmount() {
        for (int i=0; i<friendlyList.Count; i++) {
            IOvermapBattleable friendlyUnit = friendlyList[i];
            if (friendlyUnit.GetArmy().IsDepleted()) {
                friendlyUnit.EndOvermapBattle();
                friendlyList.Remove(friendlyUnit);
                i--;
            }
        }
        for (int i = 0; i < enemyList.Count; i++) {
            IOvermapBattleable enemyUnit = enemyList[i];
            if (enemyUnit.GetArmy().IsDepleted()) {
                enemyUnit.EndOvermapBattle();
                enemyList.Remove(enemyUnit);
                i--;
            }
        }
        if (friendlyList.Count == 0) {
            defendersWon = battleLocationOvermapNode.IsEnemy();
            foreach (IOvermapBattleable enemyUnit in enemyList) {
                enemyUnit.EndOvermapBattle();
            }
            enemyList.Clear();
        } else if (enemyList.Count == 0) {
            defendersWon = !battleLocationOvermapNode.IsEnemy();
            foreach (IOvermapBattleable friendlyUnit in friendlyList) {
                friendlyUnit.EndOvermapBattle();
            }
            friendlyList.Clear();
        } else {
            return;
        }

    }

    public bool IsBattleOver() {
        return friendlyList.Count == 0 || enemyList.Count == 0;
    }


    /// <summary>
    /// Returns null and creates nothing if either unit is already in a battle. A temporary
    /// defending node is added to the overmap first, and Update_Static or LoadedOvermap removes it
    /// when the battle ends.
    /// </summary>
    public static Overmap_Battle BeginBattle(IOvermapBattleable attacker, IOvermapBattleable defender) {
        // Make sure none of the involved units are at any other battle
        Overmap_Battle battle;
        battle = GetBattleWithUnit(attacker);
        if (battle != null) {
            // Attacker already in battle!
            Debug.Log("###### Attacker already in battle! Bug!");
            return null;
        }
        battle = GetBattleWithUnit(defender);
        if (battle != null) {
            // Defender already in battle!
            Debug.Log("###### Attacker already in battle! Bug!");
            return null;
        }
        OvermapNode defendingOvermapNode = defender.GetDefendingOvermapNode(); 
        if (defendingOvermapNode.IsTemporaryNode()) {
            //Add a clone
            Overmap.AddTemporaryNode(defendingOvermapNode);
        }

        // The battle registers itself before either unit is told, so GetBattleWithUnit already
        // finds both units during BeginOvermapBattle.
        Overmap_Battle overmapBattle = new Overmap_Battle(attacker, defender, defendingOvermapNode);
        attacker.BeginOvermapBattle(overmapBattle);
        defender.BeginOvermapBattle(overmapBattle);

        return overmapBattle;
    }

    /// <summary>
    /// Returns the first battle at that node, or null.
    /// </summary>
    public static Overmap_Battle GetBattleWithNode(OvermapNode overmapNode) {
        foreach (Overmap_Battle battle in instanceList) {
            if (battle.battleLocationOvermapNode == overmapNode) {
                return battle;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches units through IndexOf, which uses the unit's default equality.
    /// </summary>
    public static Overmap_Battle GetBattleWithUnit(IOvermapBattleable unit) {
        foreach (Overmap_Battle battle in instanceList) {
            if (battle.friendlyList.IndexOf(unit) != -1) return battle;
            if (battle.enemyList.IndexOf(unit) != -1) return battle;
        }
        return null;
    }

    /// <summary>
    /// Ticks every battle first and only then removes finished ones, so the foreach never walks a
    /// list that is changing. RemoveAt with i-- keeps the index on the next battle.
    /// </summary>
    public static void Update_Static(float deltaTime) {
        foreach (Overmap_Battle battle in instanceList) {
            battle.Update(deltaTime);
        }
        for (int i = 0; i < instanceList.Count; i++) {
            Overmap_Battle battle = instanceList[i];
            if (battle.IsBattleOver()) {
                if (instanceList[i].battleLocationOvermapNode.IsTemporaryNode()) {
                    // Remove Clone
                    Overmap.RemoveTemporaryNode(instanceList[i].battleLocationOvermapNode);
                }
                // The node learns the outcome only after any temporary node has been taken off the
                // overmap.
                instanceList[i].battleLocationOvermapNode.OvermapBattleOver(instanceList[i].DidDefendersWin());
                instanceList.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Runs after a load and closes battles whose saved armies are already depleted, with the same
    /// cleanup as Update_Static and without waiting for a tick.
    /// </summary>
    public static void LoadedOvermap() {
        for (int i = 0; i < instanceList.Count; i++) {
            instanceList[i].TestBattleSoldierAmount();
            if (instanceList[i].IsBattleOver()) {
                if (instanceList[i].battleLocationOvermapNode.IsTemporaryNode()) {
                    // Remove Clone
                    Overmap.RemoveTemporaryNode(instanceList[i].battleLocationOvermapNode);
                }
                instanceList[i].battleLocationOvermapNode.OvermapBattleOver(instanceList[i].DidDefendersWin());
                instanceList.RemoveAt(i);
                i--;
            }
        }
    }

}
