/*
 * Holds the campaign's global progress in static fields: gold, the player's record, squads, combo
 * levels, overmap upgrades and a private tutorial step. Each nested type turns itself into a
 * marker-delimited string and back. Init builds a fresh game and Load rebuilds one from the string
 * produced by Save; both run only while isInit is false, so ResetInit has to come before starting
 * or loading another game. The two scene-load methods register Event_Callback and advance the
 * tutorial state machine, mostly inside chains of Window_Message callbacks. Skeleton composes a
 * character's 1024x1024 sprite sheet from SpriteHolder atlases, tinted with the skin and hair
 * tables built here.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public static class GameState {

	/// <summary>
	/// When true, OvermapScene_Loaded ends with SaveLoad.AutoSave(). The TutorialComplete branch
	/// turns it off for that load, and nothing in this class turns it on.
	/// </summary>
	public static bool autosave = false;

	public static OvermapUpgrades overmapUpgrades;
	public static PlayerInfo playerInfo;
	public static ComboInfo comboInfo;
	public static List<SquadInfo> playerSquadList;
	/// <summary>
	/// Outside Init and Load this changes only through AddGold and RemoveGold, so every change is
	/// broadcast as GameState_GoldChanged.
	/// </summary>
	static int gold;

	/// <summary>
	/// Filled by InitConstantArrays from both Init and Load. Skeleton picks and tints its colours
	/// from these, so they must exist before any Skeleton is built.
	/// </summary>
	static Color[] skinColorArray;
	static Color[] hairColorArray;

	static bool isInit = false;

	/// <summary>
	/// Current tutorial step. Save writes it by enum name, so renaming a State member stops strings
	/// saved under the old name from matching.
	/// </summary>
	static State state;
	/// <summary>
	/// Set once the reinforcements hint has been shown, and kept in the save, so the hint appears
	/// at most once per game.
	/// </summary>
	static bool b_HasShownTutorial_Reinforcements;

	/// <summary>
	/// Clears only the init flag and the tutorial progress. Gold, player and squad objects stay
	/// until the next Init or Load replaces them.
	/// </summary>
	public static void ResetInit() {
		isInit = false;
		state = State.None;
		b_HasShownTutorial_Reinforcements = false;
	}
	public static void Init() {
		if(isInit) return;
		isInit = true;
		// Must run before new PlayerInfo(), whose Skeleton randomizes its skin and hair indices
		// from the lengths of these arrays.
		InitConstantArrays();
		gold = 0;
		overmapUpgrades = new OvermapUpgrades();
		playerInfo = new PlayerInfo();
		comboInfo = new ComboInfo();
		playerSquadList = new List<SquadInfo>();
		// A new game starts with one squad bound to X; OvermapUpgrades.UpgradeSquads adds the Y, A
		// and B squads in that order.
		playerSquadList.Add(new SquadInfo(Player.GamepadButton.X, MyUtils.GetColor255(62f, 117f, 182f, 255f)));

		// Spike starts at level 1, so it is the one combo unlocked in a new game.
		comboInfo.spike = 1;
	}

	/// <summary>
	/// Steps in the order the code moves through them: TutorialComplete, WaitingForVillage,
	/// TeachGrabReinforcements, WaitingToCaptureFirstCastle, WaitingForFirstRecruitedKnight,
	/// SelectKnightToOrder, Waiting. None is the value for a fresh game and after ResetInit.
	/// </summary>
	private enum State {
		None,
		TutorialComplete,
		WaitingForVillage,
		Waiting,
		TeachGrabReinforcements,
		WaitingToCaptureFirstCastle,
		WaitingForFirstRecruitedKnight,
		SelectKnightToOrder,
	}

	/// <summary>
	/// Event_Speaker listener registered by both scene-load methods; the obj argument is not read.
	/// Each case acts only when its tutorial condition holds, so other triggers pass through
	/// without effect.
	/// </summary>
	static void Event_Callback(Event_Trigger trigger, object obj) {
		switch(trigger) {
		case Event_Trigger.CapturePointTaken:
			if(GameState_TutorialVillage.active) {
				// Counts capture points still held by the enemy after the capture. When exactly
				// one is left, the player is told to take it, and the hint hides itself 10 seconds
				// later.
				int enemiesRemaining = 0;
				foreach (var cp in CapturePoint.instanceList) {
					if(cp.IsEnemy()) {
						enemiesRemaining++;
					}
				}
				if(enemiesRemaining == 1) {
					Window_Tutorial.Show(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint);
					FunctionTimer.NewTimer(() => { Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint); }, 10f);
				}
			}
			break;
		case Event_Trigger.HasIncomingReinforcements:
			// Shown only outside the tutorial village and only once, because the flag is set
			// before the hint is shown.
			if(!b_HasShownTutorial_Reinforcements && !GameState_TutorialVillage.active) {
				b_HasShownTutorial_Reinforcements = true;
				Window_Tutorial.Show(Window_Tutorial.State.IncomingReinforcements);
				FunctionTimer.NewTimer(() => { Window_Tutorial.Hide(Window_Tutorial.State.IncomingReinforcements); }, 7f);
			}
			break;
		case Event_Trigger.Overmap_HeroSpawned:
			// Advances only on the first knight spawned while waiting for a recruit; later spawns
			// find a different state and do nothing.
			if(state == State.WaitingForFirstRecruitedKnight) {
				state = State.SelectKnightToOrder;
				// Overmap input is off during the first two messages and turned back on just
				// before the Info window prompt is shown.
				OvermapControls.isEnabled = false;
				Window_Message.Show("Great job! We're going to need all the help we can get to take back our lands.", () => {
					Window_Message.Show("We can tell the Knight which region he should defend or attack", () => {
						OvermapControls.isEnabled = true;
						// The button hint is SELECT on a gamepad and otherwise the bound key from
						// Options; the leading "" + turns the key value into a string.
						Window_Message.Show("Open the Info window [" + (InputHandler.IsActiveInput_Gamepad() ? "SELECT" : "" + Options.K_SelectButton) + "]", () => {
							// The condition delegates in this chain check whether the window the
							// message asks for is open: the upgrades window for the Info prompt
							// and the hero orders window for the Knights List prompt. The last
							// message's delegate always returns false.
							Window_Message.Show("Switch to the Knights List tab [" + (InputHandler.IsActiveInput_Gamepad() ? "RB" : "" + Options.K_Menu_Next) + "]", () => {
								Window_Message.Show("Here we see the list of Knights that have joined our cause, select one", () => {
								}, () => {
									// Should'nt be hidden
									return false;
								});
							}, () => {
								return Window_HeroOrders.IsVisible_Static();
							});
						}, () => {
							return Window_PlayerUpgrades.IsVisible_Static();
						});
					});
				});
			}
			break;
		case Event_Trigger.Window_HeroOrders_OrderingHero:
			if(state == State.SelectKnightToOrder) {
				state = State.Waiting;
				// Captured by the lambda below and reduced by Time.unscaledDeltaTime on each call
				// of the condition delegate, so the countdown ignores Time.timeScale. Polled once
				// per frame, it reaches zero after about ten seconds.
				float timer = 10f;
				Window_Message.Show("Now you can move the cursor in the world and choose a Region for the Knight to attack or defend", () => {
				}, () => {
					timer -= Time.unscaledDeltaTime;
					return timer <= 0f;
				});
			}
			break;
		}
	}

	/// <summary>
	/// Runs on each overmap scene load: registers the listener, then performs the step for the
	/// current state. The TeachGrabReinforcements and castle branches set the next state before
	/// their messages run, so an autosave at the end of this method already records that step. The
	/// TutorialComplete branch changes state only after its last message closes.
	/// </summary>
	public static void OvermapScene_Loaded() {
		Event_Speaker.Add_Listener(Event_Callback, "GameState");

		switch(state) {
		case State.TutorialComplete:
			// Autosave is skipped for this load, which happens before the player has been pointed
			// at the village.
			autosave = false;
			// Return from Tutorial!
			OvermapControls.isEnabled = false;
			Window_Message.Show("We managed to get out but the traitors took over our lands", () => {
				Window_Message.Show("Now we need to fight and get it all back one region at a time", () => {
					// Points the camera at the same fixed spot that PlayerTriedToAttackNonVillage
					// uses while the village message is shown. Setting it back to null in the next
					// callback returns the camera to normal.
					OvermapHandler.GetCameraFollowPosition = () => {
						return new Vector3(350f, 90f);
					};
					Window_Message.Show("We will need resources so we should begin by raiding that village", () => {
						OvermapHandler.GetCameraFollowPosition = null;
						OvermapControls.isEnabled = true;
						state = State.WaitingForVillage;
					});
				});
			});
			break;
		case State.WaitingForVillage:
			// Nothing happens, waiting for the player to take the village
			break;
		case State.TeachGrabReinforcements:
			OvermapControls.isEnabled = false;
			OvermapHandler.GetCameraFollowPosition = () => {
				return new Vector3(385f, 28f);
			};
			// Set before the message, so the next overmap load goes to the castle check instead of
			// repeating this message.
			state = State.WaitingToCaptureFirstCastle;
			Window_Message.Show("We took some losses in that battle, we should grab more units from the Hideout", () => {
				OvermapHandler.GetCameraFollowPosition = null;
				OvermapControls.isEnabled = true;
			});
			break;
		case State.WaitingToCaptureFirstCastle:
			// Region 0's castle must no longer be enemy-held. Until it is, each overmap load
			// passes through this case without effect.
			if(!Overmap.regionList[0].castle.IsEnemy()) {
				OvermapControls.isEnabled = false;
				state = State.WaitingForFirstRecruitedKnight;
				Window_Message.Show("This region is now ours!", () => {
					Window_Message.Show("There are some Knights here willing to join our cause!", () => {
						OvermapControls.isEnabled = true;
						Window_Message.Show("Open the Castle info window", () => {
							Window_Message.Show("Switch to the Recruit Knights tab [" + (InputHandler.IsActiveInput_Gamepad() ? "RB" : "" + Options.K_Menu_Next) + "]", () => {
								// Four-second countdown in unscaled time, reduced inside the
								// condition delegate, the same pattern as the ten-second timer in
								// Event_Callback.
								float timer = 4f;
								Window_Message.Show("Here you can see the knights available.\nRecruit one when you can", () => {
								}, () => {
									return (timer -= Time.unscaledDeltaTime) <= 0f;
								});
							}, () => {
								return Window_RecruitHero.IsVisible_Static();
							});
						}, () => {
							// Only the info window for region 0's castle satisfies this prompt;
							// info windows for other nodes do not.
							if(Window_NodeInfo.IsVisible_Static() && Window_NodeInfo.GetOvermapNode() == Overmap.regionList[0].castle) {
								return true;
							}
							return false;
						});
					});
				});
			}
			break;
		}

		if(autosave) SaveLoad.AutoSave();

	}
	/// <summary>
	/// Called on each battle scene load. In WaitingForVillage the battle is the first village raid,
	/// so the tutorial village begins and the state moves to TeachGrabReinforcements. That step's
	/// message then plays on the following overmap load.
	/// </summary>
	public static void GameScene_Loaded() {
		Event_Speaker.Add_Listener(Event_Callback, "GameState");

		switch(state) {
		case State.WaitingForVillage:
			// Start First Ever Playthrought Tutorial!
			GameState_TutorialVillage.Begin();
			state = State.TeachGrabReinforcements;
			break;
		case State.Waiting:
			// Nothing to do here
			break;
		}
	}

	/// <summary>
	/// True for a fresh game, right after the escape tutorial, and until the village battle has
	/// started.
	/// </summary>
	public static bool ShouldForceAttackVillage() {
		return state == State.WaitingForVillage || state == State.None || state == State.TutorialComplete;
	}
	/// <summary>
	/// Shows a redirect message with the camera on the village point and overmap input off; closing
	/// the message restores both.
	/// </summary>
	public static void PlayerTriedToAttackNonVillage() {
		OvermapHandler.GetCameraFollowPosition = () => {
			return new Vector3(350f, 90f);
		};
		OvermapControls.isEnabled = false;
		Window_Message.Show("We should really begin by raiding that village", () => {
			OvermapHandler.GetCameraFollowPosition = null;
			OvermapControls.isEnabled = true;
		});
	}

	/// <summary>
	/// Unlocks Healing at level 1, sets the army to 50 soldiers and marks TutorialComplete, so the
	/// next overmap load plays the return messages. Region 0's castle must have at least four
	/// roamers, because the first four are indexed directly.
	/// </summary>
	public static void TutorialComplete() {
		comboInfo.healing = 1;
		playerInfo.GetArmy().soldierAmount = 50;
		state = State.TutorialComplete;
		var enemyList = Overmap.regionList[0].GetCastle().roamerList;
		// Position and roam position are both set to the same point for each of the four roamers.
		enemyList[0].position = new Vector2(400f, 145f);
		enemyList[0].SetRoamPosition(enemyList[0].position);
		enemyList[1].position = new Vector2(485f, 137f);
		enemyList[1].SetRoamPosition(enemyList[1].position);
		enemyList[2].position = new Vector2(450f, 100f);
		enemyList[2].SetRoamPosition(enemyList[2].position);
		enemyList[3].position = new Vector2(425f, 180f);
		enemyList[3].SetRoamPosition(enemyList[3].position);
	}


	/// <summary>
	/// Their lengths bound the skin and hair indices used by Skeleton, through GetMaxSkinColorCount
	/// and GetMaxHairColorCount.
	/// </summary>
	static void InitConstantArrays() {
		skinColorArray = new Color[] {
			MyUtils.GetColor255(255f, 233f, 198f, 255f),
			MyUtils.GetColor255(255f, 216f, 160f, 255f),
			MyUtils.GetColor255(216f, 193f, 159f, 255f),
			MyUtils.GetColor255(216f, 172f, 108f, 255f),
			MyUtils.GetColor255(216f, 151f, 116f, 255f),
			MyUtils.GetColor255(209f, 146f, 95f, 255f),
			MyUtils.GetColor255(191f, 135f, 89f, 255f),
			MyUtils.GetColor255(134f, 100f, 76f, 255f),
			MyUtils.GetColor255(61f, 45f, 34f, 255f),
		};
		hairColorArray = new Color[] {
			MyUtils.GetColor255(80f, 61f, 48f, 255f),
			MyUtils.GetColor255(212f, 182f, 12f, 255f),
			MyUtils.GetColor255(91f, 70f, 54f, 255f),
			MyUtils.GetColor255(0f, 0f, 0f, 255f),
			MyUtils.GetColor255(91f, 91f, 91f, 255f),
			MyUtils.GetColor255(188f, 188f, 188f, 255f),
			MyUtils.GetColor255(86f, 67f, 54f, 255f),
		};
	}

	/// <summary>
	/// No lower bound is applied, so RemoveGold can take the balance below zero unless the caller
	/// checks CanAfford first.
	/// </summary>
	public static void AddGold(int amount) { gold += amount; Event_Speaker.Broadcast(Event_Trigger.GameState_GoldChanged); }
	public static void RemoveGold(int amount) { gold -= amount; Event_Speaker.Broadcast(Event_Trigger.GameState_GoldChanged); }
	public static int GetGold() { return gold; }
	public static bool CanAfford(int goldCost) { return gold >= goldCost; }

	/// <summary>
	/// The index must be between 0 and count-1. Skeleton's random picks stay in range because
	/// Random.Range's int upper bound is exclusive, and its Next methods wrap with modulo.
	/// </summary>
	public static Color GetSkinColor(int skinColorIndex) { return skinColorArray[skinColorIndex]; }
	public static int GetMaxSkinColorCount() { return skinColorArray.Length; }
	public static Color GetHairColor(int hairColorIndex) { return hairColorArray[hairColorIndex]; }
	public static int GetMaxHairColorCount() { return hairColorArray.Length; }

	/// <summary>
	/// Seven fields in a fixed order, joined by #GAMESTATE#. Load reads them by position, so this
	/// order and Load's must change together. The state is written by enum name and the flag as "1"
	/// or "0".
	/// </summary>
	public static string Save() {
		string[] content = new string[] {
			"" + gold,
			overmapUpgrades.Save(),
			playerInfo.Save(),
			MyUtils.Save_List<SquadInfo>(playerSquadList, SquadInfo.Save_Static, "#SQUADINFOLIST#"),
			comboInfo.Save(),
			"" + state,
			b_HasShownTutorial_Reinforcements ? "1" : "0",
		};
		return string.Join("#GAMESTATE#", content);
	}
	public static void Load(string save) {
		// Ignored once a game is initialised; call ResetInit first to load over a running game.
		if(isInit) return;
		string[] content = MyUtils.SplitString(save, "#GAMESTATE#");
		isInit = true;
		// Must run before PlayerInfo.Load, because parsing a Skeleton rebuilds its sprite sheet,
		// which tints with these tables.
		InitConstantArrays();
		gold = int.Parse(content[0]);
		overmapUpgrades = OvermapUpgrades.Load(content[1]);
		playerInfo = PlayerInfo.Load(content[2]);
		playerSquadList = MyUtils.Load_List<SquadInfo>(content[3], SquadInfo.Load, "#SQUADINFOLIST#");
		comboInfo = ComboInfo.Load(content[4]);
		state = MyUtils.GetEnumFromString<State>(content[5]);

		// Index 6 is given "0" as its default before the flag is read; a "0" there leaves the
		// reinforcements hint marked as not yet shown.
		MyUtils.StringArrPushIfIndex(6, ref content, "0");
		b_HasShownTutorial_Reinforcements = content[6] == "1";
	}
	#region OvermapUpgrades
	/// <summary>
	/// Overmap upgrade levels, each from 0 to 3, paid for from playerInfo.upgradePoints. The Get
	/// methods map a level to its gameplay value.
	/// </summary>
	public class OvermapUpgrades {

		public int speedLevel;
		public int scavengingLevel;
		public int maxArmyLevel;
		public int squadsLevel;

		public OvermapUpgrades() {
			speedLevel = 0;
			scavengingLevel = 0;
			maxArmyLevel = 0;
			squadsLevel = 0;
		}
		/// <summary>
		/// Fields are read in Save's order: speed, scavenging, max army, squads.
		/// </summary>
		public OvermapUpgrades(string save) {
			string[] content = MyUtils.SplitString(save, "#OVERMAPUPGRADES#");
			speedLevel = int.Parse(content[0]);
			scavengingLevel = int.Parse(content[1]);
			maxArmyLevel = int.Parse(content[2]);
			squadsLevel = int.Parse(content[3]);
		}

		public float GetSpeed() {
			switch(speedLevel) {
			// Any level outside 1 to 3, negatives included, falls through default to the level-0
			// value; every table in this file uses the same pattern.
			default:
			case 0: return 30f;
			case 1: return 35f;
			case 2: return 40f;
			case 3: return 45f;
			}
		}
		public float GetScavenging() {
			switch(scavengingLevel) {
			default:
			case 0: return .5f;
			case 1: return .7f;
			case 2: return .9f;
			case 3: return 1.1f;
			}
		}
		public int GetMaxArmy() {
			switch(maxArmyLevel) {
			default:
			case 0: return 50;
			case 1: return 80;
			case 2: return 150;
			case 3: return 200;
			}
		}
		public int GetSquads() {
			switch(squadsLevel) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			case 3: return 4;
			}
		}

		public bool CanUpgradeSpeed() { return speedLevel < 3; }
		public bool CanUpgradeScavenging() { return scavengingLevel < 3; }
		public bool CanUpgradeMaxArmy() { return maxArmyLevel < 3; }
		public bool CanUpgradeSquads() { return squadsLevel < 3; }

		public void UpgradeSpeed() { if(CanUpgradeSpeed()) speedLevel++;}
		public void UpgradeScavenging() { if(CanUpgradeScavenging()) scavengingLevel++;}
		public void UpgradeMaxArmy() { if(CanUpgradeMaxArmy()) maxArmyLevel++;}
		/// <summary>
		/// Adds the next squad based on the list size: with 1 squad Y is added, with 2 A is added,
		/// with 3 B is added, and with 4 nothing is added. Since the list and squadsLevel grow
		/// together from 1 squad at level 0, level 3 matches four squads.
		/// </summary>
		public void UpgradeSquads() { 
			if(CanUpgradeSquads()) {
				squadsLevel++;
				switch(playerSquadList.Count) {
				case 1: playerSquadList.Add(new SquadInfo(Player.GamepadButton.Y, MyUtils.GetColor255(231f, 129f, 37f, 255f))); break;
				case 2: playerSquadList.Add(new SquadInfo(Player.GamepadButton.A, MyUtils.GetColor255(133f, 193f, 55f, 255f))); break;
				case 3: playerSquadList.Add(new SquadInfo(Player.GamepadButton.B, MyUtils.GetColor255(195f, 0f, 0f, 255f))); break;
				}
			}
		}

		public int GetUpgradeLevelSpeed() { return speedLevel; }
		public int GetUpgradeLevelScavenging() { return scavengingLevel; }
		public int GetUpgradeLevelMaxArmy() { return maxArmyLevel; }
		public int GetUpgradeLevelSquads() { return squadsLevel; }

		public int GetUpgradeCostSpeed() {
			switch(speedLevel) {
			// Costs 1, 2 and 3 points at levels 0, 1 and 2. Level 3 would fall to default, but the
			// Try methods check CanUpgrade first, so it is never charged.
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}
		public int GetUpgradeCostScavenging() {
			switch(scavengingLevel) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}
		public int GetUpgradeCostMaxArmy() {
			switch(maxArmyLevel) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}
		public int GetUpgradeCostSquads() {
			switch(squadsLevel) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}

		/// <summary>
		/// Points come from playerInfo.upgradePoints, the pool the PlayerInfo upgrades also spend.
		/// Example: 2 points at speed level 1 pays a cost of 2, leaving 0 points and speed level 2.
		/// </summary>
		public void TryUpgradeSpeed() {
			if(CanUpgradeSpeed() && GameState.playerInfo.upgradePoints >= GetUpgradeCostSpeed()) {
				GameState.playerInfo.upgradePoints -= GetUpgradeCostSpeed();
				UpgradeSpeed();
			}
		}
		public void TryUpgradeScavenging() {
			if(CanUpgradeScavenging() && GameState.playerInfo.upgradePoints >= GetUpgradeCostScavenging()) {
				GameState.playerInfo.upgradePoints -= GetUpgradeCostScavenging();
				UpgradeScavenging();
			}
		}
		public void TryUpgradeMaxArmy() {
			if(CanUpgradeMaxArmy() && GameState.playerInfo.upgradePoints >= GetUpgradeCostMaxArmy()) {
				GameState.playerInfo.upgradePoints -= GetUpgradeCostMaxArmy();
				UpgradeMaxArmy();
			}
		}
		public void TryUpgradeSquads() {
			if(CanUpgradeSquads() && GameState.playerInfo.upgradePoints >= GetUpgradeCostSquads()) {
				GameState.playerInfo.upgradePoints -= GetUpgradeCostSquads();
				UpgradeSquads();
			}
		}

		public string Save() {
			string[] content = new string[] {
				"" + speedLevel,
				"" + scavengingLevel,
				"" + maxArmyLevel,
				"" + squadsLevel,
			};
			return string.Join("#OVERMAPUPGRADES#", content);
		}
		public static OvermapUpgrades Load(string save) {
			return new OvermapUpgrades(save);
		}
	}
	#endregion
	#region PlayerInfo
	/// <summary>
	/// The player's hero: character upgrade levels, level and experience, upgrade points, name,
	/// sprite skeleton and an Army of type Hero. As an IArmyHolder it reports itself as a non-enemy
	/// player at the origin.
	/// </summary>
	public class PlayerInfo : IArmyHolder {

		public int upgradeLevelMovementSpeed;
		public int upgradeLevelHealth;
		public int upgradeLevelDashRecharge;
		public int upgradeLevelSpecialsCounterMax;
		public int upgradeLevelSpecialsBarsMax;
		public int experience;
		public int level;
		public int upgradePoints;
		public string playerName;
		public Overmap_Hero overmapHero;
		public Army army;
		public Skeleton skeleton;

		// Experience required for each level up
		int[] experiencePerLevel = new int[] {
			20, 20,
			30, 40, 50, 50,
			50, 50, 60, 60,
			70, 70, 80, 80,
			90, 90, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100, 100, 100,
			100, 100,
		}; // Starts counting from level 1

		/// <summary>
		/// New-game player with an army of 1 soldier and a randomized non-enemy skeleton. All
		/// counters start at 0, so level 0 is displayed as level 1.
		/// </summary>
		public PlayerInfo() {
			army = new Army(this, Army.Type.Hero, 1);
			skeleton = new Skeleton(false);
		}
		public PlayerInfo(string save) {
			string[] content = MyUtils.SplitString(save, "#PLAYERINFO#");
			upgradeLevelMovementSpeed = int.Parse(content[0]);
			upgradeLevelHealth = int.Parse(content[1]);
			upgradeLevelDashRecharge = int.Parse(content[2]);
			upgradeLevelSpecialsCounterMax = int.Parse(content[3]);
			upgradeLevelSpecialsBarsMax = int.Parse(content[4]);
			experience = int.Parse(content[5]);
			level = int.Parse(content[6]);
			upgradePoints = int.Parse(content[7]);
			playerName = content[8];
			skeleton = Skeleton.Load(content[9]);
			army = new Army(this, Army.Type.Hero, int.Parse(content[10]));
			// overmapHero is stored as an index into Overmap.heroList. The lookup is queued on
			// SaveLoad.LinkReferences, so it runs when SaveLoad invokes that delegate rather than
			// during parsing.
			SaveLoad.LinkReferences += () => {
				overmapHero = MyUtils.Load_Index<Overmap_Hero>(Overmap.heroList, content[11]);
			};
		}

		public Texture2D GetSkeletonSpriteSheet() {
			return skeleton.spriteSheet;
		}
		public Texture2D GetSkeletonSpriteSheetOvermap() {
			return skeleton.GetSkeletonSpriteSheetOvermap();
		}

		/// <summary>
		/// experiencePerLevel[level] is the experience needed to leave that level, with level
		/// counted from 0 and shown plus 1 by GetLevelString. Reaching the last index counts as max
		/// level, so AddExperience never requires that last entry.
		/// </summary>
		private bool IsMaxLevel() {
			return level >= experiencePerLevel.Length-1;
		}

		public string GetLevelString() {
			return "" + (level+1);
		}
		public float GetExperienceBarSize() {
			return ((float)experience) / experiencePerLevel[level];
		}
		public int GetExperienceMax(int level) {
			return experiencePerLevel[level];
		}
		public int GetTotalExperienceToNextLevel() {
			return experiencePerLevel[level];
		}
		public int GetRemainingExperienceToNextLevel() {
			return experiencePerLevel[level] - experience;
		}

		/// <summary>
		/// Stores the starting level and experience in a new MapResults.experienceAnim before any
		/// change, so the results screen gets a record even when max level returns early. Odd new
		/// levels give an upgrade point and even ones a combo point. Example: level 0 with 15 exp,
		/// plus 30, gives 45; 45-20=25 at level 1 (+1 upgrade point), then 25-20=5 at level 2 (+1
		/// combo point), and 5 &lt; 30 stops the loop.
		/// </summary>
		public void AddExperience(int amount) {
			MapResults.ExperienceAnim experienceAnim = new MapResults.ExperienceAnim();

			MapResults.experienceAnim = experienceAnim;
			experienceAnim.startLevelExp = experience;
			experienceAnim.startLevel = level;
			experienceAnim.lastLevel = level;

			if(IsMaxLevel()) return;
			experience += amount;
			while(experience >= experiencePerLevel[level]) {
				experience -= experiencePerLevel[level];
				level++;
				if(level % 2 == 0) {
					GameState.comboInfo.comboPoints++;
					experienceAnim.comboPoints++;
				} else {
					upgradePoints++;
					experienceAnim.upgradePoints++;
				}
				// Levels 4, 12 and 20 each add a specials bar, taking upgradeLevelSpecialsBarsMax
				// from 0 to 3, the top of GetSpecialsBarsMax. Levels 8, 16 and 24 each grant a
				// free squad through UpgradeSquads.
				if(level == 4) {
					upgradeLevelSpecialsBarsMax++;
					experienceAnim.extraMessage += "+1 Specials Bar\n";
				}
				if(level == 12) {
					upgradeLevelSpecialsBarsMax++;
					experienceAnim.extraMessage += "+1 Specials Bar\n";
				}
				if(level == 20) {
					upgradeLevelSpecialsBarsMax++;
					experienceAnim.extraMessage += "+1 Specials Bar\n";
				}
				if(level == 8) {
					GameState.overmapUpgrades.UpgradeSquads();
					experienceAnim.extraMessage += "+1 Squad\n";
				}
				if(level == 16) {
					GameState.overmapUpgrades.UpgradeSquads();
					experienceAnim.extraMessage += "+1 Squad\n";
				}
				if(level == 24) {
					GameState.overmapUpgrades.UpgradeSquads();
					experienceAnim.extraMessage += "+1 Squad\n";
				}
				experienceAnim.lastLevel = level;
				// At max level the loop stops. Any leftover stays in experience, and later calls
				// return before adding more.
				if(IsMaxLevel()) return;
			}
		}

		/// <summary>
		/// Player kills count in full and friendly kills at half, rounded by Mathf.RoundToInt: 10
		/// player and 4 friendly kills give 10 + 2 = 12, which is both added and returned.
		/// </summary>
		public int CalculatePlayerExperience(int playerKills, int friendlyKills) {
			int experience = playerKills + Mathf.RoundToInt(friendlyKills * .5f);
			AddExperience(experience);
			return experience;
		}

		public Army GetArmy() {
			return this.army;
		}

		public int GetHealth() {
			switch(upgradeLevelHealth) {
			default:
			case 0: return 100;
			case 1: return 120;
			case 2: return 135;
			case 3: return 150;
			}
		}

		/// <summary>
		/// Keyed off the movement-speed level, so each speed upgrade also raises the camera's
		/// orthographic size, from 100 up to 150.
		/// </summary>
		public float GetCameraOrthographicSize() {
			switch(upgradeLevelMovementSpeed) {
			default:
			case 0: return 100f;
			case 1: return 117f;
			case 2: return 135f;
			case 3: return 150f;
			}
		}
		public float GetMovementSpeed() {
			switch(upgradeLevelMovementSpeed) {
			default:
			case 0: return 54f;
			case 1: return 61f;
			case 2: return 66f;
			case 3: return 73f;
			}
		}
		public float GetMovementSpeed_FootstepSoundPitch() {
			switch(upgradeLevelMovementSpeed) {
			default:
			case 0: return 1.25f;
			case 1: return 1.37f;
			case 2: return 1.5f;
			case 3: return 1.65f;
			}
		}
		/// <summary>
		/// These two tables fall as the level rises: dash recharge goes from 1.8 down to 0.8, and
		/// GetSpecialsCounterMax from 20 down to 14.
		/// </summary>
		public float GetDashRecharge() {
			switch(upgradeLevelDashRecharge) {
			default:
			case 0: return 1.8f;
			case 1: return 1.5f;
			case 2: return 1.15f;
			case 3: return 0.8f;
			}
		}
		public int GetSpecialsCounterMax() {
			switch(upgradeLevelSpecialsCounterMax) {
			default:
			case 0: return 20;
			case 1: return 18;
			case 2: return 16;
			case 3: return 14;
			}
		}
		/// <summary>
		/// There is no Can or Try method for this stat; only AddExperience raises it.
		/// </summary>
		public int GetSpecialsBarsMax() {
			switch(upgradeLevelSpecialsBarsMax) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			case 3: return 4;
			}
		}

		public bool CanUpgradeHealth() { return upgradeLevelHealth < 3; }
		public bool CanUpgradeMovementSpeed() { return upgradeLevelMovementSpeed < 3; }
		public bool CanUpgradeDashRecharge() { return upgradeLevelDashRecharge < 3; }
		public bool CanUpgradeSpecialsCounterMax() { return upgradeLevelSpecialsCounterMax < 3; }

		public void UpgradeHealth() { if(CanUpgradeHealth()) upgradeLevelHealth++; }
		public void UpgradeMovementSpeed() { if(CanUpgradeMovementSpeed()) upgradeLevelMovementSpeed++; }
		public void UpgradeDashRecharge() { if(CanUpgradeDashRecharge()) upgradeLevelDashRecharge++; }
		public void UpgradeSpecialsCounterMax() { if(CanUpgradeSpecialsCounterMax()) upgradeLevelSpecialsCounterMax++; }

		public int GetUpgradeLevelHealth() { return upgradeLevelHealth; }
		public int GetUpgradeLevelMovementSpeed() { return upgradeLevelMovementSpeed; }
		public int GetUpgradeLevelDashRecharge() { return upgradeLevelDashRecharge; }
		public int GetUpgradeLevelSpecialsCounterMax() { return upgradeLevelSpecialsCounterMax; }

		public int GetUpgradeCostMovementSpeed() {
			switch(upgradeLevelMovementSpeed) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}
		public int GetUpgradeCostHealth() {
			switch(upgradeLevelHealth) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}
		public int GetUpgradeCostDashRecharge() {
			switch(upgradeLevelDashRecharge) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}
		public int GetUpgradeCostSpecialsCounterMax() {
			switch(upgradeLevelSpecialsCounterMax) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}

		/// <summary>
		/// Spends this player's upgradePoints, the same pool the OvermapUpgrades Try methods draw
		/// on.
		/// </summary>
		public void TryUpgradeMovementSpeed() {
			if(CanUpgradeMovementSpeed() && upgradePoints >= GetUpgradeCostMovementSpeed()) {
				upgradePoints -= GetUpgradeCostMovementSpeed();
				UpgradeMovementSpeed();
			}
		}
		public void TryUpgradeHealth() {
			if(CanUpgradeHealth() && upgradePoints >= GetUpgradeCostHealth()) {
				upgradePoints -= GetUpgradeCostHealth();
				UpgradeHealth();
			}
		}
		public void TryUpgradeDashRecharge() {
			if(CanUpgradeDashRecharge() && upgradePoints >= GetUpgradeCostDashRecharge()) {
				upgradePoints -= GetUpgradeCostDashRecharge();
				UpgradeDashRecharge();
			}
		}
		public void TryUpgradeSpecialsCounterMax() {
			if(CanUpgradeSpecialsCounterMax() && upgradePoints >= GetUpgradeCostSpecialsCounterMax()) {
				upgradePoints -= GetUpgradeCostSpecialsCounterMax();
				UpgradeSpecialsCounterMax();
			}
		}

		public bool IsEnemy() { return false; } // Player is not an enemy!
		public Vector3 GetPosition() { return Vector3.zero; }
		public bool IsPlayer() { return true; }

		/// <summary>
		/// Room left under the overmap max-army cap, clamped at 0: with a cap of 80, 95 soldiers
		/// give 0 and 50 soldiers give 30.
		/// </summary>
		public int GetAmountOfSoldiersPlayerCanRecruit() {
			int max = overmapUpgrades.GetMaxArmy();
			int current = army.soldierAmount;
			int usable = max - current;
			return usable > 0 ? usable : 0;
		}
		public int GetArmySoldierAmount() {
			return this.army.soldierAmount;
		}

		/// <summary>
		/// Twelve fields. The army is saved only as its soldier count and the overmap hero as its
		/// index in Overmap.heroList, in the order the string constructor parses them.
		/// </summary>
		public string Save() {
			string[] content = new string[] {
				"" + upgradeLevelMovementSpeed,
				"" + upgradeLevelHealth,
				"" + upgradeLevelDashRecharge,
				"" + upgradeLevelSpecialsCounterMax,
				"" + upgradeLevelSpecialsBarsMax,
				"" + experience,
				"" + level,
				"" + upgradePoints,
				"" + playerName,
				skeleton.Save(),
				"" + army.soldierAmount,
				"" + MyUtils.Save_Index<Overmap_Hero>(Overmap.heroList, overmapHero),
			};
			return string.Join("#PLAYERINFO#", content);
		}
		public static PlayerInfo Load(string save) {
			return new PlayerInfo(save);
		}
	}
	#endregion
	#region ComboInfo
	/// <summary>
	/// Per-combo levels, where 0 means locked and the top is 3, plus comboPoints to spend on
	/// upgrades. Points are earned on even level-ups in PlayerInfo.AddExperience.
	/// </summary>
	public class ComboInfo {

		public int spike;
		public int whirlwind;
		public int healing;
		public int shield;
		public int flurry;
		public int inspire;
		public int earthshatter;
		public int superslash;
		// Extra
		public int comboPoints;

		public ComboInfo() {
		}
		public ComboInfo(string save) {
			string[] content = MyUtils.SplitString(save, "#COMBOINFO#");
			spike = int.Parse(content[0]);
			whirlwind = int.Parse(content[1]);
			healing = int.Parse(content[2]);
			shield = int.Parse(content[3]);
			flurry = int.Parse(content[4]);
			inspire = int.Parse(content[5]);
			earthshatter = int.Parse(content[6]);
			superslash = int.Parse(content[7]);
			comboPoints = int.Parse(content[8]);
		}
		public bool IsComboUnlocked(Player.Combo combo) {
			return GetLevel(combo) > 0;
		}

		/// <summary>
		/// Returns -1 for a combo not listed here.
		/// </summary>
		public int GetLevel(Player.Combo combo) {
			switch(combo) {
			case Player.Combo.Spike: return spike;
			case Player.Combo.Whirlwind: return whirlwind;
			case Player.Combo.Healing: return healing;
			case Player.Combo.Shield: return shield;
			case Player.Combo.Flurry: return flurry;
			case Player.Combo.Inspire: return inspire;
			case Player.Combo.Earthshatter: return earthshatter;
			case Player.Combo.SuperSlash: return superslash;
			}
			return -1;
		}
		public bool CanUpgrade(Player.Combo combo) {
			return GetLevel(combo) < 3;
		}
		public void Upgrade(Player.Combo combo) {
			if(CanUpgrade(combo)) {
				switch(combo) {
				case Player.Combo.Spike: spike += 1; break;
				case Player.Combo.Whirlwind: whirlwind += 1; break;
				case Player.Combo.Healing: healing += 1; break;
				case Player.Combo.Shield: shield += 1; break;
				case Player.Combo.Flurry: flurry += 1; break;
				case Player.Combo.Inspire: inspire += 1; break;
				case Player.Combo.Earthshatter: earthshatter += 1; break;
				case Player.Combo.SuperSlash: superslash += 1; break;
				}
			}
		}

		/// <summary>
		/// The return type depends on the combo: float[] for Spike, Inspire and Earthshatter, float
		/// for Whirlwind, Shield and SuperSlash, and int for Healing and Flurry. Level 0 or any
		/// unlisted level returns 0f, so callers must cast to the matching type and expect 0f for a
		/// locked combo.
		/// </summary>
		public object GetEffect(Player.Combo combo) {
			switch(combo) {
			case Player.Combo.Spike:
				switch(spike) {
				case 1: return new float[] { 50f, 60f };
				case 2: return new float[] { 65f, 70f };
				case 3: return new float[] { 80f, 80f };
				}
				break;
			case Player.Combo.Whirlwind:
				switch(whirlwind) {
				case 1: return 35f;
				case 2: return 42f;
				case 3: return 50f;
				}
				break;
			case Player.Combo.Shield:
				switch(shield) {
				case 1: return 20f;
				case 2: return 25f;
				case 3: return 30f;
				}
				break;
			case Player.Combo.Healing:
				switch(healing) {
				case 1: return 70;
				case 2: return 125;
				case 3: return 200;
				}
				break;
			case Player.Combo.Inspire:
				switch(inspire) {
				case 1: return new float[] { 90f, 20f };
				case 2: return new float[] { 120f, 25f };
				case 3: return new float[] { 140f, 30f };
				}
				break;
			case Player.Combo.Flurry:
				switch(flurry) {
				case 1: return 3;
				case 2: return 5;
				case 3: return 6;
				}
				break;
			case Player.Combo.Earthshatter:
				switch(earthshatter) {
				case 1: return new float[] { 100f, 15f };
				case 2: return new float[] { 125f, 22f };
				case 3: return new float[] { 150f, 30f };
				}
				break;
			case Player.Combo.SuperSlash:
				switch(superslash) {
				case 1: return 180f;
				case 2: return 200f;
				case 3: return 250f;
				}
				break;
			}
			return 0f;
		}

		/// <summary>
		/// Listed combos cost by their current level through the int overload: level 0 costs 1,
		/// level 1 costs 2, level 2 costs 3. Any other combo costs 0.
		/// </summary>
		public int GetUpgradeCost(Player.Combo combo) {
			switch(combo) {
			case Player.Combo.Whirlwind:
			case Player.Combo.Spike:
			case Player.Combo.Healing:
			case Player.Combo.Inspire:
			case Player.Combo.SuperSlash:
			case Player.Combo.Shield:
			case Player.Combo.Flurry:
			case Player.Combo.Earthshatter:
				return GetUpgradeCost(GetLevel(combo));
			default: return 0;
			}
		}
		public int GetUpgradeCost(int level) {
			switch(level) {
			default:
			case 0: return 1;
			case 1: return 2;
			case 2: return 3;
			}
		}

		/// <summary>
		/// Example: 3 combo points with Whirlwind at level 1 pay a cost of 2, leaving 1 point and
		/// Whirlwind at level 2.
		/// </summary>
		public void TryUpgrade(Player.Combo combo) {
			if(CanUpgrade(combo) && comboPoints >= GetUpgradeCost(combo)) {
				comboPoints -= GetUpgradeCost(combo);
				Upgrade(combo);
			}
		}

		public string Save() {
			string[] content = new string[] {
				"" + spike,
				"" + whirlwind,
				"" + healing,
				"" + shield,
				"" + flurry,
				"" + inspire,
				"" + earthshatter,
				"" + superslash,
				"" + comboPoints,
			};
			return string.Join("#COMBOINFO#", content);
		}
		public static ComboInfo Load(string save) {
			return new ComboInfo(save);
		}

		/// <summary>
		/// Keeps the fixed display order below and drops locked combos; the i-- after RemoveAt
		/// re-checks the element that moved into slot i.
		/// </summary>
		public Player.Combo[] GetKnownCombos() {
			List<Player.Combo> list = new List<Player.Combo>() {
				Player.Combo.Spike,
				Player.Combo.Healing,
				Player.Combo.Whirlwind,
				Player.Combo.Shield,
				Player.Combo.Flurry,
				Player.Combo.Inspire,
				Player.Combo.Earthshatter,
				Player.Combo.SuperSlash
			};
			for(int i = 0; i < list.Count; i++) {
				if(!IsComboUnlocked(list[i])) {
					list.RemoveAt(i);
					i--;
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Uses the enum name for most combos, a spaced upper-case label for SuperSlash, and "-1"
		/// for an unlisted value.
		/// </summary>
		public static string GetComboText(Player.Combo combo) {
			switch(combo) {
			case Player.Combo.Whirlwind:
			case Player.Combo.Spike:
			case Player.Combo.Healing:
			case Player.Combo.Inspire:
			case Player.Combo.Shield:
			case Player.Combo.Flurry:
			case Player.Combo.Earthshatter:
				return "" + combo;
			case Player.Combo.SuperSlash: return "SUPER SLASH";
			}
			return "-1";
		}
		/// <summary>
		/// Bar cost per combo: 1 for the basic five, 2 for Inspire and Earthshatter, 4 for
		/// SuperSlash, and -1 when unlisted.
		/// </summary>
		public static int GetComboBarCost(Player.Combo combo) {
			switch(combo) {
			case Player.Combo.Whirlwind:
			case Player.Combo.Spike:
			case Player.Combo.Healing:
			case Player.Combo.Shield:
			case Player.Combo.Flurry:
				return 1;
			case Player.Combo.Inspire:
			case Player.Combo.Earthshatter:
				return 2;
			case Player.Combo.SuperSlash:
				return 4;
			}
			return -1;
		}
		public static Player.GamepadButton[] GetComboButtons(Player.Combo combo) {
			switch(combo) {
			case Player.Combo.Spike: return new Player.GamepadButton[] {
					Player.GamepadButton.Y,
					Player.GamepadButton.Y,
					Player.GamepadButton.Y,
					Player.GamepadButton.Y,
				};
			// Four entries, each set to the enum's default zero value.
			case Player.Combo.Whirlwind: return new Player.GamepadButton[4];
			case Player.Combo.Healing: return new Player.GamepadButton[] {
					Player.GamepadButton.A,
					Player.GamepadButton.A,
					Player.GamepadButton.A,
					Player.GamepadButton.A,
				};
			case Player.Combo.Shield: return new Player.GamepadButton[] {
					Player.GamepadButton.A,
					Player.GamepadButton.A,
					Player.GamepadButton.B,
					Player.GamepadButton.B,
				};
			case Player.Combo.Flurry: return new Player.GamepadButton[] {
					Player.GamepadButton.X,
					Player.GamepadButton.Y,
					Player.GamepadButton.X,
					Player.GamepadButton.Y,
				};
			case Player.Combo.Inspire: return new Player.GamepadButton[] {
					Player.GamepadButton.A,
					Player.GamepadButton.Y,
					Player.GamepadButton.Y,
					Player.GamepadButton.A,
				};
			case Player.Combo.Earthshatter: return new Player.GamepadButton[] {
					Player.GamepadButton.Y,
					Player.GamepadButton.X,
					Player.GamepadButton.X,
					Player.GamepadButton.Y,
				};
			case Player.Combo.SuperSlash: return new Player.GamepadButton[] {
					Player.GamepadButton.B,
					Player.GamepadButton.B,
					Player.GamepadButton.B,
					Player.GamepadButton.B,
				};
			}
			// Unlisted combos get a one-element array holding the default value.
			return new Player.GamepadButton[1];
		}
	}
	#endregion
	#region Skeleton
	/// <summary>
	/// A character's look, kept as part indices and flags, plus the sprite sheet built from them.
	/// Changing a field leaves spriteSheet untouched; ReBuildSpriteSheet must be called afterwards.
	/// </summary>
	public class Skeleton {

		public Texture2D spriteSheet;
		public bool isEnemy;
		public int headIndex;
		public int eyesIndex;
		public int helmetIndex;
		public int bodyIndex;
		public int handIndex;
		public int weaponIndex;
		public int weaponSecondaryIndex;

		public int beardIndex;
		public bool usingBeard;
		public bool usingGloves;
		public bool usingHelmet;
		public int skinColorIndex;
		public int hairIndex;
		public int hairColorIndex;

		/// <summary>
		/// Number of atlas columns per part. The Next methods wrap at these counts, so helmet 7
		/// goes to 0.
		/// </summary>
		const int helmetTotalAmount = 8;
		const int bodyTotalAmount = 8;
		const int weaponTotalAmount = 8;

		public Skeleton(bool isEnemy) {
			this.isEnemy = isEnemy;
			Randomize();
			BuildSpriteSheet();
		}
		/// <summary>
		/// Field order differs from declaration order, with weaponSecondaryIndex last, as in Save.
		/// The sprite sheet is built here, so GameState's colour tables must already exist.
		/// </summary>
		public Skeleton(string save) {
			string[] content = MyUtils.SplitString(save, "#SKELETON#");
			isEnemy = content[0] == "1";
			headIndex = int.Parse(content[1]);
			eyesIndex = int.Parse(content[2]);
			helmetIndex = int.Parse(content[3]);
			bodyIndex = int.Parse(content[4]);
			handIndex = int.Parse(content[5]);
			weaponIndex = int.Parse(content[6]);
			beardIndex = int.Parse(content[7]);
			usingBeard = content[8] == "1";
			usingGloves = content[9] == "1";
			usingHelmet = content[10] == "1";
			skinColorIndex = int.Parse(content[11]);
			hairIndex = int.Parse(content[12]);
			hairColorIndex = int.Parse(content[13]);
			weaponSecondaryIndex = int.Parse(content[14]);
			BuildSpriteSheet();
		}

		/// <summary>
		/// Head, eyes, hands, beard and hair stay at index 0. Helmet, body, weapon and the colours
		/// are random within their ranges, because Random.Range's int upper bound is exclusive.
		/// Gloves come up in one case of three, the helmet is always on and the beard off.
		/// </summary>
		public void Randomize() {
			headIndex = 0;
			eyesIndex = 0;
			helmetIndex = Random.Range(0, helmetTotalAmount);
			bodyIndex = Random.Range(0, bodyTotalAmount);
			handIndex = headIndex;
			weaponIndex = Random.Range(0, weaponTotalAmount);
			skinColorIndex = Random.Range(0, GameState.GetMaxSkinColorCount());
			beardIndex = 0;
			hairIndex = 0;
			weaponSecondaryIndex = Random.Range(0, 5);
			hairColorIndex = Random.Range(0, GameState.GetMaxHairColorCount());
			usingGloves = Random.Range(0, 3) == 0;
			usingHelmet = true;
			usingBeard = false;
		}
		public void NextHelmet() {
			helmetIndex = (helmetIndex+1) % helmetTotalAmount;
		}
		public void NextBody() {
			bodyIndex = (bodyIndex+1) % bodyTotalAmount;
		}
		public void NextWeapon() {
			weaponIndex = (weaponIndex+1) % weaponTotalAmount;
		}
		public void NextSkinColor() {
			skinColorIndex = (skinColorIndex+1) % GameState.GetMaxSkinColorCount();
		}
		public void NextGloves() {
			usingGloves = !usingGloves;
		}

		/// <summary>
		/// Each build allocates a new 1024x1024 texture, so the previous one is destroyed first to
		/// release it.
		/// </summary>
		public void ReBuildSpriteSheet() {
			Object.Destroy(spriteSheet);
			BuildSpriteSheet();
		}

		void BuildSpriteSheet() {
			// Output layout, in pixels from the bottom-left: weapons fill the top 256 rows at x 0
			// and 256, heads sit at x 0 from y 384 to 767, hands at y 256 and foot at y 128. The
			// body is at x 128 and the helmet at x 384, each with back, front and top views at y
			// 512, 256 and 0.
			spriteSheet = new Texture2D(1024, 1024, TextureFormat.RGBA32, true);

			// Clean-up Sprite Sheet
			Color transparent = new Color(0, 0, 0, 0);
			int sideLength_SpriteSheet = 1024;
			// A full 1024x1024 array of transparent colour clears the new texture before any parts
			// are pasted.
			Color[] excludedArea = new Color[sideLength_SpriteSheet*sideLength_SpriteSheet];
			for(int i = 0; i < excludedArea.Length; i++) { excludedArea[i] = transparent; }
			spriteSheet.SetPixels(0, 0, sideLength_SpriteSheet, sideLength_SpriteSheet, excludedArea); // Set everything to transparent

			// Get Pixels
			Color[] helmet_Back = SpriteHolder.instance.heroTexture_Helmet.GetPixels(256*helmetIndex, 512, 256, 256);
			// Source atlases keep each part index as one column, 256 or 128 pixels wide, with
			// back, front and top views stacked by row. The foot always comes from the fixed cell
			// at x 128.
			Color[] helmet_Front = SpriteHolder.instance.heroTexture_Helmet.GetPixels(256*helmetIndex, 256, 256, 256);
			Color[] helmet_Top = SpriteHolder.instance.heroTexture_Helmet.GetPixels(256*helmetIndex, 0, 256, 256);
			Color[] heads_Back = SpriteHolder.instance.heroTexture_Head.GetPixels(128*headIndex, 256, 128, 128);
			Color[] heads_Front = SpriteHolder.instance.heroTexture_Head.GetPixels(128*headIndex, 128, 128, 128);
			Color[] heads_Top = SpriteHolder.instance.heroTexture_Head.GetPixels(128*headIndex, 0, 128, 128);
			Color[] beards_Back = SpriteHolder.instance.heroTexture_Beard.GetPixels(128*beardIndex, 256, 128, 128);
			Color[] beards_Front = SpriteHolder.instance.heroTexture_Beard.GetPixels(128*beardIndex, 128, 128, 128);
			Color[] beards_Top = SpriteHolder.instance.heroTexture_Beard.GetPixels(128*beardIndex, 0, 128, 128);
			Color[] hairs_Back = SpriteHolder.instance.heroTexture_Hair.GetPixels(128*hairIndex, 256, 128, 128);
			Color[] hairs_Front = SpriteHolder.instance.heroTexture_Hair.GetPixels(128*hairIndex, 128, 128, 128);
			Color[] hairs_Top = SpriteHolder.instance.heroTexture_Hair.GetPixels(128*hairIndex, 0, 128, 128);
			Color[] eyes_Back = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128*eyesIndex, 256, 128, 128);
			Color[] eyes_Front = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128*eyesIndex, 128, 128, 128);
			Color[] eyes_Top = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128*eyesIndex, 0, 128, 128);
			Color[] body_Back = SpriteHolder.instance.heroTexture_Body.GetPixels(256*bodyIndex, 512, 256, 256);
			Color[] body_Front = SpriteHolder.instance.heroTexture_Body.GetPixels(256*bodyIndex, 256, 256, 256);
			Color[] body_Top = SpriteHolder.instance.heroTexture_Body.GetPixels(256*bodyIndex, 0, 256, 256);
			Color[] body_Back_low = SpriteHolder.instance.heroTexture_BodyHighlights.GetPixels(256*bodyIndex, 512, 256, 256);
			Color[] body_Front_low = SpriteHolder.instance.heroTexture_BodyHighlights.GetPixels(256*bodyIndex, 256, 256, 256);
			Color[] body_Top_low = SpriteHolder.instance.heroTexture_BodyHighlights.GetPixels(256*bodyIndex, 0, 256, 256);
			Color[] hands = SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(128*handIndex, 128, 128, 128);
			Color[] foot = SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(128, 0, 128, 128);
			Color[] weapon_back = SpriteHolder.instance.heroTexture_Weapons.GetPixels(256*weaponIndex, 0, 256, 256);
			Color[] weapon_front = SpriteHolder.instance.heroTexture_Weapons.GetPixels(256*weaponSecondaryIndex, 768, 256, 256);

			// Process Pixels
			MyUtils.TintColorArray(heads_Back, GameState.GetSkinColor(skinColorIndex));
			// Skin colour tints the heads and bare hands; hair colour tints both hair and beard.
			MyUtils.TintColorArray(heads_Front, GameState.GetSkinColor(skinColorIndex));
			MyUtils.TintColorArray(heads_Top, GameState.GetSkinColor(skinColorIndex));
			MyUtils.TintColorArray(hands, GameState.GetSkinColor(skinColorIndex));

			Color hairColor = GameState.GetHairColor(hairColorIndex);
			MyUtils.TintColorArray(hairs_Back, hairColor);
			MyUtils.TintColorArray(hairs_Front, hairColor);
			MyUtils.TintColorArray(hairs_Top, hairColor);

			MyUtils.TintColorArray(beards_Back, hairColor);
			MyUtils.TintColorArray(beards_Front, hairColor);
			MyUtils.TintColorArray(beards_Top, hairColor);
			// Gloves replace the already tinted hands with the untinted cell at x 0, so gloved
			// hands keep their own colours.
			if(usingGloves) hands = SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(0, 0, 128, 128);

			// Build Colored Spritesheet
			MyUtils.MergeColorArrays(heads_Back, eyes_Back);
			// Layers are merged onto the head in order: eyes, then beard when used, then hair only
			// when there is no helmet. The helmet is drawn into its own region rather than merged.
			MyUtils.MergeColorArrays(heads_Front, eyes_Front);
			MyUtils.MergeColorArrays(heads_Top, eyes_Top);
			if(usingBeard) {
				MyUtils.MergeColorArrays(heads_Back, beards_Back);
				MyUtils.MergeColorArrays(heads_Front, beards_Front);
				MyUtils.MergeColorArrays(heads_Top, beards_Top);
			}
			if(!usingHelmet) {
				MyUtils.MergeColorArrays(heads_Back, hairs_Back);
				MyUtils.MergeColorArrays(heads_Front, hairs_Front);
				MyUtils.MergeColorArrays(heads_Top, hairs_Top);
			}

			// Body Highlight
			Color teamColor = isEnemy ? MyUtils.GetColor255(255f, 0f, 0f, 255f) : MyUtils.GetColor255(0f, 149f, 255f, 255f);
			// The highlight layer is tinted with a team colour chosen by isEnemy and then merged
			// over each body view.
			MyUtils.TintColorArray(body_Back_low, teamColor);
			MyUtils.TintColorArray(body_Front_low, teamColor);
			MyUtils.TintColorArray(body_Top_low, teamColor);
			MyUtils.MergeColorArrays(body_Back, body_Back_low);
			MyUtils.MergeColorArrays(body_Front, body_Front_low);
			MyUtils.MergeColorArrays(body_Top, body_Top_low);
			// Assemble Spritesheet
			if(usingHelmet) {
				spriteSheet.SetPixels(384, 512, 256, 256, helmet_Back);
				spriteSheet.SetPixels(384, 256, 256, 256, helmet_Front);
				spriteSheet.SetPixels(384, 0, 256, 256, helmet_Top);
			}
			spriteSheet.SetPixels(0, 640, 128, 128, heads_Back);
			spriteSheet.SetPixels(0, 512, 128, 128, heads_Front);
			spriteSheet.SetPixels(0, 384, 128, 128, heads_Top);
			spriteSheet.SetPixels(128, 512, 256, 256, body_Back);
			spriteSheet.SetPixels(128, 256, 256, 256, body_Front);
			spriteSheet.SetPixels(128, 0, 256, 256, body_Top);
			spriteSheet.SetPixels(0, 256, 128, 128, hands);
			spriteSheet.SetPixels(0, 128, 128, 128, foot);
			spriteSheet.SetPixels(0, 768, 256, 256, weapon_back);
			spriteSheet.SetPixels(256, 768, 256, 256, weapon_front);
			// SetPixels changes are not used for drawing until Apply uploads them.
			spriteSheet.Apply(); // Apply all color changes
		}

		/// <summary>
		/// Returns a new texture on each call: a copy of spriteSheet with the hands, foot and both
		/// weapon cells cleared, and the back body view cut by overmapTexture_BodyMask. Nothing
		/// here destroys the returned texture.
		/// </summary>
		public Texture2D GetSkeletonSpriteSheetOvermap() {
			Texture2D overmapSpriteSheet = new Texture2D(1024, 1024, TextureFormat.RGBA32, true);

			// Get Pixels
			Color[] spriteSheetPixels = spriteSheet.GetPixels(0, 0, 1024, 1024);

			// Build Overmap Spritesheet
			overmapSpriteSheet.SetPixels(0, 0, 1024, 1024, spriteSheetPixels);

			// Clean overmap spritesheet
			Color transparent = new Color(0f, 0f, 0f, 0f);
			Color[] transparentArrBig = new Color[256 * 256];
			Color[] transparentArrSmall = new Color[128 * 128];
			for(int i = 0; i < transparentArrBig.Length; i++) transparentArrBig[i] = transparent;
			for(int i = 0; i < transparentArrSmall.Length; i++) transparentArrSmall[i] = transparent;
			overmapSpriteSheet.SetPixels(0, 256, 128, 128, transparentArrSmall); // Hands
			overmapSpriteSheet.SetPixels(0, 128, 128, 128, transparentArrSmall); // Foot
			overmapSpriteSheet.SetPixels(0, 768, 256, 256, transparentArrBig); // Weapon Back
			overmapSpriteSheet.SetPixels(256, 768, 256, 256, transparentArrBig); // Weapon Front
			Color[] body_Back = overmapSpriteSheet.GetPixels(128, 512, 256, 256);
			Color[] mask = SpriteHolder.instance.overmapTexture_BodyMask.GetPixels(0, 0, 256, 256);
			MyUtils.MaskColorArrays(body_Back, mask);
			overmapSpriteSheet.SetPixels(128, 512, 256, 256, body_Back);
			overmapSpriteSheet.Apply();
			return overmapSpriteSheet;
		}

		public string Save() {
			string[] content = new string[] {
				isEnemy ? "1" : "0",
				"" + headIndex,
				"" + eyesIndex,
				"" + helmetIndex,
				"" + bodyIndex,
				"" + handIndex,
				"" + weaponIndex,
				"" + beardIndex,
				usingBeard ? "1" : "0",
				usingGloves ? "1" : "0",
				usingHelmet ? "1" : "0",
				"" + skinColorIndex,
				"" + hairIndex,
				"" + hairColorIndex,
				"" + weaponSecondaryIndex,
			};
			return string.Join("#SKELETON#", content);
		}
		public static Skeleton Load(string save) {
			// An empty string yields null, so a PlayerInfo loaded from it has no skeleton.
			if(save == "") return null;
			return new Skeleton(save);
		}

	}
	#endregion
	#region SquadInfo
	/// <summary>
	/// One player squad: the gamepad button bound to it and its colour.
	/// </summary>
	public class SquadInfo {

		public Player.GamepadButton gamepadButton;
		public Color squadColor;

		public SquadInfo(Player.GamepadButton gamepadButton, Color squadColor) {
			this.gamepadButton = gamepadButton;
			this.squadColor = squadColor;
		}
		public SquadInfo(string save) {
			string[] content = MyUtils.SplitString(save, "#SQUADINFO#");
			gamepadButton = MyUtils.GetEnumFromString<Player.GamepadButton>(content[0]);
			squadColor = MyUtils.GetColorFromString(content[1]);

			// Clean up save
			var saveVersions = GameHandler.GetPreviousSaveVersions();
			foreach (var saveVersion in saveVersions) {
				switch(saveVersion) {
				case "0.02":
					if(gamepadButton == Player.GamepadButton.A) {
						Debug.Log("0.02 - Fixing green squad color");
						squadColor = MyUtils.GetColor255(133f, 193f, 55f, 255f);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Passed to MyUtils.Save_List in GameState.Save as the per-item serializer, with Load
		/// paired with Load_List in GameState.Load.
		/// </summary>
		public static string Save_Static(GameState.SquadInfo squadInfo) {
			return squadInfo.Save();
		}
		public string Save() {
			string[] content = new string[] {
				"" + gamepadButton,
				MyUtils.GetStringFromColor(squadColor),
			};
			return string.Join("#SQUADINFO#", content);
		}
		public static SquadInfo Load(string save) {
			return new SquadInfo(save);
		}
	}
	#endregion
}
