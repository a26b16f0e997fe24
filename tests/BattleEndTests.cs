// A battle ends: the results, the return to the campaign map with the outcome applied, castles changing
// hands, ambushes, automatic battles on the map and the pause menu in battle.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static CampaignBattleTests;

public class BattleEndTests : IDisposable {

    public void Dispose() {
        new CampaignBattleTests().Dispose();
    }

    static string Results(string path) { return Play.Get<Text>("UI/UICanvas/Window_MapResults/" + path).text; }

    static bool Open(string window) { return EngineLoop.Find(window) != null; }

    // The campaign map's message, once typed out.
    static void Says(string message) {
        Assert.True(Play.Until(() => Open("Canvas/Window_Message") && Play.Get<Text>("Canvas/Window_Message/Text").text == message, 3f), message);
    }

    // Z held on the results until the campaign map is back.
    static void Leave() {
        EngineLoop.SetKey(KeyCode.Z, true);
        Assert.True(Play.Until(() => Application.loadedLevelName == "Overmap", 1f));
        EngineLoop.SetKey(KeyCode.Z, false);
        Play.Until(() => false, .5f);
    }

    // The first village raid, its tutorial done: the battle map, squad X sent right of the start.
    static void RaidTheVillageFromTheEast() {
        CampaignMap();
        WalkTo(village);
        Attack();
        Keys(KeyCode.Return, KeyCode.Backspace, KeyCode.F);
        Hold(KeyCode.RightArrow, .3f);
        Keys(KeyCode.C, KeyCode.Backspace);
    }

    // Runs until the results show, and gives the gold of the moment before (the hideout's income
    // goes on during a battle).
    static int GoldBeforeTheEnd(float seconds) {
        int gold = GameState.GetGold();
        Assert.True(Play.Until(() => {
            if (!MapResults.IsMapOver()) gold = GameState.GetGold();
            return MapResults.IsMapOver();
        }, seconds));
        return gold;
    }

    [Fact]
    public void WinningTheVillageRaidShowsVictoryAndReturnsWithTheVillageRaidedAndItsSpoils() {
        RaidTheVillageFromTheEast();
        OvermapNode villageNode = GameHandler.overmapNode;
        int villageGold = villageNode.goldAmount;
        // Two short of the first level.
        GameState.playerInfo.experience = 18;
        int gold = GoldBeforeTheEnd(200f);
        Assert.False(GameHandler.activeControls);
        Assert.Equal("VICTORY", Results("TitleText"));
        int deaths = MapResults.friendlyDeaths, kills = MapResults.enemyDeaths, experience = MapResults.experienceGained;
        Assert.True(kills > 0 && experience > 0);
        Assert.Equal(MapResults.playerKills + Mathf.RoundToInt((kills - MapResults.playerKills) * .5f), experience);
        foreach (string line in new[] { "FriendlyContainer/Friendly/DeathsText: " + deaths, "EnemyContainer/Enemy/DeathsText: " + kills,
            "FriendlyContainer/Friendly/KillsText: " + (kills - MapResults.playerKills), "FriendlyArmy/SoldierAmountText: 50 -> " + (50 - deaths),
            "Info/GoldScavenged/Text: +" + (villageGold + Mathf.RoundToInt(kills * .5f)), "Info/PlayerExperience/Text: +" + experience,
            "Info/PlayerLevel/Add: +1", "Info/UpgradePoints/Add: +1" }) {
            Assert.Contains("UI/UICanvas/Window_MapResults/" + line, Commands.ScreenLines());
        }
        // The bar counts up to the new experience and the level turns.
        Play.Until(() => false, (20 - 18 + experience) * .04f + 1f);
        Assert.Equal("2", Results("Info/PlayerLevel/Text"));
        Assert.Equal(18 + experience - 20 + "/20", Results("Info/ExperienceBar/Experience"));

        Leave();
        Assert.True(villageNode.IsDead());
        Assert.Equal((50 - deaths, gold + villageGold), (GameState.playerInfo.GetArmy().soldierAmount, GameState.GetGold()));
        Assert.Equal((1, 1, 18 + experience - 20), (GameState.playerInfo.level, GameState.playerInfo.upgradePoints, GameState.playerInfo.experience));
        // The campaign tutorial goes on: the hideout, for more soldiers.
        Says("We took some losses in that battle, we should grab more units from the Hideout");
        Assert.Contains(Play.lines, line => line.StartsWith("log: Saved: "));
        Assert.True(NoException());
    }

