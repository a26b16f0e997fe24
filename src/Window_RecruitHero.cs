/*
 * Shows the heroes a node offers for recruitment, one row each, and lets the player pick one with
 * a directional cursor and buy it. Show_Instance reads the node's list, rebuilds every row and a
 * preview camera per hero, and chains the rows into a vertical list of CursorAction entries.
 * Update moves the highlight along that chain and routes the select, back and next buttons.
 * Selecting a hero runs RecruitHero, which spends gold, removes the offer from the node, puts the
 * new hero on the overmap and closes the window.
 */
using myNameSpace;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Window_RecruitHero : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake only when MainMenuHandler.alreadyInit is true; the static Show, Hide and
    /// IsVisible_Static all go through it.
    /// </summary>
    public static Window_RecruitHero instance;

    public Transform pfWindow_RecruitHero_HeroItem;
    public Transform pfWindow_RecruitHero_SkillsItem;
    public Transform pfSkeleton_Camera;
    
    private CursorAction cursorAction;
    private Vector3 cursorMapPosition;
    private Transform cursor;
    private Transform back;
    private Transform cursorMap;
    /// <summary>
    /// Set by every cursor move and cleared only when movement input is exactly zero again, so
    /// holding a direction steps the cursor once instead of once per frame.
    /// </summary>
    private bool ignoreNextMovement;

    /// <summary>
    /// The node's own list object, re-read on each Show; a recruited hero leaves it through
    /// OvermapNode.RemoveHeroRecruit.
    /// </summary>
    private List<Hero_Recruit_Info> heroRecruitInfoList;
    private Hero_Recruit_Info selectedHero;
    /// <summary>
    /// Preview cameras from the latest Show, destroyed and replaced on the next one.
    /// </summary>
    private List<Skeleton_Camera> skeletonCameraList;

    private OvermapNode overmapNode;
    
    private void Awake() {
        // Until the main menu has initialised, all setup is skipped, leaving instance, cursor and
        // the camera list unset.
        if (!MainMenuHandler.alreadyInit) return;
        instance = this;
        
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        cursor = transform.Find("Cursor");
        back = transform.Find("Back");
        
        skeletonCameraList = new List<Skeleton_Camera>();
        
        Event_Speaker.Add_Listener(Event_Callback, "Window_RecruitHero");
        
        // Starts hidden; it only opens through Show.
        Hide_Instance();
    }

    /// <summary>
    /// Re-fetches the button prompt sprites for the current input device; runs on each Show and
    /// whenever InputHandler.onChangeInput fires.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
        transform.Find("Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("Cursor").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Event_Callback(Event_Trigger trigger, System.Object obj) {
        switch (trigger) {
            case Event_Trigger.GameState_GoldChanged:
                break;
        }
    }

    private void Update() {
        Vector3 mov = InputHandler.GetMovementVector();

        // Input delay
        if (ignoreNextMovement) {
            if (mov == Vector3.zero) {
                ignoreNextMovement = false;
            }
        } else {
            // A movement axis past half deflection counts as a press; horizontal and vertical are
            // checked separately.
            if (mov.x < -.5f) MoveCursor(Dir.Left);
            if (mov.x > +.5f) MoveCursor(Dir.Right);
            if (mov.y < -.5f) MoveCursor(Dir.Down);
            if (mov.y > +.5f) MoveCursor(Dir.Up);
        }
        

        // With an empty list cursorAction stays null, so select does nothing; otherwise it runs
        // the highlighted row's RecruitHero delegate.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && cursorAction != null) {
            Sound_Manager.PlaySound(Sound.Menu_Click);
            cursorAction.buttonFunc();
        }
        // Back hands control back to the overmap; Next switches to Window_NodeInfo for the same
        // node.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            Window_NodeInfo.Show(overmapNode);
            Hide_Instance();
        }
    }
    private List<Hero_Recruit_Info> GetHeroRecruitInfoList() {
        return overmapNode.heroRecruitInfoList;
    }

    private List<Temp_HeroSkills> GetHeroSkills() {
        List<Temp_HeroSkills> skills = new List<Temp_HeroSkills>();
        List<Temp_HeroSkills> availableHeroSkills = new List<Temp_HeroSkills> {
            new Temp_HeroSkills("Blocks arrows"), new Temp_HeroSkills("Angle attack"), new Temp_HeroSkills("Area attack"), new Temp_HeroSkills("Dashes"), new Temp_HeroSkills("Health regen") 
        };
        for (int i = 0; i < UnityEngine.Random.Range(2, 5); i++) {
            int random = UnityEngine.Random.Range(0, availableHeroSkills.Count);
            skills.Add(availableHeroSkills[random]);
            availableHeroSkills.RemoveAt(random);
        }
        return skills;
    }

    /// <summary>
    /// Rebuilds the window from scratch on every call, so showing the same node twice gives fresh
    /// rows and cameras.
    /// </summary>
    private void Show_Instance(OvermapNode overmapNode) {
        OnChangeInput();
        
        this.overmapNode = overmapNode;
        gameObject.SetActive(true);
        
        heroRecruitInfoList = GetHeroRecruitInfoList();

        // An empty list shows the no-knights label and hides the cursor.
        transform.Find("Label_NoKnights").gameObject.SetActive(heroRecruitInfoList.Count == 0);
        cursor.gameObject.SetActive(heroRecruitInfoList.Count > 0);

        // Cameras from the previous showing are removed before new ones are spawned.
        foreach (Skeleton_Camera skeletonCamera in skeletonCameraList) skeletonCamera.DestroySelf();
        skeletonCameraList.Clear();

        selectedHero = null;
        
        Transform heroListContainer = transform.Find("HeroContainer");
        MyUtils.DestroyChildren(heroListContainer);
        
        int index = 0;
        CursorAction lastCursorAction = null;
        CursorAction firstCursorAction = null;
        // Cleared before the loop so the first SelectCursorAction finds no previous entry and runs
        // no deselect callback tied to a row from an earlier showing.
        cursorAction = null;
        foreach (Hero_Recruit_Info heroRecruitInfo in heroRecruitInfoList) {
            Transform heroItem = Instantiate(pfWindow_RecruitHero_HeroItem);
            heroItem.SetParent(heroListContainer, false);
            // Rows stack downward 145 units apart: index 0 at y 0, index 2 at y -290.
            Vector2 heroItemPosition = new Vector2(0, -145 * index);
            heroItem.GetComponent<RectTransform>().anchoredPosition = heroItemPosition;
            
            heroItem.Find("Name").GetComponent<Text>().text = heroRecruitInfo.heroInfo.Name;
            
            heroItem.Find("RankIcon").GetComponent<Image>().sprite = SpriteHolder.GetHeroRank(UnityEngine.Random.Range(0, 4));
            heroItem.Find("ArmySize").GetComponent<Text>().text = "" + heroRecruitInfo.soldierAmount;
            // Each bar is scaled on x by the normalised stat, so 1 fills it and 0.5 fills half.
            heroItem.Find("Stats_Health").Find("Bar").Find("BarIn").localScale = new Vector3(heroRecruitInfo.heroInfo.GetLevelHealthNorm(), 1);
            heroItem.Find("Stats_Speed").Find("Bar").Find("BarIn").localScale = new Vector3(heroRecruitInfo.heroInfo.GetLevelSpeedNorm(), 1);
            heroItem.Find("Stats_Defense").Find("Bar").Find("BarIn").localScale = new Vector3(heroRecruitInfo.heroInfo.GetLevelDefenseNorm(), 1);
            heroItem.Find("Stats_Attack").Find("Bar").Find("BarIn").localScale = new Vector3(heroRecruitInfo.heroInfo.GetLevelAttackNorm(), 1);
            heroItem.Find("Cost").GetComponent<Text>().text = "" + heroRecruitInfo.cost;
            // The stored level is shown plus one, so level 0 displays as 1.
            heroItem.Find("Level").GetComponent<Text>().text = "" + (heroRecruitInfo.heroInfo.level + 1);


            
            // Skills
            Transform skillsContainer = heroItem.Find("SkillsContainer");
            MyUtils.DestroyChildren(skillsContainer);

            // Background is the highlight; every row starts unhighlighted and SelectCursorAction
            // turns one on.
            heroItem.Find("Background").gameObject.SetActive(false);


            // Skeleton camera
            Skeleton_Camera skeletonCamera = Instantiate(pfSkeleton_Camera, new Vector3(index * -1000, 0), Quaternion.identity).GetComponent<Skeleton_Camera>();
            skeletonCameraList.Add(skeletonCamera);
            skeletonCamera.Setup(heroRecruitInfo);
            heroItem.Find("SkeletonCamera").GetComponent<RawImage>().texture = skeletonCamera.renderTexture;
            

            // Cursor
            Hero_Recruit_Info tmpHero = heroRecruitInfo; 
            // The cursor sits at the container's local position plus the row offset plus (575,
            // -55); for index 1 that is the container position plus (575, -200).
            CursorAction newCursorAction = new CursorAction(heroListContainer.localPosition + (Vector3)(heroItemPosition + new Vector2(575, -55)), heroRecruitInfo, heroItem, delegate {
                RecruitHero(tmpHero);
            }, delegate {
                DeSelectHero(heroItem);
            });
            
            if (firstCursorAction == null) firstCursorAction = newCursorAction;
            // Rows are linked through up and down only; left and right stay null, so sideways
            // moves never change the selection.
            if (lastCursorAction != null) {
                lastCursorAction.down = newCursorAction;
                newCursorAction.up = lastCursorAction;
            }
            lastCursorAction = newCursorAction;


            index++;
        }
        // When at least one row exists, the first one starts highlighted.
        if (firstCursorAction != null) {
            SelectCursorAction(firstCursorAction);
        }
    }
    
    /// <summary>
    /// Runs the previous entry's deselect callback, then highlights the new one and moves the
    /// cursor; going from row A to row B hides A's Background and shows B's.
    /// </summary>
    private void SelectCursorAction(CursorAction cursorAction) {
        if (this.cursorAction != null) this.cursorAction.deselectFunc();
        this.cursorAction = cursorAction;
        cursor.localPosition = cursorAction.position;
        
        cursorAction.heroItem.Find("Background").gameObject.SetActive(true);
    }

    private void DeSelectHero(Transform heroItem) {
        heroItem.Find("Background").gameObject.SetActive(false);
    }

    /// <summary>
    /// If the cost can't be afforded nothing changes and the window stays open; otherwise gold is
    /// spent, the offer is removed from the node, a new hero is created at the node's position and
    /// region, overmap control is restored and the window closes.
    /// </summary>
    private void RecruitHero(Hero_Recruit_Info heroRecruitInfo) {
        if (GameState.CanAfford(heroRecruitInfo.cost)) {
            GameState.RemoveGold(heroRecruitInfo.cost);
            overmapNode.RemoveHeroRecruit(heroRecruitInfo);
            Overmap_Hero newOvermapHero = new Overmap_Hero(overmapNode.GetPosition(), overmapNode.region, heroRecruitInfo);
            OvermapControls.isEnabled = true;
            Overmap.NewFriendlyHero(newOvermapHero);
            Hide_Instance();
        }
    }

    /// <summary>
    /// One selectable row: its neighbours, where the cursor goes, the hero it stands for, its row
    /// transform and the select and deselect callbacks.
    /// </summary>
    private class CursorAction {
        public CursorAction left;
        public CursorAction right;
        public CursorAction up;
        public CursorAction down;
        public Vector3 position;
        public Hero_Recruit_Info hero;
        public MyUtils.DelVoid buttonFunc;
        public MyUtils.DelVoid deselectFunc;
        public Transform heroItem;

        public CursorAction(Vector3 position, Hero_Recruit_Info hero, Transform heroItem, MyUtils.DelVoid buttonFunc, MyUtils.DelVoid deselectFunc) {
            this.position = position;
            this.hero = hero;
            this.heroItem = heroItem;
            this.buttonFunc = buttonFunc;
            this.deselectFunc = deselectFunc;
        }
    }

    /// <summary>
    /// ignoreNextMovement is set even when no neighbour exists that way, so a blocked press also
    /// needs the input released before the next move.
    /// </summary>
    private void MoveCursor(Dir dir) {
        if (cursorAction == null) return;
        ignoreNextMovement = true;
        switch (dir) {
        case Dir.Left:
            if (cursorAction.left != null) {
                SelectCursorAction(cursorAction.left);
            }
            break;
        case Dir.Right:
            if (cursorAction.right != null) {
                SelectCursorAction(cursorAction.right);
            }
            break;
        case Dir.Up:
            if (cursorAction.up != null) {
                SelectCursorAction(cursorAction.up);
            }
            break;
        case Dir.Down:
            if (cursorAction.down != null) {
                SelectCursorAction(cursorAction.down);
            }
            break;
        }
    }

    /// <summary>
    /// The static wrappers use instance, so they need a prior Awake that ran past its init check.
    /// </summary>
    public static void Hide() => instance.Hide_Instance();
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }
    public static void Show(OvermapNode overmapNode) => instance.Show_Instance(overmapNode);
    public static bool IsVisible_Static() => instance.IsVisible();
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
    
    private struct Temp_HeroSkills {
        public string description;
        public Temp_HeroSkills(string description) {
            this.description = description;
        }
    }
    private enum Dir { Left, Right, Up, Down }
}
