/*
 * Sets up and runs one battle scene that is entered from an overmap node. Awake resets the static
 * state of many battle systems, copies the inspector prefab references into static fields, and
 * builds the map. It then scans pathfinding, creates capture points, headquarters, squads and
 * heroes, and finally subscribes Event_Callback to Event_Speaker. Each frame Update drives the
 * static subsystems, the camera, enemy hero intros and a scaled overmap tick. Event_Callback calls
 * TestMapOver, which decides per node type whether a side has lost; if so, it hands the living
 * unit counts back to the armies and shows the results. The static instance, overmapNode and
 * mapArmiesFighting are shared by all of this, and the scene requires the overmap to have run
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * This is in charge of setting up the map and starting the battle.
 * Afterwards, it handles the camera and the battle events.
 * */
public class GameHandler : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake only after the overmap check passes. SetZoom, ShakeCamera,
    /// EffectsCamera_Enable and the other static helpers dereference it, so they can only run once
    /// this scene's Awake has finished.
    /// </summary>
    public static GameHandler instance;

    // Prefab Transforms
    public static Transform pfHero;
    /// <summary>
    /// These static prefab fields are assigned only in Awake, from the matching m_ fields. Any code
    /// that instantiates through them, such as BuildMap and SpawnHero, has to run after that copy.
    /// </summary>
    public static Transform pfEnemy_Minion;
    public static Transform pfEnemy_Arrow;
    public static Transform pfEnemy_Shielder;
    public static Transform pfEnemy_Stunner;
    public static Transform pfEnemy_Trapper;
    public static Transform pfEnemy_ArrowElite;
    public static Transform pfEnemy_Cart;
    public static Transform pfFriendly_Minion;
    public static Transform pfFriendly_Arrow;
    public static Transform pfFriendly_Shielder;
    public static Transform pfFriendly_Stunner;
    public static Transform pfFriendly_Trapper;
    public static Transform pfObject_Arrow;
    public static Transform pfObject_Trap;
    public static Transform pfObject_TurretProjectile;
    public static Transform pfObject_Guided_Drone;
    public static Transform pfObject_MiniTurretProjectile;
    public static Transform pfBuilding_Spawner;
    public static Transform pfBuilding_OutpostTent;
    public static Transform pfBuilding_Mine;
    public static Transform pfBuilding_Turret;
    public static Transform pfBuilding_Resources;
    public static Transform pfBuilding_MiniTurret;
    public static Transform pfBuilding_ExtraCapturePointTurret;
    public static Transform pfBuilding_Convoy;
    public static Transform pfBuilding_Gate_L;
    public static Transform pfBuilding_Gate_R;
    public static Transform pfBuilding_Gate_Double;
    public static Transform pfBuilding_House_1;
    public static Transform pfBuilding_House_2;
    public static Transform pfBuilding_House_3;

    // Stops the camera from following
    public bool STOP_CAMERA;

    // Variables needed for static access
    public Transform m_pfHero;
    /// <summary>
    /// Public Transform fields are serialized by Unity and filled in the Inspector. Awake copies
    /// each one into the static field of the same name without the m_ prefix.
    /// </summary>
    public Transform m_pfEnemy_Minion;
    public Transform m_pfEnemy_Arrow;
    public Transform m_pfEnemy_Shielder;
    public Transform m_pfEnemy_Stunner;
    public Transform m_pfEnemy_Trapper;
    public Transform m_pfEnemy_ArrowElite;
    public Transform m_pfEnemy_Cart;
    public Transform m_pfFriendly_Minion;
    public Transform m_pfFriendly_Arrow;
    public Transform m_pfFriendly_Shielder;
    public Transform m_pfFriendly_Stunner;
    public Transform m_pfFriendly_Trapper;
    public Transform m_pfObject_Arrow;
    public Transform m_pfObject_Trap;
    public Transform m_pfObject_TurretProjectile;
    public Transform m_pfObject_Guided_Drone;
    public Transform m_pfObject_MiniTurretProjectile;
    public Transform m_pfBuilding_Spawner;
    public Transform m_pfBuilding_OutpostTent;
    public Transform m_pfBuilding_Mine;
    public Transform m_pfBuilding_Turret;
    public Transform m_pfBuilding_Resources;
    public Transform m_pfBuilding_MiniTurret;
    public Transform m_pfBuilding_ExtraCapturePointTurret;
    public Transform m_pfBuilding_Convoy;
    public Transform m_pfBuilding_Gate_L;
    public Transform m_pfBuilding_Gate_R;
    public Transform m_pfBuilding_Gate_Double;
    public Transform m_pfBuilding_House_1;
    public Transform m_pfBuilding_House_2;
    public Transform m_pfBuilding_House_3;
    /// <summary>
    /// Unlike the m_ fields, this one gets no static copy, so it is reachable only through
    /// instance.
    /// </summary>
    public Transform pfSwordTrail;
    /// <summary>
    /// Awake calls Init on this field. BuildMap writes the bounds into a local of the same name,
    /// found under MapAreas/Camera, and does not touch this field.
    /// </summary>
    public MapAreas mapAreas;
    /// <summary>
    /// Hidden in Awake and shown by SetupHeroCircle. IsPositionInsideHeroCircle and
    /// HeroCircleTryMove measure against its position with a 60-unit radius.
    /// </summary>
    public Transform HeroCircle;

    // Reference to Player
    public Player PlayerInstance;

    // Path Finding
    public AstarPath astarPath;

    // Camera References
    private Camera mainCamera;
    private Camera effectsCamera;
    private Transform mainCameraTrans;
    private Transform effectsCameraTrans;
    /// <summary>
    /// Read from the player's settings in Awake; SetZoomReset copies it back into
    /// mainCameraOrthoTarget.
    /// </summary>
    private float mainCameraDefaultOrthoTarget;
    /// <summary>
    /// Only the target. HandleCamera eases Camera.main.orthographicSize toward it every frame it
    /// runs, so zoom changes take effect only while HandleCamera is being called.
    /// </summary>
    private float mainCameraOrthoTarget;
    /// <summary>
    /// Starts at 1 in Awake and multiplies the distance-based camera speed in HandleCamera; 0
    /// freezes camera movement but not zoom easing.
    /// </summary>
    private float cameraMoveSpeedModifier;

    // Unit Counter
    public static List<ICounterable> counterList;

    // Squad Data
    private List<Squad> squadList;

    // Heroes that have been introduced in battle
    private List<Hero> heroIntroCompletedList;

    // Headquarters data
    private Headquarters hqAttacker;
    /// <summary>
    /// hqPlayer and hqEnemy below are aliases of these two, chosen by whether the player is
    /// attacking.
    /// </summary>
    private Headquarters hqDefender;

    // Player references
    private Headquarters hqPlayer;
    private Headquarters hqEnemy;

    // Enemy AI
    private EnemyAI enemyAI;

    /// <summary>
    /// When non-null, HandleCamera follows this delegate instead of the player lead plus
    /// right-stick offset. Awake resets it to null because static fields survive scene loads.
    /// </summary>
    public static MyUtils.DelVector3 GetCameraFollowPosition;

    // Handle first tick in update
    private bool firstTick = true;

    /// <summary>
    /// Order matters: GetPreviousSaveVersions returns the tail of this array starting at the
    /// current save version.
    /// </summary>
    public static string[] prevVersions = new string[]
    {
        "0.01",
        "0.02",
        "0.03",
        "0.04"
    };
    public static string version = "0.05";
    // Normal time scale for the overmap
    public static float overmapTimerModifier = 0.13f;

    // Layer Mask for things that stop movement
    public static int layerMaskObstacles = 256;

    // Layer Mask for objects
    public static int layerMaskObjects = 16384;

    // Layer Mask For Everything
    public static int layerMaskExceptObjects = -16385;

    // The node being played at the moment in overmap
    public static OvermapNode overmapNode;
    /// <summary>
    /// Awake reads it before any hero spawns, and TestMapOver, RefreshSquadUnits and the
    /// end-of-battle paths depend on it too, so it must be assigned before this scene loads.
    /// </summary>
    public static MapArmiesFighting mapArmiesFighting;

    // Allow the usage of gamepad
    public static bool activeControls;

    // This is true when Hero_Intro is playing
    public static bool forceActiveCamera;

    /// <summary>
    /// Replaces the counter list so counters from an earlier battle, which static fields would
    /// otherwise keep, start empty.
    /// </summary>
    private static void Init_Static() {
        counterList = new List<ICounterable>();
    }

    /*
     * Setup references, load maps and
     * all other needed stuff for game battle.
     * */
    private void Awake() {
        // Drops listeners registered by earlier loads before anything in this scene can register.
        // GameHandler adds its own callback again near the end of Awake.
        Event_Speaker.Reset_Listeners();

        /* If this flag is false, the player will meet an error trying
         * to access this Scene without passing by the Overmap* first.
         * So, the game is loaded in the Main Menu scene to start from
         * the beginning.
         * */
        if (!Overmap.AlreadyRanInit()) {
            // Returning here skips all setup, so instance and every static below stay unset for
            // this load.
            Loader.Load("MainMenu");
            return;
        }

        // The log dereferences overmapNode, so it must be set whenever Overmap.AlreadyRanInit() is
        // true.
        UnityEngine.Debug.Log("Loading OvermapNode: " +
            GameHandler.overmapNode.type + ", " +
            GameHandler.overmapNode.IsEnemy() + ", " +
            GameHandler.overmapNode.position);

        // Replaces the 0.13 field initializer with the overmap's current value; Update multiplies
        // battle delta time by it.
        overmapTimerModifier = Overmap.GetOvermapTimerModifier();
        activeControls = true;
        forceActiveCamera = false;

        // Reset static data
        Init_Static();
        // Every subsystem's static state is reset before any battle object is created, because
        // Unity keeps static fields across scene loads. A new class that keeps static lists needs
        // its reset added to this block.
        TimeScaleManager.ResetEffects();
        Blood_Handler.ResetStatic();
        FunctionPeriodic.Init_Static();
        FunctionTimer.Init_Static();
        FunctionUpdater.Init_Static();
        CapturePoint.Init_Static();
        Squad.Init_Static();
        Unit.Init_Static();
        Hero.Init_Static();
        Building.Init_Static();
        Object_TurretProjectile.Init_Static();
        Object_MiniTurretProjectile.Init_Static();
        Object_Guided_Drone.Init_Static();
        Object_Arrow.Init_Static();
        ExtraCapturePoint.Init_Static();
        Headquarters.Init_Static();
        EnemySquadAI.Init_Static();
        Building_Turret.Init_Static();
        Building_Resources.Init_Static();
        Building_MiniTurret.Init_Static();
        Building_ExtraCapturePointTurret.Init_Static();
        Building_Convoy.Init_Static();
        Building_Gate.Init_Static();

        // Setup Other utilities
        Clock.Init();
        Hero_Intro.Init();
        GetCameraFollowPosition = null;

        // Set before BuildMap and the SpawnHero calls below, which run through instance and the
        // static prefabs.
        instance = this;
        mainCamera = Camera.main;
        mainCameraTrans = mainCamera.transform;
        // Stored twice so SetZoomReset can return to the player's configured zoom after SetZoom
        // changes the target.
        mainCameraDefaultOrthoTarget = GameState.playerInfo.GetCameraOrthographicSize();
        mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;
        // The effects camera is a child named EffectsCamera under the main camera. It stays
        // inactive until EffectsCamera_Enable turns it on.
        effectsCamera = mainCameraTrans.Find("EffectsCamera").GetComponent<Camera>();
        effectsCameraTrans = mainCameraTrans.Find("EffectsCamera");
        effectsCameraTrans.gameObject.SetActive(false);
        cameraMoveSpeedModifier = 1f;
        heroIntroCompletedList = new List<Hero>();

        // Setup static prefab transforms
        pfHero = m_pfHero;
        pfEnemy_Minion = m_pfEnemy_Minion;
        pfEnemy_Arrow = m_pfEnemy_Arrow;
        pfEnemy_Shielder = m_pfEnemy_Shielder;
        pfEnemy_Stunner = m_pfEnemy_Stunner;
        pfEnemy_Trapper = m_pfEnemy_Trapper;
        pfEnemy_ArrowElite = m_pfEnemy_ArrowElite;
        pfEnemy_Cart = m_pfEnemy_Cart;
        pfFriendly_Minion = m_pfFriendly_Minion;
        pfFriendly_Arrow = m_pfFriendly_Arrow;
        pfFriendly_Shielder = m_pfFriendly_Shielder;
        pfFriendly_Stunner = m_pfFriendly_Stunner;
        pfFriendly_Trapper = m_pfFriendly_Trapper;
        pfObject_Arrow = m_pfObject_Arrow;
        pfObject_Trap = m_pfObject_Trap;
        pfObject_TurretProjectile = m_pfObject_TurretProjectile;
        pfObject_Guided_Drone = m_pfObject_Guided_Drone;
        pfObject_MiniTurretProjectile = m_pfObject_MiniTurretProjectile;
        pfBuilding_Spawner = m_pfBuilding_Spawner;
        pfBuilding_OutpostTent = m_pfBuilding_OutpostTent;
        pfBuilding_Mine = m_pfBuilding_Mine;
        pfBuilding_Turret = m_pfBuilding_Turret;
        pfBuilding_Resources = m_pfBuilding_Resources;
        pfBuilding_MiniTurret = m_pfBuilding_MiniTurret;
        pfBuilding_ExtraCapturePointTurret = m_pfBuilding_ExtraCapturePointTurret;
        pfBuilding_Convoy = m_pfBuilding_Convoy;
        pfBuilding_Gate_L = m_pfBuilding_Gate_L;
        pfBuilding_Gate_R = m_pfBuilding_Gate_R;
        pfBuilding_Gate_Double = m_pfBuilding_Gate_Double;
        pfBuilding_House_1 = m_pfBuilding_House_1;
        pfBuilding_House_2 = m_pfBuilding_House_2;
        pfBuilding_House_3 = m_pfBuilding_House_3;

        // Hide Extra Objects
        HeroCircle.gameObject.SetActive(false);

        // Setup MapResults
        MapResults.Init();

        // Player setup
        PlayerInstance.MyAwake();

        // Setup Map
        BuildMap();

        // Setup Path finding using A*
        try {
            // First scan, after BuildMap has sized the grid to the map. An exception is only
            // logged, so loading continues even if the graph fails to build.
            astarPath.Scan();
        } catch (Exception e) {
            UnityEngine.Debug.Log("ERROR: " + e);
        }

        // Instantiate CapturePoints
        foreach (CapturePoint.Info capturePointInfo in overmapNode.capturePointInfoList) {
            // The created object is not stored here. Later code finds capture points through
            // CapturePoint.instanceList, and the second argument is the same attacking flag for
            // every point.
            new CapturePoint(capturePointInfo, overmapNode.IsAttacking());
        }
        // Runs only after the loop, so every capture point exists before the links between them
        // are set up.
        CapturePoint.SetupLinks();

        // Instantiate Headquarters
        hqAttacker = new Headquarters(overmapNode.hqInfoAttacker, !overmapNode.IsAttacking());
        // Each headquarters receives the negation of whether the player holds that side. When the
        // player attacks, hqAttacker gets false.
        hqDefender = new Headquarters(overmapNode.hqInfoDefender, !overmapNode.IsDefending());
        // Aliases picked by the attacking flag. Squads, the hero squad lookup and the enemy AI all
        // go through these aliases.
        hqPlayer = overmapNode.IsAttacking() ? hqAttacker : hqDefender;
        hqEnemy = overmapNode.IsAttacking() ? hqDefender : hqAttacker;

        // Setup Squad information and table
        squadList = new List<Squad>();
        // Without player squads, squadList stays empty, and RefreshSquadUnits and SpawnHero skip
        // their squad work.
        if (overmapNode.CanUsePlayerSquads()) {
            foreach (GameState.SquadInfo squad in GameState.playerSquadList) {
                Squad squadClass = new Squad(squad.gamepadButton, squad.squadColor);
                // Every saved player squad starts with the player headquarters position as its
                // move target.
                squadClass.SetMoveTo(hqPlayer.GetPosition() + new Vector3(0, 0));
                squadList.Add(squadClass);
                // The same Squad object goes into both this handler's list and the headquarters,
                // so changes made through either one are shared.
                hqPlayer.AddSquad(squadClass);
            }
        }

        // Setup Enemy AI class
        enemyAI = new EnemyAI(hqEnemy);

        // These initializers run after headquarters and squads exist, but before any hero is
        // spawned.
        mapAreas.Init();
        Scenario_Event.Init();
        GameState_CastleSiege.Init();
        GameState_Tutorial.Init();
        GameState_TutorialVillage.Init();

        // Heroes from the overmap armies are spawned here, except the one for which IsPlayer is
        // true, which is skipped.
        List<Overmap_Hero> overmapHeroList = GameHandler.mapArmiesFighting.GetHeroesInBattle();
        foreach (Overmap_Hero hero in overmapHeroList) {
            if (!hero.IsPlayer()) {
                instance.SpawnHero(hero);
            }
        }
        // Spawn The Heroes
        foreach (Hero_Info hero in overmapNode.nodeHeroList) {
            // Heroes that belong to the node itself go through the Hero_Info overload, which does
            // not register them with MapResults.
            instance.SpawnHero(hero);
        }

        // Refresh Squad Max Units
        RefreshSquadUnits();

        // Setup Path finding using A*
        try {
            // Second scan, so the graph is recomputed with everything created since the first
            // scan. Failures are again only logged.
            astarPath.Scan();
        } catch (Exception e) {
            UnityEngine.Debug.Log("ERROR: " + e);
        }

        // Add GameHandler as Event Listener
        Event_Speaker.Add_Listener(Event_Callback, "GameHandler");

        // Turns autosave on once the battle scene has been fully set up.
        GameState.autosave = true;

        // Start follows this with a second Window_FadeToBlack.Show call from a short timer.
        Window_FadeToBlack.Show(0f, 0f, 1f);
    }

    // Use this for initialization
    void Start() {
        // The 0.01 s timer moves the second fade call to just after Start instead of running it in
        // the same frame.
        FunctionTimer.NewTimer(delegate () {
            Window_FadeToBlack.Show(2f, 1f, 0f);
        }, 0.01f, true);

        // Don't know how but Camera Orthographic Size is getting misset in Awake();
        Camera.main.orthographicSize = mainCameraOrthoTarget;

        // Set the Scene as Loaded
        GameState.GameScene_Loaded();

        // Reproduce battle music
        Music_Player.Play(Music_Player.Music.PirateAction);
    }

    /*
     * Sets the target camera zoom.
     * */
    public static void SetZoom(float orthoTarget) {
        // Takes effect gradually: HandleCamera moves the actual size toward this target at a rate
        // of 10 per unscaled second.
        instance.mainCameraOrthoTarget = orthoTarget;
    }

    /*
     * Sets the camera zoom of the map to the default value.
     * */
    public static void SetZoomReset() {
        // Restores the zoom target to the value read from player info in Awake.
        instance.mainCameraOrthoTarget = instance.mainCameraDefaultOrthoTarget;
    }

    /*
     * Changes the camera's movement speed, mainly used to setup the camera
     * at the beginning of the map betwen cutscenes.
     * */
    public static void SetCameraMoveSpeedModifier(float cameraMoveSpeedModifier) {
        // Cutscenes can set 0 to hold the camera in place or values above 1 to speed it up; the
        // value stays until it is changed again.
        instance.cameraMoveSpeedModifier = cameraMoveSpeedModifier;
    }

    public static Transform GetMapSpecialsContainer() {
        // BuildMap moves the map prefab's Specials children under this container and places
        // convoys and houses from it.
        return instance.transform.Find("Specials");
    }

    /*
     * This loads the map from the given OvermapNode.TileMap.
     * Also, it loads the Special content, like Convoys, other things.
     * */
    private void BuildMap() {
        // Called from Awake after the prefab statics are set and before the pathfinding scans.
        UnityEngine.Debug.Log("Building map");

        // Wilderness nodes pick their map size from the combined soldier count of both armies.
        if (overmapNode.type == OvermapNode.Type.Wilderness) {
            // For example, 60 + 70 = 130 soldiers falls in the 100 to 199 range and picks
            // Wilderness_Medium; 99 picks Small and 200 picks Large.
            int soldierAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(true) + GameHandler.mapArmiesFighting.GetSoldierAmount(false);
            if (soldierAmount < 100) {
                overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Small);
            } else if (soldierAmount < 200) {
                overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Medium);
            } else {
                overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Large);
            }
        }

        // The map is instantiated whole. Its WallContainer, MapAreas and Specials children are
        // then re-parented under this object.
        Transform map = Instantiate(overmapNode.mapPrefab);

        Transform wallContainer = transform.Find("WallContainer");
        Transform mapAreasContainer = transform.Find("MapAreas");

        // Setup MapAreas Camera boundaries

        MapAreas mapAreas = mapAreasContainer.Find("Camera").GetComponent<MapAreas>();
        // The camera bounds come from the node, and HandleCamera clamps against the same
        // overmapNode values.
        mapAreas.minX = overmapNode.mapAreasMin.x;
        mapAreas.minY = overmapNode.mapAreasMin.y;
        mapAreas.maxX = overmapNode.mapAreasMax.x;
        mapAreas.maxY = overmapNode.mapAreasMax.y;

        // Re-parenting removes child 0 from the source, so childCount drops by one on each pass.
        // Always taking index 0 drains the container without skipping anything.
        while (map.Find("WallContainer").childCount > 0) {
            map.Find("WallContainer").GetChild(0).parent = wallContainer;
        }
        while (map.Find("MapAreas").childCount > 0) {
            map.Find("MapAreas").GetChild(0).parent = mapAreasContainer;
        }
        // Specials is optional in a map prefab, so Find may return null and is checked before
        // childCount.
        while (map.Find("Specials") != null && map.Find("Specials").childCount > 0) {
            map.Find("Specials").GetChild(0).parent = transform.Find("Specials");
        }

        // Setup PathFinding boundaries
        Pathfinding.GridGraph gridGraph = astarPath.astarData.gridGraph;
        // Grid cells are 20 units wide. An 810 by 400 area gives a width of (int)40.5 = 40 and a
        // depth of 20, centered on the area's midpoint.
        float diffX = mapAreas.maxX - mapAreas.minX;
        float diffY = mapAreas.maxY - mapAreas.minY;
        gridGraph.width = (int)(diffX / 20);
        gridGraph.depth = (int)(diffY / 20);
        gridGraph.center = new Vector3(mapAreas.minX + (diffX / 2), mapAreas.minY + (diffY / 2));
        // Applies the new width and depth to the graph's size. The scans in Awake then build nodes
        // over this area.
        gridGraph.UpdateSizeFromWidthDepth();

        // Setup MapRender Camera boundaries
        transform.Find("CameraMapRender").position = new Vector3(mapAreas.minX + (diffX / 2), mapAreas.minY + (diffY / 2), -10f);
        // Orthographic size is half the visible height, so taking the larger half-extent fits the
        // whole map. For 800 by 400 the sizes are 400 and 200, and 400 is used.
        float sizeY = diffY / 2f;
        float sizeX = diffX / 2f;
        transform.Find("CameraMapRender").GetComponent<Camera>().orthographicSize = sizeX > sizeY ? sizeX : sizeY;

        // Setup Player position
        Vector3 playerStartPosition = overmapNode.IsAttacking() ? overmapNode.playerStartPosition_Attack : overmapNode.playerStartPosition_Defend;
        // The player starts at the attack or defend position depending on which side the player
        // holds on this node.
        PlayerInstance.transform.position = playerStartPosition;

        // Setup default camera position
        Transform mainCamera = Camera.main.transform;
        // The camera starts 3 units above the player and keeps its z. The first Update then clamps
        // it into the map bounds.
        mainCamera.position = new Vector3(playerStartPosition.x, playerStartPosition.y + 3, mainCamera.position.z);

        // Convoy special setup
        Transform specialContainer = transform.Find("Specials");
        // Looks for markers named Convoy_1 through Convoy_9. Each marker found is replaced by a
        // convoy building at its position, and the marker is then destroyed.
        for (int i = 1; i < 10; i++) {
            Transform convoySpawner = specialContainer.Find("Convoy_" + i);
            if (convoySpawner != null) {
                Building_Convoy convoy = Instantiate(pfBuilding_Convoy, convoySpawner.position, Quaternion.identity).GetComponent<Building_Convoy>();
                // Convoys are set up as enemy exactly when the player is attacking the node.
                bool isEnemy = overmapNode.IsAttacking();
                convoy.Setup(isEnemy);
                Destroy(convoySpawner.gameObject);
            }
        }

        // Houses special setup
        Transform houses = specialContainer.Find("Houses");
        // Houses are matched by child name only. Children with any other name are ignored, and the
        // whole marker container is destroyed afterwards.
        if (houses != null) {
            foreach (Transform house in houses) {
                switch (house.name) {
                    case "House_1": Instantiate(pfBuilding_House_1, house.position, Quaternion.identity); break;
                    case "House_2": Instantiate(pfBuilding_House_2, house.position, Quaternion.identity); break;
                    case "House_3": Instantiate(pfBuilding_House_3, house.position, Quaternion.identity); break;
                }
            }
            Destroy(houses.gameObject);
        }
    }

    /*
     * This is called when events happen inside the game.
     * */
    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        // Registered with Event_Speaker at the end of Awake, under the name GameHandler.
        switch (trigger) {
            case myNameSpace.Event_Trigger.UnitDied_ByPlayer:
                MapResults.Trigger(MapResults.Type.PlayerKill);
                break;
            case myNameSpace.Event_Trigger.CapturePointTaken:
                switch (overmapNode.type) {
                    case OvermapNode.Type.Village:
                    case OvermapNode.Type.Outpost:
                        // On Village and Outpost nodes, if no capture point still has the node's
                        // own enemy flag, every point has changed hands, and the node's incoming
                        // reinforcements are cancelled.
                        bool capturedAll = true;
                        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                            if (capturePoint.IsEnemy() == overmapNode.IsEnemy()) {
                                capturedAll = false;
                                break;
                            }
                        }
                        if (capturedAll) {
                            // Cancel incoming reinforcements
                            overmapNode.CancelIncomingReinforcements();
                        }
                        break;
                }
                // TestMapOver runs after every capture on every node type, not only on Village and
                // Outpost.
                TestMapOver();
                break;
            case myNameSpace.Event_Trigger.UnitDied:
            case myNameSpace.Event_Trigger.Hero_Died:
                // Deaths can end the battle, and they also change the reinforcement count shown in
                // the info window.
                TestMapOver();
                Window_Info.RefreshReinforcementAmount();
                break;
            case myNameSpace.Event_Trigger.UnitDied_ByHero:
                // The payload must be an object array with the killing Hero at index 1. Any other
                // shape throws here.
                Hero killingHero = (Hero)(((object[])obj)[1]);
                killingHero.AddKill();
                break;
            case myNameSpace.Event_Trigger.Building_DamagedToDeath:
                TestMapOver();
                break;
            case myNameSpace.Event_Trigger.Map_Time_Over:
                UnityEngine.Debug.Log("time limit over!");
                break;

            case myNameSpace.Event_Trigger.Time_Tick_10:
                break;

            case myNameSpace.Event_Trigger.Overmap_RoamerReinforcedNode:
                // The reinforcement only matters when the roamer's target node is the node being
                // fought on; otherwise the event is ignored.
                Overmap_Roamer roamer = (Overmap_Roamer)obj;
                OvermapNode reinforceNode = roamer.GetReinforceNode();
                if (reinforceNode == GameHandler.overmapNode) {
                    // This node is the one being reinforced
                    if (roamer.IsEnemy() == reinforceNode.IsEnemy()) {
                        // Roamer is reinforced to defenders
                        int amount = roamer.GetArmy().soldierAmount;
                        UnityEngine.Debug.Log(amount + " units added to defenders!");
                        if (roamer.IsEnemy()) {
                            Window_Info.SetMessageText("Enemies reinforced with " + amount + " units!");
                        } else {
                            Window_Info.SetMessageText("Friendlies reinforced with " + amount + " units!");
                        }
                    } else {
                        // Roamer is reinforced to attackers
                        int amount = roamer.GetArmy().soldierAmount;
                        UnityEngine.Debug.Log(amount + " units added to attackers!");
                        if (roamer.IsEnemy()) {
                            Window_Info.SetMessageText("Enemies reinforced with " + amount + " units!");
                        } else {
                            Window_Info.SetMessageText("Friendlies reinforced with " + amount + " units!");
                        }
                    }
                    // After new soldiers arrive, squad caps are recomputed from the larger army,
                    // and the headquarters found for the roamer's side flag recalculates its unit
                    // maximum.
                    RefreshSquadUnits();
                    Headquarters hq = Headquarters.GetHeadquarters(roamer.IsEnemy());
                    hq.ReCalculateUnitsMax();
                    Window_Info.RefreshReinforcementAmount();
                }
                break;

            case myNameSpace.Event_Trigger.Overmap_HeroReinforcedNode:
                break;
        }
    }

    /*
     * This is called when a hero joined a map through overmap
     * */
    public void HeroJoinedBattle(Overmap_Hero hero) {
        // Same side test as for roamers: a hero whose enemy flag matches the node's joins the
        // defenders.
        if (hero.IsEnemy() == overmapNode.IsEnemy()) {
            // Hero is reinforced to defenders
            int amount = hero.GetArmy().soldierAmount;
            UnityEngine.Debug.Log("Hero joined and " + amount + " units added to defenders!");
            if (hero.IsEnemy()) {
                Window_Info.SetMessageText(hero.heroInfo.Name + " joined enemies with " + amount + " units!");
            } else {
                Window_Info.SetMessageText(hero.heroInfo.Name + " joined friendlies with " + amount + " units!");
            }
        } else {
            // Hero is reinforced to attackers
            int amount = hero.GetArmy().soldierAmount;
            UnityEngine.Debug.Log(amount + " units added to attackers!");
            if (hero.IsEnemy()) {
                Window_Info.SetMessageText(hero.heroInfo.Name + " joined enemies with " + amount + " units!");
            } else {
                Window_Info.SetMessageText(hero.heroInfo.Name + " joined friendlies with " + amount + " units!");
            }
        }
        // The hero is spawned before the squad caps are refreshed, so a friendly hero is already
        // in the player's hero squad when the caps are split.
        SpawnHero(hero);
        RefreshSquadUnits();
        Headquarters hq = Headquarters.GetHeadquarters(hero.IsEnemy());
        hq.ReCalculateUnitsMax();
        Window_Info.RefreshReinforcementAmount();
    }

    /*
     * This adds the amount of living allied units to the overmap node to
     * be used for creating a battle when the map is over.
     * */
    private void ReplenishArmyWithLivingSoldiers() {
        // Called on every battle end path, before the results are calculated.
        Window_Info.PrintCasualties();
        UnityEngine.Debug.Log("Living friendlies: " + Unit.friendlyList.Count + " \t Living Enemies: " + Unit.enemyList.Count);
        // Each army is refilled from the number of units still alive on its side at the moment the
        // battle ends.
        GameHandler.mapArmiesFighting.armyPlayer.ReplenishSoldierAmount(Unit.friendlyList.Count);
        GameHandler.mapArmiesFighting.armyEnemy.ReplenishSoldierAmount(Unit.enemyList.Count);
    }

    /*
     * Tests if the map is over, which means the attacking player has
     * won or lost.
     * */
    private void TestMapOver() {
        // Each pass checks whether one side, the one whose enemy flag equals tryIsEnemy, has lost.
        // Despite the names, playerIsEnemy means the side under test, not the human player.
        bool[] tries = new bool[] { true, false }; // Try 2 times, one for each army
        foreach (bool tryIsEnemy in tries) {
            bool playerIsEnemy = tryIsEnemy;
            bool enemyIsEnemy = !playerIsEnemy;
            // Works out to friendlyWin = tryIsEnemy: true on the first pass, which tests the enemy
            // side, and false on the second. It is set before the checks, so any results screen
            // shown in that pass reads the matching value.
            MapResults.friendlyWin = !enemyIsEnemy;
            // This is the overmap army's own depletion check for the tested side, separate from
            // the living units counted on the next line.
            bool isArmyDepleted = mapArmiesFighting.IsArmyDepleted(playerIsEnemy);
            // True only when the tested side has no living units and all of its heroes are dead.
            bool isUnitCountZero = (playerIsEnemy ? Unit.enemyList.Count <= 0 : Unit.friendlyList.Count <= 0) && Hero.AreAllHeroesDead(playerIsEnemy);
            // Every branch below reads this flag to tell whether the tested side is the node's
            // defender.
            bool playerIsDefender = overmapNode.IsDefending(playerIsEnemy);

            switch (overmapNode.type) {
                case OvermapNode.Type.Village:
                    // On a Village, a defeated defender ends the battle only once no capture point
                    // still belongs to it; the army depletion check is not needed.
                    if (playerIsDefender) {
                        if (isUnitCountZero) {
                            // Called when Player Won
                            bool notCapturedAll = false;
                            foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                                // A point whose enemy flag matches the tested side still belongs
                                // to that side, so the win waits until it is taken.
                                if (capturePoint.IsEnemy() == playerIsEnemy) {
                                    notCapturedAll = true;
                                    break;
                                }
                            }
                            if (!notCapturedAll) {
                                UnityEngine.Debug.Log("Map Win!");

                                UnityEngine.Debug.Log("1: " + Time.realtimeSinceStartup);
                                // These steps run in order: refill the armies, move the node's
                                // gold into the player's gold and the results, then calculate
                                // per-kill gold and experience before showing the results.
                                ReplenishArmyWithLivingSoldiers();
                                UnityEngine.Debug.Log("2: " + Time.realtimeSinceStartup);
                                int goldNode = overmapNode.GetAndRemoveGoldAmount();
                                UnityEngine.Debug.Log("3: " + Time.realtimeSinceStartup);
                                GameState.AddGold(goldNode);
                                UnityEngine.Debug.Log("4: " + Time.realtimeSinceStartup);
                                MapResults.AddGoldScavengedAmount(goldNode);
                                UnityEngine.Debug.Log("5: " + Time.realtimeSinceStartup);
                                MapResults.CalculateGoldScavengedPerKill();
                                UnityEngine.Debug.Log("6: " + Time.realtimeSinceStartup);
                                MapResults.CalculatePlayerExperience();
                                UnityEngine.Debug.Log("7: " + Time.realtimeSinceStartup);
                                MapResults.ShowResults();
                                UnityEngine.Debug.Log("8: " + Time.realtimeSinceStartup);

                                UnityEngine.Debug.Log("BUG HERE");
                                // Clearing activeControls stops the camera, the menu button and
                                // reinforcement calls in Update, unless forceActiveCamera is set.
                                GameHandler.activeControls = false;
                                mapArmiesFighting.BattleOver();
                                UnityEngine.Debug.Log("9: " + Time.realtimeSinceStartup);
                                // Only the defender-defeated branch marks the node as raided. An
                                // attacker defeat goes through FailedAttack, which does not.
                                overmapNode.NodeRaided();
                                UnityEngine.Debug.Log("10: " + Time.realtimeSinceStartup);
                            }
                        }
                    } else {
                        // Called when Player Lost
                        if (isUnitCountZero && isArmyDepleted) {
                            FailedAttack();
                        }
                    }
                    break;
                case OvermapNode.Type.Outpost:
                    if (playerIsDefender) {
                        // Called when Player Won
                        if (isArmyDepleted && isUnitCountZero) {
                            bool notCapturedAll = false;
                            foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                                if (capturePoint.IsEnemy() == playerIsEnemy) {
                                    notCapturedAll = true;
                                    break;
                                }
                            }
                            if (!notCapturedAll) {
                                UnityEngine.Debug.Log("Map Win!");
                                ReplenishArmyWithLivingSoldiers();
                                int goldNode = overmapNode.GetAndRemoveGoldAmount();
                                GameState.AddGold(goldNode);
                                MapResults.AddGoldScavengedAmount(goldNode);
                                MapResults.CalculateGoldScavengedPerKill();
                                MapResults.CalculatePlayerExperience();
                                MapResults.ShowResults();
                                GameHandler.activeControls = false;
                                mapArmiesFighting.BattleOver();
                                overmapNode.NodeRaided();
                            }
                        }
                    } else {
                        // Called when Player Lost
                        if (isUnitCountZero && isArmyDepleted) {
                            // Return to Overmap
                            FailedAttack();
                        }
                    }
                    break;
                case OvermapNode.Type.Castle:
                    // On a Castle, both conditions must hold. A defeated attacker ends the battle
                    // without gold or raiding the node.
                    if (isArmyDepleted && isUnitCountZero) {
                        if (!playerIsDefender) {
                            // Called when Player Won
                            ReplenishArmyWithLivingSoldiers();
                            MapResults.CalculateGoldScavengedPerKill();
                            MapResults.CalculatePlayerExperience();
                            MapResults.ShowResults();
                            GameHandler.activeControls = false;
                            mapArmiesFighting.BattleOver();
                        } else {
                            // A defeated castle defender ends the battle only after the siege
                            // state reports that the siege is over.
                            if (GameState_CastleSiege.IsSiegeOver()) {
                                UnityEngine.Debug.Log("Castle siege end!");
                                // Return to Overmap
                                ReplenishArmyWithLivingSoldiers();
                                int goldAmount = overmapNode.GetAndRemoveGoldAmount();
                                // The gold is taken from the node either way, but it is added to
                                // the player's total only when the player is the attacker.
                                if (overmapNode.IsAttacking()) {
                                    GameState.AddGold(goldAmount);
                                    MapResults.AddGoldScavengedAmount(goldAmount);
                                }
                                MapResults.CalculateGoldScavengedPerKill();
                                MapResults.CalculatePlayerExperience();
                                MapResults.ShowResults();
                                GameHandler.activeControls = false;
                                mapArmiesFighting.BattleOver();
                                overmapNode.NodeRaided();
                            }
                        }
                    }
                    break;
                case OvermapNode.Type.Wilderness:
                    // On a Wilderness node, whichever side is fully depleted first ends the
                    // battle, and the node is marked raided in either case.
                    if (isArmyDepleted && isUnitCountZero) {
                        UnityEngine.Debug.Log("Wilderness end!");
                        ReplenishArmyWithLivingSoldiers();
                        MapResults.CalculateGoldScavengedPerKill();
                        MapResults.CalculatePlayerExperience();
                        MapResults.ShowResults();
                        GameHandler.activeControls = false;
                        mapArmiesFighting.BattleOver();
                        overmapNode.NodeRaided();
                    }
                    break;
                case OvermapNode.Type.Convoy:
                    if (isArmyDepleted && isUnitCountZero) {
                        if (playerIsDefender) {
                            // Called when Player Won
                            if (Building_Convoy.AllConvoysDead()) {
                                ReplenishArmyWithLivingSoldiers();
                                // The overmap unit of a Convoy node is cast to Overmap_Convoy,
                                // whose gold is paid out only to an attacking player.
                                Overmap_Convoy convoy = (Overmap_Convoy)overmapNode.overmapUnit;
                                if (overmapNode.IsAttacking()) {
                                    GameState.AddGold(convoy.goldAmount);
                                    MapResults.AddGoldScavengedAmount(convoy.goldAmount);
                                }
                                MapResults.CalculateGoldScavengedPerKill();
                                MapResults.CalculatePlayerExperience();
                                MapResults.ShowResults();
                                GameHandler.activeControls = false;
                                mapArmiesFighting.BattleOver();
                                overmapNode.NodeRaided();
                            }
                        } else {
                            // Called when Player Lost
                            ReplenishArmyWithLivingSoldiers();
                            MapResults.CalculateGoldScavengedPerKill();
                            MapResults.CalculatePlayerExperience();
                            MapResults.ShowResults();
                            GameHandler.activeControls = false;
                            mapArmiesFighting.BattleOver();
                            overmapNode.NodeRaided();
                        }
                    }
                    break;
            }
        }
    }

    /*
     * Called when we retreat from a map.
     * */
    public void Retreat() {
        // Do nothing, return to overmap using unit count data
        ReplenishArmyWithLivingSoldiers();
        // Unlike the other end paths, retreat leaves activeControls unchanged and loads the
        // overmap scene immediately.
        MapResults.CalculateGoldScavengedPerKill();
        MapResults.CalculatePlayerExperience();
        MapResults.ShowResults();
        mapArmiesFighting.BattleOver();
        Loader.Load("Overmap");
    }

    /**
     * The player failed to kill all the enemies of the map.
     * */
    public void FailedAttack() {
        UnityEngine.Debug.Log("Failed attack!");
        // Ends the battle without touching the node's gold and without marking the node raided.
        ReplenishArmyWithLivingSoldiers();
        MapResults.CalculateGoldScavengedPerKill();
        MapResults.CalculatePlayerExperience();
        MapResults.ShowResults();
        GameHandler.activeControls = false;
        mapArmiesFighting.BattleOver();
    }

    // Update is called once per frame
    void Update() {
        // Runs once, in the first frame: the camera is clamped into bounds, then First_Tick and
        // First_Tick_Late are broadcast in that order, so listeners on the late event see work
        // done by the earlier one.
        if (firstTick) {
            HandleCameraBounds();
            firstTick = false;

            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.First_Tick);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.First_Tick_Late);
            UnityEngine.Debug.Log("First Tick Living friendlies: " + Unit.friendlyList.Count + " \t Living Enemies: " + Unit.enemyList.Count);
        }

        // These static subsystems update every frame, even after the battle is over.
        Blood_Handler.Update_Static();
        Headquarters.Update_Static();
        CapturePoint.Static_Update();
        Combo_SuperSlash.Update_Static();
        GameState_Tutorial.Update();
        GameState_TutorialVillage.Update();

        // The camera follows only while controls are active or an intro forces it. After the
        // battle ends it stays where it is.
        if (GameHandler.activeControls) {
            HandleCamera();

            // Open the game menu
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton)) {
                Window_GameMenu.Show();
            }
            // Call reinforcements
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
                // Menu_Prev asks the node to enable the player's reinforcements.
                overmapNode.EnablePlayerReinforcements();
            }
        } else if (forceActiveCamera) {
            HandleCamera();
        }

        // Intro detection runs every frame, whether or not controls are active.
        HandleEnemyHeroIntros();

        // While the battle runs and no tutorial is active, the overmap keeps advancing at a
        // reduced rate. At 0.13, a 0.016 s frame advances it by about 0.002 s.
        if (!IsMapOver() && !GameState_Tutorial.active) {
            // Run one tick of overmap throught the update as well
            Overmap.Update(Time.deltaTime * overmapTimerModifier);
        }
    }

    /*
     * Detects when an enemy hero enters the camera and shows a window with info.
     * */
    private void HandleEnemyHeroIntros() {
        // No new intro starts while another intro or the combo window is showing.
        if (!Hero_Intro.IsActive() && !Window_Combo.IsActive()) {
            Camera cam = Camera.main;
            Transform camTrans = cam.transform;
            Vector3 camPos = camTrans.position;
            // The half-width of the view is the orthographic size times the aspect ratio. For a
            // size of 100 at 16:9 it is about 177.8.
            float halfX = cam.orthographicSize * cam.aspect;
            foreach (Hero hero in Hero.instanceList) {
                if (!hero.IsEnemy()) { continue; }
                // Each enemy hero is introduced at most once. The list is created in Awake, so it
                // starts empty in every battle.
                if (heroIntroCompletedList.IndexOf(hero) != -1) { continue; }
                Vector3 heroPos = hero.GetPosition();

                // The hero must be at least 20 units inside every edge of the view. With size 100
                // at 16:9, that means within 80 vertically and about 157.8 horizontally of the
                // camera.
                if (heroPos.y < camPos.y + cam.orthographicSize - 20 &&
                        heroPos.y > camPos.y - cam.orthographicSize + 20 &&
                        heroPos.x > camPos.x - halfX + 20 &&
                        heroPos.x < camPos.x + halfX - 20) {
                    heroIntroCompletedList.Add(hero);
                    // Hero shown on camera for the first time
                    new Hero_Intro(hero);
                    // Starts at most one intro per frame. The next hero can only start once this
                    // intro is no longer active.
                    break;
                }
            }
        }
    }

    /*
     * Returns the amount of units that are currently alive
     * */
    public static int GetAliveUnitCount(bool isEnemy) {
        // Counts the shared live unit lists, so units that are dead or not yet spawned are not
        // included.
        if (isEnemy) {
            return Unit.enemyList.Count;
        } else {
            return Unit.friendlyList.Count;
        }
    }

    /// <summary>
    /// Returns the shared list itself, not a copy, so changes a caller makes affect Unit's own
    /// list.
    /// </summary>
    public static List<Unit> GetAliveUnitList(bool isEnemy) {
        if (isEnemy) {
            return Unit.enemyList;
        } else {
            return Unit.friendlyList;
        }
    }

    /// <summary>
    /// Places the circle on the hero's position at this moment; it does not follow the hero
    /// afterwards.
    /// </summary>
    public void SetupHeroCircle(Hero hero) {
        HeroCircle.gameObject.SetActive(true);
        HeroCircle.position = hero.GetPosition();
    }

    public void StopHeroCircle() {
        HeroCircle.gameObject.SetActive(false);
    }

    public Vector3 GetHeroCirclePosition() {
        return HeroCircle.position;
    }

    public static bool IsPositionInsideHeroCircle(Vector3 pos) {
        // Strictly less than 60, so a position exactly 60 units away counts as outside.
        return Vector3.Distance(instance.HeroCircle.position, pos) < 60f;
    }

    /// <summary>
    /// At 60 units or more from the circle, maxMoveDistance is reduced by distance minus 61. At 70
    /// units it drops by 9.
    /// </summary>
    public static void HeroCircleTryMove(Vector3 pos, ref float maxMoveDistance) {
        float distance = Vector3.Distance(instance.HeroCircle.position, pos);
        if (distance >= 60f) {
            maxMoveDistance = maxMoveDistance - (distance - 61f);
        }
    }

    /// <summary>
    /// Holds the player squads from Awake plus a squad for each enemy hero with a squad, spawned
    /// while player squads are allowed.
    /// </summary>
    public static List<Squad> GetSquadList() {
        return instance.squadList;
    }

    /*
     * Shakes the camera
     * */
    public static void ShakeCamera(float intensity, float timer) {
        // Captured by the closure so that each frame removes the previous frame's offset before
        // applying a new one, keeping the shake centered on the camera's own path.
        Vector3 lastCameraMovement = Vector3.zero;

        FunctionUpdater.NewFunc(delegate () {
            timer -= Time.deltaTime;

            // Move camera
            Vector3 movement = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * intensity;
            instance.mainCameraTrans.position = instance.mainCameraTrans.position - lastCameraMovement + movement;
            lastCameraMovement = movement;

            // FunctionUpdater stops calling the closure once it returns true, which happens after
            // timer seconds of scaled time.
            return timer <= 0f;
        }, "CAMERA_SHAKE");
    }

    /*
     * Handles Camera position
     * */
    private void HandleCamera() {
        // The STOP_CAMERA Inspector flag skips both following and zoom easing.
        if (STOP_CAMERA) { return; }

        // Leads the player along its movement by half of its move speed, so the camera looks ahead
        // in the direction of travel.
        Vector3 followPosition = Player.instance.GetPosition() + Player.instance.GetMoveVector() * Player.instance.GetMoveSpeed() * 0.5f;
        // Uses the custom follow position delegate if set, otherwise follows the player
        Vector3 cameraFollowPosition;
        if (GetCameraFollowPosition != null) {
            cameraFollowPosition = GetCameraFollowPosition();
        } else {
            cameraFollowPosition = followPosition;
            Vector3 cameraTargetMovement = InputHandler.GetSecondaryMovementVector();
            // Without a custom follow delegate, the secondary stick offsets the target by up to
            // 150 units per unit of stick input.
            cameraFollowPosition += cameraTargetMovement * 150f;
        }
        // Only x and y are followed; the camera keeps its own z so the distance below is measured
        // in the plane.
        cameraFollowPosition.z = mainCameraTrans.position.z;

        // Get movement vector towards the follow position
        Vector3 cameraMoveDir = (cameraFollowPosition - mainCameraTrans.position).normalized;

        // Get distance from the target position and speed, the faster the closer.
        float distance = Vector3.Distance(cameraFollowPosition, mainCameraTrans.position);
        // Speed equal to distance makes the approach exponential. At 60 fps and modifier 1, each
        // frame covers about 1.7% of the remaining gap.
        float cameraMoveSpeed = distance;

        // Change speed depending on the distance, before reaching target
        if (distance > 30f) {
            // The boosts stack. At a distance of 100, all three apply: 100 × 1.2 × 1.2 × 1.2 =
            // 172.8 units per second.
            cameraMoveSpeed *= 1.2f;
        }
        if (distance > 60f) {
            cameraMoveSpeed *= 1.2f;
        }
        if (distance > 90f) {
            cameraMoveSpeed *= 1.2f;
        }

        // Changes the camera speed by the property of the instance, it's public
        // so that cutscenes can modify the movement of the camera.
        cameraMoveSpeed *= cameraMoveSpeedModifier;

        // Zoom and movement use unscaled time, so the camera keeps working while the game's time
        // scale is slowed. The effects camera copies the same size every frame.
        Camera.main.orthographicSize += (mainCameraOrthoTarget - Camera.main.orthographicSize) * 10f * Time.unscaledDeltaTime;
        effectsCamera.orthographicSize = Camera.main.orthographicSize;

        // Move
        if (distance > 0) {
            // The step is computed from the old position and then clamped, so the camera never
            // moves past the map edge even when the follow target is outside it.
            Vector3 newCameraPosition = mainCameraTrans.position + cameraMoveDir * cameraMoveSpeed * Time.unscaledDeltaTime;

            // Keeps the whole view inside the node's map area. For y, the camera center stays at
            // least one orthographic size away from the bottom and top edges.
            if (newCameraPosition.y < overmapNode.mapAreasMin.y + Camera.main.orthographicSize) { newCameraPosition.y = overmapNode.mapAreasMin.y + Camera.main.orthographicSize; }
            if (newCameraPosition.y > overmapNode.mapAreasMax.y - Camera.main.orthographicSize) { newCameraPosition.y = overmapNode.mapAreasMax.y - Camera.main.orthographicSize; }
            float halfX = Camera.main.orthographicSize * Camera.main.aspect;
            if (newCameraPosition.x < overmapNode.mapAreasMin.x + halfX) { newCameraPosition.x = overmapNode.mapAreasMin.x + halfX; }
            if (newCameraPosition.x > overmapNode.mapAreasMax.x - halfX) { newCameraPosition.x = overmapNode.mapAreasMax.x - halfX; }

            mainCameraTrans.position = newCameraPosition;
        }
    }

    private void HandleCameraBounds() {
        // Applies the same clamp as HandleCamera without moving toward a target. Update calls it
        // once on the first frame. If the map is shorter than the view, the second line of each
        // pair wins.
        Vector3 newCameraPosition = mainCameraTrans.position;

        if (newCameraPosition.y < overmapNode.mapAreasMin.y + Camera.main.orthographicSize) { newCameraPosition.y = overmapNode.mapAreasMin.y + Camera.main.orthographicSize; }
        if (newCameraPosition.y > overmapNode.mapAreasMax.y - Camera.main.orthographicSize) { newCameraPosition.y = overmapNode.mapAreasMax.y - Camera.main.orthographicSize; }
        float halfX = Camera.main.orthographicSize * Camera.main.aspect;
        if (newCameraPosition.x < overmapNode.mapAreasMin.x + halfX) { newCameraPosition.x = overmapNode.mapAreasMin.x + halfX; }
        if (newCameraPosition.x > overmapNode.mapAreasMax.x - halfX) { newCameraPosition.x = overmapNode.mapAreasMax.x - halfX; }
        mainCameraTrans.position = newCameraPosition;
    }

    /*
     * Spawns a hero using the Overmap_Hero structure.
     * */
    public Hero SpawnHero(Overmap_Hero overmapHero) {
        // The spawn position comes from the headquarters lookup for this overmap hero. It is
        // stored on the hero and also used as the first move target of the hero's own squad.
        Vector3 pos = Headquarters.GetHeroSpawnPosition(overmapHero);
        Transform trans = Instantiate(pfHero);
        trans.position = pos;
        Hero hero = trans.GetComponent<Hero>();
        hero.SetSpawnPosition(pos);
        hero.SetOvermapHero(overmapHero); // Do this first to avoid null error in SetPlayerSquad()
        // Only heroes spawned through this overload are registered with MapResults.
        MapResults.AddOvermapHero(overmapHero);

        // Setup squad info to the calculator
        if (overmapNode.CanUsePlayerSquads() && !overmapHero.IsEnemy()) {
            // A friendly hero is added to the player headquarters' hero squad and not given a
            // squad of its own.
            Squad squad = hqPlayer.GetHeroSquad();
            squad.AddHeroToSquad(hero);
            hero.SetPlayerSquad(squad);
        }
        if (overmapNode.CanUsePlayerSquads() && overmapHero.heroInfo.HasSquad() && overmapHero.IsEnemy()) {
            Color squadColor = MyUtils.GetColor255(76, 31, 191, 255);
            // Each channel of the random color is an integer from 0 to 254, because the integer
            // Random.Range excludes its maximum.
            squadColor = MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255);
            {
                Squad squadClass;
                Headquarters headquarters;

                Color squadColorCopy = squadColor;
                // Every enemy hero squad is created with the X button value.
                Player.GamepadButton gamepadButton = Player.GamepadButton.X;
                squadClass = new Squad(gamepadButton, squadColorCopy);
                squadList.Add(squadClass);
                squadClass.SetMoveTo(pos);
                headquarters = Headquarters.GetHeadquarters(overmapHero.IsEnemy());
                headquarters.AddSquad(squadClass);
                // The hero and its squad reference each other, and the squad follows the hero
                // through the FollowFollowable behaviour.
                hero.SetFollowerSquad(squadClass);
                squadClass.SetFollowable(hero);
                squadClass.SetBehaviourType(Unit.BehaviourType.FollowFollowable);
            }
        }

        return hero;
    }

    public Hero SpawnHero(Hero_Info heroInfo) {
        // Mirrors the overmap hero overload but takes its data from Hero_Info and skips the
        // MapResults registration.
        Vector3 pos = Headquarters.GetHeroSpawnPosition(heroInfo);
        Transform trans = Instantiate(pfHero);
        trans.position = pos;
        Hero hero = trans.GetComponent<Hero>();
        hero.SetSpawnPosition(pos);
        hero.SetHeroInfo(heroInfo); // Do this first to avoid null error in SetPlayerSquad()

        // Setup squad info to the calculator
        if (overmapNode.CanUsePlayerSquads() && !heroInfo.IsEnemy()) {
            Squad squad = hqPlayer.GetHeroSquad();
            squad.AddHeroToSquad(hero);
            hero.SetPlayerSquad(squad);
        }
        if (overmapNode.CanUsePlayerSquads() && heroInfo.HasSquad() && heroInfo.IsEnemy()) {
            Color squadColor = MyUtils.GetColor255(76, 31, 191, 255);
            squadColor = MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255);
            {
                Squad squadClass;
                Headquarters headquarters;

                Color squadColorCopy = squadColor;
                Player.GamepadButton gamepadButton = Player.GamepadButton.X;
                squadClass = new Squad(gamepadButton, squadColorCopy);
                squadList.Add(squadClass);
                squadClass.SetMoveTo(pos);
                headquarters = Headquarters.GetHeadquarters(heroInfo.IsEnemy());
                headquarters.AddSquad(squadClass);
                hero.SetFollowerSquad(squadClass);
                squadClass.SetFollowable(hero);
                squadClass.SetBehaviourType(Unit.BehaviourType.FollowFollowable);
            }
        }

        return hero;
    }

    /*
     * Spawns a unit.
     * */
    public Unit SpawnUnit(Unit.Type type, Vector3 pos, Unit.BehaviourType behaviourType) {
        // Units are always placed on the z = 0 plane, whatever z the caller passes.
        pos.z = 0f;
        Transform trans = Instantiate(Unit.GetPrefab(type));
        // The behaviour is set before the position is assigned.
        trans.GetComponent<Unit>().SetBehaviourType(behaviourType);
        trans.position = pos;

        switch (behaviourType) {
            // Units with these behaviours lose their squad icon; units with any other behaviour
            // keep it.
            case Unit.BehaviourType.Defender:
            case Unit.BehaviourType.Roamer:
            case Unit.BehaviourType.ExtraCapturePointDefender:
                // Don't draw squad icon
                trans.GetComponent<Unit>().DestroySquadIcon();
                break;
        }

        return trans.GetComponent<Unit>();
    }

    /*
     * Spawns a unit using default behaviour
     * */
    public Unit SpawnUnit(Unit.Type type, Vector3 pos) {
        // Spawns without calling SetBehaviourType, so the unit keeps whatever behaviour its prefab
        // starts with, and its squad icon is left in place.
        pos.z = 0f;
        Transform trans = Instantiate(Unit.GetPrefab(type));
        trans.position = pos;

        return trans.GetComponent<Unit>();
    }

    /*
     * Spwawns a friendly unit somewhere outside of the camera.
     * */
    private void SpawnFriendly() {
        // The type is drawn from the weighted friendly table.
        Unit.Type type = GetRandomFriendlyType();
        // Each axis picks one of two ranges, mirrored about zero.
        int x = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(-245, -50) : UnityEngine.Random.Range(50, 245);
        // Results are integers, because the integer Random.Range excludes its maximum: x falls in
        // -245..-51 or 50..244, and y in -135..-51 or 50..134.
        int y = UnityEngine.Random.Range(0, 2) == 0 ? UnityEngine.Random.Range(-135, -50) : UnityEngine.Random.Range(50, 135);
        SpawnUnit(type, new Vector3(x, y, 0f));
    }

    /*
     * Returns a random enemy unit type enum.
     * */
    public static Unit.Type GetRandomEnemyType() {
        Unit.Type type = Unit.Type.Minion;
        // Ten equally likely values give Minion 50%, Shielder 20%, and Trapper, Stunner and Arrow
        // 10% each. The default label shares the Minion branch.
        switch (UnityEngine.Random.Range(0, 10)) {
            default:
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                type = Unit.Type.Minion;
                break;
            case 5:
            case 6:
                type = Unit.Type.Shielder;
                break;
            case 7:
                type = Unit.Type.Trapper;
                break;
            case 8:
                type = Unit.Type.Stunner;
                break;
            case 9:
                type = Unit.Type.Arrow;
                break;
        }

        return type;
    }

    /*
     * Returns a random friendly unit type enum.
     * */
    public static Unit.Type GetRandomFriendlyType() {
        Unit.Type type = Unit.Type.FMinion;
        // Uses the same weights as the enemy table, mapped to the friendly types.
        switch (UnityEngine.Random.Range(0, 10)) {
            default:
            case 0:
            case 1:
            case 2:
            case 3:
            case 4:
                type = Unit.Type.FMinion;
                break;
            case 5:
            case 6:
                type = Unit.Type.FShielder;
                break;
            case 7:
                type = Unit.Type.FTrapper;
                break;
            case 8:
                type = Unit.Type.FStunner;
                break;
            case 9:
                type = Unit.Type.FArrow;
                break;
        }

        return type;
    }

    public static Unit.Type GetRandomBasicFriendlyType() {
        Unit.Type[] randomUnitType = new Unit.Type[] { Unit.Type.FMinion, Unit.Type.FArrow, Unit.Type.FShielder };
        // Each of the three types has a one-in-three chance.
        return randomUnitType[UnityEngine.Random.Range(0, randomUnitType.Length)];
    }

    public static Unit.Type GetRandomBasicEnemyType() {
        Unit.Type[] randomUnitType = new Unit.Type[] { Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder };
        return randomUnitType[UnityEngine.Random.Range(0, randomUnitType.Length)];
    }

    public static Unit.Type GetNextSpawnType(List<Unit> unitList, Dictionary<Unit.Type, float> dicUnitRatios) {
        Dictionary<Unit.Type, float> unitAmountPercent = new Dictionary<Unit.Type, float>();
        // Each unit adds 1/count to its type's share; 4 units add 0.25 each. An empty list gives
        // an infinite float here, but the loop then never runs, so every share stays 0.
        float onePercent = 1f / unitList.Count;
        foreach (Unit unit in unitList) {
            if (!unitAmountPercent.ContainsKey(unit.type)) {
                unitAmountPercent[unit.type] = 0;
            }
            unitAmountPercent[unit.type] += onePercent;
        }

        // Pick the last type that is below its ratio
        Unit.Type unitType = new List<Unit.Type>(dicUnitRatios.Keys)[0];

        foreach (Unit.Type key in dicUnitRatios.Keys) {
            if (!unitAmountPercent.ContainsKey(key)) {
                unitAmountPercent[key] = 0f;
            }
            // Picks the last type, in the dictionary's enumeration order, whose share is below its
            // ratio. For example, 3 Minions and 1 Arrow give shares of 0.75 and 0.25; with ratios
            // Minion 0.6, Arrow 0.3 and Shielder 0.1, both Arrow and Shielder are below their
            // ratios, and Shielder, which comes later, is returned.
            if (unitAmountPercent[key] < dicUnitRatios[key]) {
                unitType = key;
            }
        }
        return unitType;
    }

    public static bool IsBattleActive() {
        // Checks the loaded scene's name against GameScene.
        return Application.loadedLevelName == "GameScene";
    }

    public static bool IsOvermapActive() {
        return Application.loadedLevelName == "Overmap";
    }

    /// <summary>
    /// Delegates to MapResults, so Update stops the overmap tick once the results report that the
    /// map is over.
    /// </summary>
    public static bool IsMapOver() {
        return MapResults.IsMapOver();
    }

    public static void RefreshSquadUnits() {
        if (overmapNode.CanUsePlayerSquads()) {
            foreach (bool isEnemy in new bool[] { false, true }) {
                // The cap for each side is based on that side's remaining army plus its units
                // alive on the map.
                int unitsMaxAtOnce = overmapNode.GetUnitsMaxAtOnce(GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy) + GetAliveUnitCount(isEnemy));
                // On Village and Outpost nodes, the defender is cut to 60% and the attacker keeps
                // the full cap. On other node types, the attacker gets 70% and the defender 60%;
                // for example, a cap of 50 becomes 35 and 30.
                if (overmapNode.type == OvermapNode.Type.Village || overmapNode.type == OvermapNode.Type.Outpost) {
                    if (!overmapNode.IsAttacking(isEnemy)) {
                        unitsMaxAtOnce = Mathf.RoundToInt(unitsMaxAtOnce * 0.6f);
                    }
                } else {
                    if (overmapNode.IsAttacking(isEnemy)) {
                        unitsMaxAtOnce = Mathf.RoundToInt(unitsMaxAtOnce * 0.7f);
                    } else {
                        unitsMaxAtOnce = Mathf.RoundToInt(unitsMaxAtOnce * 0.6f);
                    }
                }

                Headquarters headquarters = Headquarters.GetHeadquarters(isEnemy);

                if (!isEnemy) {
                    // Using one Squad which is the Hero Squad
                    int squadCount = Mathf.Max(1, headquarters.squadList.Count);
                    int maxUnitsPerSquad = unitsMaxAtOnce / squadCount;
                    // The remainder is passed separately. With 50 units over 3 squads, each squad
                    // gets 16 and the extra 2 go in the second argument.
                    headquarters.SetMaxUnitsPerSquad(maxUnitsPerSquad, unitsMaxAtOnce - squadCount * maxUnitsPerSquad);
                } else {
                    // The enemy side leaves the split to its headquarters' per-hero-squad
                    // calculation.
                    headquarters.CalculateMaxUnitsPerHeroSquad(unitsMaxAtOnce);
                }
            }
        }
    }

    /*
     * Enables the EffectsCamera to which units can have effects on
     * their rendering.
     * */
    public static void EffectsCamera_Enable(float fadeTimer) {
        // The camera is activated first, with a fully transparent background, so the fade starts
        // from alpha 0.
        instance.effectsCameraTrans.gameObject.SetActive(true);

        // Enable Effects Camera Background
        SpriteRenderer effectsCameraBackground = instance.effectsCameraTrans.Find("EffectsCamera_Background").GetComponent<SpriteRenderer>();
        Color c = new Color(0f, 0f, 0f, 0);
        effectsCameraBackground.color = c;

        float colorA = 0f;
        float colorAMax = .7f;
        // Alpha rises to 0.7 over fadeTimer unscaled seconds. With 0.5 seconds, the rate is 1.4
        // per second.
        float fadeSpeed = colorAMax / fadeTimer;
        FunctionUpdater.NewFunc(delegate() {
            colorA += fadeSpeed * Time.unscaledDeltaTime;
            // The last step is clamped to exactly 0.7, and returning true ends the update
            // function.
            if (colorA >= colorAMax) {
                colorA = colorAMax;
                c.a = colorA;
                effectsCameraBackground.color = c;
                return true;
            } else {
                c.a = colorA;
                effectsCameraBackground.color = c;
                return false;
            }
        }, "");
    }

    /*
     * Disables the EffectsCamera
     * */
    public static void EffectsCamera_Disable(float fadeTimer) {
        // Fade out Effects Camera Background
        SpriteRenderer effectsCameraBackground = instance.effectsCameraTrans.Find("EffectsCamera_Background").GetComponent<SpriteRenderer>();
        // The fade starts from the background's current alpha, so a disable that interrupts an
        // enable fades out from wherever the enable had reached.
        Color c = effectsCameraBackground.color;
        float colorA = c.a;
        float fadeSpeed = colorA / fadeTimer;
        FunctionUpdater.NewFunc(delegate () {
            colorA -= fadeSpeed * Time.unscaledDeltaTime;
            // Once alpha reaches 0, the effects camera is deactivated in the same frame, and
            // returning true ends the update function.
            if (colorA <= 0f) {
                colorA = 0f;
                c.a = colorA;
                effectsCameraBackground.color = c;
                instance.effectsCameraTrans.gameObject.SetActive(false);
                return true;
            } else {
                c.a = colorA;
                effectsCameraBackground.color = c;
                return false;
            }
        }, "");
    }

    /// <summary>
    /// Returns the entries of prevVersions from the one matching the save version to the end. A
    /// save version of 0.02 returns 0.02, 0.03 and 0.04; if nothing matches, the list is empty.
    /// </summary>
    public static List<string> GetPreviousSaveVersions() {
        List<string> list = new List<string>();
        bool found = false;
        foreach (string prevVersion in prevVersions) {
            if (prevVersion == SaveLoad.saveVersion) {
                found = true;
            }
            if (found) {
                list.Add(prevVersion);
            }
        }
        return list;
    }
}
