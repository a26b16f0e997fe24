// The battle scene and the opening tutorial.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class BattleTests {

    // Main menu: any key, Play, New Game; in the character creator, down to Begin.
    static void BeginTutorial() {
        Play.Start("MainMenu");
        for (int i = 0; i < 3; i++) Play.Press(KeyCode.Return);
        for (int i = 0; i < 7; i++) Play.Press(KeyCode.DownArrow);
        Play.Press(KeyCode.Return);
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
        Assert.True(Play.Until(() => EngineLoop.Find("Canvas/Window_Message") != null, 5f));
        Assert.Equal("Overmap", Application.loadedLevelName);
        Play.Until(() => false, 3f);
        Assert.Equal("We managed to get out but the traitors took over our lands", Play.Get<UnityEngine.UI.Text>("Canvas/Window_Message/Text").text);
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
