using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public static class Overmap {
    /*
     * Class that holds all Overmap information and logic
     * */
    public static Color colorFriendly;
    public static Color colorEnemy;
    public static Texture2D texRegionVisibleAreas;
    public static Sprite spriteRegionVisibleAreas;
    public static List<Region> regionList;
    public static List<OvermapNode> nodeList;
    public static List<Overmap_Roamer> roamerList;
    public static List<Overmap_Convoy> convoyList;
    public static List<Overmap_Hero> heroList;
    public static OvermapNode overmapNodePlayerHideout;
    public static Overmap_Hero overmapPlayer;
    public static OvermapNode temporaryNode;
    public static List<OvermapNode> temporaryNodeList;
    public static float deltaTime;
    public static bool fogOfWarRenderTextureClear;

    private static bool isInit = false;
    public static bool AlreadyRanInit() { return isInit; }
    public static void ResetInit() { isInit = false; GameState.ResetInit(); }

    public static void Init() {
        // A second call does nothing until ResetInit is called, so the lists are never rebuilt
        // twice.
        if (isInit) { return; }
        fogOfWarRenderTextureClear = true;
        isInit = true;

        colorFriendly = MyUtils.GetColor255(0, 149, 255, 255);
        colorEnemy = MyUtils.GetColor255(214, 36, 36, 255);
        Region.Init_RegionColors();
        Overmap_Battle.Init_Static();
        Overmap_MapAreas.instance.Init();
        Region.Init_Static();
        GameState.Init();

        regionList = new List<Region>();
        nodeList = new List<OvermapNode>();
        temporaryNodeList = new List<OvermapNode>();

        // Regions must be built before nodes, because each node looks up its region by position.
        BuildOvermap_Regions();
        BuildOvermap_Nodes();

        for(int i=0; i< regionList.Count; i++) {
            // One roam-area entry per region is required. With nine regions the keys run from
            // Region_0_RoamPositions to Region_8_RoamPositions, and a missing key throws from the
            // dictionary lookup.
            regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_"+i+"_RoamPositions"]);
        }
        
        // The hideout is created by hand rather than from the map layer. It belongs to region 0
        // and is appended after all map nodes, so it is always the last entry of nodeList right
        // after Init.
        overmapNodePlayerHideout = new OvermapNode();
        overmapNodePlayerHideout.position = new Vector2(385.5f, 32.8f);
        overmapNodePlayerHideout.type = OvermapNode.Type.Hideout;
        overmapNodePlayerHideout.armySoldierAmountMin = 0;
        overmapNodePlayerHideout.armySoldierAmountMax = 50;
        // The base maximum starts equal to the current maximum, 50 here, so later changes to the
        // maximum can be measured against it.
        overmapNodePlayerHideout.armySoldierAmountMaxBase = overmapNodePlayerHideout.armySoldierAmountMax;
        overmapNodePlayerHideout.goldAmountMin = 0;
        overmapNodePlayerHideout.goldAmountMax = 100000;
        overmapNodePlayerHideout.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNodePlayerHideout, false, 0);
        overmapNodePlayerHideout.region = regionList[0];
        overmapNodePlayerHideout.SetOvermapNodeInfo(OvermapNode_Info.GetHideoutNodeInfo());
        overmapNodePlayerHideout.Init();
        nodeList.Add(overmapNodePlayerHideout);

        roamerList = new List<Overmap_Roamer>();
        convoyList = new List<Overmap_Convoy>();
        heroList = new List<Overmap_Hero>();

        heroList.Add(new Overmap_Hero(new Vector2(380, 350), true, 50, regionList[1], 0));
        heroList.Add(new Overmap_Hero(new Vector2(380, 500), true, 50, regionList[3], 2));
        heroList.Add(new Overmap_Hero(new Vector2(400, 500), true, 40, regionList[2], 1));

        heroList.Add(new Overmap_Hero(new Vector2(380, 500), true, 50, regionList[7], 4));
        heroList.Add(new Overmap_Hero(new Vector2(380, 600), true, 60, regionList[4], 5));
        heroList.Add(new Overmap_Hero(new Vector2(380, 600), true, 80, regionList[6], 5));

        heroList.Add(new Overmap_Hero(new Vector2(380, 600), true, 50, regionList[8], 3));
        heroList.Add(new Overmap_Hero(new Vector2(380, 600), true, 40, regionList[6], 3));
        heroList.Add(new Overmap_Hero(new Vector2(380, 600), true, 40, regionList[5], 4));

        // The player hero is added last, after the nine preset heroes, so its index in heroList is
        // 9 right after Init. Save_Index stores that position.
        overmapPlayer = new Overmap_Hero(new Vector2(385.5f, 55), GameState.playerInfo.army, GameState.playerInfo.skeleton);
        GameState.playerInfo.overmapHero = overmapPlayer;
        heroList.Add(overmapPlayer);

        foreach(Region region in regionList) {
            // Roamers are spawned only after every region has its castle and roam areas, since
            // spawning reads both.
            region.castle.Init_SpawnAllRoamers();
        }

        /*
         * Shade region colors
         * */
        TintRegionColors();
    }
    /// <summary>
    /// Mirrors Init but rebuilds state from the saved text instead of spawning it. GameState.Init,
    /// BuildOvermap_Nodes, the starting heroes and TintRegionColors are not run here.
    /// </summary>
    public static void Load(string save) {
        if (isInit) { return; }
        fogOfWarRenderTextureClear = true;
        isInit = true;

        colorFriendly = MyUtils.GetColor255(0, 149, 255, 255);
        colorEnemy = MyUtils.GetColor255(214, 36, 36, 255);
        Region.Init_RegionColors();
        Overmap_Battle.Init_Static();
        Overmap_MapAreas.instance.Init();
        Region.Init_Static(); 
        /*
         * #OVERMAP#
         * OvermapSaveData (roamerList) , Overmap_Player , RegionSaveData (nodeList, castle) , OvermapSaveData (Node List) , OvermapSaveData (convoyList) , OvermapSaveData (Hero List) , hideout index
         * */
        string[] content = MyUtils.SplitString(save, "#OVERMAP#");

        regionList = new List<Region>();
        BuildOvermap_Regions();
        // Regions must exist before LoadAll fills them, and their order must match the
        // Region_i_RoamPositions keys used below.
        Region.LoadAll(content[2]);
        for (int i = 0; i < regionList.Count; i++) {
            regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
        }

        roamerList = MyUtils.Load_List<Overmap_Roamer>(content[0], Overmap_Roamer.Load, "#OVERMAPROAMERLIST#");
        convoyList = MyUtils.Load_List<Overmap_Convoy>(content[4], Overmap_Convoy.Load, "#OVERMAPCONVOYLIST#");
        heroList = MyUtils.Load_List<Overmap_Hero>(content[5], Overmap_Hero.Load, "#OVERMAPHEROLIST#");

        // overmapPlayer is resolved in a LinkReferences callback instead of here, so the lookup
        // into heroList happens when SaveLoad runs that callback, not during this parse. Until
        // then overmapPlayer keeps whatever value it had before Load.
        SaveLoad.LinkReferences += delegate () { overmapPlayer = MyUtils.Load_Index<Overmap_Hero>(heroList, content[1]); };

        nodeList = MyUtils.Load_List<OvermapNode>(content[3], OvermapNode.Load, "#OVERMAPNODELIST#");
        temporaryNodeList = new List<OvermapNode>();
        // The hideout is stored as an index into nodeList, so nodeList has to be loaded first.
        // Init appends the hideout last, so its index is the node count at build time.
        overmapNodePlayerHideout = MyUtils.Load_Index<OvermapNode>(nodeList, content[6]);
    }

    /*
     * Build Overmap Map base on ID texture
     * */
    private static void BuildOvermap_Regions() {
        Texture2D tex_Lines = SpriteHolder.instance.tex_Regions_Lines;
        Texture2D tex_RegionColors = SpriteHolder.instance.tex_RegionsColorAreas;

        Color colorClear = new Color(0, 0, 0, 0);
        Color colorBlack = new Color(0, 0, 0, 1);
        Color colorWhite = new Color(1, 1, 1, 1);

        Color[] colorArray = new Color[tex_RegionColors.width * tex_RegionColors.height];
        for (int i = 0; i < colorArray.Length; i++) {
            colorArray[i] = colorBlack;
        }
        Color[] colorArrayClear = new Color[tex_RegionColors.width * tex_RegionColors.height];
        for (int i = 0; i < colorArrayClear.Length; i++) {
            colorArrayClear[i] = colorClear;
        }

        // The region count is fixed at nine, and index i picks both the ID colour and the
        // roam-area key.
        for (int i = 0; i < 9; i++) {
            Region region = new Region();
            regionList.Add(region);
            region.regionColor = Region.regionColors[i];

            Texture2D texArea = new Texture2D(tex_RegionColors.width, tex_RegionColors.height, TextureFormat.RGBA32, false);
            Texture2D texLines = new Texture2D(tex_Lines.width, tex_Lines.height, TextureFormat.RGBA32, false);
            texArea.SetPixels(0, 0, tex_RegionColors.width, tex_RegionColors.height, colorArray);
            texLines.SetPixels(0, 0, tex_Lines.width, tex_Lines.height, colorArrayClear);
            for (int x = 0; x < tex_RegionColors.width; x++) {
                for (int y = 0; y < tex_RegionColors.height; y++) {
                    Color pixelColor = tex_RegionColors.GetPixel(x, y);
                    // A pixel belongs to region i if its colour is within a tolerance of 5 of that
                    // region's ID colour. texArea becomes a white-on-black mask, and texLines
                    // keeps the border line pixels only inside the region.
                    if (MyUtils.IsColorSimilar255(pixelColor, region.regionColor, 5)) {
                        texArea.SetPixel(x, y, colorWhite);
                        texLines.SetPixel(x, y, tex_Lines.GetPixel(x, y));
                    }
                }
            }
            texArea.Apply();
            texLines.Apply();

            region.regionArea = texArea;
            region.regionLines = texLines;
            // The pivot is the bottom-left corner at 100 pixels per unit, matching the sprite
            // built in TintRegionColors.
            region.regionLinesSprite = Sprite.Create(texLines, new Rect(0f, 0f, texLines.width, texLines.height), new Vector2(0f, 0f), 100f);
        }
    }

    //Builds all the nodes of the Overmap
    private static void BuildOvermap_Nodes() {
        Transform overmap_Map_Transform = SpriteHolder.instance.t_pfOvermap_Map;
        Transform nodeLayer = overmap_Map_Transform.Find("Nodes");

        foreach (Transform child in nodeLayer) {
            OvermapNode overmapNode = new OvermapNode();
            overmapNode.position = child.position;
            OvermapNode_Info overmapNodeInfo = child.GetComponent<OvermapNode_InfoHolder>().overmapNodeInfo;
            overmapNode.SetOvermapNodeInfo(overmapNodeInfo);
            overmapNode.SetupNodeMap(overmapNodeInfo.nodeMap);
            // Map nodes pass -1 as the last argument, while the hideout in Init passes 0.
            overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, overmapNodeInfo.isEnemy, -1);
            nodeList.Add(overmapNode);

            Region region = Region.GetRegionWithPosition(overmapNode.position);
            overmapNode.region = region;
            overmapNode.Init();
            // Each region takes its single castle through SetCastle. Any other node type is added
            // to the region's node list. A second castle in the same region goes through SetCastle
            // again.
            if (overmapNode.type == OvermapNode.Type.Castle) {
                region.SetCastle(overmapNode);
            } else {
                region.AddNode(overmapNode);
            }
        }
    }

    // Only used for updating region colors
    public static void TintRegionColors() {
        Texture2D tex_Lines = SpriteHolder.instance.tex_Regions_Lines;
        texRegionVisibleAreas = new Texture2D(tex_Lines.width, tex_Lines.height, TextureFormat.RGBA32, false);
        // GetPixels is row-major from the bottom row, so index y * width + x addresses pixel (x,
        // y). For example, on a 512-wide texture, pixel (3, 2) is at 1027. Pixels outside any
        // region keep their original line colour.
        Color[] colorArray = tex_Lines.GetPixels();
        for (int y = 0; y < tex_Lines.height; y++) {
            for (int x = 0; x < tex_Lines.width; x++) {
                Region region = Region.GetRegionFromTexturePos(x, y);
                if (region != null) {
                    colorArray[y * tex_Lines.width + x] = MyUtils.TintColor(colorArray[y * tex_Lines.width + x], region.IsEnemy() ? colorEnemy : colorFriendly);
                }
            }
        }
        texRegionVisibleAreas.SetPixels(colorArray);
        texRegionVisibleAreas.Apply();
        spriteRegionVisibleAreas = Sprite.Create(texRegionVisibleAreas, new Rect(0f, 0f, texRegionVisibleAreas.width, texRegionVisibleAreas.height), new Vector2(0f, 0f), 100f);
    }

    // Get The lower the faster the time needed to pass to gather information and receive reinforcements
    public static float GetOvermapTimerModifier() {
        Region region = regionList[0];
        int factor = 0;
        if (!(region.nodeList[0].IsEnemy() && !region.nodeList[0].IsDead())) {
            factor++;
        }
        if (!region.castle.IsEnemy()) {
            factor++;
        }
        switch (factor) {
            case 0: return 0.04f;
            case 1: return 0.07f;
            default: return 0.13f;
        }
    }

    // Called when Player takes over a region, color it accordingly 
    public static void RegionTakenOver(Region region) {
        TintRegionColors();
    }

    // When user load a Save, some actions need to be resolved first
    public static void LoadedOvermap() {
        if (temporaryNode != null) {
            foreach (Region region in regionList) {
                region.RemoveTemporaryNode(temporaryNode);
            }
            temporaryNode = null;
        }

        // Roamers that died are purged after a load, and their castle also drops them, so a castle
        // never keeps a reference to a removed roamer. The i-- undoes the skip caused by RemoveAt.
        for (int i = 0; i < roamerList.Count; i++) {
            Overmap_Roamer overmapRoamer = roamerList[i];
            if (overmapRoamer.IsDead()) {
                overmapRoamer.castle.RemoveRoamer(overmapRoamer);
                roamerList.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < convoyList.Count; i++) {
            Overmap_Convoy overmapConvoy = convoyList[i];
            if (overmapConvoy.IsDead()) {
                convoyList.RemoveAt(i);
                i--;
            }
        }

        Overmap_Battle.LoadedOvermap();
    }

    /* Go through all the nodes and update information about them
     * Also go through all the roamers and convoys and update their position and target going to
     * */
    public static void Update(float deltaTime) {
        Overmap.deltaTime = deltaTime;
        foreach (OvermapNode overmapNode in nodeList) {
            overmapNode.Update();
        }
        // Iterates over a copy, because a roamer's Update or its death can remove entries from
        // roamerList during the loop.
        foreach (Overmap_Roamer overmapRoamer in new List<Overmap_Roamer>(roamerList)) {
            overmapRoamer.Update();
            if (overmapRoamer.IsDead()) {
                roamerList.Remove(overmapRoamer);
            }
        }
        // Iterates over a copy for the same reason, since convoys can leave convoyList while
        // updating.
        foreach (Overmap_Convoy overmapConvoy in new List<Overmap_Convoy>(convoyList)) {
            overmapConvoy.Update();
            if (overmapConvoy.IsDead()) {
                convoyList.Remove(overmapConvoy);
            }
        }
        // heroList is iterated directly, so a hero's Update must not add or remove heroes.
        foreach (Overmap_Hero overmapHero in heroList) {
            overmapHero.Update();
        }

        //Temporary nodes are removed from the regions once finished
        for (int i = 0; i < temporaryNodeList.Count; i++) {
            OvermapNode overmapNode = temporaryNodeList[i];
            // A finished temporary node is detached from every region before being dropped, and it
            // gets no further Update. The i-- keeps the next entry from being skipped.
            if (overmapNode.IsTemporaryNodeFinished()) {
                foreach (Region region in regionList) {
                    region.RemoveTemporaryNode(overmapNode);
                }
                temporaryNodeList.RemoveAt(i);
                i--;
            } else {
                overmapNode.Update();
            }
        }
        if (temporaryNode != null) {
            temporaryNode.Update();
        }

        Overmap_Battle.Update_Static(deltaTime);
    }

    //Register a new temporary pode
    public static void AddTemporaryNode(OvermapNode overmapNode) {
        temporaryNodeList.Add(overmapNode);
    }
    //Remove temporary node
    public static void RemoveTemporaryNode(OvermapNode overmapNode) {
        foreach (Region region in regionList) {
            region.RemoveTemporaryNode(overmapNode);
        }
        temporaryNodeList.Remove(overmapNode);
    }

    //Get all units in this Overmap
    public static List<IOvermapUnit> GetOvermapUnitList() {
        List<IOvermapUnit> returnList = new List<IOvermapUnit>();
        foreach (IOvermapUnit overmapUnit in roamerList) { returnList.Add(overmapUnit); }
        foreach (IOvermapUnit overmapUnit in convoyList) { returnList.Add(overmapUnit); }
        foreach (IOvermapUnit overmapUnit in heroList) { returnList.Add(overmapUnit); }

        return returnList;
    }

    //Get all units in this Overmap
    public static List<IOvermapBattleable> GetOvermapBattleableList() {
        List<IOvermapBattleable> returnList = new List<IOvermapBattleable>();
        foreach (IOvermapBattleable overmapUnit in roamerList) { returnList.Add(overmapUnit); }
        foreach (IOvermapBattleable overmapUnit in convoyList) { returnList.Add(overmapUnit); }
        foreach (IOvermapBattleable overmapUnit in heroList) { returnList.Add(overmapUnit); }

        // Nodes take part through their army holders, so the result contains the moving units
        // first and then one entry per node.
        foreach (OvermapNode node in nodeList) { returnList.Add(node.overmapNodeArmyHolder); }

        return returnList;
    }

    //Test if a overmap unit is still in the overmap -- This test is used after loading a save during runtime
    public static bool OvermapUnitStillAlive(IOvermapUnit unit) {
        // Any unit type other than these three counts as not alive.
        if (unit is Overmap_Roamer) {
            if (roamerList.IndexOf((Overmap_Roamer)unit) == -1) {
                return false;
            }
        } else if (unit is Overmap_Convoy) {
            if (convoyList.IndexOf((Overmap_Convoy)unit) == -1) {
                return false;
            }
        } else if (unit is Overmap_Hero) {
            if (heroList.IndexOf((Overmap_Hero)unit) == -1) {
                return false;
            }
        } else {
            return false;
        }
        return true;
    }

    //Test if any roamer can go to reinforce node
    public static bool CanAnyRoamerGoToReinforce(OvermapNode overmapNode, bool teamIsEnemy, float maxDistance = 80) {
        foreach (Overmap_Roamer overmapRoamer in roamerList) {
            if (overmapRoamer.CanReinforceNode(overmapNode) == false) { continue; }
            if (overmapRoamer.IsEnemy() != teamIsEnemy) { continue; }
            if (IsCurrentlyEngagedInBattle(overmapRoamer.GetArmy())) { continue; }
            float dist = Vector3.Distance(overmapNode.GetPosition(), overmapRoamer.GetPosition());
            // The distance must be strictly less than maxDistance. A roamer at exactly 80 does not
            // qualify.
            if (dist >= maxDistance) { continue; }

            return true;
        }
        return false;
    }

    //Get the closest roamer that can reinforce the node and send him there
    public static Overmap_Roamer RequestRoamerReinforcements(OvermapNode overmapNode, bool teamIsEnemy, float maxDistance = 80, bool ignoreFromThisRegion = false) {
        Overmap_Roamer overmapRoamer_candidate = null;
        foreach (Overmap_Roamer overmapRoamer in roamerList) {
            if (overmapRoamer.CanReinforceNode(overmapNode) == false) { continue; }
            if (overmapRoamer.IsEnemy() != teamIsEnemy) { continue; }
            if (IsCurrentlyEngagedInBattle(overmapRoamer.GetArmy())) { continue; }
            float dist = Vector3.Distance(overmapNode.GetPosition(), overmapRoamer.GetPosition());
            if (dist >= maxDistance) { continue; }

            // When the flag is set, roamers whose home castle is in the node's own region are
            // skipped.
            if (ignoreFromThisRegion && overmapRoamer.castle.region == overmapNode.region)
                continue;

            // Picks the nearest roamer among those that passed the filters. On equal distances the
            // earlier roamer in roamerList wins. When nothing qualifies, no roamer is sent and the
            // method returns null.
            if (overmapRoamer_candidate == null) {
                overmapRoamer_candidate = overmapRoamer;
            } else {
                if (dist < Vector3.Distance(overmapRoamer_candidate.GetPosition(), overmapNode.GetPosition())) {
                    overmapRoamer_candidate = overmapRoamer;
                }
            }
        }
        if (overmapRoamer_candidate != null) {
            overmapRoamer_candidate.GoToReinforceNode(overmapNode);
        }
        return overmapRoamer_candidate;
    }

    //Spawn a convoy that goes to the linked castle of its region
    public static void SpawnConvoy(OvermapNode from, int soldierAmount, int goldAmount) {
        // When from belongs to no region, to is null and the convoy is still created with it.
        OvermapNode to = GetLinkedCastle(from);
        Overmap_Convoy convoy = new Overmap_Convoy(from, to, soldierAmount, goldAmount);
        convoyList.Add(convoy);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_ConvoySpawned, convoy);
    }
    //Spawn a convoy that goes to a given destination
    public static void SpawnConvoy(OvermapNode from, OvermapNode to, int soldierAmount, int goldAmount) {
        Overmap_Convoy convoy = new Overmap_Convoy(from, to, soldierAmount, goldAmount);
        convoyList.Add(convoy);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_ConvoySpawned, convoy);
    }
    //Call when reach destination node
    public static void ConvoyReachedDestination(Overmap_Convoy overmapConvoy) {
        OvermapNode to = overmapConvoy.to;
        to.AddGoldAmount(overmapConvoy.goldAmount);
        // Soldiers arriving by convoy become ordinary reinforcements of the destination, and the
        // convoy leaves the list before the event is sent.
        to.AddReinforcements(overmapConvoy.army.soldierAmount);
        convoyList.Remove(overmapConvoy);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_ConvoyReachedDestination, overmapConvoy);
    }

    // Spawn a roamer with position list already prebaked from the node position
    public static Overmap_Roamer SpawnRoamer_Silent(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
        Overmap_Roamer overmapRoamer = new Overmap_Roamer(castle, roamPositionList, soldierAmount);
        roamerList.Add(overmapRoamer);
        return overmapRoamer;
    }

    // Spawn a roamer with position list already prebaked from the node position
    public static Overmap_Roamer SpawnRoamer(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
        Overmap_Roamer overmapRoamer = new Overmap_Roamer(castle, roamPositionList, soldierAmount);
        roamerList.Add(overmapRoamer);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_RoamerSpawned, overmapRoamer);
        return overmapRoamer;
    }

    /* 
     * When a roamer reach a node, it has reinforced and return somewhere else
     * Skeleton army can either start a Evade Battle or just merge into the node
     * When merging into node, if battle happen right away, then roamer can't be lost
     * */
    public static void RoamerReinforcedNode(Overmap_Roamer overmapRoamer, OvermapNode destinationNode, bool mergeIntoDestinationNode) {
        // The node is told about the roamer first, as an ally or as an opponent depending on team,
        // before any battle routing.
        if (overmapRoamer.IsEnemy() == destinationNode.IsEnemy()) {
            destinationNode.RoamerReinforced(overmapRoamer);
        } else {
            destinationNode.RoamerReinforced_Opponent(overmapRoamer);
        }
        if (IsCurrentlyEngagedInBattle(destinationNode)) {
            // Node is currently battling someone in a random "battle/skirmish" situation not part of an overmap battle
            if (mergeIntoDestinationNode) {
                GameHandler.mapArmiesFighting.AddArmySoldierAmount(overmapRoamer.GetArmy());
            } else {
                GameHandler.mapArmiesFighting.AddArmy(overmapRoamer.GetArmy());
            }
        } else {
            Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(destinationNode);
            if (overmapBattle == null) { 
                /* Node is not in overmap battle now, converting reinforcements to normal recruits 
                 * */
                destinationNode.AddReinforcements(overmapRoamer.army.soldierAmount);
                // Outside any battle the soldiers are always absorbed, so the roamer is treated as
                // merged and removed below.
                mergeIntoDestinationNode = true;
            } else {
                if (mergeIntoDestinationNode) {
                    // Add soldiers to the node soldier count, Battle is ongoing (Since nodes are contested)
                    overmapBattle.ReceiveReinforcements(overmapRoamer.IsEnemy(), overmapRoamer.GetArmy().soldierAmount);
                } else {
                    // Overmap battle where roamer join in as a unit
                    overmapBattle.AddUnit(overmapRoamer);
                }
            }
        }
        // A roamer that joined a battle as its own unit stays in roamerList. Only a merged roamer
        // is removed.
        if (mergeIntoDestinationNode) {
            roamerList.Remove(overmapRoamer);
        }
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_RoamerReinforcedNode, overmapRoamer);
    }

    /* 
     * When a hero reach a node, it has reinforced and return somewhere else
     * below is pretty similar to when the roamer reinforce a node but some extra details are dealt with:
     *  - If this node is not in battle, hero should not be able to reinforce it no "fully" - If this happened it's a BIG BUG
     *  
     * */
    public static void HeroReinforcedNode(Overmap_Hero overmapHero, OvermapNode destinationNode, bool mergeIntoDestinationNode) {
        if (IsCurrentlyEngagedInBattle(destinationNode)) {
            // Node is currently battling someone in a random "battle/skirmish" situation not part of an overmap battle
            if (mergeIntoDestinationNode) {
                GameHandler.mapArmiesFighting.AddArmySoldierAmount(overmapHero.GetArmy());
            } else {
                GameHandler.mapArmiesFighting.AddArmy(overmapHero.GetArmy());
            }
        } else {
            Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(destinationNode);
            if (overmapBattle == null) {
                /* Node is not in overmap battle now, converting reinforcements to normal recruits 
                 * */
                Debug.LogError("BUG! HERO CANNOT REINFORCE EMPTYNESS");
                destinationNode.AddReinforcements(overmapHero.army.soldierAmount);
                // A hero is never removed from heroList here, even when merged.
                mergeIntoDestinationNode = true;
            } else {
                if (mergeIntoDestinationNode) {
                    // Add soldiers to the node soldier count, Battle is ongoing (Since nodes are contested)
                    overmapBattle.ReceiveReinforcements(overmapHero.IsEnemy(), overmapHero.GetArmy().soldierAmount);
                } else {
                    // Overmap battle where hero join in as a unit
                    overmapBattle.AddUnit(overmapHero);
                }
            }
        }
        // Checked again after the branches above, so the hero is handed to GameHandler whenever
        // the node is in a map battle, whether it merged or joined as a separate army.
        if (IsCurrentlyEngagedInBattle(destinationNode)) {
            // Player joined battle in a overmap reinforcing a node already in battle as some random location
            GameHandler.instance.HeroJoinedBattle(overmapHero);
        }
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_HeroReinforcedNode, overmapHero);
    }
	
	
    //Roamer That got massacred
    public static void RoamerDiedInOvermapBattle(Overmap_Roamer overmapRoamer) {
        roamerList.Remove(overmapRoamer);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_RoamerDiedInOvermapBattle, overmapRoamer);
    }
    //Convey That got massacred
    public static void ConvoyDiedInOvermapBattle(Overmap_Convoy overmapConvoy) {
        convoyList.Remove(overmapConvoy);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_ConvoyDiedInOvermapBattle, overmapConvoy);
    }

    //Get Castle of a node in the same region, return null if failed
    public static OvermapNode GetLinkedCastle(OvermapNode from) {
        foreach (Region region in regionList) {
            if (region.IsNodeInRegion(from)) {
                return region.castle;
            }
        }
        return null;
    }

    //Generate Wilderness node which is a temporary node used to represent a roamer when attacked
    public static OvermapNode GenerateWildernessNode(IOvermapUnit overmapUnit) {
        OvermapNode node = new OvermapNode();
        node.position = overmapUnit.GetPosition();
        node.type = OvermapNode.Type.Wilderness;
        node.overmapUnit = overmapUnit;
        node.SetupNodeMap(OvermapNode.NodeMap.Wilderness_1);
        // The node wraps the unit's own army, and its maximum is the army's soldier count at the
        // moment of creation.
        node.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(node, overmapUnit.GetArmy());
        node.armySoldierAmountMax = overmapUnit.GetArmy().soldierAmount;
        node.armySoldierAmountMaxBase = node.armySoldierAmountMax;
        return node;
    }
    //Generate Convoy node which is a temporary node used to represent a convoy when attacked
    public static OvermapNode GenerateConvoyNode(IOvermapUnit overmapUnit) {
        OvermapNode node = new OvermapNode();
        node.position = overmapUnit.GetPosition();
        node.type = OvermapNode.Type.Convoy;
        node.overmapUnit = overmapUnit;
        node.SetupNodeMap(OvermapNode.NodeMap.Convoy_1);
        // Convoy nodes are fixed at difficulty 0, while wilderness nodes keep the default.
        node.difficulty = 0;
        node.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(node, overmapUnit.GetArmy());
        node.armySoldierAmountMax = overmapUnit.GetArmy().soldierAmount;
        node.armySoldierAmountMaxBase = node.armySoldierAmountMax;
        return node;
    }

    //Find all castles, distance sorted
    public static List<OvermapNode> GetCastleListSortedByClosest(Vector3 position, bool teamIsEnemy) {
        List<OvermapNode> candidateList = new List<OvermapNode>();
        foreach (Region region in regionList) {
            if (region.castle.IsEnemy() == teamIsEnemy) {
                candidateList.Add(region.castle);
            }
        }
        for (int i = 0; i < candidateList.Count; i++) {
            for (int j = i+1; j < candidateList.Count; j++) {
                // Swaps whenever a later castle is nearer than the one at i, so after pass i the
                // nearest remaining castle sits at i. The result is sorted nearest first, with
                // O(n²) comparisons over at most nine castles.
                if(Vector3.Distance(position, candidateList[j].GetPosition()) < Vector3.Distance(position, candidateList[i].GetPosition())) {
                    OvermapNode swap = candidateList[i];
                    candidateList[i] = candidateList[j];
                    candidateList[j] = swap;
                }
            }
        }
        return candidateList;
    }

    //Find closest castle
    public static OvermapNode GetClosestCastle(Vector3 position, bool teamIsEnemy) {
        OvermapNode candidateNode = null;
        foreach (Region region in regionList) {
            if (region.castle.IsEnemy() == teamIsEnemy) {
                if (candidateNode == null) {
                    candidateNode = region.castle;
                } else if (Vector3.Distance(position, region.castle.GetPosition()) < Vector3.Distance(position, candidateNode.GetPosition())) {
                    candidateNode = region.castle;
                }
            }
        }
        // For the friendly side the hideout also competes, so this never returns null when
        // teamIsEnemy is false. For enemies it returns null when no castle is enemy-held.
        if (teamIsEnemy == false) {
            if (candidateNode == null) {
                candidateNode = overmapNodePlayerHideout;
            } else if (Vector3.Distance(position, overmapNodePlayerHideout.GetPosition()) < Vector3.Distance(position, candidateNode.GetPosition())) {
                candidateNode = overmapNodePlayerHideout;
            }
        }
        return candidateNode;
    }

    //Calculate the distance between two positions, take in account the time is slower if inside battle
    public static float GetTimeToTravel(Vector3 startPos, Vector3 endPos, float speed, float distanceOffset) {
        // distanceOffset is added before dividing. For example, with a distance of 10, an offset
        // of 0 and a speed of 2, the result is 5 outside a battle. With a modifier of 0.13 during
        // a battle, it is 10 / 0.26, about 38.5.
        float distance = Vector3.Distance(startPos, endPos) + distanceOffset;
        if (GameHandler.IsBattleActive()) {
            return distance / (speed * GameHandler.overmapTimerModifier);
        } else {
            return distance / speed;
        }
    }

    //Check if node is currently in a random battle
    public static bool IsCurrentlyEngagedInBattle(OvermapNode overmapNode) {
        return IsCurrentlyEngagedInBattle(overmapNode.GetArmy());
    }
    //Check if node is currently in a random battle
    public static bool IsCurrentlyEngagedInBattle(Army army) {
        // Only a battle active in GameHandler counts. Outside one, no army is engaged.
        if (GameHandler.IsBattleActive()) {
            return GameHandler.mapArmiesFighting.ContainsArmy(army);
        }
        return false;
    }

    //When a node picks up a surprise raid, need to update roamer that said he's going there first
    public static void NodeRaided(OvermapNode overmapNode) {
        // Every roamer is told, so any roamer heading to this node can react to the raid.
        foreach (Overmap_Roamer overmapRoamer in roamerList) {
            overmapRoamer.NodeRaided(overmapNode);
        }
    }

    public static void NewFriendlyHero(Overmap_Hero overmapHero) {
        // The hero is appended, so existing hero indices stay valid for Save_Index.
        heroList.Add(overmapHero);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Overmap_HeroSpawned, overmapHero);
    }

    public static string Save() {
        /*
         * #OVERMAP#
         * OvermapSaveData (roamerList) , Overmap_Player , RegionSaveData (nodeList, castle) , OvermapSaveData (Node List) , OvermapSaveData (convoyList) , OvermapSaveData (Hero List) , hideout index  
         * */
        string[] content = new string[] {
            MyUtils.Save_List<Overmap_Roamer>(roamerList, Overmap_Roamer.Save_Static, "#OVERMAPROAMERLIST#"),
            ""+MyUtils.Save_Index<Overmap_Hero>(heroList, overmapPlayer),
            Region.SaveAll(),
            MyUtils.Save_List<OvermapNode>(nodeList, OvermapNode.Save_Static, "#OVERMAPNODELIST#"),
            MyUtils.Save_List<Overmap_Convoy>(convoyList, Overmap_Convoy.Save_Static, "#OVERMAPCONVOYLIST#"),
            MyUtils.Save_List<Overmap_Hero>(heroList, Overmap_Hero.Save_Static, "#OVERMAPHEROLIST#"),
            ""+MyUtils.Save_Index<OvermapNode>(nodeList, overmapNodePlayerHideout)
        };
        // Sections are joined with the same #OVERMAP# separator that Load splits on.
        return String.Join("#OVERMAP#", content);
    }
}
