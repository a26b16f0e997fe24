/*
 * Shows a pre-battle panel that lists the friendly and enemy armies about to meet at an overmap
 * node, and starts the battle scene when the player confirms. Callers use the static Show, which
 * stores the node, both army lists, the region and the forced flag in fields. It then rebuilds one
 * row per army in two containers and moves the totals row below the longer column. While the panel
 * is active, Update calls BeginBattle on the confirm button, which puts the stored lists on
 * GameHandler as combined armies and loads the game scene. The back button hides the panel unless
 * the battle is forced, and Show must run before BeginBattle, which reads the fields only Show
 * sets.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * HUD that displays the information of the upcoming battle
 * */
public class OvermapWindow_Battle : MonoBehaviour {

    /// <summary>
    /// Set in Awake, and the static Show, Hide and IsVisible_Static all go through it, so they need
    /// Awake to have run first.
    /// </summary>
    public static OvermapWindow_Battle instance;

    private OvermapNode overmapNode;
    private System.Collections.Generic.List<Army> friendlyArmies;
    private System.Collections.Generic.List<Army> enemyArmies;
    private Region region;
    /// <summary>
    /// When true, the back button is hidden and the cancel input is ignored, so the player cannot
    /// leave the panel without fighting.
    /// </summary>
    private bool forcedBattle;
    /// <summary>
    /// Found by child name in Awake; their children are destroyed and rebuilt on every Show.
    /// </summary>
    private Transform friendlyContainer;
    private Transform enemyContainer;

    public Transform pfWindow_Battle_Friendly;
    public Transform pfWindow_Battle_Enemy;
    /// <summary>
    /// Hero prefabs are used for rows that show a character body; the plain prefabs show only name
    /// and size.
    /// </summary>
    public Transform pfWindow_Battle_FriendlyHero;
    public Transform pfWindow_Battle_EnemyHero;

    private void Awake() {
        instance = this;
        
        transform.localPosition = Vector3.zero;
        
        friendlyContainer = transform.Find("Friendly");
        enemyContainer = transform.Find("Enemy");
        
        
        
        // The panel starts hidden and becomes visible only through Show.
        Hide_Instance();
    }

