/*
 * Builds and drives the scene-side views of the overmap model. Awake spawns one view per node,
 * roamer, convoy and hero in Overmap's lists, giving the player hero a separate player view, then
 * adds the map overlays and subscribes to overmap events so roamer, convoy and hero views follow
 * model changes. Update refreshes every view each frame and, while listenToInput is set, the
 * player view and the camera. The A button handler and IsPlayerNextToInteractableNode scan nodes,
 * then roamers, heroes and convoys, for a target within 20 units.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OvermapHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake before any view is spawned. The view classes' Spawn methods parent their
    /// objects to instance.transform, and the static helpers here all go through it.
    /// </summary>
    public static OvermapHandler instance;

    /// <summary>
    /// Gates the player view's update and the camera follow in Update; the other views update
    /// regardless.
    /// </summary>
    public bool listenToInput;

    /// <summary>
    /// Awake looks up children named Nodes and All on it and parents both overlay sprites to it.
    /// </summary>
    public Transform mapContainer;
    private Transform regionOverlay;
    private static List<OvermapNode> nodeList;

    // Client things
    private List<OvermapHandler_Node> overmapHandlerNodeList;
    private List<OvermapHandler_Roamer> overmapHandlerRoamerList;
    private List<OvermapHandler_Convoy> overmapHandlerConvoyList;
    private List<OvermapHandler_Hero> overmapHandlerHeroList;
    private OvermapHandler_Player overmapHandlerPlayer;
    /// <summary>
    /// Static, so Awake clears it to drop a target left by an earlier handler. While it is
    /// non-null, HandleCamera follows its result instead of the player.
    /// </summary>
    public static MyUtils.DelVector3 GetCameraFollowPosition;
    private Transform mainCameraTrans;

    private void Awake()
    {
        // This returns before instance is set when the overmap has not run its init. The static
        // helpers, event handlers, Spawn methods and Update all dereference what is set below, so
        // they must not run in that case.
        if (!Overmap.AlreadyRanInit())
        {
            enabled = false;
            return;
        }
        instance = this;
        
        GetCameraFollowPosition = null;

        // Cached for HandleCamera, which moves it every frame while listenToInput is set.
        mainCameraTrans = Camera.main.transform;

        // Init client things
        overmapHandlerNodeList = new List<OvermapHandler_Node>();
        // Each view list keeps the order of its model list, which sets the scan order in the
        // interaction checks.
        foreach (OvermapNode overmapNode in Overmap.nodeList)
        {
            overmapHandlerNodeList.Add(OvermapHandler_Node.Spawn(overmapNode));
        }
        overmapHandlerRoamerList = new List<OvermapHandler_Roamer>();
        foreach (Overmap_Roamer overmapRoamer in Overmap.roamerList)
        {
            overmapHandlerRoamerList.Add(OvermapHandler_Roamer.Spawn(overmapRoamer));
        }
        overmapHandlerConvoyList = new List<OvermapHandler_Convoy>();
        foreach (Overmap_Convoy overmapConvoy in Overmap.convoyList)
        {
            overmapHandlerConvoyList.Add(OvermapHandler_Convoy.Spawn(overmapConvoy));
        }
        overmapHandlerHeroList = new List<OvermapHandler_Hero>();
        foreach (Overmap_Hero overmapHero in Overmap.heroList)
        {
            // Only a hero whose IsPlayer() is true gets the player view. If there is none,
            // overmapHandlerPlayer stays null, and Update, HandleCamera and the interaction checks
            // would fail when they reach it.
            if (overmapHero.IsPlayer())
            {
                overmapHandlerPlayer = OvermapHandler_Player.Spawn(overmapHero);
            }
            else
            {
                overmapHandlerHeroList.Add(OvermapHandler_Hero.Spawn(overmapHero));
            }
        }

        // Clears whatever sits under the Nodes child; the views spawned above are parented to this
        // handler's own transform instead.
        MyUtils.DestroyChildren(mapContainer.Find("Nodes"));



        // Create map overlay sprite
        GameObject gameObjectMapOverlay = new GameObject();
        gameObjectMapOverlay.transform.parent = mapContainer;
        gameObjectMapOverlay.transform.localPosition = Vector3.zero;
        // Both overlays share this container-local origin and the 70x scale, so the region lines
        // sit over the visible-area sprite; the z scale is 0.
        gameObjectMapOverlay.transform.localScale = new Vector3(70, 70);
        gameObjectMapOverlay.AddComponent<SpriteRenderer>().sprite = Overmap.spriteRegionVisibleAreas;

        // Create region line sprite
        GameObject gameObjectRegionOverlay = new GameObject();
        gameObjectRegionOverlay.transform.parent = mapContainer;
        gameObjectRegionOverlay.transform.localPosition = Vector3.zero;
        gameObjectRegionOverlay.transform.localScale = new Vector3(70, 70);
        SpriteRenderer spriteRenderer = gameObjectRegionOverlay.AddComponent<SpriteRenderer>();
        // Sorts above the visible-area overlay, which keeps the default order 0.
        spriteRenderer.sortingOrder = 5;
        gameObjectRegionOverlay.AddComponent<SpriteAlphaAnimator>().Setup(gameObjectRegionOverlay.GetComponent<SpriteRenderer>(), new Color(1, 1, 1, 1), 2f);
        // Hidden until ShowRegionOverlay turns it on and gives it a region's line sprite.
        gameObjectRegionOverlay.SetActive(false);
        regionOverlay = gameObjectRegionOverlay.transform;

        mapContainer.Find("All").gameObject.SetActive(false);

        // Subscribed last, so no event reaches the static Add and Rem methods before instance and
        // the lists exist.
        Event_Speaker.Add_Listener(Event_Callback, "OvermapHandler");
    }
    public void ShowRegionOverlay(Region region)
    {
        // One overlay object is reused for every region; showing another region only swaps its
        // sprite.
        regionOverlay.gameObject.SetActive(true);
        regionOverlay.GetComponent<SpriteRenderer>().sprite = region.regionLinesSprite;
    }
    public void HideRegionOverlay()
    {
        regionOverlay.gameObject.SetActive(false);
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, System.Object obj)
    {
        // obj is cast to the model type each trigger carries. Hero views are only ever added here,
        // while convoy and roamer removals search the view lists by model reference.
        switch (trigger)
        {
            case myNameSpace.Event_Trigger.Overmap_ConvoySpawned: AddOvermapConvoy((Overmap_Convoy)obj); break;
            case myNameSpace.Event_Trigger.Overmap_ConvoyReachedDestination: RemOvermapConvoy((Overmap_Convoy)obj); break;
            case myNameSpace.Event_Trigger.Overmap_ConvoyDiedInOvermapBattle: RemOvermapConvoy((Overmap_Convoy)obj); break;

            case myNameSpace.Event_Trigger.Overmap_RoamerSpawned: AddOvermapRoamer((Overmap_Roamer)obj); break;
            // A roamer that reinforced a node loses its view, but only once it is gone from
            // Overmap.roamerList, as RemOvermapRoamer checks.
            case myNameSpace.Event_Trigger.Overmap_RoamerReinforcedNode: RemOvermapRoamer((Overmap_Roamer)obj); break;
            case myNameSpace.Event_Trigger.Overmap_RoamerDiedInOvermapBattle: RemOvermapRoamer((Overmap_Roamer)obj); break;

            case myNameSpace.Event_Trigger.Overmap_HeroSpawned: AddOvermapHero((Overmap_Hero)obj); break;
        }
    }



    /// <summary>
    /// Views refresh in a set order: nodes, roamers, convoys and heroes, then the player view, with
    /// the camera moved last.
    /// </summary>
    private void Update()
    {
        foreach (OvermapHandler_Node overmapHandlerNode in overmapHandlerNodeList)
        {
            overmapHandlerNode.MyUpdate();
        }
        foreach (OvermapHandler_Roamer overmapHandlerRoamer in overmapHandlerRoamerList)
        {
            overmapHandlerRoamer.MyUpdate();
        }
        foreach (OvermapHandler_Convoy overmapHandlerConvoy in overmapHandlerConvoyList)
        {
            overmapHandlerConvoy.MyUpdate();
        }
        foreach (OvermapHandler_Hero overmapHandlerHero in overmapHandlerHeroList)
        {
            overmapHandlerHero.MyUpdate();
        }
        if (listenToInput)
        {
            overmapHandlerPlayer.MyUpdate();
        }

        if (listenToInput)
        {
            HandleCamera();
        }
    }

    private void HandleCamera()
    {
        Vector3 playerPos = overmapHandlerPlayer.overmapHero.GetPosition();
        Vector3 cameraTargetPos;
        if (OvermapHandler.GetCameraFollowPosition != null)
        {
            cameraTargetPos = OvermapHandler.GetCameraFollowPosition();
        }
        else
        {
            cameraTargetPos = playerPos;
        }
        // Keeps the camera's own depth so only x and y are chased.
        cameraTargetPos.z = mainCameraTrans.position.z;
        // Speed is twice the remaining distance, so each frame closes a 2 x deltaTime share of the
        // gap. At 10 units away and deltaTime 0.016 the camera moves 0.32 units, easing in as it
        // nears the target.
        Vector3 cameraDir = (cameraTargetPos - mainCameraTrans.position).normalized;
        float cameraDistance = Vector3.Distance(cameraTargetPos, mainCameraTrans.position);
        float cameraMoveSpeed = cameraDistance * 2f;
        if (cameraDistance > 0f)
        {
            mainCameraTrans.position += cameraDir * cameraMoveSpeed * Time.deltaTime;
        }
    }



    private static void AddOvermapHero(Overmap_Hero overmapHero)
    {
        instance.overmapHandlerHeroList.Add(OvermapHandler_Hero.Spawn(overmapHero));
    }

    private static void AddOvermapRoamer(Overmap_Roamer overmapRoamer)
    {
        instance.overmapHandlerRoamerList.Add(OvermapHandler_Roamer.Spawn(overmapRoamer));
    }

    private static void RemOvermapRoamer(Overmap_Roamer overmapRoamer)
    {
        // While the model still lists the roamer the view is kept, so a removal event for a roamer
        // still in Overmap.roamerList does nothing.
        if (Overmap.roamerList.IndexOf(overmapRoamer) != -1)
        {
            return;
        }

        foreach (OvermapHandler_Roamer client_roamer in instance.overmapHandlerRoamerList)
        {
            if (client_roamer.overmapRoamer == overmapRoamer)
            {
                client_roamer.DestroySelf();
                // Removing from the list being enumerated is only safe because of the break right
                // after it; carrying on with the foreach would throw on the next step. Only the
                // first matching view is removed.
                instance.overmapHandlerRoamerList.Remove(client_roamer);
                break;
            }
        }
    }

    private static void AddOvermapConvoy(Overmap_Convoy overmapConvoy)
    {
        instance.overmapHandlerConvoyList.Add(OvermapHandler_Convoy.Spawn(overmapConvoy));
    }

    private static void RemOvermapConvoy(Overmap_Convoy overmapConvoy)
    {
        // Unlike roamers, the view is removed without checking Overmap.convoyList; nothing happens
        // if no view holds this convoy.
        foreach (OvermapHandler_Convoy client_convoy in instance.overmapHandlerConvoyList)
        {
            if (client_convoy.overmapConvoy == overmapConvoy)
            {
                client_convoy.DestroySelf();
                instance.overmapHandlerConvoyList.Remove(client_convoy);
                break;
            }
        }
    }

    /// <summary>
    /// Answers whether an A press would find a target, using the same scan order, 20-unit range and
    /// filters. It skips the ShouldForceAttackVillage and castle checks, so a true result can still
    /// end in a refused press.
    /// </summary>
    public static bool IsPlayerNextToInteractableNode()
    {
        return instance.IsPlayerNextToInteractableNode_Instance();
    }
    private bool IsPlayerNextToInteractableNode_Instance()
    {
        // Distances use a strict less-than, so a target exactly 20 units away is out of range.
        float maxDist = 20f;
        foreach (OvermapHandler_Node overmapHandlerNode in overmapHandlerNodeList)
        {
            // Friendly nodes count whether alive or dead, and even when the player's army is
            // empty.
            if (!overmapHandlerNode.overmapNode.IsEnemy())
            {
                // Interact with friendly nodes at all times
                if (Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                {
                    return true;
                }
            }
            else
            {
                // Do not interact with node if player has no soldiers
                if (overmapHandlerNode.overmapNode.IsDead() || !overmapHandlerNode.overmapNode.IsEnemy() || GameState.playerInfo.GetArmy().soldierAmount <= 0)
                {
                    // Node is dead or not enemy
                }
                else
                {
                    // Node is alive and enemy
                    if (Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                    {
                        return true;
                    }
                }
            }
        }

        // Reached only when no node qualified. From here on every target is a fight, which needs
        // at least one soldier.
        if (GameState.playerInfo.GetArmy().soldierAmount <= 0)
        {
            // Player has no soldiers, ignore everything else
            return false;
        }

        foreach (OvermapHandler_Roamer overmapHandlerRoamer in overmapHandlerRoamerList)
        {
            if (!overmapHandlerRoamer.overmapRoamer.IsEnemy())
            {
                // Friendly, ignore
            }
            else
            {
                if (Vector3.Distance(overmapHandlerRoamer.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                {
                    return true;
                }
            }
        }

        foreach (OvermapHandler_Hero overmapHandlerHero in overmapHandlerHeroList)
        {
            // Heroes with no soldiers are skipped, as the A button ignores them.
            if (!overmapHandlerHero.overmapHero.IsEnemy() || overmapHandlerHero.GetArmy().soldierAmount <= 0)
            {
                // Friendly, ignore
            }
            else
            {
                if (Vector3.Distance(overmapHandlerHero.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                {
                    return true;
                }
            }
        }

        foreach (OvermapHandler_Convoy overmapHandlerConvoy in overmapHandlerConvoyList)
        {
            if (!overmapHandlerConvoy.overmapConvoy.IsEnemy())
            {
                // Friendly, ignore
            }
            else
            {
                if (Vector3.Distance(overmapHandlerConvoy.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void PlayerButtonPress(Player.GamepadButton gamepadButton)
    {
        instance.PlayerButtonPress_Instance(gamepadButton);
    }
    /// <summary>
    /// Only A is handled; X and Y fall through the switch with no effect. The first qualifying
    /// target, in the order nodes, roamers, heroes, convoys, is the one acted on. Every path that
    /// opens a window first clears OvermapControls.isEnabled.
    /// </summary>
    private void PlayerButtonPress_Instance(Player.GamepadButton gamepadButton)
    {
        switch (gamepadButton)
        {
            case Player.GamepadButton.A:
                {
                    float maxDist = 20f;
                    // A friendly node in range wins even if enemies are also near. The scan stops
                    // at the first node in range that is either friendly or alive and enemy, so
                    // later nodes are not considered.
                    foreach (OvermapHandler_Node overmapHandlerNode in overmapHandlerNodeList)
                    {
                        if (!overmapHandlerNode.overmapNode.IsEnemy()) // Friendly node
                        {
                            // No enemy region near, interact with node
                            if (Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                            {
                                // Close to Node, allow interaction
                                Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map);

                                OvermapControls.isEnabled = false;
                                Window_NodeInfo.Show(overmapHandlerNode.overmapNode);
                                return;
                            }
                        }
                        else // Enemy node
                        {
                            // Do not interact with node if player has no soldiers
                            if (overmapHandlerNode.overmapNode.IsDead() || !overmapHandlerNode.overmapNode.IsEnemy() || GameState.playerInfo.GetArmy().soldierAmount <= 0)
                            {
                                // Node is dead or not enemy
                            }
                            else
                            {
                                // Node is alive and enemy
                                if (Vector3.Distance(overmapHandlerNode.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                                {
                                    // Near Node, check if allowed to enter battle
                                    if (GameState.ShouldForceAttackVillage())
                                    {
                                        // While a village attack is forced, the first alive enemy
                                        // node in range decides. A non-village there refuses the
                                        // press even if a village is also in range.
                                        if (overmapHandlerNode.overmapNode.type == OvermapNode.Type.Village)
                                        {
                                            // Hit a village, good!
                                        }
                                        else
                                        {
                                            // Wrong node, stop
                                            GameState.PlayerTriedToAttackNonVillage();
                                            return;
                                        }
                                    }
                                    if(overmapHandlerNode.overmapNode.type == OvermapNode.Type.Castle && !overmapHandlerNode.overmapNode.IsCastleVulnerable()) {
                                        // Do not allow attacks on Castle when there are still nodes to destroy. Destroy all nodes first.
                                        OvermapControls.isEnabled = false;
                                        // Controls come back only through this message's close
                                        // callback.
                                        Window_Message.Show("We must destroy all nodes in this region before attacking the castle!", () =>
                                        {
                                            OvermapControls.isEnabled = true;
                                        });
                                        return;
                                    }
                                    // If the node already hosts a battle the player joins it. The
                                    // lists returned by GetFriendlyArmies and GetEnemyArmies are
                                    // passed on, with the player's army added to the friendly one,
                                    // and the battle keeps its own location node.
                                    Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(overmapHandlerNode.overmapNode);
                                    if (overmapBattle != null)
                                    {
                                        // Reinforce an existing battle
                                        List<Army> armyList = overmapBattle.GetFriendlyArmies();
                                        armyList.Add(GameState.playerInfo.army);

                                        List<Army> armyEnemy = overmapBattle.GetEnemyArmies();

                                        OvermapNode battleLocationNode = overmapBattle.battleLocationOvermapNode;
                                        OvermapControls.isEnabled = false;
                                        OvermapWindow_Battle.Show(battleLocationNode, armyList, armyEnemy, overmapHandlerNode.overmapNode.region);
                                    }
                                    else
                                    {
                                        // Start a new battle
                                        List<Army> armyList = new List<Army>();
                                        armyList.Add(GameState.playerInfo.army);

                                        List<Army> armyEnemy = new List<Army>();
                                        armyEnemy.Add(overmapHandlerNode.overmapNode.GetArmy());

                                        OvermapControls.isEnabled = false;
                                        // A new battle is fought at the clicked node against that
                                        // node's army alone.
                                        OvermapWindow_Battle.Show(overmapHandlerNode.overmapNode, armyList, armyEnemy, overmapHandlerNode.overmapNode.region);
                                    }
                                    return;
                                }
                            }
                        }
                    }

                    // No nodes nearby, check for army battles to enter
                    if (GameState.playerInfo.GetArmy().soldierAmount <= 0)
                    {
                        // Player has no soldiers, ignore everything else
                        return;
                    }

                    foreach (OvermapHandler_Roamer overmapHandlerRoamer in overmapHandlerRoamerList)
                    {
                        if (!overmapHandlerRoamer.overmapRoamer.IsEnemy())
                        {
                            // Friendly, ignore
                        }
                        else
                        {
                            // Enemy
                            if (Vector3.Distance(overmapHandlerRoamer.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                            {
                                // Near Node, check if allowed to enter battle
                                if (GameState.ShouldForceAttackVillage())
                                {
                                    // Wrong node, stop
                                    GameState.PlayerTriedToAttackNonVillage();
                                    return;
                                }

                                // A roamer already in a battle is joined there; otherwise a
                                // wilderness node is generated to host the new fight. The region
                                // passed on is the one holding the roamer's castle.
                                Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(overmapHandlerRoamer.overmapRoamer);
                                if (overmapBattle != null)
                                {
                                    // Reinforce an existing battle
                                    List<Army> armyList = overmapBattle.GetFriendlyArmies();
                                    armyList.Add(GameState.playerInfo.army);

                                    List<Army> armyEnemy = overmapBattle.GetEnemyArmies();

                                    OvermapNode battleLocationNode = overmapBattle.battleLocationOvermapNode;
                                    OvermapControls.isEnabled = false;
                                    OvermapWindow_Battle.Show(battleLocationNode, armyList, armyEnemy, Region.GetRegionWithCastle(overmapHandlerRoamer.overmapRoamer.castle));
                                }
                                else
                                {
                                    // Start a new battle
                                    OvermapNode node = Overmap.GenerateWildernessNode(overmapHandlerRoamer.overmapRoamer);

                                    List<Army> armyList = new List<Army>();
                                    armyList.Add(GameState.playerInfo.army);

                                    List<Army> armyEnemy = new List<Army>();
                                    armyEnemy.Add(overmapHandlerRoamer.GetArmy());

                                    OvermapControls.isEnabled = false;
                                    OvermapWindow_Battle.Show(node, armyList, armyEnemy, Region.GetRegionWithCastle(overmapHandlerRoamer.overmapRoamer.castle));
                                }
                                return;
                            }
                        }
                    }

                    foreach (OvermapHandler_Hero overmapHandlerHero in overmapHandlerHeroList)
                    {
                        if (!overmapHandlerHero.overmapHero.IsEnemy() || overmapHandlerHero.GetArmy().soldierAmount <= 0)
                        {
                            // Friendly, or no Army, ignore
                        }
                        else
                        {
                            // Enemy
                            if (Vector3.Distance(overmapHandlerHero.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                            {
                                // Near Node, check if allowed to enter battle
                                if (GameState.ShouldForceAttackVillage())
                                {
                                    // Wrong node, stop
                                    GameState.PlayerTriedToAttackNonVillage();
                                    return;
                                }

                                // Heroes follow the roamer path, except that the region is looked
                                // up from the hero's current position.
                                Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(overmapHandlerHero.overmapHero);
                                if (overmapBattle != null)
                                {
                                    // Reinforce an existing battle
                                    List<Army> armyList = overmapBattle.GetFriendlyArmies();
                                    armyList.Add(GameState.playerInfo.army);

                                    List<Army> armyEnemy = overmapBattle.GetEnemyArmies();

                                    OvermapNode battleLocationNode = overmapBattle.battleLocationOvermapNode;
                                    OvermapControls.isEnabled = false;
                                    OvermapWindow_Battle.Show(battleLocationNode, armyList, armyEnemy, Region.GetRegionWithPosition(overmapHandlerHero.GetPosition()));
                                }
                                else
                                {
                                    // Start a new battle
                                    OvermapNode node = Overmap.GenerateWildernessNode(overmapHandlerHero.overmapHero);

                                    List<Army> armyList = new List<Army>();
                                    armyList.Add(GameState.playerInfo.army);

                                    List<Army> armyEnemy = new List<Army>();
                                    armyEnemy.Add(overmapHandlerHero.GetArmy());

                                    OvermapControls.isEnabled = false;
                                    OvermapWindow_Battle.Show(node, armyList, armyEnemy, Region.GetRegionWithPosition(overmapHandlerHero.GetPosition()));
                                }
                                return;
                            }
                        }
                    }

                    foreach (OvermapHandler_Convoy overmapHandlerConvoy in overmapHandlerConvoyList)
                    {
                        if (!overmapHandlerConvoy.overmapConvoy.IsEnemy())
                        {
                            // Friendly, ignore
                        }
                        else
                        {
                            // Enemy
                            if (Vector3.Distance(overmapHandlerConvoy.GetPosition(), overmapHandlerPlayer.GetPosition()) < maxDist)
                            {
                                // Near Node, check if allowed to enter battle
                                if (GameState.ShouldForceAttackVillage())
                                {
                                    // Wrong node, stop
                                    GameState.PlayerTriedToAttackNonVillage();
                                    return;
                                }

                                // Convoys get a convoy node instead of a wilderness node. The
                                // region is the one holding the castle linked to the convoy's from
                                // node.
                                Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(overmapHandlerConvoy.overmapConvoy);
                                if (overmapBattle != null)
                                {
                                    // Reinforce an existing battle
                                    List<Army> armyList = overmapBattle.GetFriendlyArmies();
                                    armyList.Add(GameState.playerInfo.army);

                                    List<Army> armyEnemy = overmapBattle.GetEnemyArmies();

                                    OvermapNode battleLocationNode = overmapBattle.battleLocationOvermapNode;
                                    OvermapControls.isEnabled = false;
                                    OvermapWindow_Battle.Show(battleLocationNode, armyList, armyEnemy, Region.GetRegionWithCastle(overmapHandlerConvoy.overmapConvoy.from.GetLinkedCastle()));
                                }
                                else
                                {
                                    // Start a new battle
                                    OvermapNode node = Overmap.GenerateConvoyNode(overmapHandlerConvoy.overmapConvoy);

                                    List<Army> armyList = new List<Army>();
                                    armyList.Add(GameState.playerInfo.army);

                                    List<Army> armyEnemy = new List<Army>();
                                    armyEnemy.Add(overmapHandlerConvoy.GetArmy());

                                    OvermapControls.isEnabled = false;
                                    OvermapWindow_Battle.Show(node, armyList, armyEnemy, Region.GetRegionWithCastle(overmapHandlerConvoy.overmapConvoy.from.GetLinkedCastle()));
                                }
                                return;
                            }
                        }
                    }
                }
                break;
        }
    }

    public static OvermapHandler_Node GetOvermapHandlerNode(OvermapNode overmapNode)
    {
        // Linear search by reference; returns null when no view wraps the node.
        foreach (OvermapHandler_Node overmapHandlerNode in instance.overmapHandlerNodeList)
        {
            if (overmapHandlerNode.overmapNode == overmapNode)
            {
                return overmapHandlerNode;
            }
        }
        return null;
    }
}
