using System.Collections.Generic;
using myNameSpace;
using UnityEngine;

/// <summary>
/// Building that the Player can harvest Resources from
/// </summary>
public class Building_Resources : Building {

    /// <summary>
    /// Filled in Setup rather than Awake, so only buildings that have been set up appear here.
    /// </summary>
    public static List<Building_Resources> resourcesInstanceList;


    public bool playerIsHarvesting;
    private float harvestingTimer;


    public static void Init_Static() {
        resourcesInstanceList = new List<Building_Resources>();
    }

    /// <summary>
    /// Harvesting takes one health point per second, so 10 health lasts about 10 seconds.
    /// </summary>
    public override void Setup(bool m_isEnemy) {
        harvestingTimer = 1f;

        resourcesInstanceList.Add(this);

        healthMax = 10;
        // Neutral buildings are skipped by Building.GetTarget.
        m_isNeutral = true;
        base.Setup(m_isEnemy);

        // Resources with different sprites for minimap
        transform.Find("Minimap").GetComponent<SpriteRenderer>().material = SpriteHolder.GetMaterial("MinimapYellow");
    }

    public override float GetSize() {
        return 6f;
    }

    public override int GetPriority() {
        return 90;
    }

    protected override void Update() {
        if (playerIsHarvesting) {
            harvestingTimer -= Time.deltaTime;
            if (harvestingTimer <= 0) {
                // Adding one second keeps the overshoot, so harvests stay about one second apart.
                harvestingTimer++;
                Harvest();
            }
        }
    }

    /// <summary>
    /// Resetting to 1 means the first harvest comes one full second after starting.
    /// </summary>
    public void PlayerStartHarvesting() {
        playerIsHarvesting = true;
        harvestingTimer = 1f;
    }

    public void PlayerStopHarvesting() {
        playerIsHarvesting = false;
    }

    public void Harvest() {
        health--;
        Event_Speaker.Broadcast(Event_Trigger.Resources_Harvested);
        if (health > 0) {
            UpdateVisualHealth();
        } else {
            Event_Speaker.Broadcast(Event_Trigger.Resources_Building_Depleted, this);
            Demolish();
        }
    }


    /// <summary>
    /// Unlike the base version, this does not notify a capture point or broadcast
    /// Building_Demolished; the depletion event in Harvest is sent instead.
    /// </summary>
    public override void Demolish() {
        dead = true;
        instanceList.Remove(this);
        resourcesInstanceList.Remove(this);
        Destroy(gameObject);
    }


    /// <summary>
    /// Randomly spawned inside each Zone
    /// </summary>
    public static void SpawnAllBuildingResources(List<List<Vector3>> allRoamPositionsLists) {
        // Picks five distinct positions per list from a copy, then pushes each 8 to 40 units in a
        // random direction. Each list needs at least five positions, or indexing the emptied copy
        // throws.
        foreach (List<Vector3> roamPositionList in allRoamPositionsLists) {
            List<Vector3> tmpList = new List<Vector3>(roamPositionList);
            for (int i = 0; i < 5; i++) {
                int rnd = Random.Range(0, tmpList.Count);
                Vector3 spawnPosition = tmpList[rnd];
                tmpList.RemoveAt(rnd);

                spawnPosition += new Vector3(Random.Range(-1, 1f), Random.Range(-1, 1f)).normalized * Random.Range(8f, 40f);
                Transform buildingTransform = Instantiate(GameHandler.pfBuilding_Resources, spawnPosition, Quaternion.identity).transform;
                Building_Resources building_Resources = buildingTransform.GetComponent<Building_Resources>();
                building_Resources.Setup(false);
            }
        }
    }
}
