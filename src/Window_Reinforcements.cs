/*
 * Lists every roamer and hero heading to reinforce the node in GameHandler.overmapNode, sorted by
 * arrival time, each row showing a countdown and its soldier count. CheckIncomingReinforcements
 * rebuilds the whole list; Start and the event listener call it whenever an army's plans or
 * arrival may have changed the set. Time_Tick events only refresh the countdown text and flash
 * rows close to arriving. Update rechecks once a second whether to show the prompt for requesting
 * reinforcements.
 */
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Window_Reinforcements : MonoBehaviour {
    
    public static Window_Reinforcements instance;

    public Transform pfWindow_Reinforcements_HeroFriendly;
    public Transform pfWindow_Reinforcements_HeroEnemy;
    public Transform pfWindow_Reinforcements_RoamerFriendly;
    public Transform pfWindow_Reinforcements_RoamerEnemy;

    private Transform container;
    /// <summary>
    /// Replaced on every rebuild; pairs each row with its source so ticks and events can find them.
    /// </summary>
    private List<IncomingReinforcements> incomingReinforcementsList;
    /// <summary>
    /// Counts down in Update; it starts at 0, so the first Update already sets the prompt.
    /// </summary>
    private float requestReinforcementsTestTimer;
    
    
    private void Awake() {
        instance = this;

        container = transform.Find("Container");
        
        Event_Speaker.Add_Listener(Event_Callback, "Window_Reinforcements");
    }

    private void OnChangeInput() {
        transform.Find("PressToRequestReinforcements").Find("PressToRequestReinforcementsIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Prev);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
        // Builds the first list once the scene's objects are ready.
        CheckIncomingReinforcements();
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {
        // The prompt's visibility is recomputed at most once a second, not every frame.
        requestReinforcementsTestTimer -= Time.deltaTime;
        if (requestReinforcementsTestTimer <= 0f) {
            requestReinforcementsTestTimer = 1f;
            // The prompt shows only when the node is not already requesting player reinforcements,
            // friendly roamers are in range, and the map results window is hidden.
            transform.Find("PressToRequestReinforcements").gameObject.SetActive(
                !GameHandler.overmapNode.IsRequestingPlayerReinforcements() && 
                GameHandler.overmapNode.HasFriendlyRoamerReinforcementsInRange() && 
                !Window_MapResults.IsVisible()
            );
        }
    }

    private void Event_Callback(Event_Trigger trigger, System.Object obj) {
        switch (trigger) {
            case Event_Trigger.Time_Tick:
                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    // A tick updates the existing rows in place without rebuilding them.
                    int timeToArrive = Mathf.RoundToInt(incomingReinforcements.reinforcements.GetTimeToArriveAtReinforceNode());
                    incomingReinforcements.transform.Find("Timer").GetComponent<Text>().text = "" + timeToArrive;
                    // Under 10 the background alternates by parity: 9 is odd and turns white, 8 is
                    // even and turns black, giving a flash each tick.
                    if (timeToArrive < 10) { 
                        incomingReinforcements.transform.Find("BackgroundBlack").GetComponent<Image>().color = timeToArrive % 2 == 0 ? new Color(0, 0, 0, 0.6f) : new Color(1, 1, 1, 0.6f);
                    } else {
                        incomingReinforcements.transform.Find("BackgroundBlack").GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
                    }
                }
                break;
            case Event_Trigger.OvermapHero_ChangedTarget: {
                // The payload is an array of the hero, its commander and its target.
                object[] eventData = (object[])obj;
                Overmap_Hero hero = (Overmap_Hero)eventData[0];
                IOvermapBattleable commander = (IOvermapBattleable) eventData[1];
                IOvermapBattleable target = (IOvermapBattleable) eventData[2];

                // A listed hero changing target may no longer be coming, so the list is rebuilt.
                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    if (hero == incomingReinforcements.reinforcements) {
                        CheckIncomingReinforcements();
                        break;
                    }
                }

                // A target change involving an army already in battle may add a new reinforcement,
                // so that also rebuilds.
                if (commander != null && Overmap.IsCurrentlyEngagedInBattle(commander.GetArmy())) {
                    CheckIncomingReinforcements();
                } else if (target != null && Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                    CheckIncomingReinforcements();
                }
                break;
            }
            case Event_Trigger.OvermapNodeReinforcementsIncoming:
                // Only announcements for the node this window watches cause a rebuild.
                if ((OvermapNode)obj == GameHandler.overmapNode) {
                    CheckIncomingReinforcements();
                }
                break;
            case Event_Trigger.Overmap_RoamerReinforcedNode: {
                Overmap_Roamer roamer = (Overmap_Roamer)obj;
                // A listed roamer that has arrived must leave the list.
                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    if (roamer == incomingReinforcements.reinforcements) {
                        CheckIncomingReinforcements();
                        break;
                    }
                }
                break;
            }
            case Event_Trigger.Overmap_HeroReinforcedNode: {
                Overmap_Hero hero = (Overmap_Hero)obj;
                // Same as the roamer case, for heroes.
                foreach (IncomingReinforcements incomingReinforcements in incomingReinforcementsList) {
                    if (hero == incomingReinforcements.reinforcements) {
                        CheckIncomingReinforcements();
                        break;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds the rows from current overmap state: gathers roamers and heroes bound for the node,
    /// sorts them, creates one row each and stores the pairs for later ticks and events.
    /// </summary>
    private void CheckIncomingReinforcements() {
        // The list and the container's children are cleared first so old rows never remain
        // alongside new ones.
        incomingReinforcementsList = new List<IncomingReinforcements>();
        MyUtils.DestroyChildren(container);

        List<IGoingToReinforce> goingToReinforceList = new List<IGoingToReinforce>();
        foreach (Overmap_Roamer roamer in Overmap.roamerList) {
            if (roamer.IsGoingToReinforce(GameHandler.overmapNode)) goingToReinforceList.Add(roamer);
        }
        foreach (Overmap_Hero hero in Overmap.heroList) {
            if (hero.IsGoingToReinforce(GameHandler.overmapNode)) goingToReinforceList.Add(hero);
        }
        // Sort
        for (int i = 0; i < goingToReinforceList.Count; i++) {
            for (int j = i + 1; j < goingToReinforceList.Count; j++) {
                // Ascending by arrival time; with times 30, 10, 20, the first pass swaps to 10,
                // 30, 20 and the second to 10, 20, 30.
                if (goingToReinforceList[j].GetTimeToArriveAtReinforceNode() < goingToReinforceList[i].GetTimeToArriveAtReinforceNode()) {
                    // Swap
                    IGoingToReinforce temp = goingToReinforceList[i];
                    goingToReinforceList[i] = goingToReinforceList[j];
                    goingToReinforceList[j] = temp;
                }
            }
        }

        // Create items
        for (int i = 0; i < goingToReinforceList.Count; i++) {
            IGoingToReinforce goingToReinforceMe = goingToReinforceList[i];
            Transform prefab;
            // The prefab depends on both kind (roamer or hero) and side (enemy or friendly).
            if (goingToReinforceMe is Overmap_Roamer) {
                prefab = goingToReinforceMe.IsEnemy() ? pfWindow_Reinforcements_RoamerEnemy : pfWindow_Reinforcements_RoamerFriendly;
            } else {
                prefab = goingToReinforceMe.IsEnemy() ? pfWindow_Reinforcements_HeroEnemy : pfWindow_Reinforcements_HeroFriendly;
            }

            Transform reinforcementItemTransform = Instantiate(prefab);
            reinforcementItemTransform.SetParent(container, false);
            // Rows stack downward 55 units apart.
            Vector2 anchoredPosition = new Vector2(0, (-55) * i);
            reinforcementItemTransform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
            

            // Hero rows get their body texture from the hero's overmap sprite sheet and an
            // initialised skeleton.
            if (goingToReinforceMe is Overmap_Hero) {
                Overmap_Hero overmapHero = (Overmap_Hero)goingToReinforceMe;
                UnitSkeleton unitSkeleton = reinforcementItemTransform.Find("Body").GetComponent<UnitSkeleton>();
                // Material
                reinforcementItemTransform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = overmapHero.GetSkeletonSpriteSheetOvermap();
                // Skeleton
                unitSkeleton.Init(new Sprite_Tiles(), 0f);
            }

            // The initial countdown and flash follow the same rule as the Time_Tick update.
            int timeToArrive = Mathf.RoundToInt(goingToReinforceMe.GetTimeToArriveAtReinforceNode());
            reinforcementItemTransform.Find("Timer").GetComponent<Text>().text = "" + timeToArrive;
            if (timeToArrive < 10) { 
                reinforcementItemTransform.Find("BackgroundBlack").GetComponent<Image>().color = timeToArrive % 2 == 0 ? new Color(0, 0, 0, 0.6f) : new Color(1, 1, 1, 0.6f);
            } else {
                reinforcementItemTransform.Find("BackgroundBlack").GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
            }


            int soldierAmount;
            // Both types expose GetArmy, so each is cast to read its soldier count.
            if (goingToReinforceMe is Overmap_Roamer) {
                soldierAmount = ((Overmap_Roamer)goingToReinforceMe).GetArmy().soldierAmount;
            } else {
                soldierAmount = ((Overmap_Hero)goingToReinforceMe).GetArmy().soldierAmount;
            }
            reinforcementItemTransform.Find("SoldierAmount").GetComponent<Text>().text = "" + soldierAmount;


            IncomingReinforcements incomingReinforcements = new IncomingReinforcements();
            incomingReinforcements.transform = reinforcementItemTransform;
            incomingReinforcements.reinforcements = goingToReinforceMe;
            incomingReinforcementsList.Add(incomingReinforcements);
        }

        // The broadcast only happens when at least one reinforcement is on its way.
        if (incomingReinforcementsList.Count > 0) {
            Event_Speaker.Broadcast(Event_Trigger.HasIncomingReinforcements);
        }
    }

    /// <summary>
    /// Links a row's transform to the roamer or hero it shows; events compare that reference to
    /// find the row.
    /// </summary>
    private struct IncomingReinforcements {
        public Transform transform;
        public IGoingToReinforce reinforcements;
    }
}
