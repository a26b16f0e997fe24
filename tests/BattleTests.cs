// Issue 7: the battle scene and the opening tutorial (jobs-battle.md J14).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BattleTests {

    // The state Begin of the character creator leaves (a tutorial node against the player's army),
    // on a campaign as the overmap sets it up.
    static void BeginTutorial() {
        Play.Start("MainMenu");
        foreach (FieldInfo f in typeof(SpriteHolder).GetFields()) {
            if (f.FieldType == typeof(Texture2D)) f.SetValue(SpriteHolder.instance, new Texture2D(2048, 1024));
        }
        GameState.ResetInit();
        GameState.Init();
        typeof(Overmap).GetField("isInit", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
        OvermapNode castle = new OvermapNode();
        castle.type = OvermapNode.Type.Castle;
        Region region = new Region();
        region.SetCastle(castle);
        region.AddNode(castle);
        for (int i = 0; i < 4; i++) castle.roamerList.Add(new Overmap_Roamer(castle, new List<Vector3> { Vector3.zero }, 10));
        Overmap.regionList = new List<Region> { region };
        Overmap.roamerList = new List<Overmap_Roamer>();
        Overmap.heroList = new List<Overmap_Hero>();
        OvermapNode node = new OvermapNode();
        node.type = OvermapNode.Type.Tutorial;
        node.SetupNodeMap(OvermapNode.NodeMap.Tutorial);
        node.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(node, true, 1);
        GameHandler.overmapNode = node;
        GameHandler.mapArmiesFighting = new MapArmiesFighting(
            new ArmyCombined(new List<Army> { GameState.playerInfo.GetArmy() }),
            new ArmyCombined(new List<Army> { node.overmapNodeArmyHolder.GetArmy() }));
        Overmap.temporaryNode = node;
        Loader.Load("GameScene");
        Play.Until(() => false, 1f / 30f);
    }

    static Vector3 PlayerPosition() { return Player.instance.GetPosition(); }

    static bool Showing(string panel) { return EngineLoop.Find("UI/UICanvas/Window_Tutorial/" + panel) != null; }

    static bool At(GameState_Tutorial.State state) { return GameState_Tutorial.state == state; }

    // The icons over an enemy: one per button still to press.
    static int ButtonsLeft(Unit unit) { return unit.transform.Find("HealthButtons").childCount; }

    // Holds the arrow keys toward target for a tenth of a second.
    static void WalkToward(Vector3 target) {
        Vector3 dir = target - PlayerPosition();
        List<KeyCode> keys = new List<KeyCode>();
        if (dir.x > 4) keys.Add(KeyCode.RightArrow);
        if (dir.x < -4) keys.Add(KeyCode.LeftArrow);
        if (dir.y > 4) keys.Add(KeyCode.UpArrow);
        if (dir.y < -4) keys.Add(KeyCode.DownArrow);
        foreach (KeyCode k in keys) EngineLoop.SetKey(k, true);
        Play.Until(() => false, 0.1f);
        foreach (KeyCode k in keys) EngineLoop.SetKey(k, false);
    }

    // The closest enemy soldier in the corridor (within 60 of its middle line) and within range.
    static Unit NearestEnemy(float range) {
        Unit nearest = null;
        foreach (Unit unit in Unit.enemyList) {
            if (Mathf.Abs(unit.GetPosition().x) > 60f || Vector3.Distance(unit.GetPosition(), PlayerPosition()) > range) continue;
            if (nearest == null || Vector3.Distance(unit.GetPosition(), PlayerPosition()) < Vector3.Distance(nearest.GetPosition(), PlayerPosition())) nearest = unit;
        }
        return nearest;
    }

    // Fights the enemy soldiers in the corridor that come within 60: walks to the nearest and
    // strikes it with C (the X button), or with X (the Y button) when C takes no icon off; with
    // none near, walks on to goal. Until done holds.
    static bool FightUntil(System.Func<bool> done, Vector3 goal, float seconds) {
        for (float t = 0; t < seconds && !done(); t += 0.1f) {
            Unit nearest = NearestEnemy(60f);
            if (nearest == null) {
                WalkToward(goal);
            } else if (Vector3.Distance(nearest.GetPosition(), PlayerPosition()) > 25f) {
                WalkToward(nearest.GetPosition());
            } else {
                int before = ButtonsLeft(nearest);
                Play.Press(KeyCode.C);
                if (!nearest.IsDead() && ButtonsLeft(nearest) == before) Play.Press(KeyCode.X);
            }
        }
        return done();
    }

    // Through the first two waves and up the road, to the ambush's combo prompt.
    static void PlayToTheComboPrompt() {
        Play.Press(KeyCode.C);
        Assert.True(FightUntil(() => At(GameState_Tutorial.State.MoveToCourtyard), PlayerPosition(), 60f));
        Assert.True(FightUntil(() => At(GameState_Tutorial.State.SpawnComboTargets), new Vector3(0, 745), 60f));
        Assert.True(Showing("ComboBarFull"));
        Assert.True(Play.Until(() => Showing("ComboBarFull_2"), 20f));
        Play.Press(KeyCode.F);
        Assert.NotNull(EngineLoop.Find("UI/UICanvas/Window_Combo"));
        Assert.True(Showing("ExecuteCombo"));
    }

    [Fact]
    public void OpeningTutorialPlaysToTheCampaignMap() {
        BeginTutorial();
        Assert.True(Play.Until(() => Showing("MinionDamage") && Showing("Controls"), 30f));
        Assert.Equal(0.1f, Time.timeScale);
        PlayToTheComboPrompt();
        Assert.True(MapResults.playerKills >= 4);
        for (int i = 0; i < 4; i++) Play.Press(KeyCode.X);
        Assert.False(Showing("ExecuteCombo"));
        Assert.Equal(1f, Time.timeScale);

        Assert.True(FightUntil(() => At(GameState_Tutorial.State.HeadingToExit_Auto), new Vector3(0, 1090), 30f));
        Assert.True(Play.Until(() => Play.lines.Contains("scene Overmap is not available"), 5f));
        Assert.True(Play.lines.IndexOf("scene Overmap is not available") > 0);
        Assert.Equal(50, GameState.playerInfo.GetArmy().soldierAmount);
        Assert.Equal(1, GameState.comboInfo.healing);
        // The courtyard battle ran beside the road: both sides lost soldiers there.
        Assert.True(MapResults.enemyDeaths > MapResults.playerKills && MapResults.friendlyDeaths > 0);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }

    [Fact]
    public void WrongButtonFlashesAndAWrongComboDoesNotComplete() {
        BeginTutorial();
        Play.Until(() => Showing("MinionDamage"), 30f);
        Play.Press(KeyCode.X);
        Assert.True(At(GameState_Tutorial.State.WaitingForFirstAttack));
        Play.Press(KeyCode.C);
        Unit minion = NearestEnemy(40f);
        int before = ButtonsLeft(minion);
        Play.Press(KeyCode.X);
        Assert.Equal(before, ButtonsLeft(minion));
        Assert.NotNull(minion.transform.Find("HealthButtons").GetChild(0).Find("SpriteFadeOut"));

        PlayToTheComboPrompt();
        for (int i = 0; i < 4; i++) Play.Press(KeyCode.C);
        Assert.True(Window_Combo.IsActive());
        Assert.True(At(GameState_Tutorial.State.WaitingForCorrectCombo));
    }

    [Fact]
    public void GameSceneOpenedDirectlyGoesToTheMainMenu() {
        Play.Start("GameScene");
        Play.Until(() => false, 1f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }
}
