using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lasting description of a knight: name, level, the four stat levels and the battle numbers
/// Hero reads from them, the skeleton it wears and its special actions. Saved with its node or
/// overmap hero.
/// </summary>
public class Hero_Info {

    /// <summary>
    /// The fixed knights a node holds per upgrade level (OvermapNode_Info.nodeHeroes). Stored by
    /// name in the node data and the saves.
    /// </summary>
    public enum Preset_Hero {
        Captain,
        Commander,
    }

    /// <summary>
    /// Stat levels run from 0 to this; the stat bars show a level against it.
    /// </summary>
    private const int STAT_LEVEL_MAX = 9;

    private static string[] firstNames = new string[] {
        "Aldric", "Bertram", "Cedric", "Duncan", "Edmund", "Fenwick", "Godfrey", "Harold",
        "Ivor", "Jasper", "Leofric", "Osric", "Percival", "Roland", "Tristan", "Wystan",
    };
    private static string[] lastNames = new string[] {
        "the Bold", "the Grey", "of the Vale", "Ironhand", "Stormborn", "the Just", "Oakheart", "the Young",
    };

    public static string GetRandomHeroName() {
        return "Sir " + firstNames[UnityEngine.Random.Range(0, firstNames.Length)] + " " + lastNames[UnityEngine.Random.Range(0, lastNames.Length)];
    }

    /// <summary>
    /// A node's garrison knight, on the enemy side.
    /// </summary>
    public static Hero_Info GetPresetHero(Hero_Info.Preset_Hero presetHero) {
        Hero_Info heroInfo = new Hero_Info(null, true);
        switch (presetHero) {
            default:
            case Preset_Hero.Captain:   heroInfo.Setup(2, 2, 2, 2, 2); break;
            case Preset_Hero.Commander: heroInfo.Setup(5, 5, 5, 5, 5); break;
        }
        return heroInfo;
    }

    private List<Hero_ActionInfo> heroActionInfoList = new List<Hero_ActionInfo>();

    public string Name;
    public int level;
    public bool isEnemy;
    public GameState.Skeleton skeleton;

    private int healthLevel;
    private int defenseLevel;
    private int speedLevel;
    private int attackLevel;

    // Battle numbers, read by Hero
    public int health;
    public int heroHealthSize;
    public int healthAmountPerCombo;
    public int invulnAngle;
    public float invulnAngleRandomRange;
    public float invulnAngleRefreshTimer;
    public float respawnTimer;
    public float speed;
    public int squadMaxUnitAmount;
    public Damage_Info damageInfo;

    /// <summary>
    /// A new knight with a random name, wearing its overmap hero's skeleton, or a new one of its
    /// side without an overmap hero (recruits and node knights).
    /// </summary>
    public Hero_Info(Overmap_Hero overmapHero, bool isEnemy) {
        this.isEnemy = isEnemy;
        Name = GetRandomHeroName();
        skeleton = overmapHero != null ? overmapHero.skeleton : new GameState.Skeleton(isEnemy);
        Setup(0, 0, 0, 0, 0);
    }

    /// <summary>
    /// Sets the level and the health, defense, speed and attack levels, and the battle numbers
    /// that follow from them.
    /// </summary>
    public void Setup(int level, int health, int defense, int speed, int attack) {
        this.level = level;
        healthLevel = health;
        defenseLevel = defense;
        speedLevel = speed;
        attackLevel = attack;

        this.health = 40 + health * 10;
        heroHealthSize = 3 + defense / 2;
        healthAmountPerCombo = 10;
        invulnAngle = 90 + defense * 10;
        invulnAngleRandomRange = 20f;
        invulnAngleRefreshTimer = 5f - defense * .3f;
        respawnTimer = 10f;
        this.speed = 50f + speed * 3f;
        squadMaxUnitAmount = level * 2;
        damageInfo = new Damage_Info(10 + attack * 2, 1 + attack / 3, 1 + attack / 3, 1 + attack / 3, 1, 1 + attack / 3);
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool HasSquad() {
        return squadMaxUnitAmount > 0;
    }

    public Texture2D GetSkeletonSpriteSheet() {
        return skeleton.spriteSheet;
    }

    /// <summary>
    /// Faster knights step faster: 1 at the walk speed 60.
    /// </summary>
    public float GetMovementSpeed_FootstepSoundPitch() {
        return speed / 60f;
    }

    // Stat bars, 0..1

    public float GetLevelHealthNorm() {
        return healthLevel * 1f / STAT_LEVEL_MAX;
    }

    public float GetLevelSpeedNorm() {
        return speedLevel * 1f / STAT_LEVEL_MAX;
    }

    public float GetLevelDefenseNorm() {
        return defenseLevel * 1f / STAT_LEVEL_MAX;
    }

    public float GetLevelAttackNorm() {
        return attackLevel * 1f / STAT_LEVEL_MAX;
    }

    // Actions

    public void AddHeroActionInfo(Hero_ActionInfo.Type actionType) {
        heroActionInfoList.Add(new Hero_ActionInfo(actionType));
    }

    /// <summary>
    /// One of the knight's special actions at random; a knight without any swings its sword.
    /// </summary>
    public Hero_Action SpawnHeroAction(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        Hero_ActionInfo actionInfo = heroActionInfoList.Count > 0 ? heroActionInfoList[UnityEngine.Random.Range(0, heroActionInfoList.Count)] : null;
        return new Hero_Action(hero, unitAnimation, target, actionInfo);
    }

    // Save

    public static string Save_Static(Hero_Info heroInfo) {
        return heroInfo.Save();
    }

    public string Save() {
        string[] content = new string[] {
            Name,
            isEnemy ? "1" : "0",
            "" + level,
            "" + healthLevel,
            "" + defenseLevel,
            "" + speedLevel,
            "" + attackLevel,
            skeleton.Save(),
            MyUtils.Save_List<Hero_ActionInfo>(heroActionInfoList, actionInfo => "" + actionInfo.type, "#HEROACTIONLIST#"),
        };
        return string.Join("#HEROINFO#", content);
    }

    public static Hero_Info Load(string save) {
        string[] content = MyUtils.SplitString(save, "#HEROINFO#");
        Hero_Info heroInfo = new Hero_Info(null, content[1] == "1");
        heroInfo.Name = content[0];
        heroInfo.Setup(int.Parse(content[2]), int.Parse(content[3]), int.Parse(content[4]), int.Parse(content[5]), int.Parse(content[6]));
        heroInfo.skeleton = GameState.Skeleton.Load(content[7]);
        heroInfo.heroActionInfoList = MyUtils.Load_List<Hero_ActionInfo>(content[8], s => new Hero_ActionInfo(MyUtils.GetEnumFromString<Hero_ActionInfo.Type>(s)), "#HEROACTIONLIST#");
        return heroInfo;
    }
}