    [Fact]
    public void LosingTheRaidShowsDefeatAndTheVillageKeepsItsGarrison() {
        CampaignMap();
        WalkTo(village);
        GameState.playerInfo.GetArmy().soldierAmount = 2;
        Attack();
        OvermapNode villageNode = GameHandler.overmapNode;
        int garrison = villageNode.GetArmy().soldierAmount;
        Keys(KeyCode.Return, KeyCode.Backspace, KeyCode.F, KeyCode.C, KeyCode.Backspace);
        Assert.True(Play.Until(MapResults.IsMapOver, 100f));
        Assert.Equal("DEFEAT", Results("TitleText"));
        Assert.Equal("2 -> 0", Results("FriendlyArmy/SoldierAmountText"));
        Assert.Equal("+0", Results("Info/GoldScavenged/Text"));

        Leave();
        Assert.False(villageNode.IsDead());
        Assert.True(villageNode.IsEnemy());
        Assert.Equal((garrison - MapResults.enemyDeaths, 0), (villageNode.GetArmy().soldierAmount, GameState.playerInfo.GetArmy().soldierAmount));
        Assert.True(NoException());
    }

    // The colour of the region's overlay at a pixel of its border.
    static Color Overlay(Region region) {
        Color[] area = region.regionArea.GetPixels(), lines = SpriteHolder.instance.tex_Regions_Lines.GetPixels();
        int border = 0;
        while (area[border] != Color.white || lines[border] != Color.white) border++;
        return Overmap.texRegionVisibleAreas.GetPixels()[border];
    }

    [Fact]
    public void TakingTheFirstCastleTurnsItsRegionAndTheTutorialLeadsToARecruitAndHisOrders() {
        AfterTheFirstRaid(150);
        Region region = Overmap.regionList[0];
        // The village and the outpost fallen, the castle can be attacked.
        foreach (OvermapNode node in region.nodeList) {
            node.GetArmy().soldierAmount = 0;
            node.NodeRaided();
        }
        Color enemyOverlay = Overlay(region);
        Overmap.overmapPlayer.position = (Vector2)region.castle.GetPosition() + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Assert.True(Play.Until(MapResults.IsMapOver, 400f));
        Assert.Equal("VICTORY", Results("TitleText"));

        Leave();
        Assert.False(region.IsEnemy());
        Assert.True(region.nodeList.TrueForAll(node => !node.IsEnemy() && !node.IsDead()));
        Assert.NotEqual(enemyOverlay, Overlay(region));
        // Two messages, then the castle's info, its recruits, a recruit, the upgrades and the
        // knights' list, each opened as the tutorial asks.
        Says("This region is now ours!");
        Keys(KeyCode.Return);
        Says("There are some Knights here willing to join our cause!");
        Keys(KeyCode.Return);
        Says("Open the Castle info window");
        Keys(KeyCode.Space);
        Says("Switch to the Recruit Knights tab [PageDown]");
        Keys(KeyCode.PageDown);
        Says("Here you can see the knights available.\nRecruit one when you can");
        Assert.True(Play.Until(() => !Open("Canvas/Window_Message"), 4.5f));
        GameState.AddGold(region.castle.heroRecruitInfoList[0].cost);
        Keys(KeyCode.Return);
        Says("Great job! We're going to need all the help we can get to take back our lands.");
        Keys(KeyCode.Return);
        Says("We can tell the Knight which region he should defend or attack");
        Keys(KeyCode.Return);
        Says("Open the Info window [Backspace]");
        Keys(KeyCode.Backspace);
        Says("Switch to the Knights List tab [PageDown]");
        Keys(KeyCode.PageDown);
        Says("Here we see the list of Knights that have joined our cause, select one");
        Keys(KeyCode.Return);
        Says("Now you can move the cursor in the world and choose a Region for the Knight to attack or defend");
    }

