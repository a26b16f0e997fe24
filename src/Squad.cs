using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of units in battle: a player squad bound to a gamepad button (sent by the battle map),
/// or an enemy knight's follower squad. Its headquarters fills it with units.
/// </summary>
public class Squad {

    private static List<Squad> squadList;

    public static void Init_Static() {
        squadList = new List<Squad>();
    }

    public static Squad GetSquadWithButton(Player.GamepadButton gamepadButton) {
        foreach (Squad squad in squadList) {
            if (squad.gamepadButton == gamepadButton) {
                return squad;
            }
        }
        return null;
    }

    private Player.GamepadButton gamepadButton;
    private Color squadColor;
    private Headquarters headquarters;
    private Unit.BehaviourType behaviourType;
    private IFollowable followable;
    private Vector3 moveTo;
    private int squadMaxAmount;
    private List<Hero> heroList = new List<Hero>();

    public Squad(Player.GamepadButton gamepadButton, Color squadColor) {
        this.gamepadButton = gamepadButton;
        this.squadColor = squadColor;
        squadList.Add(this);
    }

    public Player.GamepadButton GetGamepadButton() {
        return gamepadButton;
    }

    public void SetHeadquarters(Headquarters headquarters) {
        this.headquarters = headquarters;
    }

    public bool IsEnemy() {
        return headquarters.IsEnemy();
    }

    public void SetBehaviourType(Unit.BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
    }

    public void SetFollowable(IFollowable followable) {
        this.followable = followable;
    }

    public void SetMoveTo(Vector3 moveTo) {
        this.moveTo = moveTo;
    }

    public Vector3 GetMoveTo() {
        return moveTo;
    }

    public Vector3 GetPosition() {
        throw new NotImplementedException();
    }

    public void SetSquadMaxAmount(int squadMaxAmount) {
        this.squadMaxAmount = squadMaxAmount;
    }

    public int GetSquadMaxAmount() {
        return squadMaxAmount;
    }

    // Units

    public bool NeedsUnits() {
        throw new NotImplementedException();
    }

    public void ReceiveReassignedUnit(Unit unit) {
        throw new NotImplementedException();
    }

    public void TriggerSpawnSquadReinforcements(int unitsPerSpawnWave, ref int spawnedAmount) {
        throw new NotImplementedException();
    }

    public void TeleportToBehaviourPosition() {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Fraction of the squad's units near its own move-to point.
    /// </summary>
    public float GetUnitRatioAtPosition() {
        throw new NotImplementedException();
    }

    public float GetUnitRatioAtPosition(Vector3 position, float range) {
        throw new NotImplementedException();
    }

    // Heroes

    public void AddHeroToSquad(Hero hero) {
        heroList.Add(hero);
    }

    public bool IsHeroSquad() {
        throw new NotImplementedException();
    }

    public Hero GetHero() {
        throw new NotImplementedException();
    }

    public Vector3 GetHeroMoveTo(Hero hero) {
        throw new NotImplementedException();
    }
}
