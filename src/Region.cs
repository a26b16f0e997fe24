using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One of the nine overmap regions: the pixels of the region colour texture that match its ID
/// colour (regionArea, white on black), its border lines, one castle and the other nodes, and the
/// roam positions of its roamers. The region belongs to the side that holds its castle.
/// The instances live in Overmap.regionList.
/// </summary>
public class Region {

    public static Color[] regionColors;

    /// <summary>
    /// World units per pixel of the region textures: their sprites are drawn at 100 pixels a unit
    /// under the map container's 70 scale, with the container at the world origin.
    /// </summary>
    private const float WORLD_UNITS_PER_PIXEL = .7f;
    /// <summary>
    /// How far enemy land must reach on every side for a position to count as deep inside it.
    /// </summary>
    private const float DEEP_TERRITORY_DISTANCE = 20f;

    /// <summary>
    /// The ID colour of each region in the region colour texture, region 0 first.
    /// </summary>
    public static void Init_RegionColors() {
        regionColors = new Color[] {
            MyUtils.GetColor255(255, 0, 0, 255),
            MyUtils.GetColor255(0, 255, 0, 255),
            MyUtils.GetColor255(0, 0, 255, 255),
            MyUtils.GetColor255(255, 255, 0, 255),
            MyUtils.GetColor255(255, 0, 255, 255),
            MyUtils.GetColor255(0, 255, 255, 255),
            MyUtils.GetColor255(128, 0, 0, 255),
            MyUtils.GetColor255(0, 128, 0, 255),
            MyUtils.GetColor255(0, 0, 128, 255),
        };
    }

    /// <summary>
    /// Regions keep no other static state: they are built anew into Overmap.regionList.
    /// </summary>
    public static void Init_Static() {
    }

    public Color regionColor;
    public Texture2D regionArea;
    public Texture2D regionLines;
    public Sprite regionLinesSprite;

    public OvermapNode castle;
    public List<OvermapNode> nodeList = new List<OvermapNode>();
    public List<Vector3> roamerAreas;
    /// <summary>
    /// The field and convoy nodes of the battles fought in this region.
    /// </summary>
    private List<OvermapNode> temporaryNodeList = new List<OvermapNode>();

    public void SetRoamerAreas(List<Vector3> roamerAreas) {
        this.roamerAreas = roamerAreas;
    }

    public void SetCastle(OvermapNode castle) {
        this.castle = castle;
    }

    public OvermapNode GetCastle() {
        return castle;
    }

    public void AddNode(OvermapNode node) {
        nodeList.Add(node);
    }

    public bool IsEnemy() {
        return castle.IsEnemy();
    }

    public bool IsNodeInRegion(OvermapNode node) {
        return node == castle || nodeList.Contains(node) || temporaryNodeList.Contains(node);
    }

    public void AddTemporaryNode(OvermapNode node) {
        temporaryNodeList.Add(node);
    }

    public void RemoveTemporaryNode(OvermapNode node) {
        temporaryNodeList.Remove(node);
    }

    /// <summary>
    /// The castle's garrison was beaten: the castle, and the region with it, goes to the given side.
    /// The region's other nodes follow it, those destroyed standing again for their new side.
    /// </summary>
    public void CastleTakenOver(bool isEnemy) {
        castle.ChangeTeamIsEnemy(isEnemy);
        foreach (OvermapNode node in nodeList) {
            node.ChangeTeamIsEnemy(isEnemy);
            node.Rebuild();
        }
        Overmap.RegionTakenOver(this);
    }

    // Lookups

    /// <summary>
    /// The region whose area mask is white at that pixel of the region colour texture, or null.
    /// </summary>
    public static Region GetRegionFromTexturePos(int x, int y) {
        foreach (Region region in Overmap.regionList) {
            if (region.regionArea.GetPixel(x, y) == Color.white) {
                return region;
            }
        }
        return null;
    }

    /// <summary>
    /// The region at a world position, or null outside every region.
    /// </summary>
    public static Region GetRegionWithPosition(Vector3 position) {
        return GetRegionFromTexturePos(Mathf.FloorToInt(position.x / WORLD_UNITS_PER_PIXEL), Mathf.FloorToInt(position.y / WORLD_UNITS_PER_PIXEL));
    }

    public static Region GetRegionWithCastle(OvermapNode castle) {
        foreach (Region region in Overmap.regionList) {
            if (region.castle == castle) {
                return region;
            }
        }
        return null;
    }

    /// <summary>
    /// True when the position and the points DEEP_TERRITORY_DISTANCE away from it on each side all
    /// lie in enemy regions; near friendly land or outside the regions it is false.
    /// </summary>
    public static bool IsPositionDeepInEnemyTerritory(Vector3 position) {
        Vector3[] offsets = new Vector3[] { Vector3.zero, new Vector3(1, 0), new Vector3(-1, 0), new Vector3(0, 1), new Vector3(0, -1) };
        foreach (Vector3 offset in offsets) {
            Region region = GetRegionWithPosition(position + offset * DEEP_TERRITORY_DISTANCE);
            if (region == null || !region.IsEnemy()) {
                return false;
            }
        }
        return true;
    }

    // Save

    /// <summary>
    /// Per region, in Overmap.regionList order: its nodes and its castle as indexes into
    /// Overmap.nodeList. The rest of a region is rebuilt from the textures and roam areas.
    /// </summary>
    public static string SaveAll() {
        return MyUtils.Save_List<Region>(Overmap.regionList, region => {
            string[] content = new string[] {
                MyUtils.Save_Index_List<OvermapNode>(Overmap.nodeList, region.nodeList),
                "" + MyUtils.Save_Index<OvermapNode>(Overmap.nodeList, region.castle),
            };
            return string.Join("#REGION#", content);
        }, "#REGIONLIST#");
    }

    /// <summary>
    /// Fills the regions already built in Overmap.regionList. The nodes are loaded after the
    /// regions, so they are linked in SaveLoad.LinkReferences.
    /// </summary>
    public static void LoadAll(string save) {
        string[] regionSaves = MyUtils.SplitString(save, "#REGIONLIST#");
        for (int i = 0; i < regionSaves.Length; i++) {
            Region region = Overmap.regionList[i];
            string[] content = MyUtils.SplitString(regionSaves[i], "#REGION#");
            SaveLoad.LinkReferences += () => {
                region.nodeList = MyUtils.Load_Index_List<OvermapNode>(Overmap.nodeList, content[0]);
                region.castle = MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[1]);
            };
        }
    }
}