    [Fact]
    public void AnAmbushCannotBeBackedOutOfAndItsBattleLeadsBackToTheMap() {
        AfterTheFirstRaid(5);
        Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.IsEnemy() && r.state == Overmap_Roamer.State.Roaming);
        roamer.position = Overmap.overmapPlayer.position + new Vector2(8f, 0f);
        EngineLoop.SetKey(KeyCode.F, true);
        Assert.True(Play.Until(OvermapWindow_Battle.IsVisible_Static, 5f));
        EngineLoop.SetKey(KeyCode.F, false);
        Assert.False(OvermapControls.isEnabled);
        Assert.False(Open("Canvas/OvermapWindow_Battle/BackBtn"));
        Assert.Equal("Wilderness", Play.Get<Text>("Canvas/OvermapWindow_Battle/Node").text);
        Keys(KeyCode.Z);
        Assert.True(OvermapWindow_Battle.IsVisible_Static());
        Keys(KeyCode.Space);
        Assert.True(Play.Until(() => Application.loadedLevelName == "GameScene" && Player.instance != null, 2f));
        Overmap_Roamer ambusher = (Overmap_Roamer)Overmap_Battle.GetBattleWithUnit(Overmap.overmapPlayer).enemyList[0];
        Assert.True(GameHandler.mapArmiesFighting.ContainsArmy(ambusher.GetArmy()));

