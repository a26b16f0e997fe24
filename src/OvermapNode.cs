/*
 * Models one location on the overworld map: its type and side, gold and garrison limits, roaming
 * and convoy armies, heroes and the battle-map layout used when it is fought over. A node is built
 * either empty and filled from an OvermapNode_Info preset via SetOvermapNodeInfo, or rebuilt from
 * a save string whose 24 fields sit at fixed positions. Upgrade levels pull per-level caps from
 * the preset, and convoy and roamer sizes are recomputed from those caps whenever they change.
 * Each game tick Update picks timer-driven handlers by node type that spawn, decay and ship
 * soldiers and gold, or request roamer reinforcements. Save writes the fields in exactly the order
 * the loading constructor reads them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class OvermapNode {
	/// <summary>
	/// Only gates the debug log in RoamerReinforced.
	/// </summary>
	public bool TESTING;

	//Preset date, cast to higher level when loading
	public OvermapNode_Info overmapNodeInfo;

	//save data
	public int upgradeLevel;
	/// <summary>
	/// Drives which handlers Update runs and how battles end for this node; Wilderness and Convoy
	/// count as temporary nodes.
	/// </summary>
	public OvermapNode.Type type;
	public Region region;
	public Vector2 position;
	public int difficulty;
	public NodeMap nodeMap;
	public Transform mapPrefab;
	public List<CapturePoint.Info> capturePointInfoList;
	public List<ExtraCapturePoint.Info> extraCapturePointInfoList;
	public Headquarters.Info hqInfoAttacker;
	public Headquarters.Info hqInfoDefender;
	public Vector3 playerStartPosition_Attack;
	public Vector3 playerStartPosition_Defend;
	public Vector2 mapAreasMin;
	public Vector2 mapAreasMax;
	public Overmap_NodeArmyHolder overmapNodeArmyHolder;
	public int goldAmount;
	public int goldAmountMin;
	public int goldAmountMax;
	public int armySoldierAmountMin;
	public int armySoldierAmountMax;
	/// <summary>
	/// Unscaled garrison cap; UpgradeGarrisonSize multiplies this, so repeated upgrades replace the
	/// scaling instead of stacking it.
	/// </summary>
	public int armySoldierAmountMaxBase;
	public List<Overmap_Roamer> roamerList;
	/// <summary>
	/// Used only for Wilderness and Convoy nodes, which forward a raid to it in NodeRaided.
	/// </summary>
	public IOvermapUnit overmapUnit;
	/// <summary>
	/// Lets the player's side receive reinforcements at temporary nodes, where only the enemy side
	/// asks automatically.
	/// </summary>
	public bool playerRequestReinforcements;

	//let's just keep this part separated from the total hero list for now
	public List<Hero_Info> nodeHeroList;
	public List<Hero_Recruit_Info> heroRecruitInfoList;

	/// <summary>
	/// Defaults below apply to nodes built empty; SetupOvermapNodeInfo and loading overwrite them.
	/// </summary>
	public int maxRoamerAmount = 2;
	public int roamerArmySize = 20;
	public int roamerArmySizeBase = 20;
	public int convoyGoldAmount = 30;
	public int convoyArmySize = 20;


	/// <summary>
	/// Set by raids and lost battles; a dead node is skipped by Update and makes a castle in the
	/// same region vulnerable.
	/// </summary>
	bool dead;
	/// <summary>
	/// Countdown timers are reduced by Overmap.deltaTime and refilled by adding their period, so
	/// leftover overshoot carries into the next cycle.
	/// </summary>
	float roamerSpawnTimer = 1f;
	float soldierSpawnTimerMax = .5f;
	float soldierSpawnTimer = 1f;
	float soldierDecayTimer = 1f;
	float soldierDecayTimerMax = 3f;
	float spawnConvoyTimer = 1f;
	float goldGenerateTimerMax = 2f;
	float goldGenerateTimer;
	float goldDecayTimer = 1f;
	float emergencyConvoyToCastleTimer;
	/// <summary>
	/// Pending reinforcement for the side that owns this node; at most one per side is tracked.
	/// </summary>
	Overmap_Roamer roamerIncomingWithReinforcements;
	/// <summary>
	/// Pending reinforcement for the side opposing this node's owner.
	/// </summary>
	Overmap_Roamer roamerIncomingWithReinforcements_Opponent;


	public enum Type {
		Hideout, Castle, Village, Outpost, Wilderness, Convoy, Tutorial, None, Neutral
	}

	public enum NodeMap {
		Village_1, Castle_1, Castle_Small, Outpost_1, Convoy_1, Wilderness_1, Wilderness_Small, 
		Wilderness_Medium, Wilderness_Large, Tutorial, Village_Tutorial
	}

	/// <summary>
	/// Cached result of Overmap.GetLinkedCastle, filled lazily by GetLinkedCastle or restored from
	/// the save.
	/// </summary>
	OvermapNode linkedCastle;

	/// <summary>
	/// Creates the lists that later setup code appends to; overmapNodeInfo is still unset, so
	/// SetOvermapNodeInfo must be called before anything reads it.
	/// </summary>
	public OvermapNode() { 
		capturePointInfoList = new List<CapturePoint.Info>();
		extraCapturePointInfoList = new List<ExtraCapturePoint.Info>();
		roamerList = new List<Overmap_Roamer>();
		nodeHeroList = new List<Hero_Info>();
		heroRecruitInfoList = new List<Hero_Recruit_Info>();
		dead = false;
	}

	//--SAVE_AND_LOAD--
	public OvermapNode(string save) {
		// Fields are positional: index 0 is type, 15 to 17 are list indices, 21 is the upgrade
		// level and 22 the preset info, matching the array in Save.
		string[] content = MyUtils.SplitString(save, "#OVERMAPNODE#");
		// Each older save version gets its raw field strings patched here before anything is
		// parsed.
		foreach (string prevSaveVersion in GameHandler.GetPreviousSaveVersions()) { switch (prevSaveVersion) { 
		case "0.01":
			// A node saved at one particular position has its map name field rewritten to
			// Outpost_1 before index 18 is parsed below.
			position = MyUtils.Load_Vector2(content[1]);
			if (position.x == 525.4f && position.y == 342.2f) {
				//OLD nodeMap: Castle_Small
				Debug.Log("0.01 - Fix nodeMap, Castle_Small -> Outpost_1");
				content[18] = NodeMap.Outpost_1.ToString();
			}
			
			// For Hideout nodes the preset is loaded, its _3 entries for gold timer and soldier
			// spawn timer are changed, and the re-serialized preset replaces field 22.
			if (content[0] == OvermapNode.Type.Hideout.ToString()) {
				Debug.Log("0.01 - Updating Hideout values");
				overmapNodeInfo = OvermapNode_Info.Load(content[22]);
				overmapNodeInfo.goldGenerateTimerMax._3 = 1.5f;
				overmapNodeInfo.soldierSpawnTimerMax._3 = .3f;
				content[22] = overmapNodeInfo.Save();
			}
			break;
		} }
		

		// The preset and level are applied first, then the explicit fields below overwrite the
		// preset-derived caps, so saved values win. Heroes built during this step see IsEnemy() as
		// true because the army holder is not loaded yet; the saved hero list replaces them later.
		overmapNodeInfo = OvermapNode_Info.Load(content[22]);
		int nodeUpgradeLevel = int.Parse(content[21]);
		SetOvermapUpgradeLevel(nodeUpgradeLevel);

		type = MyUtils.GetEnumFromString<OvermapNode.Type>(content[0]);
		position = MyUtils.Load_Vector2(content[1]);
		difficulty = int.Parse(content[2]);
		goldAmount = int.Parse(content[3]);
		goldAmountMin = int.Parse(content[4]);
		goldAmountMax = int.Parse(content[5]);
		armySoldierAmountMin = int.Parse(content[6]);
		armySoldierAmountMax = int.Parse(content[7]);
		armySoldierAmountMaxBase = int.Parse(content[8]);
		maxRoamerAmount = int.Parse(content[9]);
		roamerArmySize = int.Parse(content[10]);
		roamerArmySizeBase = int.Parse(content[11]);
		convoyGoldAmount = int.Parse(content[12]);
		convoyArmySize = int.Parse(content[13]);
		dead = content[14] == "1";
		nodeMap = MyUtils.GetEnumFromString<OvermapNode.NodeMap>(content[18]);

		// SetupNodeMap appends capture points, so fresh lists here keep them from being added
		// twice.
		capturePointInfoList = new List<CapturePoint.Info>();
		extraCapturePointInfoList = new List<ExtraCapturePoint.Info>();
		SetupNodeMap(nodeMap);

		overmapNodeArmyHolder = Overmap_NodeArmyHolder.Load(content[20]);

		// Index and list lookups are deferred into the LinkReferences callback, so they run
		// against Overmap.nodeList, roamerList and regionList when that callback fires instead of
		// during construction.
		SaveLoad.LinkReferences += delegate() {
			// The value "-1" stands for no linked castle; GetLinkedCastle will then look it up on
			// first use.
			linkedCastle = content[15] == "-1" ? null : MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[15]);
			roamerList = MyUtils.Load_Index_List<Overmap_Roamer>(Overmap.roamerList, content[16]);
			region = MyUtils.Load_Index<Region>(Overmap.regionList, content[17]);

			nodeHeroList = MyUtils.Load_List<Hero_Info>(content[19], Hero_Info.Load, "#HEROINFOLIST#");
			heroRecruitInfoList = MyUtils.Load_List<Hero_Recruit_Info>(content[23], Hero_Recruit_Info.Load, "#HERORECRUITINFOLIST#");
			
			//update convoy because loading a castle sets it to 0
			CalculateConvoySize();
			CalculateRoamerArmySize();
		};
	}


	/// <summary>
	/// Fills the convoy size for a node built from a preset without a fresh level change.
	/// </summary>
	public void Init() {
		CalculateConvoySize();
	}

	/// <summary>
	/// Needs region to be set; each roamer is spawned with the current roamerArmySize, placed at
	/// once at a roam position and tracked in roamerList.
	/// </summary>
	public void Init_SpawnAllRoamers() {
		for (int i = 0; i < maxRoamerAmount; i++ ) {
			Overmap_Roamer overmapRoamer = Overmap.SpawnRoamer_Silent(this, region.roamerAreas, roamerArmySize);
			overmapRoamer.TeleportToRoamPosition();
			roamerList.Add(overmapRoamer);
		}
	}

	public void RemoveHeroRecruit(Hero_Recruit_Info heroRecruitInfo) {
		heroRecruitInfoList.Remove(heroRecruitInfo);
	}

	/// <summary>
	/// Entry point for a new node: the preset's level becomes the current one and the first-time
	/// branch also copies type, starting gold and rolls recruitable heroes.
	/// </summary>
	public void SetOvermapNodeInfo(OvermapNode_Info overmapNodeInfo) {
		this.overmapNodeInfo = overmapNodeInfo;
		upgradeLevel = overmapNodeInfo.presetUpgradeLevel; 
		SetupOvermapNodeInfo(true);
	}

	/// <summary>
	/// Reapplies the level-dependent caps; save loading, upgrades and team changes all pass through
	/// here.
	/// </summary>
	public void SetOvermapUpgradeLevel(int newUpgradeLevel) {
		upgradeLevel = newUpgradeLevel;

		SetupOvermapNodeInfo(false);
	}

	/// <summary>
	/// Caps whose preset entry is per level are read with GetUpgradeLevel(upgradeLevel);
	/// goldAmountMin, armySoldierAmountMin and maxRoamerAmount are single values. It ends by
	/// recomputing convoy and roamer sizes, because both depend on the caps just set.
	/// </summary>
	public void SetupOvermapNodeInfo(bool firstTime) {
		if (firstTime) {
			type = overmapNodeInfo.type;
			goldAmount = overmapNodeInfo.goldAmount;

			OvermapNode_Info.HeroRecruitInfoData heroData = overmapNodeInfo.heroRecruitInfoData;
			// The Random.Range bound sits in the loop condition, so it is drawn again on every
			// pass rather than once; each recruit's stats are drawn from the preset's min and max
			// pairs.
			for (int i = 0; i < UnityEngine.Random.Range(heroData.amountMin, heroData.amountMax); i++) {
				heroRecruitInfoList.Add(new Hero_Recruit_Info(
					false, 
					UnityEngine.Random.Range(heroData.levelMin, heroData.levelMax),
					UnityEngine.Random.Range(heroData.healthMin, heroData.healthMax),
					UnityEngine.Random.Range(heroData.defenseMin, heroData.defenseMax),
					UnityEngine.Random.Range(heroData.speedMin, heroData.speedMax),
					UnityEngine.Random.Range(heroData.attackMin, heroData.attackMax),
					UnityEngine.Random.Range(heroData.soldierAmountMin, heroData.soldierAmountMax),
					UnityEngine.Random.Range(heroData.costModifierMin, heroData.costModifierMax)
					));
			}
		}

		goldAmountMin = overmapNodeInfo.goldAmountMin;
		goldAmountMax = overmapNodeInfo.goldAmountMax.GetUpgradeLevel(upgradeLevel);
		armySoldierAmountMin = overmapNodeInfo.armySoldierAmountMin;
		armySoldierAmountMax = overmapNodeInfo.armySoldierAmountMax.GetUpgradeLevel(upgradeLevel);
		armySoldierAmountMaxBase = armySoldierAmountMax;
		difficulty = overmapNodeInfo.difficulty.GetUpgradeLevel(upgradeLevel);		
		maxRoamerAmount = overmapNodeInfo.maxRoamerAmount;
		goldGenerateTimerMax = overmapNodeInfo.goldGenerateTimerMax.GetUpgradeLevel(upgradeLevel);
		soldierSpawnTimerMax = overmapNodeInfo.soldierSpawnTimerMax.GetUpgradeLevel(upgradeLevel);
		// Node heroes are rebuilt from the preset for each level, on the node's side, so any heroes
		// added at runtime with AddNodeHero are lost when the level changes.
		nodeHeroList = new List<Hero_Info>();
		foreach (Hero_Info.Preset_Hero presetHero in overmapNodeInfo.nodeHeroes.GetUpgradeLevel(upgradeLevel)) {
			Hero_Info nodeHero = Hero_Info.GetPresetHero(presetHero);
			nodeHero.isEnemy = IsEnemy();
			AddNodeHero(nodeHero);
		}

		CalculateConvoySize();
		CalculateRoamerArmySize();
	}





	/// <summary>
	/// Non-castles always report vulnerable. A castle is vulnerable only when every other node in
	/// its region is dead; for example one living village in the region makes it return false.
	/// </summary>
	public bool IsCastleVulnerable() {
		if (type != Type.Castle) { return true; } //not castle
		foreach (var node in region.nodeList) {
			if (node == this) { continue; }
			if (node.IsDead() == false) {
				return false;
			}
		}
		return true;
	}

	public bool CanUpgrade() {
		return OvermapNode_Info.CanUpgradeLevel(upgradeLevel);
	}

	public int GetUpgradeCost() {
		return overmapNodeInfo.upgradeLevelCost.GetUpgradeLevel(upgradeLevel);
	}

	public void IncreaseUpgradeLevel() {
		SetOvermapUpgradeLevel(upgradeLevel + 1);
	}

	/// <summary>
	/// Enemy roamers share 1.5 times the garrison cap, player roamers 2 times. With cap 100 and 2
	/// roamers: enemy 150/2 = 75, player 200/2 = 100. If the cap minus the minimum (say 100 - 30 =
	/// 70) is below that, the size becomes 69. Mathf.Max keeps a roamer amount of 0 from dividing
	/// by zero.
	/// </summary>
	void CalculateRoamerArmySize() {
		roamerArmySize = Mathf.RoundToInt((armySoldierAmountMax * 1.5f) / Mathf.Max(maxRoamerAmount, 1));
		if (!IsEnemy()) { //player is 20%+
			roamerArmySize = Mathf.RoundToInt((armySoldierAmountMax * 2f) / Mathf.Max(maxRoamerAmount, 1));
		}
		if (armySoldierAmountMax - armySoldierAmountMin < roamerArmySize) {
			roamerArmySize = armySoldierAmountMax - armySoldierAmountMin - 1;
		}
	}

	public void AddNodeHero(Hero_Info heroInfo) {
		nodeHeroList.Add(heroInfo);
	}

	/// <summary>
	/// Spawns a roamer for this node's region and places it at the given point; region must be set.
	/// </summary>
	public void SpawnRoamer(Vector3 position) {
		Overmap_Roamer roamer = Overmap.SpawnRoamer_Silent(this, region.roamerAreas, roamerArmySize);
		roamer.position = position;

		roamerList.Add(roamer);
	}

	public List<Vector3> GetRegionRoamerAreas() {
		return region.roamerAreas;
	}

	/// <summary>
	/// With cap 100: 50 soldiers and 100 gold; a player node halves soldiers to 25 but keeps 100
	/// gold, since gold was computed first. Clamps keep the node at its minimums: with min 80, 100
	/// - 25 &lt; 80 gives 20 soldiers; with gold max 150 and min 80, 150 - 100 &lt; 80 gives 70
	/// gold.
	/// </summary>
	void CalculateConvoySize() {
		convoyArmySize = armySoldierAmountMax/2;
		convoyGoldAmount = convoyArmySize*2;

		if (!IsEnemy()) { //Player is less!
			convoyArmySize /= 2;
		}

		if (armySoldierAmountMax - convoyArmySize < armySoldierAmountMin) {
			convoyArmySize = armySoldierAmountMax - armySoldierAmountMin;
		}
		if (goldAmountMax - convoyGoldAmount < goldAmountMin) {
			convoyGoldAmount = goldAmountMax - goldAmountMin;
		}
	}

	/// <summary>
	/// Only the convoy size is recomputed here; roamerArmySize keeps its current value.
	/// </summary>
	public void UpgradeGarrisonSize(float sizeModifier) {
		armySoldierAmountMax = Mathf.RoundToInt(armySoldierAmountMaxBase*sizeModifier);
		CalculateConvoySize();
	}

	/// <summary>
	/// Scaled from roamerArmySizeBase so modifiers replace rather than compound; every current
	/// roamer of this node is told to try returning to its castle.
	/// </summary>
	public void UpgradeRoamerSize(float newRoamerSizeModifier) {
		roamerArmySize = Mathf.RoundToInt(roamerArmySizeBase*newRoamerSizeModifier);

		foreach (Overmap_Roamer overmap_Roamer in roamerList) { overmap_Roamer.TryGoBackToCastle(); }
	}

	public void UpgradeRoamerAmount(int addRoamerAmount) {
		maxRoamerAmount += addRoamerAmount;
	}

	public void UpgradeRecruitSpeed(float newSoldierSpawnTimerMax) {
		//Update army spawn speed
		soldierSpawnTimerMax = newSoldierSpawnTimerMax;
	}

	public void UpgradeGoldGenerateSpeed(float newGoldGenerateSpeed) {
		goldGenerateTimerMax = newGoldGenerateSpeed;
		//upgrade gold speed
	}

	public void UpgradeUnitDecaySpeed(float newUnitDecaySpeed) {
		soldierDecayTimerMax = newUnitDecaySpeed;
		//upgrade decay time speed
	}


	//Update
	public void Update() {
		// Tutorial, Neutral and None nodes fall through the switch and do nothing each tick.
		if (IsDead()) { return; }

		switch (type) {
			case Type.Castle:
				// The regular economy pauses while this node's army is in a battle, but
				// reinforcement requests still run every tick.
				if (Overmap.IsCurrentlyEngagedInBattle(GetArmy()) || Overmap_Battle.IsArmyEngagedInBattle(GetArmy())) {
					//Busy
				} else {
					//Normal behavior
					HandleSoldierSpawn(false);
					HandleRoamerSpawn();
					// Only player castles send convoys to the player hideout.
					if (!IsEnemy()) {
						HandleSpawnConvoyToHideout();
					}
				}
				HandleRequestReinforcements();
				break;

			case Type.Outpost:
				if (Overmap.IsCurrentlyEngagedInBattle(GetArmy()) || Overmap_Battle.IsArmyEngagedInBattle(GetArmy())) {
					//Busy
				} else {
					//Normal behavior
					HandleSoldierDecay();
				}
				HandleRequestReinforcements();
				break;

			case Type.Village:
				if (Overmap.IsCurrentlyEngagedInBattle(GetArmy()) || Overmap_Battle.IsArmyEngagedInBattle(GetArmy())) {
					
				} else {
					//Normal behavior
					HandleSoldierDecay();
					HandleSpawnConvoy();
					HandleGoldGeneration();
				}
				HandleRequestReinforcements();
				break;

			// Hideouts skip the battle check; soldiers spawn free, gold is generated and at once
			// moved into global gold, so the hideout's own gold returns to 0 each tick.
			case Type.Hideout:
				HandleSoldierSpawn(true);
				HandleGoldGeneration();
				HandleGoldIntoGlobalGold();
				HandleHideoutSendReinforcements();
				break;

			case Type.Convoy:
				HandleRequestReinforcements();
				break;

			case Type.Wilderness:
				HandleRequestReinforcements();
				break;
		}
	}

	void HandleEmergencyConvoyToCastle() {
		emergencyConvoyToCastleTimer -= Overmap.deltaTime;
		if (emergencyConvoyToCastleTimer < 0f) {
			emergencyConvoyToCastleTimer += 3;

			if (goldAmount > 0 && GetArmy().soldierAmount > 0) {
				int convoyGoldAmount = this.convoyGoldAmount * 2;
				if (goldAmount < convoyGoldAmount) {
					convoyGoldAmount = goldAmount; //Take everything
				}

				OvermapNode castle = GetLinkedCastle();
				if (castle.goldAmount <= 0) {
					int convoySize = GetArmy().soldierAmount;
					goldAmount -= convoyGoldAmount;
					RemoveSoldiers(convoySize);
					Overmap.SpawnConvoy(this, convoySize, convoyGoldAmount);
				}
			}
		}
	}

	/// <summary>
	/// Shares roamerSpawnTimer with HandleRoamerSpawn; only hideouts run this one. Once a second,
	/// with at least 30 soldiers and the first region on the same side, 30 soldiers go as a roamer
	/// to that region's first node if it is below its cap, otherwise to the region's castle if that
	/// is below its cap.
	/// </summary>
	void HandleHideoutSendReinforcements() {
		roamerSpawnTimer -= Overmap.deltaTime;
		if (roamerSpawnTimer < 0f) {
			roamerSpawnTimer += 1f;
			int armyRequirement = 30;
			int soldierAmount = GetArmy().soldierAmount;
			if (soldierAmount >= armyRequirement) {
				Region mainRegion = Overmap.regionList[0];
				if (mainRegion.IsEnemy() == IsEnemy()) {
					OvermapNode reinforceNode = mainRegion.nodeList[0];
					if (reinforceNode.GetArmy().soldierAmount < reinforceNode.armySoldierAmountMax) {
						RemoveSoldiers(armyRequirement);
						Overmap_Roamer roamer = Overmap.SpawnRoamer(this, mainRegion.roamerAreas, armyRequirement);
						roamer.GoToReinforceNode(reinforceNode);
					} else {
						//send roamer to castle instead?
						OvermapNode castle = mainRegion.GetCastle();
						if (castle.GetArmy().soldierAmount < castle.armySoldierAmountMax) {
							RemoveSoldiers(armyRequirement);
							Overmap_Roamer roamer = Overmap.SpawnRoamer(this, mainRegion.roamerAreas, armyRequirement);
							roamer.GoToReinforceNode(castle);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The slot is picked by comparing the asking team with this node's owner: the same side reads
	/// the own slot, the other side reads the opponent slot.
	/// </summary>
	public bool HasRequestedReinforcements(out Overmap_Roamer roamer, bool teamIsEnemy) {
		if (teamIsEnemy == IsEnemy()) {
			if (roamerIncomingWithReinforcements != null) {
				roamer = roamerIncomingWithReinforcements;
				return true;
			}			
		} else {
			if (roamerIncomingWithReinforcements_Opponent != null) {
				roamer = roamerIncomingWithReinforcements_Opponent;
				return true;
			}
		}
		roamer = null;
		return false;
	}

	/// <summary>
	/// A castle asks when at or under its minimum, or when it has no gold and is below its cap; any
	/// other node asks whenever it is below its cap.
	/// </summary>
	bool NeedsReinforcements() {
		if (type == Type.Castle) {
			return GetArmy().soldierAmount <= armySoldierAmountMin || (goldAmount <= 0 && GetArmy().soldierAmount < armySoldierAmountMax);
		} else {
			return GetArmy().soldierAmount < armySoldierAmountMax;
		}
	}

	void HandleRequestReinforcements() {
		// Slots whose roamer now heads to another node are dropped first, so a redirected roamer
		// frees this node to ask again.
		if (roamerIncomingWithReinforcements != null && roamerIncomingWithReinforcements.GetReinforceNode() != this) {
			roamerIncomingWithReinforcements = null;
		}
		if (roamerIncomingWithReinforcements_Opponent != null && roamerIncomingWithReinforcements_Opponent.GetReinforceNode() != this) {
			roamerIncomingWithReinforcements_Opponent = null;
		}

		if (!IsTemporaryNode()) {
			if (!Overmap.IsCurrentlyEngagedInBattle(GetArmy())) {
				//This is a normal attack node
				//Only request if this node is in need for reinforcements
				if (roamerIncomingWithReinforcements == null && NeedsReinforcements()) {
					// Castles pass 150 and other nodes 100, plus a flag that is true only for a
					// castle out of gold; the event fires only when a roamer was actually
					// assigned.
					roamerIncomingWithReinforcements = Overmap.RequestRoamerReinforcements(this, IsEnemy(), type == Type.Castle ? 150f : 100f, type == Type.Castle && goldAmount <= 0);
					if (roamerIncomingWithReinforcements != null) {
						Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
					}
				}
			} else {
				//This is a node that is currently defending
				bool EnemyPresentInRegion = true;
				// Only Village and Outpost narrow the check: the flag becomes true when any
				// capture point's side matches this node's side; other types keep it true.
				switch (type) {
					case OvermapNode.Type.Village: case OvermapNode.Type.Outpost: 
						EnemyPresentInRegion = false;
						foreach (var capturePoint in CapturePoint.instanceList) {
							if (capturePoint.IsEnemy() == IsEnemy()) {
								EnemyPresentInRegion = true;
								break;
							}
						}
					break;
				}

				if (roamerIncomingWithReinforcements == null) {
					//Only request if this node is in need for reinforcements
					int armyGuarding = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy());
					
					int unitsAlive = GameHandler.GetAliveUnitCount(IsEnemy());
					if (EnemyPresentInRegion == true && armyGuarding + unitsAlive < armySoldierAmountMax) {
						roamerIncomingWithReinforcements = Overmap.RequestRoamerReinforcements(this, IsEnemy(), 80);
					}

					if (roamerIncomingWithReinforcements != null) {
						Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
					}
				}

				// The opposing side is requested whenever its slot is empty, with no need check.
				if (roamerIncomingWithReinforcements_Opponent == null) {
					roamerIncomingWithReinforcements_Opponent = Overmap.RequestRoamerReinforcements(this, !IsEnemy(), 80);
					if (roamerIncomingWithReinforcements_Opponent != null) {
						Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
					}
				}
			}
		} else {
			//temporary node
			if (roamerIncomingWithReinforcements == null && (IsEnemy() || playerRequestReinforcements)) {
				roamerIncomingWithReinforcements = Overmap.RequestRoamerReinforcements(this, IsEnemy(), 80);
				if (roamerIncomingWithReinforcements != null) {
					Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
				}
			} 
			if (roamerIncomingWithReinforcements_Opponent == null && (!IsEnemy() || playerRequestReinforcements)) {
				roamerIncomingWithReinforcements_Opponent = Overmap.RequestRoamerReinforcements(this, !IsEnemy(), 80);
				if (roamerIncomingWithReinforcements_Opponent != null) {
					Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
				}
			}
		}
	}

	//Player controls for reinforcements
	public void DisablePlayerReinforcements() {
		// The player's side lives in the own slot when the node is the player's, and in the
		// opponent slot when the node is enemy-held; only that slot is recalled and cleared.
		playerRequestReinforcements = false;
		if (!IsEnemy()) {
			if (roamerIncomingWithReinforcements != null) {
				roamerIncomingWithReinforcements.StopGoingToReinforce();
			}
			roamerIncomingWithReinforcements = null;
		} else {
			if (roamerIncomingWithReinforcements_Opponent != null) {
				roamerIncomingWithReinforcements_Opponent.StopGoingToReinforce();
			}
			roamerIncomingWithReinforcements_Opponent = null;
		}
	}

	/// <summary>
	/// Recalls only the own-side roamer; the opponent slot is left alone.
	/// </summary>
	public void CancelIncomingReinforcements() {
		if (roamerIncomingWithReinforcements != null) {
			roamerIncomingWithReinforcements.StopGoingToReinforce();
		}
		roamerIncomingWithReinforcements = null;
	}

	public bool HasFriendlyRoamerReinforcementsInRange() {
		return Overmap.CanAnyRoamerGoToReinforce(this, false, 80);
	}

	public bool IsRequestingPlayerReinforcements() {
		return playerRequestReinforcements;
	}

	public void EnablePlayerReinforcements() {
		playerRequestReinforcements = true;
	}

	public void RoamerReinforced(Overmap_Roamer roamer) {
		// Logs only while the own slot is filled and TESTING is on.
		if (TESTING) { if (roamerIncomingWithReinforcements != null) { 
			Debug.Log(Time.time + " Roamer Reinforced: " + roamer + " " + (roamer != null ? "" + roamer.instanceId : "0"));
		} }
		// Cleared only if the arriving roamer is the one tracked, so a different roamer reaching
		// the node keeps the slot reserved.
		if (roamerIncomingWithReinforcements == roamer) {
			roamerIncomingWithReinforcements = null;
		}
	}

	public void RoamerReinforced_Opponent(Overmap_Roamer roamer) {
		if (roamerIncomingWithReinforcements_Opponent == roamer) {
			roamerIncomingWithReinforcements_Opponent = null;
		}
	}

	/// <summary>
	/// Checked against both slots, and the died event is broadcast once per slot that matched.
	/// </summary>
	public void RoamerReinforcementDied(Overmap_Roamer roamer) {
		if (roamer == roamerIncomingWithReinforcements) {
			roamerIncomingWithReinforcements = null;
			Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsDied, this);
		}
		if (roamer == roamerIncomingWithReinforcements_Opponent) {
			roamerIncomingWithReinforcements_Opponent = null;
			Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsDied, this);
		}
	}

	/// <summary>
	/// Once a second, while below maxRoamerAmount, a roamer leaves if the soldiers above the
	/// minimum cover its size or the garrison is at its cap. With 120 soldiers, minimum 30 and size
	/// 75: 90 &gt;= 75, so 75 leave and 45 remain.
	/// </summary>
	void HandleRoamerSpawn() {
		roamerSpawnTimer -= Overmap.deltaTime;
		if (roamerSpawnTimer < 0f) {
			roamerSpawnTimer += 1f;
			if (roamerList.Count < maxRoamerAmount) {
				int soldiersPresent = GetArmy().soldierAmount - armySoldierAmountMin;
				if (soldiersPresent >= roamerArmySize || GetArmy().soldierAmount >= armySoldierAmountMax) {
					RemoveSoldiers(roamerArmySize);
					Overmap_Roamer roamer = Overmap.SpawnRoamer(this, region.roamerAreas, roamerArmySize);
					roamerList.Add(roamer);
				}
			}
		}
	}

	/// <summary>
	/// One soldier per cycle, and enemy nodes wait 1.5 times as long. Paid spawns cost 1 gold per
	/// soldier and add nothing once gold is 0; free spawns ignore gold. Nothing is added at or
	/// above the cap.
	/// </summary>
	void HandleSoldierSpawn(bool freeSpawn) {
		soldierSpawnTimer -= Overmap.deltaTime;
		if (soldierSpawnTimer < 0f) {
			soldierSpawnTimer += soldierSpawnTimerMax;

			if (IsEnemy()) {
				soldierSpawnTimer += soldierSpawnTimerMax * 0.5f;
			}

			//Soldier spawned
			int soldierAmountSpawned = 1;
			if (GetArmy().soldierAmount < armySoldierAmountMax) {
				if (!freeSpawn) {
					soldierAmountSpawned = Mathf.Min(armySoldierAmountMax - GetArmy().soldierAmount, soldierAmountSpawned);
					int goldBuyAmount = Mathf.Min(goldAmount, soldierAmountSpawned);
					goldAmount -= goldBuyAmount;

					AddReinforcements(goldBuyAmount);
				} else {
					AddReinforcements(soldierAmountSpawned);
				}
			}
		}
	}

	public bool CanHireMercenaries() {
		return GetArmy().soldierAmount < armySoldierAmountMax;
	}

	public void HireMercenaries(int amount) {
		AddReinforcements(amount);
	}

	/// <summary>
	/// One soldier decays every soldierDecayTimerMax seconds, with the garrison minimum passed to
	/// the army.
	/// </summary>
	void HandleSoldierDecay() {
		soldierDecayTimer -= Overmap.deltaTime;
		if (soldierDecayTimer < 0f) {
			soldierDecayTimer += soldierDecayTimerMax;
			DecaySoldiers(1);
		}
	}

	/// <summary>
	/// Every 5 seconds, only if the village keeps at least goldAmountMin gold and
	/// armySoldierAmountMin soldiers after sending, and the linked castle is not in battle and is
	/// below its gold cap.
	/// </summary>
	void HandleSpawnConvoy() {
		spawnConvoyTimer -= Overmap.deltaTime;
		if (spawnConvoyTimer < 0f) {
			spawnConvoyTimer += 5f;

			int convoyGoldAmount = this.convoyGoldAmount;
			if (goldAmount - convoyGoldAmount >= goldAmountMin) {
				OvermapNode castle = GetLinkedCastle();
				if (!Overmap.IsCurrentlyEngagedInBattle(castle) && castle.CanReceiveGoldAmount(convoyGoldAmount)) {
				int convoySoldierAmount = this.convoyArmySize;
					if (GetArmy().soldierAmount - convoySoldierAmount >= armySoldierAmountMin) {
						goldAmount -= convoyGoldAmount;
						RemoveSoldiers(convoySoldierAmount);
						Overmap.SpawnConvoy(this, convoySoldierAmount, convoyGoldAmount);
					}
				}
			}
		}
	}

	/// <summary>
	/// Shares spawnConvoyTimer with HandleSpawnConvoy; only castles run this one. Besides the
	/// minimums, more than 20 gold must remain after sending.
	/// </summary>
	void HandleSpawnConvoyToHideout() {
		spawnConvoyTimer -= Overmap.deltaTime;
		if (spawnConvoyTimer < 0f) {
			spawnConvoyTimer += 5f;

			int convoyGoldAmount = this.convoyGoldAmount;
			if (goldAmount - convoyGoldAmount >= goldAmountMin && goldAmount - convoyGoldAmount > 20) { //Make sure Castle doesn't gain gold
				OvermapNode hideoutNode = Overmap.overmapNodePlayerHideout;
				int convoySoldierAmount = this.convoyArmySize;
				if (GetArmy().soldierAmount - convoySoldierAmount >= armySoldierAmountMin) {
					goldAmount -= convoyGoldAmount;
					RemoveSoldiers(convoySoldierAmount);
					Overmap.SpawnConvoy(this, hideoutNode, convoySoldierAmount, convoyGoldAmount);
				}
			}
		}
	}

	/// <summary>
	/// Adds 5 gold per interval and clips to the cap: with cap 100, 98 becomes 103 and then 100.
	/// </summary>
	void HandleGoldGeneration() {
		goldGenerateTimer -= Overmap.deltaTime;
		if (goldGenerateTimer < 0) {
			goldGenerateTimer += goldGenerateTimerMax;
			if (goldAmount < goldAmountMax) {
				goldAmount += 5;
				if (goldAmount > goldAmountMax) {
					goldAmount = goldAmountMax;
				}
			}
		}
	}

	void HandleGoldIntoGlobalGold() {
		if (goldAmount > 0) {
			GameState.AddGold(goldAmount);
			goldAmount = 0;
		}
	}

	void HandleGoldDecay() {
		goldDecayTimer -= Overmap.deltaTime;
		if (goldDecayTimer < 0) {
			goldDecayTimer ++;
			if (goldAmount >= goldAmountMin) {
				goldAmount -= 5;
				if (goldAmount < goldAmountMin) {
					goldAmount = goldAmountMin;
				}
			}
		}
	}

	/// <summary>
	/// RemoveRoamer and RoamerDead both only untrack the roamer, which lets HandleRoamerSpawn
	/// replace it.
	/// </summary>
	public void RemoveRoamer(Overmap_Roamer roamer) {
		roamerList.Remove(roamer);
	}

	public void RoamerDead(Overmap_Roamer roamer) {
		roamerList.Remove(roamer);
	}

	/// <summary>
	/// Gaps under 10 report 0: with cap 100, 93 soldiers gives 0 and 85 gives 15.
	/// </summary>
	public int RequestedSoldierReinforcementAmount() {
		int soldierAmountNeeded = armySoldierAmountMax - GetArmy().soldierAmount;
		if (soldierAmountNeeded < 10) {
			return 0;
		}
		return soldierAmountNeeded;
	}

	/// <summary>
	/// Passes the garrison cap so the army takes no more than fits; the return value is what was
	/// actually added.
	/// </summary>
	public int TryAddSoldiersAtMost(int soldierAmount) {
		return GetArmy().TryAddSoldiersAtMost(soldierAmount, armySoldierAmountMax);
	}

	public int TryRemoveSoldiersAtMost(int soldierAmount) {
		return GetArmy().TryRemoveSoldiersAtMost(soldierAmount);
	}

	public void RemoveSoldiers(int soldierAmount) {
		GetArmy().RemoveSoldierAmount(soldierAmount);
	}

	public void AddReinforcements(int soldierAmount) {
		GetArmy().AddSoldierAmount(soldierAmount);
	}

	public void DecaySoldiers(int soldierAmount) {
		GetArmy().DecaySoldierAmount(armySoldierAmountMin, soldierAmount);
	}


	/// <summary>
	/// Player squads are allowed everywhere except Wilderness, Convoy, Castle and Tutorial nodes.
	/// </summary>
	public bool CanUsePlayerSquads() {
		return type != Type.Wilderness && type != Type.Convoy && type != Type.Castle && type != Type.Tutorial;
	}

	public Vector3 GetPosition() {
		return position;
	}

	/// <summary>
	/// A node with no army holder counts as enemy-held.
	/// </summary>
	public bool IsEnemy() {
		if (overmapNodeArmyHolder != null) { return overmapNodeArmyHolder.IsEnemy(); }
		return true;
	}

	public bool IsAttacking() {
		return IsAttacking(false);
	}

	/// <summary>
	/// A side is the attacker when it differs from the node's owner; the overloads without
	/// arguments ask from the player's side (isEnemy false).
	/// </summary>
	public bool IsAttacking(bool isEnemy) {
		return isEnemy != IsEnemy();
	}

	public bool IsDefending() {
		return IsDefending(false);
	}

	public bool IsDefending(bool isEnemy) {
		return !IsAttacking(isEnemy);
	}

	/// <summary>
	/// Returns null without an army holder; most handlers above dereference it directly.
	/// </summary>
	public Army GetArmy() {
		if (overmapNodeArmyHolder != null) { return overmapNodeArmyHolder.GetArmy(); }
		return null;
	}

	
	public int GetGoldAmount() {
		return goldAmount;
	}

	public void AddGoldAmount(int amount) {
		goldAmount += amount;
	}

	public void RemoveGoldAmount(int amount) {
		goldAmount -= amount;
	}

	public bool CanReceiveGoldAmount(int amount) {
		return goldAmount < goldAmountMax;
	}

	public int GetAndRemoveGoldAmount() {
		int goldAmount = this.goldAmount;
		RemoveGoldAmount(goldAmount);
		return goldAmount;
	}

	public bool IsDead() {
		return dead;
	}

	/// <summary>
	/// Looks the castle up once and caches it, so later changes to region ownership do not refresh
	/// it.
	/// </summary>
	public OvermapNode GetLinkedCastle() {
		if (linkedCastle == null) { 
			linkedCastle = Overmap.GetLinkedCastle(this);
		}
		return linkedCastle;
	}

	public bool IsTemporaryNode() {
		return type == Type.Wilderness || type == Type.Convoy;
	}

	public bool IsTemporaryNodeFinished() {
		return IsTemporaryNode() && IsDead();
	}

	/// <summary>
	/// Outposts die and villages pay their gold into global gold and die once their army is
	/// depleted; a depleted castle loses its gold but stays alive; temporary nodes are always
	/// finished through NodeRaided.
	/// </summary>
	public void OvermapBattleOver(bool won) {
		switch (type) {
			case Type.Outpost:
				if (GetArmy().IsDepleted()) { 
					dead = true; 
					Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeDead, this);
				}
				break;
			case Type.Castle:
				if (GetArmy().IsDepleted()) {
					goldAmount = 0;
				}
				break;
			case Type.Village:
				if (GetArmy().IsDepleted()) { 
					GameState.AddGold(goldAmount);
					goldAmount = 0;
					dead = true;
					Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeDead, this);
				}
			break;
			case Type.Wilderness: case Type.Convoy:
				NodeRaided();
				break;
		}
	}
	/// <summary>
	/// A depleted castle hands over its region, passing true when the node is player-held.
	/// Temporary nodes always die after notifying overmapUnit, which must be set for them. Overmap
	/// is notified for every type.
	/// </summary>
	public void NodeRaided() {
		switch (type) {
			case Type.Outpost:
				if (GetArmy().IsDepleted()) { 
					dead = true; 
				}
				break;
			case Type.Castle:
				if (GetArmy().IsDepleted()) { 
					bool castleWasTaken = !IsEnemy();
					region.CastleTakenOver(castleWasTaken);
				}
				break;
			case Type.Village:
				if (GetArmy().IsDepleted()) { 
					dead = true;
				}
			break;
			case Type.Wilderness: case Type.Convoy:
				overmapUnit.NodeRaided();
				dead = true;
				break;
		}
		Overmap.NodeRaided(this);
	}

	/// <summary>
	/// Only clears the dead flag; gold, army and level are untouched.
	/// </summary>
	public void Rebuild() {
		dead = false;
	}

	/// <summary>
	/// Side changes go to the army holder first, so IsEnemy() already reports the new team when the
	/// level reset rebuilds heroes.
	/// </summary>
	public void ChangeTeamIsEnemy(bool teamIsEnemy) {
		if (overmapNodeArmyHolder != null) { overmapNodeArmyHolder.ChangeTeamIsEnemy(teamIsEnemy); }
		foreach (Hero_Info heroInfo in nodeHeroList) {
			heroInfo.isEnemy = teamIsEnemy;
		}

		// A team change resets the upgrade level to 0. That reapplies the level-0 caps and
		// rebuilds the node heroes on the new side.
		SetOvermapUpgradeLevel(0);
	}

	public int GetUnitsMaxAtOnce(bool isEnemy) {
		int armyAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy);
		return GetUnitsMaxAtOnce(armyAmount);
	}

	/// <summary>
	/// Armies under 50 count as 50. Most types allow half at once, Wilderness all and Convoy a
	/// third: an army of 30 gives 25, 50 and 16.
	/// </summary>
	public int GetUnitsMaxAtOnce(int armyAmount) {
		switch (type) {
			default:
				if (armyAmount < 50) { armyAmount = 50; }
				return armyAmount / 2;
			case Type.Wilderness: 
				if (armyAmount < 50) { armyAmount = 50; }
				return armyAmount;

			case Type.Convoy:
				if (armyAmount < 50) { armyAmount = 50; }
				return armyAmount / 3;
		}
	}

	public int GetUnitsToSpawnPerWave(bool isEnemy) {
		int armyAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy);
		return GetUnitsToSpawnPerWave(armyAmount);
	}

	/// <summary>
	/// Convoy spawns its whole on-field limit per wave, other types a fifth: an army of 200 at a
	/// village gives 100 at once and 20 per wave.
	/// </summary>
	public int GetUnitsToSpawnPerWave(int armyAmount) {
		switch (type) {
			case Type.Convoy:
			return GetUnitsMaxAtOnce(armyAmount) / 1;
		}
		return GetUnitsMaxAtOnce(armyAmount) / 5;
	}

	void GetArmyDifferenceRatio(out float friendlyRatio, out float enemyRatio) {
		if (GameHandler.mapArmiesFighting.armyPlayer.soldierAmount > GameHandler.mapArmiesFighting.armyEnemy.soldierAmount) {
			//friendly bonus
			float ratio = GameHandler.mapArmiesFighting.armyEnemy.soldierAmount * 1f / GameHandler.mapArmiesFighting.armyPlayer.soldierAmount;
			friendlyRatio = 1f;
			enemyRatio = ratio;
		} else {
			//enemy bonus
			float ratio = GameHandler.mapArmiesFighting.armyPlayer.soldierAmount * 1f / GameHandler.mapArmiesFighting.armyEnemy.soldierAmount;
			enemyRatio = 1f;
			friendlyRatio = ratio;
		}
	}



	//MAPS
	public void SetupNodeMap(NodeMap map) {
		// Loads the prefab named "Maps/pfMap_" plus the enum name and reads its child Info
		// markers. Every NodeMap value is listed in one of the two cases; only values outside the
		// enum hit default and change nothing.
		nodeMap = map;

		switch (map) {
			default: break;
			// Only these maps carry capture points, read from each child of Info/CapturePoints;
			// the list is appended to, not cleared.
			case NodeMap.Village_1: case NodeMap.Outpost_1: case NodeMap.Village_Tutorial:
				mapPrefab = Resource_Loader.Load("Maps/pfMap_" + map, null);

				Transform pfInfoInMap = mapPrefab.Find("Info");
				Transform pftCapturePointInfoList = pfInfoInMap.Find("CapturePoints");
				foreach (Transform ct in pftCapturePointInfoList) {
					CapturePoint_Info capturePointInfo = ct.GetComponent<CapturePoint_Info>();
					capturePointInfoList.Add(new CapturePoint.Info(ct.localPosition, capturePointInfo.Name, capturePointInfo.links));
				}
				
				hqInfoAttacker = new Headquarters.Info(pfInfoInMap.Find("HQ_Attacker").localPosition);
				hqInfoDefender = new Headquarters.Info(pfInfoInMap.Find("HQ_Defender").localPosition);
				playerStartPosition_Attack = pfInfoInMap.Find("AttackerStart").localPosition;
				playerStartPosition_Defend = pfInfoInMap.Find("DefenderStart").localPosition;
				// Assigning a Vector3 to these Vector2 fields drops the z coordinate.
				mapAreasMin = pfInfoInMap.Find("MapAreas_Min").localPosition;
				mapAreasMax = pfInfoInMap.Find("MapAreas_Max").localPosition;
			break;
			case NodeMap.Castle_1: case NodeMap.Castle_Small: case NodeMap.Convoy_1: case NodeMap.Wilderness_1: case NodeMap.Wilderness_Small: 
			case NodeMap.Wilderness_Medium: case NodeMap.Wilderness_Large: case NodeMap.Tutorial: 
				mapPrefab = Resource_Loader.Load("Maps/pfMap_" + map, null);

				pfInfoInMap = mapPrefab.Find("Info");
				hqInfoAttacker = new Headquarters.Info(pfInfoInMap.Find("HQ_Attacker").localPosition);
				hqInfoDefender = new Headquarters.Info(pfInfoInMap.Find("HQ_Defender").localPosition);
				playerStartPosition_Attack = pfInfoInMap.Find("AttackerStart").localPosition;
				playerStartPosition_Defend = pfInfoInMap.Find("DefenderStart").localPosition;
				mapAreasMin = pfInfoInMap.Find("MapAreas_Min").localPosition;
				mapAreasMax = pfInfoInMap.Find("MapAreas_Max").localPosition;
			break;
		}
	}

	//Battle parameters PRESETS
	public bool ShouldBuildCapturePointTurret() {
		// Difficulty 0 or below builds no turret.
		return difficulty > 0;
	}

	public float GetCapturePointTurretFireRate() {
		// In these tables any difficulty outside 0 to 4 shares the default branch, so it gets the
		// lowest tier.
		switch (difficulty) {
			default:
			case 0: case 1:
				return .75f;
			case 2:
				return .65f;
			case 3:
				return .5f;
			case 4:
				return .4f;
		}
	}

	public int GetCapturePointTurretHealth() {
		switch (difficulty) {
			default:
			case 0: case 1:
				return 50;
			case 2:
				return 75;
			case 3:
				return 100;
			case 4:
				return 150;
		}
	}

	public float GetCapturePointTurretAttackDistance() {
		switch (difficulty) {
			default:
			case 0: case 1:
				return 100;
			case 2:
				return 150;
			case 3:
				return 170;
			case 4:
				return 200;
		}
	}

	public int GetConvoyHealth() {
		switch (difficulty) {
			default:
			case 0:
				return 50;
			case 1:
				return 100;
			case 2:
				return 150;
			case 3:
				return 200;
			case 4:
				return 300;
		}
	}


	public int GetCapturePointTentHealth() {
		switch (difficulty) {
			default:
			case 0:
				return 40;
			case 1:
				return 50;
			case 2:
				return 60;
			case 3:
				return 80;
			case 4:
				return 100;
		}
	}

	public int GetOuterGateHealth() {
		switch (difficulty) {
			default:
			case 0:
				return 60;
			case 1:
				return 80;
			case 2:
				return 100;
			case 3:
				return 120;
			case 4:
				return 150;
		}
	}

	public int GetCourtyardGateHealth() {
		switch (difficulty) {
			default:
			case 0:
				return 100;
			case 1:
				return 140;
			case 2:
				return 180;
			case 3:
				return 220;
			case 4:
				return 300;
		}
	}


	//player controls
	public void TryGiveUnits_Player() {
		int playerSoldierAmount = GameState.playerInfo.GetArmySoldierAmount();

		if (playerSoldierAmount > 0) { 
			if (playerSoldierAmount > 10) { playerSoldierAmount = 10; }
			int amount = TryAddSoldiersAtMost(playerSoldierAmount);
			GameState.playerInfo.overmapHero.RemoveSoldierAmount(amount);
		}
	}

	/// <summary>
	/// Takes at most 10 soldiers per call, limited by the player's free recruit space, and gives
	/// the hero only what the node actually released.
	/// </summary>
	public void TryTakeUnits_Player() {
		int playerSoldierSpace = GameState.playerInfo.GetAmountOfSoldiersPlayerCanRecruit();

		if (playerSoldierSpace > 0) { 
			if (playerSoldierSpace > 10) { playerSoldierSpace = 10; }
			int amount = TryRemoveSoldiersAtMost(playerSoldierSpace);
			GameState.playerInfo.overmapHero.AddSoldierAmount(amount);
		}
	}


	public int TryGiveUnits(int amountToAdd) {
		return TryAddSoldiersAtMost(amountToAdd);
	}

	public int TryTakeUnits(int amountToGrab) {
		return TryRemoveSoldiersAtMost(amountToGrab);
	}

	//save
	public static string Save_Static(OvermapNode single) {
		return single.Save();
	}

	//save
	public string Save() {
		// The order here is the order the loading constructor indexes; adding or moving a field
		// means updating both, along with any version patches that write into content.
		string[] content = { 
			"" + type,
			MyUtils.Save_Vector2(position),
			"" + difficulty,
			"" + goldAmount,
			"" + goldAmountMin,
			"" + goldAmountMax,
			"" + armySoldierAmountMin,
			"" + armySoldierAmountMax,
			"" + armySoldierAmountMaxBase,
			"" + maxRoamerAmount,
			"" + roamerArmySize,
			"" + roamerArmySizeBase,
			"" + convoyGoldAmount,
			"" + convoyArmySize,
			dead ? "1" : "0",
			"" + MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, linkedCastle),
			MyUtils.Save_Index_List<Overmap_Roamer>(Overmap.roamerList, roamerList),
			"" + MyUtils.Save_Index<Region>(Overmap.regionList, region),
			"" + nodeMap,
			MyUtils.Save_List<Hero_Info>(nodeHeroList, Hero_Info.Save_Static, "#HEROINFOLIST#"),
			overmapNodeArmyHolder == null ? "" : overmapNodeArmyHolder.Save(),
			"" + upgradeLevel,
			overmapNodeInfo.Save(),
			MyUtils.Save_List<Hero_Recruit_Info>(heroRecruitInfoList, Hero_Recruit_Info.Save_Static, "#HERORECRUITINFOLIST#"),
		};
		// The separator must match the one the loading constructor splits on.
		return string.Join("#OVERMAPNODE#", content);
	}

	public static OvermapNode Load(string save) {
		return new OvermapNode(save);
	}


}