    /// <summary>
    /// Swaps the button icons to match the current input scheme; runs on each Show and on every
    /// input-change event.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("BeginBtn").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_A);
        transform.Find("BackBtn").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_B);
    }
    private void Start() {
        // Subscribed here and removed in OnDestroy, so the static event stops calling this panel
        // once it is destroyed.
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {
        // Both buttons are checked in the same frame, with confirm first, and Update only runs
        // while the panel is active.
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_A)) {
            BeginBattle();
        }
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_B)) {
            if(!forcedBattle) {
                // Backing out gives the player overmap control again before the panel hides.
                OvermapControls.isEnabled = true;
                Hide_Instance();
            }
        }
    }

    /// <summary>
    /// Builds combined armies from the lists stored by Show and hands them, with the node, to
    /// GameHandler for the battle scene.
    /// </summary>
    public void BeginBattle() { 
        ArmyCombined armyCombinedFriendly = new ArmyCombined(friendlyArmies);
        ArmyCombined armyCombinedEnemy = new ArmyCombined(enemyArmies);
        GameHandler.overmapNode = overmapNode;
        GameHandler.mapArmiesFighting = new MapArmiesFighting(armyCombinedFriendly, armyCombinedEnemy);
        
        // Castle, Outpost and Village need nothing more, while Convoy and Wilderness battles are
        // added to the stored region as a temporary node with player reinforcements disabled. Any
        // other type does nothing here.
        switch(overmapNode.type) {
            case OvermapNode.Type.Castle:
            case OvermapNode.Type.Outpost: 
            case OvermapNode.Type.Village:
                break;
            case OvermapNode.Type.Convoy:
            case OvermapNode.Type.Wilderness:
                Overmap.temporaryNode = GameHandler.overmapNode;
                Overmap.temporaryNode.DisablePlayerReinforcements();
                region.AddTemporaryNode(Overmap.temporaryNode);
                break;
        }
        // The fog-of-war texture is saved before the scene load.
        FogOfWarRenderTextureSave.Save();
        Loader.Load("GameScene");
    }

    /// <summary>
    /// Refreshes the input icons, then stores the arguments that Update and BeginBattle rely on
    /// later.
    /// </summary>
    private void Show_Instance(OvermapNode overmapNode, System.Collections.Generic.List<Army> friendlyArmies, System.Collections.Generic.List<Army> enemyArmies, Region region, bool forcedBattle) {
        OnChangeInput();

        this.overmapNode = overmapNode;
        this.friendlyArmies = friendlyArmies;
        this.enemyArmies = enemyArmies;
        this.region = region;
        this.forcedBattle = forcedBattle;

        Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map);

        gameObject.SetActive(true);

        transform.Find("BackBtn").gameObject.SetActive(!forcedBattle);
        transform.Find("Node").GetComponent<Text>().text = "" + overmapNode.type;
        // Difficulty is shown one higher: a difficulty of 0 displays as "1".
        transform.Find("Defense").Find("Defense").GetComponent<Text>().text = "" + (overmapNode.difficulty + 1);

        // Defended types show the defense box placed by side: an enemy node gets red text with the
        // box at x 133, any other gets blue text with it at x -133. Wilderness uses white text and
        // hides the box, and unlisted types keep their previous colour and box state.
        switch(overmapNode.type) {
            case OvermapNode.Type.Castle:
            case OvermapNode.Type.Village:
            case OvermapNode.Type.Outpost:
            case OvermapNode.Type.Convoy:
                transform.Find("Defense").gameObject.SetActive(true);
                if(overmapNode.IsEnemy()) {
                    transform.Find("Node").GetComponent<Text>().color = MyUtils.GetColor255(163, 0, 0, 255);
                    transform.Find("Defense").GetComponent<RectTransform>().anchoredPosition = new Vector2(133f, 160f);
                } else {
                    transform.Find("Node").GetComponent<Text>().color = MyUtils.GetColor255(0, 98, 232, 255);
                    transform.Find("Defense").GetComponent<RectTransform>().anchoredPosition = new Vector2(-133f, 160f);
                }
                break;
            case OvermapNode.Type.Wilderness:
                transform.Find("Node").GetComponent<Text>().color = new Color(1, 1, 1, 1);
                transform.Find("Defense").gameObject.SetActive(false);
                break;
        }

        
        // Sums soldiers for the totals row while building each friendly row; player and hero
        // armies use the hero prefab.
        int friendlyArmySizeTotal = 0;
        MyUtils.DestroyChildren(friendlyContainer);
        for(int i = 0; i < friendlyArmies.Count; i++) {
            Army a = friendlyArmies[i];
            friendlyArmySizeTotal += a.soldierAmount;
            Transform armyShowWindowTransform = Instantiate(a.armyHolder is Overmap_Hero || a.IsPlayer() ? pfWindow_Battle_FriendlyHero : pfWindow_Battle_Friendly);
            armyShowWindowTransform.SetParent(friendlyContainer, false);
            // Rows stack 80 units apart, so the third row (i = 2) sits at y -160.
            armyShowWindowTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -80 * i);

            // The label is chosen in order: player name, hero name, convoy, this node's own
            // defenders (first node hero's name, else e.g. "Castle Defense"), and otherwise
            // "Roamers".
            string name;
            if(a.IsPlayer()) {
                //Player
                name = GameState.playerInfo.playerName;
                UnitSkeleton unitSkeleton = armyShowWindowTransform.Find("Body").GetComponent<UnitSkeleton>();
                // The sprite sheet is set on the material before the skeleton is initialised.
                armyShowWindowTransform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = GameState.playerInfo.GetSkeletonSpriteSheetOvermap();
                unitSkeleton.Init(new Sprite_Tiles());
            } else if(a.armyHolder is Overmap_Hero) {
                //Hero
                name = ((Overmap_Hero)a.armyHolder).heroInfo.Name;
                UnitSkeleton unitSkeleton = armyShowWindowTransform.Find("Body").GetComponent<UnitSkeleton>();
                armyShowWindowTransform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = ((Overmap_Hero)a.armyHolder).GetSkeletonSpriteSheetOvermap();
                unitSkeleton.Init(new Sprite_Tiles());
            } else if(a.armyHolder is Overmap_Convoy) {
                name = "Convoy Defense"; 
            } else if(a.armyHolder == overmapNode.overmapNodeArmyHolder) {
                if(overmapNode.nodeHeroList.Count > 0) {
                    name = overmapNode.nodeHeroList[0].Name;
                } else {
                    name = overmapNode.type + " Defense";
                }
            } else {
                name = "Roamers";
            }
            armyShowWindowTransform.Find("Name").GetComponent<Text>().text = name;
            armyShowWindowTransform.Find("ArmySize").GetComponent<Text>().text = "" + a.soldierAmount;
        }
        transform.Find("Totals").Find("FriendlyArmySize").GetComponent<Text>().text = "" + friendlyArmySizeTotal;
        
        
        int enemyArmySizeTotal = 0;
        MyUtils.DestroyChildren(enemyContainer);
        // Same as the friendly loop, but with no player case: only hero-held armies get the hero
        // prefab and body.
        for(int i = 0; i < enemyArmies.Count; i++) {
            Army a = enemyArmies[i];
            enemyArmySizeTotal += a.soldierAmount;
            Transform armyShowWindowTransform = Instantiate(a.armyHolder is Overmap_Hero ? pfWindow_Battle_EnemyHero : pfWindow_Battle_Enemy);
            armyShowWindowTransform.SetParent(enemyContainer, false);
            armyShowWindowTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -80 * i);

            string name;
            if(a.armyHolder is Overmap_Hero) {
                //Hero
                name = ((Overmap_Hero)a.armyHolder).heroInfo.Name;
                UnitSkeleton unitSkeleton = armyShowWindowTransform.Find("Body").GetComponent<UnitSkeleton>();
                armyShowWindowTransform.Find("Body").GetComponent<MeshRenderer>().material.mainTexture = ((Overmap_Hero)a.armyHolder).GetSkeletonSpriteSheetOvermap();
                unitSkeleton.Init(new Sprite_Tiles());
            } else if(a.armyHolder is Overmap_Convoy) {
                name = "Convoy Defense";
            } else if(a.armyHolder == overmapNode.overmapNodeArmyHolder) {
                if(overmapNode.nodeHeroList.Count > 0) {
                    name = overmapNode.nodeHeroList[0].Name;
                } else {
                    name = overmapNode.type + " Defense";
                }
            } else {
                name = "Roamers";
            }
            armyShowWindowTransform.Find("Name").GetComponent<Text>().text = name;
            armyShowWindowTransform.Find("ArmySize").GetComponent<Text>().text = "" + a.soldierAmount;
        }
        transform.Find("Totals").Find("EnemyArmySize").GetComponent<Text>().text = "" + enemyArmySizeTotal;

        // The totals are placed below whichever column has more rows.
        int armiesMax = Mathf.Max(friendlyArmies.Count, enemyArmies.Count);

        // With the container at y 0 and three rows at most, the separator goes to -240 and the
        // totals to -265. With no armies they sit at the container's y and 25 below it.
        transform.Find("SeparatorTotals").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, friendlyContainer.GetComponent<RectTransform>().anchoredPosition.y - 80 * armiesMax);
        transform.Find("Totals").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, friendlyContainer.GetComponent<RectTransform>().anchoredPosition.y - (80 * armiesMax) - 25f);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// forcedBattle defaults to false, so the back button is available unless a caller asks
    /// otherwise.
    /// </summary>
    public static void Show(OvermapNode overmapNode, System.Collections.Generic.List<Army> friendlyArmies, System.Collections.Generic.List<Army> enemyArmies, Region region, bool forcedBattle = false) {
        instance.Show_Instance(overmapNode, friendlyArmies, enemyArmies, region, forcedBattle);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    /// <summary>
    /// activeSelf reads only this object's own flag, not whether its parents are active.
    /// </summary>
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
    
}