        Assert.True(Play.Until(MapResults.IsMapOver, 200f));
        Leave();
        // Each side keeps its survivors; the ambush is over and the knight walks again.
        Assert.Equal((MapResults.friendlyArmyEnd, MapResults.enemyArmyEnd), (Overmap.overmapPlayer.GetArmy().soldierAmount, ambusher.GetArmy().soldierAmount));
        Assert.Null(Overmap_Battle.GetBattleWithUnit(Overmap.overmapPlayer));
        Assert.True(OvermapControls.isEnabled);
    }

    // The hideout and the start lie in region 0's home strip, below its roam area.
    [Fact]
    public void AnArmyCatchingTheKnightAtTheHideoutStartsItsBattleInRegionZero() {
        AfterTheFirstRaid(23);
        Overmap.overmapPlayer.position = Overmap.overmapNodePlayerHideout.position;
        Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.IsEnemy() && r.state == Overmap_Roamer.State.Roaming);
        roamer.position = Overmap.overmapPlayer.position + new Vector2(8f, 0f);
        EngineLoop.SetKey(KeyCode.F, true);
        Assert.True(Play.Until(OvermapWindow_Battle.IsVisible_Static, 5f));
        EngineLoop.SetKey(KeyCode.F, false);
        Keys(KeyCode.Space);
        Assert.True(Play.Until(() => Application.loadedLevelName == "GameScene" && Player.instance != null, 2f));
        Assert.True(Overmap.regionList[0].IsNodeInRegion(GameHandler.overmapNode));
        Assert.True(NoException());
    }

    [Fact]
    public void ArmiesMeetingOnTheMapFightItOutBySoldierCount() {
        AfterTheFirstRaid(50);
        // Region 1 the player's, and one of its armies next to an enemy army far from the knight.
        Region region = Overmap.regionList[1];
        region.CastleTakenOver(false);
        Overmap_Roamer enemy = Overmap.roamerList.Find(r => r.IsEnemy() && r.state == Overmap_Roamer.State.Roaming && Vector2.Distance(r.position, Overmap.overmapPlayer.position) > 60f);
        Overmap_Roamer friend = Overmap.SpawnRoamer(region.castle, region.roamerAreas, 40);
        friend.position = enemy.position + new Vector2(6f, 0f);
        EngineLoop.SetKey(KeyCode.F, true);
        Assert.True(Play.Until(() => Overmap_Battle.GetBattleWithUnit(friend) != null, 3f));
        Overmap_Battle battle = Overmap_Battle.GetBattleWithUnit(friend);
        Assert.Same(battle, Overmap_Battle.GetBattleWithUnit(enemy));
        // Each second a side loses a twentieth of the other's soldiers, rounded, at least one: 40
        // against 22 lose 1 and 2.
        int enemies = enemy.GetArmy().soldierAmount;
        Assert.True(Play.Until(() => friend.GetArmy().soldierAmount < 40, 3f));
        Assert.Equal((40 - Mathf.Max(1, Mathf.RoundToInt(enemies / 20f)), enemies - 2), (friend.GetArmy().soldierAmount, enemy.GetArmy().soldierAmount));
        // Other armies near may join; the battle lasts until a side is used up, and an army used
        // up leaves the map.
        Assert.True(Play.Until(() => !Overmap_Battle.instanceList.Contains(battle), 30f));
        EngineLoop.SetKey(KeyCode.F, false);
        Assert.DoesNotContain(battle.battleLocationOvermapNode, Overmap.temporaryNodeList);
        Assert.True(enemy.IsDead() || friend.IsDead());
        Assert.Equal((!friend.IsDead(), !enemy.IsDead()), (Overmap.roamerList.Contains(friend), Overmap.roamerList.Contains(enemy)));
    }

    [Fact]
    public void EscapePausesTheBattleAndItsMenuResumesOpensOptionsAndQuitsWhenConfirmed() {
        RaidTheVillage();
        Keys(KeyCode.Escape);
        Assert.True(Open("UI/UICanvas/Window_GameMenu"));
        Assert.Equal((0f, false), (Time.timeScale, GameHandler.activeControls));
        // Resume.
        Keys(KeyCode.Return);
        Assert.False(Open("UI/UICanvas/Window_GameMenu"));
        Assert.Equal((1f, true), (Time.timeScale, GameHandler.activeControls));

        // Options, and its Back (the last entry of the video tab) comes back to the paused menu.
        Keys(KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Open("UI/UICanvas/Window_Options"));
        for (int i = 0; i < 6; i++) Keys(KeyCode.DownArrow);
        Keys(KeyCode.Return);
        Assert.True(Open("UI/UICanvas/Window_GameMenu"));
        Assert.Equal(0f, Time.timeScale);
        Keys(KeyCode.Escape);
        Assert.Equal((1f, true), (Time.timeScale, GameHandler.activeControls));

        // Quit (up wraps to it): No is the default and the battle goes on; Yes goes to the main menu.
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return);
        Assert.Equal("Quit to Main Menu?", Play.Get<Text>("UI/UICanvas/Window_QuestionDialog/Text").text);
        Keys(KeyCode.Return);
        Assert.Equal((1f, true, "GameScene"), (Time.timeScale, GameHandler.activeControls, Application.loadedLevelName));
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return, KeyCode.LeftArrow, KeyCode.Return);
        Play.Until(() => false, 2f / 30f);
        Assert.Equal(("MainMenu", 1f), (Application.loadedLevelName, Time.timeScale));
        Assert.True(NoException());
    }

    // Every soldier of a side struck down, and what its army had left to send gone.
    static void Wipe(bool isEnemy) {
        GameHandler.mapArmiesFighting.GetArmy(isEnemy).soldierAmount = 0;
        List<Unit> side = isEnemy ? Unit.enemyList : Unit.friendlyList;
        Assert.True(Play.Until(() => {
            foreach (Unit unit in side.ToArray()) unit.Damage(Player.instance, new Damage_Info(0, 99, 99, 99, 99, 99));
            return side.Count == 0;
        }, 1f));
    }

    static void Demolish(IEnumerable<Building> buildings) {
        foreach (Building building in buildings) building.Damage(Player.instance, new Damage_Info(0, 0, 0, 0, 0, 999));
    }

    [Fact]
    public void EachNodeTypeEndsByItsOwnRule() {
        // Village: its defenders gone while they hold a point, the battle goes on; the raiders gone
        // with none left to send, the attack failed and the village stands.
        RaidTheVillage();
        OvermapNode villageNode = GameHandler.overmapNode;
        Wipe(true);
        Assert.False(MapResults.IsMapOver());
        // It ends with the battle map open and its cursor on: the results run at full speed.
        Keys(KeyCode.Backspace, KeyCode.F);
        Wipe(false);
        Assert.True(MapResults.IsMapOver());
        Assert.Equal(("DEFEAT", 1f), (Results("TitleText"), Time.timeScale));
        Leave();
        Assert.False(villageNode.IsDead());
        Keys(KeyCode.Return);

        // Outpost: its defenders gone, it ends when its last point turns, and the outpost falls.
        GameState.playerInfo.GetArmy().soldierAmount = 50;
        WalkTo(outpost);
        Attack();
        OvermapNode outpostNode = GameHandler.overmapNode;
        Wipe(true);
        Assert.False(MapResults.IsMapOver());
        CapturePoint.instanceList.ForEach(capturePoint => Demolish(capturePoint.innerBuildingList));
        Assert.False(Play.Until(MapResults.IsMapOver, 4.8f));
        Assert.True(Play.Until(MapResults.IsMapOver, 1f));
        Assert.Equal("VICTORY", Results("TitleText"));
        Leave();
        Assert.True(outpostNode.IsDead());

        // Castle: the attackers gone with none left to send, the siege failed and the castle keeps
        // its side.
        OvermapNode castle = Overmap.regionList[1].GetCastle();
        GameState.playerInfo.GetArmy().soldierAmount = 50;
        Overmap.overmapPlayer.position = (Vector2)castle.GetPosition() + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Wipe(false);
        Assert.True(MapResults.IsMapOver());
        Assert.Equal("DEFEAT", Results("TitleText"));
        Leave();
        Assert.True(castle.IsEnemy());

        // Wilderness: either side used up ends it; the roaming army beaten is gone from the map.
        GameState.playerInfo.GetArmy().soldierAmount = 50;
        Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.IsEnemy() && r.state == Overmap_Roamer.State.Roaming);
        Overmap.overmapPlayer.position = roamer.position + new Vector2(0f, -12f);
        Play.Until(() => false, .1f);
        Attack();
        Wipe(true);
        Assert.Equal("VICTORY", Results("TitleText"));
        Leave();
        Assert.True(roamer.IsDead());
        Assert.DoesNotContain(roamer, Overmap.roamerList);

        // Convoy: its guards gone, it ends when the last cart is destroyed, and its gold is the
        // player's.
        EngineLoop.SetKey(KeyCode.F, true);
        Assert.True(Play.Until(() => Overmap.convoyList.Count > 0, 60f));
        EngineLoop.SetKey(KeyCode.F, false);
        Overmap_Convoy convoy = Overmap.convoyList[0];
        Overmap.overmapPlayer.position = convoy.position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Wipe(true);
        Assert.False(MapResults.IsMapOver());
        int gold = GameState.GetGold();
        Demolish(Building_Convoy.buildingConvoyList);
        Assert.True(MapResults.IsMapOver());
        Assert.Equal("VICTORY", Results("TitleText"));
        Leave();
        Assert.Equal(gold + convoy.goldAmount, GameState.GetGold());
        Assert.DoesNotContain(convoy, Overmap.convoyList);
    }
}

