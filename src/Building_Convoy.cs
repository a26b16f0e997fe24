/*
 * Convoy buildings keep their own list and take their health from the current overmap node.
 * AllConvoysDead scans that list, and it returns true when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class Building_Convoy : Building {

    public static List<Building_Convoy> buildingConvoyList;


    public static void Init_Static() {
        buildingConvoyList = new List<Building_Convoy>();
    }

    protected override void Awake() {
        buildingConvoyList.Add(this);
        base.Awake();
    }

    public override void Setup(bool m_isEnemy) {
        // Set before base.Setup, which copies healthMax into health.
        healthMax = GameHandler.overmapNode.GetConvoyHealth();
        base.Setup(m_isEnemy);
    }

    public override float GetSize() {
        return 25f;
    }

    public override int GetPriority() {
        return 40;
    }



    public static bool AllConvoysDead() {
        // Stops at the first convoy that is still alive.
        bool allDead = true;
        foreach (Building_Convoy buildingConvoy in buildingConvoyList) {
            if (!buildingConvoy.IsDead()) {
                allDead = false;
                break;
            }
        }
        return allDead;
    }
}
