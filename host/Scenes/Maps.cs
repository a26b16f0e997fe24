// The battle map prefabs, "Maps/pfMap_<NodeMap>", loaded when a node is set up: each holds Info
// (the headquarters, the player's starts, the map's bounds and, on villages and outposts, the
// capture points), a few walls, the area meshes MapAreas samples (Area_<capture point>, the HQ
// areas, SpecialAreas by the names the code reads) and, where the code reads them, Specials
// (houses, convoy carts, the castle's gates and side passages).
using UnityEngine;

public static class Maps {

    // Layers of the map areas (seen by MapAreas' camera) and of the obstacles (walls, gates).
    public const int LayerAreas = 10;
    public const int LayerObstacles = 8;

    public static void Register() {
        EngineLoop.resources["Maps/pfMap_Tutorial"] = Tutorial;
        EngineLoop.resources["Maps/pfMap_Village_1"] = () => Village("pfMap_Village_1");
        EngineLoop.resources["Maps/pfMap_Village_Tutorial"] = () => Village("pfMap_Village_Tutorial");
        EngineLoop.resources["Maps/pfMap_Outpost_1"] = Outpost;
        EngineLoop.resources["Maps/pfMap_Castle_1"] = () => Castle("pfMap_Castle_1", true);
        EngineLoop.resources["Maps/pfMap_Castle_Small"] = () => Castle("pfMap_Castle_Small", false);
        EngineLoop.resources["Maps/pfMap_Convoy_1"] = Convoy;
        EngineLoop.resources["Maps/pfMap_Wilderness_1"] = () => Wilderness("pfMap_Wilderness_1", 450, 350, 270);
        EngineLoop.resources["Maps/pfMap_Wilderness_Small"] = () => Wilderness("pfMap_Wilderness_Small", 300, 300, 220);
        EngineLoop.resources["Maps/pfMap_Wilderness_Medium"] = () => Wilderness("pfMap_Wilderness_Medium", 450, 350, 270);
        EngineLoop.resources["Maps/pfMap_Wilderness_Large"] = () => Wilderness("pfMap_Wilderness_Large", 550, 400, 320);
    }

    // The opening tutorial's castle: a corridor between two walls runs north from the throne room
    // (the player starts at 0,300) past the courtyard battle, walled off to its west, to the way
    // out at 0,1090.
    static Object Tutorial() {
        Transform map = Map("pfMap_Tutorial", 0, 200, 0, 1050, 0, 300, 0, 1050, -300, 100, 300, 1200);
        Transform walls = map.Find("WallContainer");
        Wall(walls, -70, 650, 20, 1100);
        Wall(walls, 70, 650, 20, 900);

        Transform areas = map.Find("MapAreas");
        Area("HQ_Attacker", areas, -50, 150, 50, 290);
        Area("HQ_Defender", areas, -50, 950, 50, 1150);
        Transform special = Group("SpecialAreas", areas);
        Area("Courtyard", special, -280, 550, -100, 900);
        Area("ThroneRoom", special, -50, 150, 50, 290);
        Area("CourtyardPassage", special, -50, 300, 50, 700);
        Area("Outside", special, -50, 950, 50, 1150);
        return map.gameObject;
    }

    // A village raided from the west: the attackers' camp stands before a fence, within reach of
    // the first point's defenders (West, linked to the attackers' side) beyond its gap; East is
    // linked to the defenders' camp; three houses stand between them.
    static Object Village(string name) {
        Transform map = Map(name, -300, 0, 420, 0, -330, 0, 380, 0, -500, -300, 500, 300);
        CapturePoint(map, "West", -80, 0, "HA,East");
        CapturePoint(map, "East", 220, 0, "West,HD");
        Transform walls = map.Find("WallContainer");
        Wall(walls, -180, 180, 20, 240);
        Wall(walls, -180, -180, 20, 240);

        Transform areas = map.Find("MapAreas");
        Area("Area_West", areas, -160, -200, 40, 200);
        Area("Area_East", areas, 100, -200, 340, 200);
        Area("HQ_Attacker", areas, -440, -120, -220, 120);
        Area("HQ_Defender", areas, 340, -120, 490, 120);

        Transform houses = Group("Houses", Group("Specials", map));
        Point("House_1", houses, 60, 200);
        Point("House_2", houses, 60, -200);
        Point("House_3", houses, 330, 180);
        return map.gameObject;
    }

