/// <summary>
/// Keeps a soldier count for one army, together with its kind and its holder. The holder answers
/// whether the army is enemy or player. Removal, unit spawns and respawns clamp the count at zero,
/// and decay stops at the given floor. The TryAdd/TryRemove methods return how many soldiers
/// actually moved: with 8 soldiers, adding 5 under a cap of 10 adds 2 and returns 2, while removing
/// 5 from 3 removes and returns 3. PlayerRespawned costs 20 soldiers, and UnitSpawned costs one.
/// </summary>
public class Army {

	public enum Type {
		Hero,
		Building,
		Reinforcements,
		Roamers,
		Convoy,
		Combined,
	}

	public Type type;
	public IArmyHolder armyHolder;

	public int soldierAmount;

	public Army(IArmyHolder armyHolder, Type type, int soldierAmount) {
		this.armyHolder = armyHolder;
		this.type = type;
		this.soldierAmount = soldierAmount;
	}

	public void PlayerRespawned() {
		RemoveSoldierAmount(20);
	}
	
	public void UnitSpawned() {
		soldierAmount--;
		if (soldierAmount < 0) { soldierAmount = 0; }
	}
	
	public bool IsDepleted() {
		return soldierAmount <= 0;
	}

	public void ReplenishSoldierAmount(int amount) {
		soldierAmount += amount;
	}
	
	public void AddSoldierAmount(int amount) {
		soldierAmount += amount;
	}
	
	public void DecaySoldierAmount(int min, int amount) {
		if (soldierAmount > min) {
			soldierAmount -= amount;
			if (soldierAmount < min) {
				soldierAmount = min;
			}
		}
	}
	
	public int TryAddSoldiersAtMost(int soldierAmount, int maxSoldierAmount) {
		if (this.soldierAmount + soldierAmount <= maxSoldierAmount) {
			AddSoldierAmount(soldierAmount);
			return soldierAmount;
		} else {
			int add = maxSoldierAmount - this.soldierAmount;
			if (add > 0) { 
				AddSoldierAmount(add);
				return add;
			}
		}
		return 0;
	}
	
	public int TryRemoveSoldiersAtMost(int soldierAmount) {
		if (this.soldierAmount > soldierAmount) {
			RemoveSoldierAmount(soldierAmount);
			return soldierAmount;
		}
		int ret = this.soldierAmount;
		RemoveSoldierAmount(ret);
		return ret;
	}

	public void RemoveSoldierAmount(int amount) {
		soldierAmount -= amount;
		if (soldierAmount < 0) {
			soldierAmount = 0;
		}
	}

	public bool IsEnemy() {
		return armyHolder.IsEnemy();
	}

	public bool IsPlayer() {
		return armyHolder.IsPlayer();
	}

}
