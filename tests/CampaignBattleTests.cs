// Battles entered from the campaign map.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignBattleTests : IDisposable {

    // The autosaves of the returns from battle go, so that the other tests' main menu has no
    // Continue.
    public void Dispose() {
        string saves = Path.Combine(Application.dataPath, "Saves");
        if (Directory.Exists(saves)) Directory.Delete(saves, true);
    }

    internal static readonly Vector2 village = new Vector2(350f, 90f), outpost = new Vector2(260f, 180f);

    internal static void Keys(params KeyCode[] keys) {
        foreach (KeyCode key in keys) Play.Press(key);
    }

    internal static void Hold(KeyCode key, float seconds) {
        EngineLoop.SetKey(key, true);
        Play.Until(() => false, seconds);
        EngineLoop.SetKey(key, false);
    }

    // A new game past the opening tutorial, as its end leaves it, with the campaign map's three
    // messages read.
    internal static void CampaignMap() {
        Play.Start("MainMenu");
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        GameState.TutorialComplete();
        Loader.Load("Overmap");
        Play.Until(() => false, 2f / 30f);
        for (int i = 0; i < 3; i++) {
            Play.Until(() => false, 3f);
            Keys(KeyCode.Return);
        }
    }

    // Walks the knight to the target, up or down first, then across.
    internal static void WalkTo(Vector2 target) {
        for (int i = 0; i < 300 && Vector2.Distance(Overmap.overmapPlayer.position, target) > 4f; i++) {
            Vector2 d = target - Overmap.overmapPlayer.position;
            Hold(Mathf.Abs(d.y) > 3f ? (d.y > 0 ? KeyCode.UpArrow : KeyCode.DownArrow) : (d.x > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow), .1f);
        }
    }

    // Space opens the battle preview, Space again starts the battle.
    internal static void Attack() {
        Keys(KeyCode.Space, KeyCode.Space);
        Assert.True(Play.Until(() => Application.loadedLevelName == "GameScene" && Player.instance != null, 2f));
    }

    // The first village raid, its tutorial done: Return, Backspace (the map), F (its cursor), C
    // (squad X to the cursor), Backspace.
    internal static void RaidTheVillage() {
        CampaignMap();
        WalkTo(village);
        Attack();
        Keys(KeyCode.Return, KeyCode.Backspace, KeyCode.F, KeyCode.C, KeyCode.Backspace);
    }

    // Back on the campaign map after the first raid began (the lock on other nodes is off), its
    // message read, with an army of the size given.
    internal static void AfterTheFirstRaid(int soldiers) {
        RaidTheVillage();
        Loader.Load("Overmap");
        Play.Until(() => false, 1f);
        Keys(KeyCode.Return);
        GameState.playerInfo.GetArmy().soldierAmount = soldiers;
    }

    internal static int Soldiers(bool isEnemy) { return GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy); }

    static CapturePoint Point(string name) { return CapturePoint.instanceList.Find(capturePoint => capturePoint.Name == name); }

    static bool AllDead(CapturePoint capturePoint) { return capturePoint.innerBuildingList.TrueForAll(building => building.IsDead()); }

    // None since the battle scene loaded.
    internal static bool NoException() {
        return !Play.lines.GetRange(Play.lines.LastIndexOf("scene: GameScene"), Play.lines.Count - Play.lines.LastIndexOf("scene: GameScene")).Exists(line => line.StartsWith("exception"));
    }

    [Fact]
    public void VillageRaidBuildsTheBattleAndSendsWavesFromTheArmyPools() {
        CampaignMap();
        WalkTo(village);
        Attack();
        Assert.Contains("log: Loading OvermapNode: Village, True, (350.0, 90.0)", Play.lines);
        Assert.Contains("log: Building map", Play.lines);
        Assert.Equal(OvermapNode.NodeMap.Village_1, GameHandler.overmapNode.nodeMap);
        // Two points with four tents each (no turret at the village's difficulty 0), both sides'
        // headquarters and the player's squad, filled at the first tick.
        Assert.Equal(new[] { "West", "East" }, CapturePoint.instanceList.ConvertAll(capturePoint => capturePoint.Name));
        Assert.True(CapturePoint.instanceList.TrueForAll(capturePoint => capturePoint.innerBuildingList.TrueForAll(building => building is Building_OutpostTent) && capturePoint.innerBuildingList.Count == 4));
        Assert.Equal(new Vector3(-300f, 0f), Headquarters.GetHeadquarters(false).GetPosition());
        Assert.Equal(new Vector3(420f, 0f), Headquarters.GetHeadquarters(true).GetPosition());
        Assert.Equal(25, Unit.friendlyList.Count);
        Assert.Equal(50 - 25, Soldiers(false));
        Assert.True(Unit.enemyList.Count > 0);

        // The village's few soldiers all came at once; waves every 7 s refill the squad, at most a
        // fifth of the side's cap (25) a wave, until the pool is empty or the battle is won.
        Assert.Equal(0, Soldiers(true));
        Keys(KeyCode.Return, KeyCode.Backspace, KeyCode.F, KeyCode.C, KeyCode.Backspace);
        List<int> pools = new List<int> { Soldiers(false) };
        for (int wave = 0; wave < 40 && !MapResults.IsMapOver() && Soldiers(false) > 0; wave++) {
            Play.Until(() => false, 7f);
            if (!MapResults.IsMapOver()) pools.Add(Soldiers(false));
        }
        for (int i = 1; i < pools.Count; i++) Assert.InRange(pools[i - 1] - pools[i], 0, 5);
        Assert.True(pools[pools.Count - 1] < pools[0]);
        Assert.True(MapResults.IsMapOver() || Soldiers(false) == 0);
        Assert.True(NoException());
    }

    [Fact]
    public void SoldiersOfBothSidesFightOnTheirOwn() {
        RaidTheVillage();
        int enemies = Unit.enemyList.Count + Soldiers(true);
        bool arrows = false, deflected = false, throughTheGap = false, enemyAtTheCamp = false;
        Play.Until(() => {
            arrows |= Object_Arrow.instanceList.Count > 0;
            deflected |= Object_Arrow.instanceList.Exists(arrow => !arrow.CanBeCountered());
            throughTheGap |= Unit.friendlyList.Exists(unit => unit.GetPosition().x > -150f);
            enemyAtTheCamp |= Unit.enemyList.Exists(unit => unit.GetPosition().x < -190f);
            return false;
        }, 60f);
        // Archers shoot, a shield turns arrows back, the squad goes round the fence through its
        // gap and the defenders come out to the camp.
        Assert.Equal((true, true, true, true), (arrows, deflected, throughTheGap, enemyAtTheCamp));
        // Every death is counted: those sent less those alive.
        Assert.True(MapResults.friendlyDeaths > 0 && MapResults.enemyDeaths > 0);
        Assert.Equal(50 - Soldiers(false) - Unit.friendlyList.Count, MapResults.friendlyDeaths);
        Assert.Equal(enemies - Soldiers(true) - Unit.enemyList.Count, MapResults.enemyDeaths);
        Assert.True(NoException());
    }

    [Fact]
    public void OutpostPointTurnsAfterItsLastBuildingFallsAndItsTurretShootsUnlessJammed() {
        AfterTheFirstRaid(50);
        WalkTo(outpost);
        Attack();
        Assert.Equal(OvermapNode.NodeMap.Outpost_1, GameHandler.overmapNode.nodeMap);
        CapturePoint south = Point("South");
        Building_Turret turret = (Building_Turret)south.innerBuildingList.Find(building => building is Building_Turret);
        Assert.NotNull(turret);

        // Squad X to the South point: the map, its cursor, down to the point, C, close.
        Keys(KeyCode.Backspace, KeyCode.F);
        Hold(KeyCode.DownArrow, .4f);
        Keys(KeyCode.C, KeyCode.Backspace);
        Assert.True(Play.Until(() => Object_TurretProjectile.instanceList.Count > 0, 30f));
        turret.StartJamming();
        Play.Until(() => false, 3f);
        Assert.False(Play.Until(() => Object_TurretProjectile.instanceList.Count > 0, 2f));
        turret.StopJamming();
        Assert.True(Play.Until(() => Object_TurretProjectile.instanceList.Count > 0 || turret.IsDead(), 5f));

        Assert.True(Play.Until(() => AllDead(south), 120f));
        Assert.False(Play.Until(() => !south.IsEnemy(), 4.8f));
        Assert.True(Play.Until(() => !south.IsEnemy(), .5f));
        // The point is the player's: the defenders' North is now linked to it.
        Assert.True(Point("North").IsLinkedToOpponent());
        Assert.True(NoException());
    }

    static bool Showing(string panel) { return EngineLoop.Find("UI/UICanvas/Window_Tutorial/" + panel) != null; }

    [Fact]
    public void FirstVillageRaidTeachesTheBattleMap() {
        CampaignMap();
        WalkTo(village);
        Attack();
        Assert.True(Showing("VillageNode"));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(GameHandler.activeControls);
        // Keys of later steps do nothing yet.
        Keys(KeyCode.F, KeyCode.Backspace);
        Assert.True(Showing("VillageNode") && !Window_Map.IsVisible_Static());

        Keys(KeyCode.Return);
        Assert.True(!Showing("VillageNode") && Showing("VillageNode_OpenMap"));
        Keys(KeyCode.Backspace);
        Assert.True(Window_Map.IsVisible_Static() && Showing("VillageNode_Map") && !Showing("VillageNode_OpenMap"));
        Keys(KeyCode.F);
        Assert.True(Window_Map.IsCursorEnabled() && Showing("VillageNode_MapSendSquad"));
        Hold(KeyCode.RightArrow, .2f);
        Keys(KeyCode.C);
        Assert.True(Showing("VillageNode_CloseMap") && !Showing("VillageNode_MapSendSquad"));
        Assert.True(Squad.GetSquadWithButton(Player.GamepadButton.X).GetMoveTo().x > 0f);
        Keys(KeyCode.Backspace);
        Assert.True(!Window_Map.IsVisible_Static() && Showing("VillageNode_TakeOver"));
        Assert.Equal(1f, Time.timeScale);
        Play.Until(() => false, 5f);
        Assert.False(Showing("VillageNode_TakeOver"));
        Assert.True(NoException());
    }

    static void BackToTheMap() {
        Loader.Load("Overmap");
        Play.Until(() => false, 1f);
    }

    [Fact]
    public void WildernessAndConvoyBattlesTakeTheirMapsAndRun() {
        AfterTheFirstRaid(50);
        // A roaming army: 50 and its few soldiers make under 100, the small wilderness map, where
        // the two lines walk at each other and fight.
        Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.IsEnemy());
        WalkTo(roamer.position + new Vector2(0f, -12f));
        Attack();
        Assert.Equal(OvermapNode.Type.Wilderness, GameHandler.overmapNode.type);
        Assert.Equal(OvermapNode.NodeMap.Wilderness_Small, GameHandler.overmapNode.nodeMap);
        Play.Until(() => Unit.friendlyList.Count > 0, 1f);
        Assert.True(Unit.friendlyList.TrueForAll(unit => unit.GetPosition().y < -200f) && Unit.enemyList.TrueForAll(unit => unit.GetPosition().y > 200f));
        Assert.True(Play.Until(() => MapResults.friendlyDeaths > 0 && MapResults.enemyDeaths > 0, 40f));
        Assert.True(Unit.friendlyList.Exists(unit => unit.GetPosition().y > -100f));
        BackToTheMap();

        // A convoy on its way, away from the nodes and armies: three carts, defended from beside
        // them, attacked from a ring around them.
        Func<bool> convoyAlone = () => Overmap.convoyList.Count > 0 && Overmap.nodeList.TrueForAll(node => Vector2.Distance(node.position, Overmap.convoyList[0].position) > 30f)
            && Overmap.roamerList.TrueForAll(r => Vector2.Distance(r.position, Overmap.convoyList[0].position) > 30f);
        EngineLoop.SetKey(KeyCode.F, true);
        Assert.True(Play.Until(convoyAlone, 90f));
        EngineLoop.SetKey(KeyCode.F, false);
        Overmap.overmapPlayer.position = Overmap.convoyList[0].position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Assert.Equal(OvermapNode.NodeMap.Convoy_1, GameHandler.overmapNode.nodeMap);
        Assert.Equal(3, Building_Convoy.buildingConvoyList.Count);
        Assert.True(Building_Convoy.buildingConvoyList.TrueForAll(convoy => convoy.IsEnemy()));
        Play.Until(() => false, 1f);
        Assert.True(Unit.friendlyList.TrueForAll(unit => unit.GetPosition().magnitude > 400f));
        Assert.True(Play.Until(() => Building_Convoy.buildingConvoyList.Exists(convoy => convoy.GetHealthRatio() < 1f), 40f));
        Assert.True(NoException());
    }

    [Fact]
    public void AShieldBearerStrikesAConvoyCartFromWhereItStops() {
        // An unguarded convoy away from the nodes, and a shield bearer of the player's by a cart.
        AfterTheFirstRaid(50);
        Overmap.SpawnConvoy(Overmap.nodeList.Find(node => node.nodeMap == OvermapNode.NodeMap.Outpost_1), 0, 10);
        Overmap_Convoy convoy = Overmap.convoyList[Overmap.convoyList.Count - 1];
        convoy.position += new Vector2(0f, -40f);
        Overmap.overmapPlayer.position = convoy.position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Building_Convoy cart = Building_Convoy.buildingConvoyList[0];
        GameHandler.instance.SpawnUnit(Unit.Type.FShielder, cart.GetPosition() + new Vector3(0f, -45f), Unit.BehaviourType.Manual);
        // It stops within the cart's size (25) and 15 and its blows land from there, while the
        // squad is still far off.
        Assert.True(Play.Until(() => cart.GetHealthRatio() < 1f, 5f));
        Assert.True(Unit.friendlyList.TrueForAll(unit => unit is Friendly_Shielder || Vector3.Distance(unit.GetPosition(), cart.GetPosition()) > 200f));
        Assert.True(NoException());
    }

    // How far north the attackers have come.
    static float Front() {
        float front = -1000f;
        foreach (Unit unit in Unit.friendlyList) front = Mathf.Max(front, unit.GetPosition().y);
        return front;
    }

    [Fact]
    public void CastleSiegeBreaksTheGateLinesInTurn() {
        AfterTheFirstRaid(150);
        Overmap.overmapPlayer.position = Overmap.regionList[1].GetCastle().position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Assert.Equal(OvermapNode.NodeMap.Castle_1, GameHandler.overmapNode.nodeMap);
        Assert.Equal(5, Building_Gate.buildingGateList.Count);
        Play.Until(() => false, .5f);
        Assert.Equal(GameState_CastleSiege.State.Outside, GameState_CastleSiege.state);
        // No attacker gets past the outer gates (y -720) while they stand.
        Assert.True(Play.Until(() => Front() > -700f || GameState_CastleSiege.state != GameState_CastleSiege.State.Outside, 60f));
        Assert.Equal(GameState_CastleSiege.State.Inside, GameState_CastleSiege.state);
        // The gates went, the grid opened where they stood and the attackers head for the next line.
        Assert.True(Play.Until(() => Front() > -700f, 10f));
        Assert.True(Play.Until(() => GameState_CastleSiege.state == GameState_CastleSiege.State.Courtyard, 90f));
        Assert.True(Play.Until(() => GameState_CastleSiege.IsSiegeOver(), 90f));
        Assert.True(NoException());
    }

    // Holds the arrows toward the target, an axis at a time, until the knight is within 10 or the
    // seconds are up.
    internal static void WalkInBattle(Vector3 target, float seconds = 10f) {
        for (float t = 0; t < seconds && Vector3.Distance(Player.instance.GetPosition(), target) > 10f; t += .1f) {
            Vector3 d = target - Player.instance.GetPosition();
            Hold(Mathf.Abs(d.x) > 5f ? (d.x > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow) : (d.y > 0 ? KeyCode.UpArrow : KeyCode.DownArrow), .1f);
        }
    }

    [Fact]
    public void CastleDefenderTakesASidePassageToItsPairedExit() {
        AfterTheFirstRaid(50);
        // Region 1's castle held by the player's side, and an enemy army attacking it that the
        // player joins.
        OvermapNode castle = Overmap.regionList[1].GetCastle();
        castle.ChangeTeamIsEnemy(false);
        Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.IsEnemy());
        Overmap_Battle.BeginBattle(roamer, castle.overmapNodeArmyHolder);
        Overmap.overmapPlayer.position = roamer.position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Assert.Same(castle, GameHandler.overmapNode);
        Assert.True(GameHandler.overmapNode.IsDefending());
        Assert.NotNull(EngineLoop.Find("GameHandler/Specials/CastleSidePassages"));

        // Dash (Space) at the courtyard's passage comes out beyond the courtyard wall.
        Vector3 entrance = EngineLoop.Find("GameHandler/Specials/SidePasage_Courtyard-InnerCastle").transform.position;
        Vector3 exit = EngineLoop.Find("GameHandler/Specials/SidePasage_InnerCastle-Courtyard").transform.position;
        WalkInBattle(entrance);
        Keys(KeyCode.Space);
        Assert.Equal(exit, Player.instance.GetPosition());
        Keys(KeyCode.Space);
        Assert.Equal(entrance, Player.instance.GetPosition());
        Assert.True(NoException());
    }

    [Fact]
    public void BattleHudShowsTheMinimapTheReinforcementsAndAKnightsIntro() {
        AfterTheFirstRaid(150);
        // A roaming enemy knight with its army: the medium wilderness.
        Overmap_Hero knight = Overmap.heroList.Find(hero => hero.IsEnemy() && hero.GetArmy().soldierAmount == 50);
        Overmap.overmapPlayer.position = knight.position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        Attack();
        Assert.Equal(OvermapNode.NodeMap.Wilderness_Large, GameHandler.overmapNode.nodeMap);
        Play.Until(() => false, .1f);
        Assert.NotNull(EngineLoop.Find("UI/UICanvas/Window_Minimap"));
        Assert.Equal("Reinforcements: " + Soldiers(false) + "   Enemy: " + Soldiers(true), Play.Get<Text>("UI/UICanvas/Window_Info/Reinforcements").text);
        // The battle map hides the minimap while it is open.
        Keys(KeyCode.Backspace);
        Assert.True(Window_Map.IsVisible_Static() && EngineLoop.Find("UI/UICanvas/Window_Minimap") == null);
        Keys(KeyCode.Backspace);
        Assert.True(!Window_Map.IsVisible_Static() && EngineLoop.Find("UI/UICanvas/Window_Minimap") != null);
        // Walking to the knight, it comes into view: its intro holds the controls while the camera
        // goes to it, for 2 s.
        Hero enemyKnight = Hero.instanceList.Find(hero => hero.IsEnemy());
        for (int i = 0; i < 100 && !Hero_Intro.IsActive(); i++) WalkInBattle(enemyKnight.GetPosition(), .1f);
        Assert.True(Hero_Intro.IsActive());
        Assert.False(GameHandler.activeControls);
        float distance = Vector2.Distance(Camera.main.transform.position, enemyKnight.GetPosition());
        Play.Until(() => false, 1f);
        Assert.True(Vector2.Distance(Camera.main.transform.position, enemyKnight.GetPosition()) < distance);
        Assert.True(Play.Until(() => !Hero_Intro.IsActive(), 1.2f));
        Assert.True(GameHandler.activeControls);
        Assert.Contains("log: Hero Intro end", Play.lines);
        Assert.True(NoException());
    }

    [Fact]
    public void BeforeTheVillageIsRaidedNoOtherNodeStartsABattle() {
        CampaignMap();
        WalkTo(outpost);
        // Space shows the message instead of the battle preview and the camera goes to the
        // village; Space again closes the message, and the next Space shows it again.
        for (int i = 0; i < 2; i++) {
            Keys(KeyCode.Space);
            Assert.True(Play.Until(() => Play.Get<Text>("Canvas/Window_Message/Text").text == "We should really begin by raiding that village", 3f));
            Assert.False(OvermapWindow_Battle.IsVisible_Static());
            Play.Until(() => false, 2f);
            Assert.True(Vector2.Distance(Camera.main.transform.position, village) < 10f);
            Keys(KeyCode.Space);
            Assert.Null(EngineLoop.Find("Canvas/Window_Message"));
        }
        Assert.Equal("Overmap", Application.loadedLevelName);
    }
}
