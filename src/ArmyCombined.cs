/*
 * Merges several armies into one combined Army that fights as a single unit, then hands the
 * surviving soldiers back to the member armies when the battle ends. The combined count starts as
 * the sum of the members' counts. Members keep their own counts until BattleOver, which splits the
 * combined total in proportion to them and then notifies heroes, roamers and convoys.
 * ArmyCombined_ArmyHolder must get the army through SetArmy before IsDead or GetArmy are used, and
 * the constructor does this right after creating it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmyCombined {

	private List<Army> armyList;
	public Army army;
	private ArmyCombined_ArmyHolder armyHolder;

	/// <summary>
	/// The list is kept by reference, not copied, and must hold at least one army, because the
	/// enemy side is taken from its first entry.
	/// </summary>
	public ArmyCombined(List<Army> armyList) {
		this.armyList = armyList;
		int soldierAmount = 0;
		foreach (Army army in armyList) {
			soldierAmount += army.soldierAmount;
		}
		armyHolder = new ArmyCombined_ArmyHolder(this, armyList[0].IsEnemy());
		army = new Army(armyHolder, Army.Type.Combined, soldierAmount);
		armyHolder.SetArmy(army);
	}

	/// <summary>
	/// The member keeps its own count, so its soldiers weigh in BattleOver's split.
	/// </summary>
	public void AddArmy(Army army) {
		armyList.Add(army);
		this.army.AddSoldierAmount(army.soldierAmount);
	}

	public List<Overmap_Hero> GetHeroesInArmies() {
		List<Overmap_Hero> heroesInArmyList = new List<Overmap_Hero>();
		foreach (Army army in armyList) {
			Overmap_Hero hero = Overmap_Hero.GetHeroWithArmy(army);
			if (hero != null) {
				heroesInArmyList.Add(hero);
			}
		}
		return heroesInArmyList;
	}

	public void BattleOver() {
		// The extra string gathers the enemy flag, the member sum against the combined total, and
		// a timestamp after each stage, then logs them as one line.
		Debug.Log("RealTime: " + Time.realtimeSinceStartup);
		string extra = "" + army.IsEnemy();
		int sum = 0;
		foreach (Army army in armyList) {
			sum += army.soldierAmount;
		}
		int totalSoldiers = army.soldierAmount;
		extra += " T: " + sum + " -> " + totalSoldiers;
		extra += " 1: " + Time.realtimeSinceStartup;

		int summed = 0;
		foreach (Army army in armyList) {
			// Members with 30 and 10 soldiers (sum 40) and 25 survivors get floor(18.75)=18 and
			// floor(6.25)=6; a zero sum gives NaN, which is treated as 0.
			float ratio = army.soldierAmount * 1f / sum;
			if (float.IsNaN(ratio)) { ratio = 0; }
			int add = Mathf.FloorToInt(totalSoldiers * ratio);
			summed += add;
			army.soldierAmount = add;
		}

		extra += " 2: " + Time.realtimeSinceStartup;
		
		int index = 0;
		// Soldiers lost to flooring are handed out one at a time from the first member onward, so
		// the example ends at 19 and 6.
		while (summed < totalSoldiers) {
			armyList[index].soldierAmount++;
			index = (index+1) % armyList.Count;
			summed++;
		}

		extra += " 3: " + Time.realtimeSinceStartup;

		List<Overmap_Hero> heroesInArmyList = GetHeroesInArmies();
		foreach (Overmap_Hero hero in heroesInArmyList) {
			hero.BattleOver();
		}

		extra += " 4: " + Time.realtimeSinceStartup;
		
		foreach (Army army in armyList) {
			if (army.armyHolder is Overmap_Roamer) {
				((Overmap_Roamer)army.armyHolder).BattleOver();
			}
			if (army.armyHolder is Overmap_Convoy) {
				((Overmap_Convoy)army.armyHolder).BattleOver();
			}
		}

		extra += " 5: " + Time.realtimeSinceStartup;
		Debug.Log(extra);
	}

	public bool ContainsArmy(Army army) {
		foreach (Army a in armyList) {
			if (army == a) {
				return true;
			}
		}
		// The combined army itself also counts as contained.
		return this.army == army;
	}

	
}

public class ArmyCombined_ArmyHolder : IArmyHolder {
	
	public ArmyCombined armyCombined;
	public Army army;
	public bool isEnemy;
	
	public ArmyCombined_ArmyHolder(ArmyCombined armyCombined, bool isEnemy) {
		this.armyCombined = armyCombined;
		this.isEnemy = isEnemy;
	}
	
	public void SetArmy(Army army) {
		this.army = army;
	}

	public void ChangeTeamIsEnemy(bool teamIsEnemy) {
		this.isEnemy = teamIsEnemy;
	}

	public void Update() {
		
	}
	
	public Vector3 GetPosition() {
		return Vector3.zero;
	}
	
	public bool IsEnemy() {
		return isEnemy;
	}
	
	// The combined army is the player's when it holds the player's army.
	public bool IsPlayer() {
		return armyCombined.ContainsArmy(GameState.playerInfo.GetArmy());
	}
	
	public bool IsDead() {
		return army.IsDepleted();
	}
	
	public Army GetArmy() {
		return army;
	}
}