    // An outpost attacked from the south: a wall with a gap, the points South and North.
    static Object Outpost() {
        Transform map = Map("pfMap_Outpost_1", 0, -420, 0, 420, 0, -380, 0, 380, -400, -500, 400, 500);
        CapturePoint(map, "South", 0, -120, "HA,North");
        CapturePoint(map, "North", 0, 180, "South,HD");
        Transform walls = map.Find("WallContainer");
        Wall(walls, -230, -260, 340, 20);
        Wall(walls, 230, -260, 340, 20);

        Transform areas = map.Find("MapAreas");
        Area("Area_South", areas, -200, -240, 200, 20);
        Area("Area_North", areas, -200, 60, 200, 320);
        Area("HQ_Attacker", areas, -200, -490, 200, -330);
        Area("HQ_Defender", areas, -200, 330, 200, 490);
        return map.gameObject;
    }

    // A castle attacked from the south, its courtyard around 0,0: walls across the map with a gate
    // line each, the outer one (Gate_11, Gate_12), the inner city's (Gate_21, Gate_22) on the big
    // castle only, and the courtyard's double gate (Gate_31). Defenders hold each part over 130
    // units behind its gate, so attackers at a closed gate find the gate first. The side passages
    // pair a spot on each side of the walls.
    static Object Castle(string name, bool innerCity) {
        float outerWall = innerCity ? -720 : -460;
        Transform map = Map(name, 0, outerWall - 140, 0, 0, 0, outerWall - 100, 0, -20, -300, outerWall - 200, 300, 80);
        Transform walls = map.Find("WallContainer");
        Transform specials = Group("Specials", map);
        GateLine(walls, specials, outerWall, "Gate_11", "Gate_12");
        if (innerCity) GateLine(walls, specials, -460, "Gate_21", "Gate_22");
        GateLine(walls, specials, -180, "Gate_31", null);
        Group("CastleSidePassages", specials);
        Point("SidePasage_ThroneRoom-Courtyard", specials, 200, 70);
        Point("SidePasage_Courtyard-ThroneRoom", specials, 200, 10);
        Point("SidePasage_Courtyard-InnerCastle", specials, -250, -150);
        Point("SidePasage_InnerCastle-Courtyard", specials, -250, -210);
        Point("SidePasage_InnerCastle-OuterCastle", specials, -250, outerWall + 30);
        Point("SidePasage_OuterCastle-InnerCastle", specials, -250, outerWall - 30);

        Transform areas = map.Find("MapAreas");
        Area("HQ_Attacker", areas, -150, outerWall - 190, 150, outerWall - 90);
        Area("HQ_Defender", areas, -250, -40, 250, 60);
        Transform special = Group("SpecialAreas", areas);
        Area("OuterCityAttack", special, -150, outerWall - 120, 150, outerWall - 30);
        Area("OuterCity", special, -250, outerWall + 140, 250, outerWall + 200);
        Area("DefenderSpawnOuterCity", special, -250, outerWall + 140, 250, outerWall + 200);
        if (innerCity) {
            Area("InnerCityAttack", special, -150, -550, 150, -490);
            Area("InnerCity", special, -250, -330, 250, -230);
            Area("DefenderSpawnInnerCity", special, -250, -330, 250, -230);
        }
        Area("CourtyardAttack", special, -150, -250, 150, -200);
        Area("Courtyard", special, -250, -40, 250, 60);
        Area("DefenderSpawnCourtyard", special, -250, -40, 250, 60);
        return map.gameObject;
    }

    // A wall across the castle at y, open in the middle for a gate or a pair of gates (their
    // markers; the game puts the gates there).
    static void GateLine(Transform walls, Transform specials, float y, string gate, string gateRight) {
        Wall(walls, -170, y, 260, 20);
        Wall(walls, 170, y, 260, 20);
        if (gateRight == null) {
            Point(gate, specials, 0, y);
        } else {
            Point(gate, specials, -20, y);
            Point(gateRight, specials, 20, y);
        }
    }

