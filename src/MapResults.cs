/*
 * Static tally for one battle. Init resets the counters and records each side's starting soldier
 * count from GameHandler.mapArmiesFighting. Trigger and the hero methods count kills and deaths
 * during the fight. ShowResults records the end counts, works out the kill totals and switches
 * windows. Gold and experience are worked out from the same counters by separate calls. Init must
 * run before AddOvermapHero, since it creates heroStatsList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MapResults {

    public static int friendlyKills;
    public static int friendlyDeaths;
    public static int enemyKills;
    public static int enemyDeaths;
    public static int playerKills;
    public static int playerDeaths;
    public static int friendlyArmyStart;
    public static int friendlyArmyEnd;
    public static int enemyArmyStart;
    public static int enemyArmyEnd;
    public static int goldScavengedAmount;
    public static int experienceGained;
    /// <summary>
    /// Set to false by Init and to true by ShowResults, and reported by IsMapOver.
    /// </summary>
    public static bool resultsVisible;

    public static List<HeroStats> heroStatsList;

    public static bool friendlyWin;

    public enum Type {
        FriendlyKill,
        FriendlyDeath,
        EnemyKill,
        EnemyDeath,
        PlayerKill,
        PlayerDeath,
    }

    public class HeroStats {
        public Overmap_Hero overmapHero;
        public int kills;
        public int deaths;
        public HeroStats(Overmap_Hero overmapHero) {
            this.overmapHero = overmapHero;
            kills = deaths = 0;
        }
        public void AddKill() {
            kills++;
        }
        public void AddDeath() {
            deaths++;
        }
    }

    /// <summary>
    /// Holds values only. No method shown here fills them.
    /// </summary>
    public class ExperienceAnim {
        public int startLevelExp;
        public int startLevel;
        public int comboPoints;
        public int upgradePoints;
        public int lastLevel;
        public string extraMessage;
        public ExperienceAnim() {
            extraMessage = string.Empty;
        }
    }
    public static ExperienceAnim experienceAnim;

    public static void Init() {
        resultsVisible = false;
        friendlyKills = 0;
        friendlyDeaths = 0;
        enemyKills = 0;
        enemyDeaths = 0;
        playerKills = 0;
        playerDeaths = 0;
        experienceGained = 0;
        // Needs GameHandler.mapArmiesFighting to be set before Init.
        friendlyArmyStart = GameHandler.mapArmiesFighting.armyPlayer.soldierAmount;
        enemyArmyStart = GameHandler.mapArmiesFighting.armyEnemy.soldierAmount;
        goldScavengedAmount = 0;
        heroStatsList = new List<HeroStats>();
    }

    public static void Trigger(Type type) {
        switch (type) {
            case Type.FriendlyKill: friendlyKills++; break;
            case Type.FriendlyDeath: friendlyDeaths++; break;
            case Type.EnemyKill: enemyKills++; break;
            case Type.EnemyDeath: enemyDeaths++; break;
            case Type.PlayerKill: playerKills++; break;
            case Type.PlayerDeath: playerDeaths++; break;
        }
    }

    public static void AddGoldScavengedAmount(int amount) {
        goldScavengedAmount += amount;
    }

    /// <summary>
    /// enemyDeaths times the scavenging rate, rounded and added to any amount already stored, so a
    /// second call adds it again. For example, 13 deaths at 1.5 gives 19.5, which rounds to 20.
    /// </summary>
    public static void CalculateGoldScavengedPerKill() {
        goldScavengedAmount += Mathf.RoundToInt(enemyDeaths * GameState.overmapUpgrades.GetScavenging());
    }

    public static void CalculatePlayerExperience() {
        // The second argument is the enemy deaths not counted as player kills.
        experienceGained = GameState.playerInfo.CalculatePlayerExperience(playerKills, enemyDeaths - playerKills);
    }

    public static void ShowResults() {
        friendlyArmyEnd = GameHandler.mapArmiesFighting.armyPlayer.soldierAmount;
        enemyArmyEnd = GameHandler.mapArmiesFighting.armyEnemy.soldierAmount;

        // Replaces whatever Trigger counted for EnemyKill and FriendlyKill. For example,
        // friendlyDeaths 10, playerDeaths 2, enemyDeaths 30 and playerKills 8 give enemyKills 12
        // and friendlyKills 22. A friendly hero with 5 kills and 1 death then moves these to
        // friendlyKills 17 and enemyKills 13.
        enemyKills = friendlyDeaths + playerDeaths;
        friendlyKills = enemyDeaths - playerKills;
        
        // A hero's kills count against his own side's total and his deaths toward the other's, as
        // the player's do.
        foreach(HeroStats heroStats in heroStatsList) {
            if (heroStats.overmapHero.IsEnemy()) {
                enemyKills -= heroStats.kills;
                friendlyKills += heroStats.deaths;
            } else {
                friendlyKills -= heroStats.kills;
                enemyKills += heroStats.deaths;
            }
        }

        resultsVisible = true;

        Window_Map.Hide();
        Window_MapResults.Show();
    }

    public static bool IsMapOver() {
        return resultsVisible;
    }

    public static void AddOvermapHero(Overmap_Hero overmapHero) {
        heroStatsList.Add(new HeroStats(overmapHero));
    }

    /// <summary>
    /// Matches by reference and updates every matching entry. A hero that was never added gets
    /// nothing.
    /// </summary>
    public static void AddKillOvermapHero(Overmap_Hero overmapHero) {
        for (int i=0; i<heroStatsList.Count; i++) {
            if(heroStatsList[i].overmapHero == overmapHero) {
                heroStatsList[i].AddKill();
            }
        }
    }

    public static void AddDeathOvermapHero(Overmap_Hero overmapHero) {
        for (int i=0; i<heroStatsList.Count; i++) {
            if(heroStatsList[i].overmapHero == overmapHero) {
                heroStatsList[i].AddDeath();
            }
        }
    }

}
