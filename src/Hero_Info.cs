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
    }

    public static string GetRandomHeroName() {
        throw new NotImplementedException();
    }

    public static Hero_Info GetPresetHero(Hero_Info.Preset_Hero presetHero) {
        throw new NotImplementedException();
    }

    private List<Hero_ActionInfo> heroActionInfoList = new List<Hero_ActionInfo>();

    public string Name;
    public int level;
    public bool isEnemy;
    public GameState.Skeleton skeleton;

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

    public Hero_Info(Overmap_Hero overmapHero, bool isEnemy) {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Sets the level and the health, defense, speed and attack levels, and the battle numbers
    /// that follow from them.
    /// </summary>
    public void Setup(int level, int health, int defense, int speed, int attack) {
        throw new NotImplementedException();
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool HasSquad() {
        throw new NotImplementedException();
    }

    public Texture2D GetSkeletonSpriteSheet() {
        return skeleton.spriteSheet;
    }

    public float GetMovementSpeed_FootstepSoundPitch() {
        throw new NotImplementedException();
    }

    // Stat bars, 0..1

    public float GetLevelHealthNorm() {
        throw new NotImplementedException();
    }

    public float GetLevelSpeedNorm() {
        throw new NotImplementedException();
    }

    public float GetLevelDefenseNorm() {
        throw new NotImplementedException();
    }

    public float GetLevelAttackNorm() {
        throw new NotImplementedException();
    }

    // Actions

    public void AddHeroActionInfo(Hero_ActionInfo.Type actionType) {
        heroActionInfoList.Add(new Hero_ActionInfo(actionType));
    }

    public Hero_Action SpawnHeroAction(Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        throw new NotImplementedException();
    }

    // Save

    public static string Save_Static(Hero_Info heroInfo) {
        return heroInfo.Save();
    }

    public string Save() {
        throw new NotImplementedException();
    }

    public static Hero_Info Load(string save) {
        throw new NotImplementedException();
    }
}
