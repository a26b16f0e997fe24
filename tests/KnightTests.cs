// The player's knight in full.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KnightTests : IDisposable {

    // As after the campaign battle tests, the autosaves go.
    public void Dispose() { new CampaignBattleTests().Dispose(); }

    static void Keys(params KeyCode[] keys) { CampaignBattleTests.Keys(keys); }

    static FieldInfo PlayerField(string name) { return typeof(Player).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance); }

    static T Field<T>(string name) { return (T)PlayerField(name).GetValue(Player.instance); }

    // An outpost battle, from the campaign map after the first raid, the outpost holding the
    // soldiers given.
    static Player Outpost(int soldiers) {
        Overmap.nodeList.Find(node => node.nodeMap == OvermapNode.NodeMap.Outpost_1).GetArmy().soldierAmount = soldiers;
        CampaignBattleTests.WalkTo(CampaignBattleTests.outpost);
        CampaignBattleTests.Attack();
        return Player.instance;
    }

    // Countered: an arrow turns back, a soldier stands stunned.
    static bool Countered(ICounterable counterable) {
        return counterable is Unit ? ((Unit)counterable).transform.Find("Stunned").gameObject.activeSelf : !counterable.CanBeCountered();
    }

    [Fact]
    public void KnightDashesCountersTakesHitsAndFallsToComeBackAtHisStart() {
        CampaignBattleTests.AfterTheFirstRaid(50);
        Player knight = Outpost(0);
        Vector3 start = knight.GetPosition();
        // Space dashes the way the knight last walked; again at once, nothing (the recharge).
        CampaignBattleTests.Hold(KeyCode.RightArrow, .1f);
        Vector3 before = knight.GetPosition();
        Keys(KeyCode.Space);
        Play.Until(() => false, .2f);
        Assert.InRange(knight.GetPosition().x - before.x, 40f, 50f);
        before = knight.GetPosition();
        Keys(KeyCode.Space);
        Assert.Equal(before, knight.GetPosition());

        // Up the road to the turret: Z counters what winds up at him or flies at him; shots and
        // blows hurt him, the turret's shots stun him, until he falls.
        bool countered = false, hurt = false, stunned = false;
        int health = Field<int>("health");
        for (int i = 0; i < 900 && !knight.IsDead(); i++) {
            EngineLoop.SetKey(KeyCode.UpArrow, knight.GetPosition().y < -200f);
            List<ICounterable> inReach = GameHandler.counterList.FindAll(c => c.CanBeCountered() && Vector3.Distance(c.GetPosition(), knight.GetPosition()) <= c.GetMaxCounterDistance());
            if (!countered && inReach.Count > 0) {
                Keys(KeyCode.Z);
                countered = inReach.Exists(Countered);
            } else {
                EngineLoop.Frame();
            }
            hurt |= Field<int>("health") < health;
            stunned |= Field<float>("stunnedTimer") > 0f;
        }
        EngineLoop.SetKey(KeyCode.UpArrow, false);
        Assert.Equal((true, true, true, true), (countered, hurt, stunned, knight.IsDead()));
        // Fallen: a player death, the battle slowed; 3 s on he is back at his start, whole, for 20
        // of the army's soldiers.
        Assert.Equal(1, MapResults.playerDeaths);
        Assert.Equal(.3f, Time.timeScale);
        int soldiers = CampaignBattleTests.Soldiers(false);
        Assert.True(Play.Until(() => !knight.IsDead(), 3.1f));
        Assert.Equal((start, 1f, Mathf.Max(0, soldiers - 20)), (knight.GetPosition(), Time.timeScale, CampaignBattleTests.Soldiers(false)));
        Assert.Equal(GameState.playerInfo.GetHealth(), Field<int>("health"));
        Assert.True(CampaignBattleTests.NoException());
    }

    // An archer's arrow and the turret's shot that reach the knight with a soldier beside him hurt
    // the knight alone (a swordsman: a shielder would turn them back).
    [Fact]
    public void AShotThatHitsTheKnightSparesTheSoldierBesideHim() {
        CampaignBattleTests.AfterTheFirstRaid(50);
        Player knight = Outpost(10);
        Assert.True(Play.Until(() => Unit.enemyList.Count > 0 && Unit.friendlyList.Count > 0, 2f));
        Unit archer = Unit.enemyList[0], soldier = Unit.friendlyList.Find(unit => unit is Friendly_Minion);
        Building turret = Building.instanceList.Find(building => building is Building_Turret);
        FieldInfo soldierHealth = typeof(Unit).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance);
        foreach (Func<ITargetableObject> shoot in new Func<ITargetableObject>[] {
                () => { Object_Arrow.Spawn(archer, knight); return Object_Arrow.instanceList[Object_Arrow.instanceList.Count - 1]; },
                () => { Object_TurretProjectile.Spawn(turret, knight, false); return Object_TurretProjectile.instanceList[Object_TurretProjectile.instanceList.Count - 1]; } }) {
            int health = Field<int>("health"), soldierBefore = (int)soldierHealth.GetValue(soldier);
            ITargetableObject shot = shoot();
            // Both stand where the shot's next step ends.
            Vector3 spot = shot.GetPosition() + (knight.GetPosition() - shot.GetPosition()).normalized * 4f;
            knight.transform.position = spot;
            soldier.transform.position = spot;
            EngineLoop.Frame();
            Assert.Equal((true, soldierBefore), (Field<int>("health") < health, (int)soldierHealth.GetValue(soldier)));
        }
        Assert.True(CampaignBattleTests.NoException());
    }

    static readonly Dictionary<Player.Combo, KeyCode[]> comboKeys = new Dictionary<Player.Combo, KeyCode[]> {
        { Player.Combo.Spike, new[] { KeyCode.X, KeyCode.X, KeyCode.X, KeyCode.X } },
        { Player.Combo.Whirlwind, new[] { KeyCode.C, KeyCode.C, KeyCode.C, KeyCode.C } },
        { Player.Combo.Healing, new[] { KeyCode.Space, KeyCode.Space, KeyCode.Space, KeyCode.Space } },
        { Player.Combo.Shield, new[] { KeyCode.Space, KeyCode.Space, KeyCode.Z, KeyCode.Z } },
        { Player.Combo.Flurry, new[] { KeyCode.C, KeyCode.X, KeyCode.C, KeyCode.X } },
        { Player.Combo.Inspire, new[] { KeyCode.Space, KeyCode.X, KeyCode.X, KeyCode.Space } },
        { Player.Combo.Earthshatter, new[] { KeyCode.X, KeyCode.C, KeyCode.C, KeyCode.X } },
        { Player.Combo.SuperSlash, new[] { KeyCode.Z, KeyCode.Z, KeyCode.Z, KeyCode.Z } },
    };

    // F, then the four keys; true if the combo window opened in slow motion.
    static bool EnterCombo(params KeyCode[] keys) {
        Keys(KeyCode.F);
        bool slowMotion = Window_Combo.IsActive() && Time.timeScale == .1f;
        Keys(keys);
        return slowMotion && !Window_Combo.IsActive() && Time.timeScale == 1f;
    }

    [Fact]
    public void CombosInSlowMotionSpendTheirBarsAndWrongOrUnpaidOnesFail() {
        // Every combo learnt, room for four bars, and an outpost's defenders about the knight,
        // who is kept from harm as the opening tutorial keeps him.
        CampaignBattleTests.AfterTheFirstRaid(50);
        foreach (Player.Combo combo in comboKeys.Keys) {
            while (GameState.comboInfo.GetLevel(combo) < 1) GameState.comboInfo.Upgrade(combo);
        }
        GameState.playerInfo.upgradeLevelSpecialsBarsMax = 3;
        Player knight = Outpost(50);
        knight.b_Invulnerable = true;
        CampaignBattleTests.WalkInBattle(new Vector3(0f, -200f));
        Assert.True(Play.Until(() => Unit.enemyList.Exists(unit => Vector3.Distance(unit.GetPosition(), knight.GetPosition()) < 30f), 20f));

        // No bars: Spike's keys do nothing; a sequence that is no combo does nothing either.
        int enemies = Unit.enemyList.Count;
        Assert.True(EnterCombo(comboKeys[Player.Combo.Spike]));
        PlayerField("specialsBars").SetValue(knight, 4);
        Assert.True(EnterCombo(KeyCode.C, KeyCode.C, KeyCode.X, KeyCode.Z));
        Play.Until(() => false, .5f);
        Assert.Equal((4, enemies), (knight.GetSpecialsBars(), Unit.enemyList.Count));

        // Each combo performed spends its bars and takes effect (the blows land 0.3 s on).
        foreach (Player.Combo combo in comboKeys.Keys) {
            PlayerField("specialsBars").SetValue(knight, 4);
            PlayerField("health").SetValue(knight, 10);
            Vector3 at = knight.GetPosition();
            List<Unit> near = Unit.enemyList.FindAll(unit => Vector3.Distance(unit.GetPosition(), at) < 35f);
            Assert.True(EnterCombo(comboKeys[combo]));
            Assert.Equal(4 - GameState.ComboInfo.GetComboBarCost(combo), knight.GetSpecialsBars());
            Play.Until(() => false, .5f);
            switch (combo) {
                case Player.Combo.Whirlwind: Assert.True(near.Count > 0 && near.TrueForAll(unit => unit.IsDead())); break;
                case Player.Combo.Healing: Assert.Equal(80, Field<int>("health")); break;
                case Player.Combo.SuperSlash: Assert.Equal(180f, Vector3.Distance(at, knight.GetPosition()), 1); break;
                case Player.Combo.Shield:
                    // Shots and arrows turn back at the barrier round the knight.
                    Assert.True(Play.Until(() => Object_TurretProjectile.instanceList.Exists(shot => !shot.CanBeCountered() && Vector3.Distance(shot.GetPosition(), knight.GetPosition()) < 15f)
                        || Object_Arrow.instanceList.Exists(arrow => !arrow.CanBeCountered() && Vector3.Distance(arrow.GetPosition(), knight.GetPosition()) < 15f), 10f));
                    break;
            }
        }
        Assert.True(CampaignBattleTests.NoException());
    }

    // A small roaming army of the player's side (10 soldiers, too few to go after anyone) at pos
    // on the campaign map.
    static Overmap_Roamer FriendlyRoamer(Vector2 pos) {
        Overmap_Roamer roamer = Overmap.SpawnRoamer_Silent(Overmap.overmapNodePlayerHideout, new List<Vector3> { pos }, 10);
        roamer.TeleportToRoamPosition();
        return roamer;
    }

    static Text MapText(string path) { return Play.Get<Text>("UI/UICanvas/Window_Map/" + path); }

    [Fact]
    public void BattleMapSendsEachSquadToTheCursorAndShowsTheReinforcementTimers() {
        // Four squads (three squad upgrades) and a friendly army near the outpost, which comes to
        // its battle.
        CampaignBattleTests.AfterTheFirstRaid(100);
        for (int i = 0; i < 3; i++) GameState.overmapUpgrades.UpgradeSquads();
        FriendlyRoamer(new Vector2(270f, 180f));
        Outpost(50);
        Assert.Equal(4, GameHandler.GetSquadList().Count);

        // Backspace: the map, with the countdown of the friendly army; F: its cursor, in slow
        // motion; C, X, Space and Z send squads X, Y, A and B where the cursor stands.
        Keys(KeyCode.Backspace);
        Assert.True(Window_Map.IsVisible_Static());
        Assert.True(Play.Until(() => MapText("FriendlyReinforcementsText").text.StartsWith("FRIENDLY REINFORCEMENTS ARRIVING IN "), 1f));
        Keys(KeyCode.F);
        Assert.Equal(.1f, Time.timeScale);
        KeyCode[] arrows = { KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow };
        float[] seconds = { 1f, .4f, .8f, .2f };
        KeyCode[] sendKeys = { KeyCode.C, KeyCode.X, KeyCode.Space, KeyCode.Z };
        List<Squad> squads = new List<Squad>();
        List<float> before = new List<float>();
        foreach (Player.GamepadButton button in new[] { Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.A, Player.GamepadButton.B }) {
            squads.Add(Squad.GetSquadWithButton(button));
        }
        for (int i = 0; i < 4; i++) {
            CampaignBattleTests.Hold(arrows[i], seconds[i]);
            Keys(sendKeys[i]);
            // Its icon on the map stands at the cursor.
            Vector2 cursor = EngineLoop.Find("UI/UICanvas/Window_Map/Map/Cursor").transform.localPosition;
            Assert.Equal(cursor, Play.Get<RectTransform>("UI/UICanvas/Window_Map/Map/SquadIconContainer/Squad_" + squads[i].GetGamepadButton()).anchoredPosition);
            before.Add(squads[i].GetUnitRatioAtPosition(squads[i].GetMoveTo(), 60f));
        }
        Keys(KeyCode.Backspace);
        Assert.False(Window_Map.IsVisible_Static());
        Assert.Equal(1f, Time.timeScale);
        // Each squad's soldiers walk to their point, south of the wall.
        Play.Until(() => false, 20f);
        for (int i = 0; i < 4; i++) {
            Assert.True(squads[i].GetMoveTo().y < -260f && squads[i].GetUnitRatioAtPosition(squads[i].GetMoveTo(), 60f) > before[i]);
        }
        Assert.True(CampaignBattleTests.NoException());
    }

    [Fact]
    public void DeleteCallsAFriendlyArmyNearTheFieldWhileTheCampaignRunsOnSlowed() {
        // A fight with a roaming enemy army, a small friendly one beside it.
        CampaignBattleTests.AfterTheFirstRaid(50);
        Overmap_Roamer enemy = Overmap.roamerList.Find(r => r.IsEnemy());
        Overmap.overmapPlayer.position = enemy.position + new Vector2(0f, -12f);
        Overmap_Roamer friend = FriendlyRoamer(enemy.position + new Vector2(6f, 6f));
        CampaignBattleTests.Attack();
        // The campaign runs on, slowed; the prompt offers the friendly army.
        Play.Until(() => false, 1.1f);
        Assert.Equal(Time.deltaTime * GameHandler.overmapTimerModifier, Overmap.deltaTime);
        Assert.True(GameHandler.overmapTimerModifier < .2f);
        Assert.NotNull(EngineLoop.Find("UI/UICanvas/Window_Reinforcements/PressToRequestReinforcements"));
        Assert.Null(EngineLoop.Find("UI/UICanvas/Window_Reinforcements/Container/pfWindow_Reinforcements_RoamerFriendly(Clone)"));

        // Delete: it comes, listed with its countdown, and joins with its 10 soldiers.
        Keys(KeyCode.Delete);
        Assert.Equal(Overmap_Roamer.State.GoingToReinforceNode, friend.state);
        Play.Until(() => false, 1.1f);
        Assert.Null(EngineLoop.Find("UI/UICanvas/Window_Reinforcements/PressToRequestReinforcements"));
        Text timer = Play.Get<Text>("UI/UICanvas/Window_Reinforcements/Container/pfWindow_Reinforcements_RoamerFriendly(Clone)/Timer");
        int seconds = int.Parse(timer.text);
        Play.Until(() => false, 2f);
        Assert.True(int.Parse(timer.text) < seconds);
        int soldiers = 0;
        Assert.True(Play.Until(() => {
            if (Play.Get<Text>("UI/UICanvas/Window_Info/Message").text == "Friendlies reinforced with 10 units!") return true;
            soldiers = CampaignBattleTests.Soldiers(false);
            return false;
        }, 20f));
        Assert.Equal(soldiers + 10, CampaignBattleTests.Soldiers(false));
        Assert.True(CampaignBattleTests.NoException());
    }

    [Fact]
    public void AnEnemyKnightThatLosesThePlayerGivesUpItsPlaceAmongHisAttackers() {
        // A roaming enemy knight with one soldier, the player with one; past the knight's intro the
        // player strikes the enemy soldier down.
        CampaignBattleTests.AfterTheFirstRaid(1);
        Overmap_Hero enemy = Overmap.heroList.Find(hero => hero.IsEnemy() && hero.GetArmy().soldierAmount == 50);
        enemy.GetArmy().soldierAmount = 1;
        Overmap.overmapPlayer.position = enemy.position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        CampaignBattleTests.Attack();
        Player.instance.b_Invulnerable = true;
        Hero knight = Hero.instanceList.Find(hero => hero.IsEnemy());
        for (int i = 0; i < 100 && !Hero_Intro.IsActive(); i++) CampaignBattleTests.WalkInBattle(knight.GetPosition(), .1f);
        Assert.True(Play.Until(() => !Hero_Intro.IsActive(), 2.5f));
        Transform player = Player.instance.GetTransform();
        for (int i = 0; i < 100 && Unit.enemyList.Count > 0; i++) {
            player.position = Unit.enemyList[0].GetPosition() + new Vector3(0f, -15f);
            Keys(KeyCode.C, KeyCode.X);
        }

        // Kept 100 from the knight, he becomes its target, one more attacker; 250 away the knight
        // gives him up, and its place with him.
        Assert.True(Play.Until(() => {
            player.position = knight.GetPosition() + new Vector3(0f, 250f);
            return knight.target != (ITargetable)Player.instance;
        }, 20f));
        int attackers = 0;
        Assert.True(Play.Until(() => {
            if (knight.target == (ITargetable)Player.instance) return true;
            player.position = knight.GetPosition() + new Vector3(0f, 100f);
            attackers = Field<int>("attackerCount");
            return false;
        }, 5f));
        Assert.Equal(attackers + 1, Field<int>("attackerCount"));
        player.position = knight.GetPosition() + new Vector3(0f, 250f);
        Assert.True(Play.Until(() => knight.target != (ITargetable)Player.instance, 1f));
        Assert.Equal(attackers, Field<int>("attackerCount"));
        Assert.True(CampaignBattleTests.NoException());
    }

    // The buttons still to press over a knight: those shown opaque.
    static int ButtonsLeft(Hero knight) {
        int left = 0;
        foreach (Transform button in knight.transform.Find("HealthButtons")) {
            if (button.GetComponent<SpriteRenderer>().color.a >= 1f) left++;
        }
        return left;
    }

    // Where the knight's blue shield faces.
    static Vector3 ShieldDir(Hero knight) {
        return MyUtils.GetVectorFromAngle((int)knight.transform.Find("InvulnerableAngle").localEulerAngles.z);
    }

    // From behind it, the right button (C or X, as the icon shows) takes one off; a finished row
    // costs it 10 health and a new row comes, until it falls.
    static void StrikeDown(Hero knight) {
        Transform player = Player.instance.GetTransform();
        for (int i = 0; i < 200 && !knight.IsDead(); i++) {
            player.position = knight.GetPosition() - ShieldDir(knight) * 20f;
            int left = ButtonsLeft(knight);
            Keys(KeyCode.C);
            if (ButtonsLeft(knight) == left) Keys(KeyCode.X);
        }
    }

    [Fact]
    public void EnemyKnightsIntroThenItsButtonsFallFromOutsideItsShieldUntilItDiesAndComesBackWhileAnAlliedKnightFights() {
        // A roaming enemy knight already fighting a knight of the player's side: the player joins
        // that fight, kept from harm as the opening tutorial keeps him.
        CampaignBattleTests.AfterTheFirstRaid(150);
        Overmap_Hero enemy = Overmap.heroList.Find(hero => hero.IsEnemy() && hero.GetArmy().soldierAmount == 50);
        Overmap_Hero ally = new Overmap_Hero(enemy.position + new Vector2(5f, 0f), false, 50, Overmap.regionList[0], 0);
        Overmap.heroList.Add(ally);
        Overmap_Battle.BeginBattle(ally, enemy);
        Overmap.overmapPlayer.position = enemy.position + new Vector2(0f, -5f);
        Play.Until(() => false, .1f);
        CampaignBattleTests.Attack();
        Player.instance.b_Invulnerable = true;
        Hero knight = Hero.instanceList.Find(hero => hero.IsEnemy());
        Hero allied = Hero.instanceList.Find(hero => !hero.IsEnemy());
        Assert.NotNull(allied);

        // The knight's intro plays as it comes into view.
        for (int i = 0; i < 100 && !Hero_Intro.IsActive(); i++) CampaignBattleTests.WalkInBattle(knight.GetPosition(), .1f);
        Assert.True(Play.Until(() => !Hero_Intro.IsActive(), 2.5f));

        // Struck from inside its shield, it throws the player back 5 and its buttons stay.
        Transform player = Player.instance.GetTransform();
        player.position = knight.GetPosition() + ShieldDir(knight) * 20f;
        int left = ButtonsLeft(knight);
        Keys(KeyCode.C);
        Assert.Equal(25f, Vector3.Distance(player.position, knight.GetPosition()), 1);
        Assert.Equal(left, ButtonsLeft(knight));

        StrikeDown(knight);
        Assert.True(knight.IsDead());
        // Fallen, it waits at its spawn, hidden, and comes back whole after 10 s.
        Vector3 spawn = knight.GetPosition();
        Assert.Equal(Vector3.zero, knight.transform.localScale);
        Assert.False(Play.Until(() => !knight.IsDead(), 9.5f));
        Assert.True(Play.Until(() => !knight.IsDead(), 1f));
        Assert.Equal((spawn, Vector3.one), (knight.GetPosition(), knight.transform.localScale));
        // The allied knight strikes down enemy soldiers on his own.
        MapResults.HeroStats allyStats = MapResults.heroStatsList.Find(stats => stats.overmapHero == ally);
        Assert.True(Play.Until(() => allyStats.kills > 0, 60f));

        // Won, the enemy knight down again: the results' kills (soldiers', the player's, each
        // knight's) add up to each side's losses.
        StrikeDown(knight);
        GameHandler.mapArmiesFighting.GetArmy(true).soldierAmount = 0;
        Assert.True(Play.Until(() => {
            foreach (Unit unit in Unit.enemyList.ToArray()) unit.Damage(Player.instance, new Damage_Info(0, 99, 99, 99, 99, 99));
            return MapResults.IsMapOver();
        }, 1f));
        MapResults.HeroStats enemyStats = MapResults.heroStatsList.Find(stats => stats.overmapHero == enemy);
        Assert.Equal((MapResults.enemyDeaths + enemyStats.deaths, MapResults.friendlyDeaths + MapResults.playerDeaths + allyStats.deaths),
            (MapResults.friendlyKills + MapResults.playerKills + allyStats.kills, MapResults.enemyKills + enemyStats.kills));
        Assert.True(CampaignBattleTests.NoException());
    }
}
