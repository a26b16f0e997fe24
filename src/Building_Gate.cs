/*
 * Gates keep their own list, have 200 health by default, and allow up to 30 attackers. Spawn picks
 * one of three prefabs and sets the gate up. SetHealthMax can then replace both the maximum and
 * the current health.
 */
using System.Collections.Generic;
using UnityEngine;

public class Building_Gate : Building {

    public static List<Building_Gate> buildingGateList;


    public static void Init_Static() {
        buildingGateList = new List<Building_Gate>();
    }

    protected override void Awake() {
        buildingGateList.Add(this);
        base.Awake();
    }

    public override void Setup(bool m_isEnemy) {
        healthMax = 200;
        base.Setup(m_isEnemy);
    }

    /// <summary>
    /// Resets current health as well but does not refresh the health bar.
    /// </summary>
    public void SetHealthMax(int healthMax) {
        this.healthMax = healthMax;
        health = healthMax;
    }

    public override float GetSize() {
        return 15f;
    }

    public override int GetPriority() {
        return 50;
    }

    public override bool CanAddAttacker() {
        return attackerCount < 30;
    }

    public Bounds GetBoxColliderBounds() {
        return GetComponent<BoxCollider2D>().bounds;
    }





    public static Building_Gate Spawn(Vector3 pos, bool isEnemy, int gateType) {
        Transform template = GameHandler.pfBuilding_Gate_L;
        // gateType 1 gives the right gate, 2 the double gate, and any other value the left gate.
        switch (gateType) {
            case 1: template = GameHandler.pfBuilding_Gate_R; break;
            case 2: template = GameHandler.pfBuilding_Gate_Double; break;
        }

        Transform transform = Instantiate(template, pos, Quaternion.identity).transform;
        Building_Gate building_Gate = transform.GetComponent<Building_Gate>();
        building_Gate.Setup(isEnemy);
        return building_Gate;
    }
}
