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

    public static void Init_RegionColors() {
        throw new NotImplementedException();
    }

    public static void Init_Static() {
        throw new NotImplementedException();
    }

    public Color regionColor;
    public Texture2D regionArea;
    public Texture2D regionLines;
    public Sprite regionLinesSprite;

    public OvermapNode castle;
    public List<OvermapNode> nodeList = new List<OvermapNode>();
    public List<Vector3> roamerAreas;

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
        throw new NotImplementedException();
    }

    public void AddTemporaryNode(OvermapNode node) {
        throw new NotImplementedException();
    }

    public void RemoveTemporaryNode(OvermapNode node) {
        throw new NotImplementedException();
    }

    public void CastleTakenOver(bool isEnemy) {
        throw new NotImplementedException();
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

    public static Region GetRegionWithPosition(Vector3 position) {
        throw new NotImplementedException();
    }

    public static Region GetRegionWithCastle(OvermapNode castle) {
        foreach (Region region in Overmap.regionList) {
            if (region.castle == castle) {
                return region;
            }
        }
        return null;
    }

    public static bool IsPositionDeepInEnemyTerritory(Vector3 position) {
        throw new NotImplementedException();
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
