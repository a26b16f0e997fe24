/*
 * Models a map capture point that owns outpost buildings, links to neighbouring points and changes
 * sides once all its buildings are dead. Each new instance adds itself to a static list, so
 * Init_Static must run before any point is constructed and SetupLinks only after all points exist,
 * because link names resolve against that list. Buildings report back through BuildingDisabled,
 * which starts a five-second timer counted down by Static_Update. GetCaptured then switches the
 * side, rebuilds non-turret buildings on some map types and broadcasts the capture. Units also ask
 * the point for roam and defender positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;

public class CapturePoint : ICapturePointLink {

    /// <summary>
    /// Construction data; links holds comma-separated point names or the tokens HA and HD, and is
    /// empty when not given.
    /// </summary>
    public class Info {
        public Vector3 pos;
        public string Name;
        public string links;

        public Info(Vector3 pos, string Name) {
            this.pos = pos;
            this.Name = Name;
            this.links = string.Empty;
        }

        public Info(Vector3 pos, string Name, string links) {
            this.pos = pos;
            this.Name = Name;
            this.links = links;
        }
    }

    /// <summary>
    /// Every constructed point, reset by Init_Static and walked by SetupLinks and Static_Update.
    /// </summary>
    public static List<CapturePoint> instanceList;

    public Vector3 pos;
    public bool enemyControlled;
    public string Name;
    public string sLinks;
    /// <summary>
    /// Holds other CapturePoints or fixed CapturePointLink entries, compared only by side in
    /// IsLinkedToOpponent.
    /// </summary>
    public List<ICapturePointLink> links;
    public List<Building> innerBuildingList;
    public List<Vector3> roamPositions;

    private bool allBuildingsDisabled;
    private float captureTimer;
    /// <summary>
    /// Keeps the spot handed to each defender, so repeated calls for the same unit return the same
    /// position.
    /// </summary>
    private Dictionary<Unit, Vector3> defenderPositionDic;

    public CapturePoint(Info info, bool isEnemy) {
        instanceList.Add(this);
        pos = info.pos;
        enemyControlled = isEnemy;
        Name = info.Name;
        sLinks = info.links;
        links = new List<ICapturePointLink>();
        innerBuildingList = new List<Building>();
        allBuildingsDisabled = false;
        defenderPositionDic = new Dictionary<Unit, Vector3>();

        // Four tents go on the corners of a 120-unit square centred on pos; the two on the left
        // have their sprite mirrored on x.
        float f = 60f;
        Transform building;
        building = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(f, f), Quaternion.identity);
        innerBuildingList.Add(building.GetComponent<Building>());
        building = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(f, -f), Quaternion.identity);
        innerBuildingList.Add(building.GetComponent<Building>());
        building = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(-f, f), Quaternion.identity);
        building.Find("Sprite").localScale = new Vector3(-1, 1, 1);
        innerBuildingList.Add(building.GetComponent<Building>());
        building = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(-f, -f), Quaternion.identity);
        innerBuildingList.Add(building.GetComponent<Building>());
        building.Find("Sprite").localScale = new Vector3(-1, 1, 1);

        // A turret is added only when the overmap node asks for one, so the list holds four or
        // five buildings.
        if (GameHandler.overmapNode.ShouldBuildCapturePointTurret()) {
            building = Transform.Instantiate(GameHandler.pfBuilding_Turret, pos, Quaternion.identity);
            innerBuildingList.Add(building.GetComponent<Building>());
        }

        // Each building takes the point's starting side and a back-reference it uses to report
        // damage and death.
        foreach (Building b in innerBuildingList) {
            b.Setup(enemyControlled);
            b.SetCapturePoint(this);
        }
    }


    public static void Init_Static() {
        instanceList = new List<CapturePoint>();
    }

    public static void SetupLinks() {
        foreach (CapturePoint capturePoint in instanceList) {
            string[] linkStringArray = MyUtils.SplitString(capturePoint.sLinks, ",");
            foreach (string linkString in linkStringArray) {
                // HA and HD make a fixed link whose side follows whether the overmap node is
                // attacking: HA is enemy when not attacking and HD is enemy when attacking, so the
                // two always sit on opposite sides.
                switch (linkString) {
                case "HA":
                    bool isEnemyHA = !GameHandler.overmapNode.IsAttacking();
                    capturePoint.AddLink(new CapturePointLink(isEnemyHA));
                    break;
                case "HD":
                    bool isEnemyHD = GameHandler.overmapNode.IsAttacking();
                    capturePoint.AddLink(new CapturePointLink(isEnemyHD));
                    break;
                default:
                    // Any other token is matched by Name against every other point; an unknown
                    // name adds nothing, and duplicate names add a link to each match.
                    for (int i = 0; i < instanceList.Count; i++) {
                        if (instanceList[i] == capturePoint) {
                            continue;
                        }
                        if (instanceList[i].Name == linkString) {
                            capturePoint.AddLink(instanceList[i]);
                        }
                    }
                    break;
                }
            }
        }
    }

    private void AddLink(ICapturePointLink capturePointLink) {
        links.Add(capturePointLink);
    }

    /// <summary>
    /// True as soon as any link is on the other side, e.g. a friendly point linked to an enemy
    /// point or to an enemy HA/HD link.
    /// </summary>
    public bool IsLinkedToOpponent() {
        bool isEnemy = IsEnemy();
        foreach (ICapturePointLink capturePointLink in links) {
            if (capturePointLink.IsEnemy() != isEnemy) {
                return true;
            }
        }
        return false;
    }

    public bool NeedsDefending() {
        int deadBuildingAmount = 0;
        foreach (Building building in innerBuildingList) {
            // A turret below 70% health counts at once, e.g. 0.65; otherwise a single dead
            // building is enough.
            if (building is Building_Turret && building.GetHealthRatio() < .70f) {
                // Turret with low health
                return true;
            }
            if (building.IsDead()) {
                deadBuildingAmount++;
            }
        }
        if (deadBuildingAmount >= 1) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Keeps the given list itself and removes from it, in place, entries closer than 70 to the
    /// point; i-- re-checks the same index after a removal shifts later entries down.
    /// </summary>
    public void SetRoamPositions(List<Vector3> roamPositions) {
        this.roamPositions = roamPositions;
        for (int i = 0; i < roamPositions.Count; i++) {
            if (Vector3.Distance(pos, roamPositions[i]) < 70f) {
                roamPositions.RemoveAt(i);
                i--;
            }
        }
    }

    public static void Static_Update() {
        foreach (CapturePoint capturePoint in instanceList) {
            capturePoint.Update();
        }
    }

    public void Update() {
        // The timer only runs while the flag is set, and GetCaptured clears the flag, so each
        // takeover captures once.
        if (allBuildingsDisabled) {
            captureTimer -= Time.deltaTime;
            if (captureTimer <= 0f) {
                GetCaptured();
            }
        }
    }

    public bool IsEnemy() {
        return enemyControlled;
    }

    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        // The first request prefers positions within 130 of the point and falls back to any roam
        // position; later requests pick from all of them.
        if (firstRequest) {
            // Try to find a roam position very close to the point
            List<Vector3> roamList = new List<Vector3>();
            foreach (Vector3 pos in roamPositions) {
                if (Vector3.Distance(this.pos, pos) < 130f) {
                    roamList.Add(pos);
                }
            }
            if (roamList.Count == 0) {
                // Couldn't be found, give random one
                return roamPositions[UnityEngine.Random.Range(0, roamPositions.Count)];
            } else {
                // Found, give random result
                return roamList[UnityEngine.Random.Range(0, roamList.Count)];
            }
        } else {
            // Not the first request
            return roamPositions[UnityEngine.Random.Range(0, roamPositions.Count)];
        }
    }

    public Vector3 GetDefenderPosition(Unit unit) {
        Vector3 p = GetPosition();
        if (!defenderPositionDic.TryGetValue(unit, out p)) {
            // New defender?
            p = pos + (new Vector3(UnityEngine.Random.Range(-1f, +1f), UnityEngine.Random.Range(-1f, +1f))).normalized * UnityEngine.Random.Range(45f, 65f);
            defenderPositionDic[unit] = p;
        }
        return p;
    }

    public Vector3 GetPosition() {
        return pos;
    }

    public void BuildingDemolished(Building building) {
    }

    public void BuildingDisabled(Building building) {
        // The flag stays set only if every building in the list reports IsDead; a single living
        // one clears it.
        allBuildingsDisabled = true;
        foreach (Building b in innerBuildingList) {
            if (!b.IsDead()) {
                allBuildingsDisabled = false;
                break;
            }
        }

        if (allBuildingsDisabled) {
            // All Buildings disabled, start taking over
            captureTimer = 5f;
        }
    }

    public void GetCaptured() {
        enemyControlled = !enemyControlled;
        allBuildingsDisabled = false;
        // On Village and Outpost maps the buildings are left as they are; elsewhere non-turret
        // buildings are rebuilt for the new side.
        if (GameHandler.overmapNode.type != OvermapNode.Type.Village && GameHandler.overmapNode.type != OvermapNode.Type.Outpost) {
            foreach (Building building in innerBuildingList) {
                if (building is Building_Turret) {
                    continue;
                }
                building.Rebuild(enemyControlled);
            }
        }
        // Broadcast after the side has flipped, so listeners already see the new owner.
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.CapturePointTaken, this);

        Scenario_Event.Trigger(Scenario_Event.TriggerType.CapturePoint_Taken, this, false);
    }

    private Building_Spawner BuildSpawner(Vector3 pos) {
        Transform building = Transform.Instantiate(GameHandler.pfBuilding_Spawner, pos, Quaternion.identity);
        return building.GetComponent<Building_Spawner>();
    }
}
