/*
 * Upgrade screen that spends upgrade points on player and overmap stats and combo points on
 * combos. Each of the fifteen cursor entries calls a TryUpgrade method on GameState data and then
 * Show_Instance. Show_Instance redraws every point total, level icon and cost from GameState and
 * puts the cursor back where it was, so the screen shows the result of the last purchase. Select
 * or Back closes the screen and re-enables overmap controls, while Menu_Next switches to the hero
 * orders window. A static instance backs Show, Hide and IsVisible_Static, and the window starts
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_PlayerUpgrades : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; the static methods fail with NullReferenceException before then.
	/// </summary>
	private static Window_PlayerUpgrades instance;

	private CursorMenu cursorMenu;

	// Use this for initialization
	private void Awake() {
		instance = this;

		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		cursorMenu = new CursorMenu();
		// Entries form two linked columns: 0 to 3 run on into the combos 7 to 10 through entry 3's
		// link to 7, and 4 to 6 run on into 11 to 14 through entry 6's link to 11. The last two
		// numbers cross between the columns, e.g. 0 and 4, 1 and 5, 7 and 11, 10 and 14; -1 marks
		// no neighbour.
		cursorMenu.AddCursorAction(0, -1, 1, -1, 4, SetBackgroundVisibility("Speed", false), SetBackgroundVisibility("Speed", true), Upgrade_Speed);
		cursorMenu.AddCursorAction(1, 0, 2, -1, 5, SetBackgroundVisibility("Health", false), SetBackgroundVisibility("Health", true), Upgrade_Health);
		cursorMenu.AddCursorAction(2, 1, 3, -1, 6, SetBackgroundVisibility("DashRecharge", false), SetBackgroundVisibility("DashRecharge", true), Upgrade_DashRecharge);
		cursorMenu.AddCursorAction(3, 2, 7, -1, 6, SetBackgroundVisibility("SpecialsCharge", false), SetBackgroundVisibility("SpecialsCharge", true), Upgrade_SpecialsCharge);
		cursorMenu.AddCursorAction(4, -1, 5, 0, -1, SetBackgroundVisibility("ArmySize", false), SetBackgroundVisibility("ArmySize", true), Upgrade_ArmySize);
		cursorMenu.AddCursorAction(5, 4, 6, 1, -1, SetBackgroundVisibility("Scavenging", false), SetBackgroundVisibility("Scavenging", true), Upgrade_Scavenging);
		cursorMenu.AddCursorAction(6, 5, 11, 2, -1, SetBackgroundVisibility("OvermapSpeed", false), SetBackgroundVisibility("OvermapSpeed", true), Upgrade_OvermapSpeed);
		cursorMenu.AddCursorAction(7, 3, 8, -1, 11, SetBackgroundVisibility("Spike", false), SetBackgroundVisibility("Spike", true), delegate () { ComboUpgrade(Player.Combo.Spike); });
		cursorMenu.AddCursorAction(8, 7, 9, -1, 12, SetBackgroundVisibility("Healing", false), SetBackgroundVisibility("Healing", true), delegate () { ComboUpgrade(Player.Combo.Healing); });
		cursorMenu.AddCursorAction(9, 8, 10, -1, 13, SetBackgroundVisibility("Whirlwind", false), SetBackgroundVisibility("Whirlwind", true), delegate () { ComboUpgrade(Player.Combo.Whirlwind); });
		cursorMenu.AddCursorAction(10, 9, -1, -1, 14, SetBackgroundVisibility("Shield", false), SetBackgroundVisibility("Shield", true), delegate () { ComboUpgrade(Player.Combo.Shield); });
		cursorMenu.AddCursorAction(11, 6, 12, 7, -1, SetBackgroundVisibility("Flurry", false), SetBackgroundVisibility("Flurry", true), delegate () { ComboUpgrade(Player.Combo.Flurry); });
		cursorMenu.AddCursorAction(12, 11, 13, 8, -1, SetBackgroundVisibility("Inspire", false), SetBackgroundVisibility("Inspire", true), delegate () { ComboUpgrade(Player.Combo.Inspire); });
		cursorMenu.AddCursorAction(13, 12, 14, 9, -1, SetBackgroundVisibility("Earthshatter", false), SetBackgroundVisibility("Earthshatter", true), delegate () { ComboUpgrade(Player.Combo.Earthshatter); });
		cursorMenu.AddCursorAction(14, 13, -1, 10, -1, SetBackgroundVisibility("SuperSlash", false), SetBackgroundVisibility("SuperSlash", true), delegate () { ComboUpgrade(Player.Combo.SuperSlash); });
		
		
		

		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		Hide_Instance();
	}

	private void OnChangeInput() {
		// Swaps the RB icon for whatever sprite InputHandler currently gives the Menu_Next action,
		// so the hint follows input changes.
		transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
	}

	private void Start() {
		// Subscribes to a static event; OnDestroy removes the handler so the event does not keep
		// calling into a destroyed window.
		InputHandler.onChangeInput += OnChangeInput;
	}

	void OnDestroy() {
		InputHandler.onChangeInput -= OnChangeInput;
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () {
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}

	private void ComboUpgrade(Player.Combo combo) {
		// Whether or not the upgrade goes through, Show_Instance redraws from the current
		// GameState; every Upgrade_ handler below follows the same pattern.
		GameState.comboInfo.TryUpgrade(combo);
		Show_Instance();
	}
	private void Upgrade_Speed() {
		GameState.playerInfo.TryUpgradeMovementSpeed();
		Show_Instance();
	}
	private void Upgrade_Health() {
		GameState.playerInfo.TryUpgradeHealth();
		Show_Instance();
	}
	private void Upgrade_DashRecharge() {
		GameState.playerInfo.TryUpgradeDashRecharge();
		Show_Instance();
	}
	private void Upgrade_SpecialsCharge() {
		GameState.playerInfo.TryUpgradeSpecialsCounterMax();
		Show_Instance();
	}
	private void Upgrade_OvermapSpeed() {
		GameState.overmapUpgrades.TryUpgradeSpeed();
		Show_Instance();
	}
	private void Upgrade_Scavenging() {
		GameState.overmapUpgrades.TryUpgradeScavenging();
		Show_Instance();
	}
	private void Upgrade_ArmySize() {
		GameState.overmapUpgrades.TryUpgradeMaxArmy();
		Show_Instance();
	}

	private void Update() {
		cursorMenu.Update();
	
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			OvermapControls.isEnabled = true;
			Hide_Instance();
		}
		// Menu_Next leaves overmap controls as they are while control moves to the hero orders
		// window.
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
			Window_HeroOrders.Show();
			Hide_Instance();
		}
	}

	private void Show_Instance() {
		// Refreshes the RB icon on every show, which also covers input changes made before Start
		// subscribed the handler.
		OnChangeInput();
		gameObject.SetActive(true);

		transform.Find("UpgradePoints").GetComponent<Text>().text = "" + GameState.playerInfo.upgradePoints;		
		// The method groups are passed uncalled, so each cost getter runs only when the matching
		// CanUpgrade returns true.
		SetupUpgradeButton("Speed", GameState.playerInfo.CanUpgradeMovementSpeed, GameState.playerInfo.GetUpgradeCostMovementSpeed, GameState.playerInfo.upgradeLevelMovementSpeed);
		SetupUpgradeButton("Health", GameState.playerInfo.CanUpgradeHealth, GameState.playerInfo.GetUpgradeCostHealth, GameState.playerInfo.upgradeLevelHealth);
		SetupUpgradeButton("DashRecharge", GameState.playerInfo.CanUpgradeDashRecharge, GameState.playerInfo.GetUpgradeCostDashRecharge, GameState.playerInfo.upgradeLevelDashRecharge);
		SetupUpgradeButton("SpecialsCharge", GameState.playerInfo.CanUpgradeSpecialsCounterMax, GameState.playerInfo.GetUpgradeCostSpecialsCounterMax, GameState.playerInfo.upgradeLevelSpecialsCounterMax);
		SetupUpgradeButton("OvermapSpeed", GameState.overmapUpgrades.CanUpgradeSpeed, GameState.overmapUpgrades.GetUpgradeCostSpeed, GameState.overmapUpgrades.speedLevel);
		SetupUpgradeButton("Scavenging", GameState.overmapUpgrades.CanUpgradeScavenging, GameState.overmapUpgrades.GetUpgradeCostScavenging, GameState.overmapUpgrades.scavengingLevel);
		SetupUpgradeButton("ArmySize", GameState.overmapUpgrades.CanUpgradeMaxArmy, GameState.overmapUpgrades.GetUpgradeCostMaxArmy, GameState.overmapUpgrades.maxArmyLevel);

		GameState.ComboInfo comboInfo = GameState.comboInfo;
		transform.Find("ComboPoints").GetComponent<Text>().text = "" + comboInfo.comboPoints;

		// Enum names double as child object names, so "" + combo must match a child such as
		// "Spike". The order here differs from the cursor order, which does not matter because
		// each combo only touches its own button.
		Player.Combo[] combos = new Player.Combo[] { Player.Combo.Spike, Player.Combo.Whirlwind, Player.Combo.Healing, Player.Combo.Shield, Player.Combo.SuperSlash, Player.Combo.Earthshatter, Player.Combo.Inspire, Player.Combo.Flurry };
		foreach (Player.Combo combo in combos) {
			// Unlike the stat rows, the flag and cost are computed up front, so GetUpgradeCost
			// runs even for combos that cannot be upgraded.
			SetupUpgradeButton("" + combo, comboInfo.CanUpgrade(combo), comboInfo.GetUpgradeCost(combo), comboInfo.GetLevel(combo));
		}

		// Keeps the cursor on the entry just bought instead of jumping back to the first one.
		cursorMenu.SelectPreviouslySelectedIndex();
	}

	private void SetupUpgradeButton(string button, MyUtils.DelBool canUpgrade, MyUtils.DelInt getUpgradeCost, int upgradeLevel) {
		// The icon reflects the level whether or not another upgrade is available; when none is,
		// the cost label is blanked rather than hidden.
		transform.Find(button).Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetPlayerUpgradeLevelSprite(upgradeLevel);
		if (canUpgrade()) {
			transform.Find(button).Find("Cost").GetComponent<Text>().text = "" + getUpgradeCost();
		} else {
			transform.Find(button).Find("Cost").GetComponent<Text>().text = "";
		}
	}

	private void SetupUpgradeButton(string button, bool canUpgrade, int upgradeCost, int upgradeLevel) {
		transform.Find(button).Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetPlayerUpgradeLevelSprite(upgradeLevel);
		if (canUpgrade) {
			transform.Find(button).Find("Cost").GetComponent<Text>().text = "" + upgradeCost;
		} else {
			transform.Find(button).Find("Cost").GetComponent<Text>().text = "";
		}
	}


	public static void Hide() { instance.Hide_Instance(); }
	private void Hide_Instance() {
		gameObject.SetActive(false);
	}

	public static void Show() {
		instance.Show_Instance();
	}


	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}
	private bool IsVisible() {
		return gameObject.activeSelf;
	}
}
