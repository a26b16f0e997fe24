// On the campaign map: node info, upgrades, soldiers, recruiting, player upgrades, knights'
// orders, the pause menu and victory.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignActionsTests {

    /// <summary>
    /// Presses each key in the order given, one Play.Press apiece, so menu paths such as RightArrow
    /// then Return depend on the argument order.
    /// </summary>
    static void Keys(params KeyCode[] keys) {
        foreach (KeyCode key in keys) Play.Press(key);
    }

    // The campaign map after the opening tutorial, its three messages read.
    static void OnTheMap() {
        OvermapTests.TutorialDone();
        // One Return per message. The assert below fails if a message is still holding the map's
        // controls.
        for (int i = 0; i < 3; i++) Keys(KeyCode.Return);
        Assert.True(OvermapControls.isEnabled);
    }

    /// <summary>
    /// Window names are given without the "Canvas/" prefix. A null Find means the window is closed.
    /// </summary>
    static bool Open(string window) { return EngineLoop.Find("Canvas/" + window) != null; }

    /// <summary>
    /// Matches a whole "path: text" screen line exactly, so callers must pass the full path under
    /// Canvas as well as the text.
    /// </summary>
    static bool Shows(string line) { return Commands.ScreenLines().Contains(line); }

    static int Soldiers(OvermapNode node) { return node.GetArmy().soldierAmount; }

    static int PlayerSoldiers() { return GameState.playerInfo.GetArmy().soldierAmount; }

    // Region 0's castle taken (the battles that took it beat its garrison and roamers), the knight
    // 15 below it, its node info open.
    static OvermapNode AtTheCastle() {
        OnTheMap();
        Region region = Overmap.regionList[0];
        region.CastleTakenOver(false);
        // The upgrade test's "Army: 0/80" after upgrading depends on this garrison being emptied
        // here.
        region.castle.GetArmy().soldierAmount = 0;
        foreach (Overmap_Roamer roamer in region.castle.roamerList) roamer.GetArmy().soldierAmount = 0;
        // 15 below is within the 20 that the hideout test shows is near enough for Space to open
        // node info; the 22.2 start is not.
        Overmap.overmapPlayer.position = (Vector2)region.castle.GetPosition() + new Vector2(0f, -15f);
        Keys(KeyCode.Space);
        Assert.True(Open("Window_NodeInfo"));
        return region.castle;
    }

    // The start is 22.2 from the hideout; a few steps down bring the knight within 20.
    static void StepTowardTheHideout() {
        EngineLoop.SetKey(KeyCode.DownArrow, true);
        // A condition that is never true makes Play.Until simply run the clock for 0.2 s with
        // DownArrow held.
        Play.Until(() => false, .2f);
        EngineLoop.SetKey(KeyCode.DownArrow, false);
    }

    [Fact]
    public void NodeInfoOpensNearTheHideoutShowsItAndClosesOnZ() {
        OnTheMap();
        Keys(KeyCode.Space);
        // Still 22.2 from the hideout, so Space opens nothing and the map keeps its controls.
        Assert.False(Open("Window_NodeInfo"));
        Assert.True(OvermapControls.isEnabled);
        StepTowardTheHideout();
        Keys(KeyCode.Space);
        Assert.True(Open("Window_NodeInfo"));
        // While node info is open it holds the input; Z gives it back to the map.
        Assert.False(OvermapControls.isEnabled);
        // The line is passed as the failure message, so a miss names the exact screen line.
        foreach (string line in new[] { "Type: Hideout", "Defense: 5", "Army: 0/50", "Gold: 0/100000" }) Assert.True(Shows("Canvas/Window_NodeInfo/" + line), line);
        Keys(KeyCode.Z);
        Assert.False(Open("Window_NodeInfo"));
        Assert.True(OvermapControls.isEnabled);
    }

    [Fact]
    public void UpgradingACapturedCastlePaysTheCostAndRaisesItsLevelAndLimits() {
        OvermapNode castle = AtTheCastle();
        Assert.True(Shows("Canvas/Window_NodeInfo/ButtonUpgrade/Text: (200) UPGRADE"));
        // Adding the difference sets gold to exactly 250 whatever it was. After the 200 upgrade,
        // 50 remains, as checked below.
        GameState.AddGold(250 - GameState.GetGold());
        Keys(KeyCode.Space);
        Assert.Equal((1, 50), (castle.upgradeLevel, GameState.GetGold()));
        // Level 1 changes the castle's figures: the army cap goes from 60 (see the failed-upgrade
        // test) to 80, and the next upgrade costs 400.
        foreach (string line in new[] { "Defense: 3", "Army: 0/80", "Gold: 100/300", "ButtonUpgrade/Text: (400) UPGRADE" }) Assert.True(Shows("Canvas/Window_NodeInfo/" + line), line);
        Assert.Same(SpriteHolder.GetOvermapNodeUpgradeLevelSprite(1), Play.Get<Image>("Canvas/Window_NodeInfo/UpgradeIcon").sprite);
        // Level 2 brings the castle's knight, on the player's side.
        GameState.AddGold(400);
        Keys(KeyCode.Space);
        Assert.Equal((2, 1), (castle.upgradeLevel, castle.nodeHeroList.Count));
        Assert.False(castle.nodeHeroList[0].isEnemy);
    }

    [Fact]
    public void UpgradeWithoutTheGoldChangesNothingAndSaysSo() {
        OvermapNode castle = AtTheCastle();
        // 199 is one short of the 200 cost, so the upgrade must log "Cannot afford!" and leave
        // level, gold and the army cap of 60 as they were.
        GameState.AddGold(199 - GameState.GetGold());
        Keys(KeyCode.Space);
        Assert.Contains("log: Cannot afford!", Play.lines);
        Assert.Equal((0, 199, 60), (castle.upgradeLevel, GameState.GetGold(), castle.armySoldierAmountMax));
        Assert.True(Shows("Canvas/Window_NodeInfo/ButtonUpgrade/Text: (200) UPGRADE"));
    }

    [Fact]
    public void SoldiersAreTakenAndLeftTenAtATimeWithinTheLimits() {
        OnTheMap();
        // F held a second: the hideout grows soldiers.
        EngineLoop.SetKey(KeyCode.F, true);
        Play.Until(() => false, 1f);
        EngineLoop.SetKey(KeyCode.F, false);
        StepTowardTheHideout();
        Keys(KeyCode.Space);
        OvermapNode hideout = Overmap.overmapNodePlayerHideout;
        // How much the hideout grew isn't fixed, so every check below is relative to it.
        int grown = Soldiers(hideout);
        Assert.True(grown > 0);
        // A full army takes none; X leaves ten, C takes them back.
        Keys(KeyCode.C);
        // The player's army already stands at its cap of 50, so C moves nothing.
        Assert.Equal((grown, 50), (Soldiers(hideout), PlayerSoldiers()));
        Keys(KeyCode.X);
        // Trace: X moves 10, giving hideout grown+10 and player 40. Both windows show the new
        // counts.
        Assert.Equal((grown + 10, 40), (Soldiers(hideout), PlayerSoldiers()));
        Assert.True(Shows("Canvas/Window_NodeInfo/Army: " + (grown + 10) + "/50"));
        Assert.True(Shows("Canvas/OvermapWindow_Info/ArmySize: 40/50"));
        Keys(KeyCode.C);
        Assert.Equal((grown, 50), (Soldiers(hideout), PlayerSoldiers()));
        // After losses, an empty node gives none.
        hideout.GetArmy().soldierAmount = 0;
        GameState.playerInfo.GetArmy().soldierAmount = 30;
        // The player has room (30 of 50) but the node has 0, so C moves nothing.
        Keys(KeyCode.C);
        Assert.Equal((0, 30), (Soldiers(hideout), PlayerSoldiers()));
    }

    // The castle's recruits open (PageDown from its node info): Return on the first knight with the
    // gold.
    static Overmap_Hero Recruit(OvermapNode castle) {
        Assert.True(Open("Window_RecruitHero"));
        Hero_Recruit_Info offer = castle.heroRecruitInfoList[0];
        Assert.True(Shows("Canvas/Window_RecruitHero/HeroContainer/pfWindow_RecruitHero_HeroItem(Clone)/Name: " + offer.heroInfo.Name));
        // Gold is set to cost + 5, so a successful hire leaves exactly 5, which the check below
        // relies on.
        GameState.AddGold(offer.cost + 5 - GameState.GetGold());
        // Counts are taken before Return so the check can require exactly one offer gone and one
        // knight added.
        int offers = castle.heroRecruitInfoList.Count, heroes = Overmap.heroList.Count;
        Keys(KeyCode.Return);
        Assert.Equal((5, offers - 1, heroes + 1), (GameState.GetGold(), castle.heroRecruitInfoList.Count, Overmap.heroList.Count));
        Assert.DoesNotContain(offer, castle.heroRecruitInfoList);
        Assert.False(Open("Window_RecruitHero"));
        Assert.True(OvermapControls.isEnabled);
        // The new knight is read at the old count's index, that is, the entry appended to the
        // list.
        return Overmap.heroList[heroes];
    }

    [Fact]
    public void RecruitingAKnightPaysHisCostAndPutsHimOnTheMap() {
        OvermapNode castle = AtTheCastle();
        Keys(KeyCode.PageDown);
        // Without the gold nothing happens.
        GameState.AddGold(castle.heroRecruitInfoList[0].cost - 1 - GameState.GetGold());
        Keys(KeyCode.Return);
        Assert.True(Open("Window_RecruitHero"));
        Assert.Equal(2, castle.heroRecruitInfoList.Count);

        Overmap_Hero knight = Recruit(castle);
        Assert.False(knight.IsEnemy());
        // If no map marker refers to the knight, Find returns null and the lookup throws, failing
        // the test.
        Assert.Same(knight, EngineLoop.FindAll<OvermapHandler_Hero>().Find(marker => marker.overmapHero == knight).overmapHero);
    }

    [Fact]
    public void AKnightBeatenOnTheMapWithNoCastleLeftRoamsOn() {
        OvermapNode castle = AtTheCastle();
        Keys(KeyCode.PageDown);
        Overmap_Hero knight = Recruit(castle);
        // The castle lost again: no castle to refill at.
        castle.region.CastleTakenOver(true);
        // Only a roaming enemy is picked; 100 soldiers make sure it wins against the knight.
        Overmap_Roamer enemy = Overmap.roamerList.Find(r => r.IsEnemy() && r.state == Overmap_Roamer.State.Roaming);
        enemy.GetArmy().soldierAmount = 100;
        Overmap_Battle battle = Overmap_Battle.BeginBattle(enemy, knight);
        EngineLoop.SetKey(KeyCode.F, true);
        // F drives campaign time; the battle is over once it leaves instanceList, allowed up to 20
        // s.
        Assert.True(Play.Until(() => !Overmap_Battle.instanceList.Contains(battle), 20f));
        EngineLoop.SetKey(KeyCode.F, false);
        Assert.Equal(Overmap_Hero.State.Roaming, knight.state);
    }

    [Fact]
    public void PointsBuyPlayerUpgradesAndCombosUntilTheyRunOut() {
        OnTheMap();
        // Level 2: an upgrade point and a combo point.
        GameState.playerInfo.AddExperience(40);
        Keys(KeyCode.Backspace);
        Assert.True(Open("Window_PlayerUpgrades"));
        Assert.True(Shows("Canvas/Window_PlayerUpgrades/UpgradePoints: 1"));
        // Right of Speed: army size, to 80.
        Keys(KeyCode.RightArrow, KeyCode.Return);
        Assert.Equal((1, 80, 0), (GameState.overmapUpgrades.maxArmyLevel, GameState.overmapUpgrades.GetMaxArmy(), GameState.playerInfo.upgradePoints));
        Assert.True(Shows("Canvas/Window_PlayerUpgrades/ArmySize/Cost: 2"));
        // Only the cap rose; the army itself is still 50.
        Assert.True(Shows("Canvas/OvermapWindow_Info/ArmySize: 50/80"));
        // No points left: nothing changes.
        Keys(KeyCode.Return);
        Assert.Equal(1, GameState.overmapUpgrades.maxArmyLevel);
        // Speed, down to Whirlwind.
        Keys(KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.DownArrow);
        // The level is read first because its starting value isn't fixed. The check is one more
        // than before, with the combo point spent.
        int whirlwind = GameState.comboInfo.GetLevel(Player.Combo.Whirlwind);
        Keys(KeyCode.Return);
        Assert.Equal((whirlwind + 1, 0), (GameState.comboInfo.GetLevel(Player.Combo.Whirlwind), GameState.comboInfo.comboPoints));
        Keys(KeyCode.Backspace);
        Assert.False(Open("Window_PlayerUpgrades"));
        Assert.True(OvermapControls.isEnabled);
    }

    [Fact]
    public void AKnightOrderedToARegionRoamsThere() {
        OvermapNode castle = AtTheCastle();
        Keys(KeyCode.PageDown);
        Overmap_Hero knight = Recruit(castle);
        // The knights' tab, next to the upgrades.
        Keys(KeyCode.Backspace, KeyCode.PageDown);
        Assert.True(Open("Window_HeroOrders"));
        Assert.True(Shows("Canvas/Window_HeroOrders/HeroContainer/pfWindow_HeroOrders_HeroItem(Clone)/Name: " + knight.heroInfo.Name));
        Keys(KeyCode.Return);
        // The cursor starts on the knight, in region 0, and moves right into region 2.
        Region region2 = Overmap.regionList[2];
        EngineLoop.SetKey(KeyCode.RightArrow, true);
        Play.Until(() => false, 1f);
        EngineLoop.SetKey(KeyCode.RightArrow, false);
        Assert.Contains(EngineLoop.FindAll<SpriteRenderer>(), overlay => overlay.sprite == region2.regionLinesSprite && overlay.gameObject.activeSelf);
        // The order takes effect at once: GetRegion reports region 2 before the knight has moved.
        Keys(KeyCode.Return);
        Assert.Same(region2, knight.GetRegion());
        Assert.False(Open("Window_HeroOrders"));
        Assert.True(OvermapControls.isEnabled);
        // Campaign time sends him there.
        EngineLoop.SetKey(KeyCode.F, true);
        // Reaching region 2 needs campaign time, given by holding F for up to 3 s.
        Assert.True(Play.Until(() => Region.GetRegionWithPosition(knight.position) == region2, 3f));
        EngineLoop.SetKey(KeyCode.F, false);
    }

    [Fact]
    public void WithNoEnemyRegionLeftTheMapShowsVictoryAndLeadsToTheMainMenu() {
        OnTheMap();
        foreach (Region region in Overmap.regionList) region.CastleTakenOver(false);
        // Reloading the map makes it start with no enemy region, and Window_Victory is expected
        // within a second.
        Loader.Load("Overmap");
        Assert.True(Play.Until(() => Open("Window_Victory"), 1f));
        Assert.False(OvermapControls.isEnabled);
        Keys(KeyCode.Return);
        // Runs the clock 2/30 s so the scene change has taken effect before the level name is
        // read.
        Play.Until(() => false, 2f / 30f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void PauseMenuResumesOpensOptionsAndQuitsToTheMainMenuWhenConfirmed() {
        OnTheMap();
        Keys(KeyCode.Escape);
        Assert.True(Open("Window_OvermapMenu"));
        Assert.False(OvermapControls.isEnabled);
        // Resume.
        Keys(KeyCode.Return);
        Assert.False(Open("Window_OvermapMenu"));
        Assert.True(OvermapControls.isEnabled);

        // Options, and its Back (the last entry of the video tab) comes back to the menu.
        Keys(KeyCode.Escape, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Open("Window_Options"));
        for (int i = 0; i < 6; i++) Keys(KeyCode.DownArrow);
        Keys(KeyCode.Return);
        Assert.False(Open("Window_Options"));
        Assert.True(Open("Window_OvermapMenu"));
        Keys(KeyCode.Escape);
        Assert.True(OvermapControls.isEnabled);

        // Quit (up wraps to it): No is the default and keeps playing; Yes goes to the main menu.
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return);
        Assert.Equal("Quit to Main Menu?", Play.Get<Text>("Canvas/Window_QuestionDialog/Text").text);
        // Return on the default No closes the dialog and keeps the Overmap scene.
        Keys(KeyCode.Return);
        Assert.False(Open("Window_QuestionDialog"));
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal("Overmap", Application.loadedLevelName);
        // Here LeftArrow moves the dialog to Yes before Return, which leads to the main menu.
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return, KeyCode.LeftArrow, KeyCode.Return);
        Play.Until(() => false, 2f / 30f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // Covers the whole test: any line logged as an exception fails it.
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }
}