    // A convoy halted at 0,0: three carts, the defenders' camp around them, the attackers' ring
    // (the game's, 450 out) and two rocks.
    static Object Convoy() {
        Transform map = Map("pfMap_Convoy_1", 0, 0, 0, 0, 0, -420, 0, -40, -550, -550, 550, 550);
        Transform walls = map.Find("WallContainer");
        Wall(walls, -300, 200, 60, 60);
        Wall(walls, 300, -200, 60, 60);
        Transform specials = Group("Specials", map);
        Point("Convoy_1", specials, -80, -8);
        Point("Convoy_2", specials, 20, 58);
        Point("Convoy_3", specials, 65, -54);

        Transform areas = map.Find("MapAreas");
        Area("HQ_Attacker", areas, -150, -150, 150, 150);
        Area("HQ_Defender", areas, -150, -150, 150, 150);
        Area("RoamPositions", Group("SpecialAreas", areas), -200, -200, 200, 200);
        return map.gameObject;
    }

    // Open ground, 2 x halfWidth by 2 x halfHeight: the two lines face each other hqY above and
    // below the middle, with two rocks between them.
    static Object Wilderness(string name, float halfWidth, float halfHeight, float hqY) {
        Transform map = Map(name, 0, -hqY, 0, hqY, 0, 40 - hqY, 0, hqY - 40, -halfWidth, -halfHeight, halfWidth, halfHeight);
        Transform walls = map.Find("WallContainer");
        Wall(walls, -150, 0, 40, 40);
        Wall(walls, 150, 0, 40, 40);

        Transform areas = map.Find("MapAreas");
        Area("HQ_Attacker", areas, 100 - halfWidth, -halfHeight + 20, halfWidth - 100, 60 - hqY);
        Area("HQ_Defender", areas, 100 - halfWidth, hqY - 60, halfWidth - 100, halfHeight - 20);
        Area("RoamPositions", Group("SpecialAreas", areas), 100 - halfWidth, 100 - halfHeight, halfWidth - 100, halfHeight - 100);
        return map.gameObject;
    }

    // A map prefab with its Info points (the headquarters, the player's starts and the bounds) and
    // the empty wall and area containers.
    static Transform Map(string name, float hqAttackerX, float hqAttackerY, float hqDefenderX, float hqDefenderY,
            float attackerStartX, float attackerStartY, float defenderStartX, float defenderStartY,
            float minX, float minY, float maxX, float maxY) {
        Transform map = EngineLoop.Complete(Make.Prefab(name)).transform;
        Transform info = Group("Info", map);
        Point("HQ_Attacker", info, hqAttackerX, hqAttackerY);
        Point("HQ_Defender", info, hqDefenderX, hqDefenderY);
        Point("AttackerStart", info, attackerStartX, attackerStartY);
        Point("DefenderStart", info, defenderStartX, defenderStartY);
        Point("MapAreas_Min", info, minX, minY);
        Point("MapAreas_Max", info, maxX, maxY);
        Group("WallContainer", map);
        Group("MapAreas", map);
        return map;
    }

    static void CapturePoint(Transform map, string name, float x, float y, string links) {
        Transform points = map.Find("Info/CapturePoints");
        if (points == null) points = Group("CapturePoints", map.Find("Info"));
        CapturePoint_Info info = Make.Add<CapturePoint_Info>(name, points);
        info.transform.localPosition = new Vector3(x, y);
        info.Name = name;
        info.links = links;
    }

    static Transform Group(string name, Transform parent) {
        return EngineLoop.Complete(Make.Obj(name, parent)).transform;
    }

    static void Point(string name, Transform parent, float x, float y) {
        Make.Obj(name, parent).transform.localPosition = new Vector3(x, y);
    }

    static void Wall(Transform parent, float x, float y, float width, float height) {
        // Complete: a wall is no building (projectiles ask).
        BoxCollider2D wall = EngineLoop.Complete(Make.Obj("Wall", parent)).AddComponent<BoxCollider2D>();
        wall.gameObject.layer = LayerObstacles;
        wall.transform.localPosition = new Vector3(x, y);
        wall.size = new Vector2(width, height);
    }

    // An area: a group holding one rectangle mesh on the areas' layer.
    static void Area(string name, Transform parent, float minX, float minY, float maxX, float maxY) {
        GameObject mesh = Make.Obj("Area", Group(name, parent));
        mesh.layer = LayerAreas;
        mesh.AddComponent<MeshRenderer>();
        mesh.AddComponent<MeshFilter>().mesh.vertices = new Vector3[] {
            new Vector3(minX, minY), new Vector3(minX, maxY), new Vector3(maxX, maxY), new Vector3(maxX, minY)
        };
    }
}
