/*
 * Runs the character creation screen. A cursor menu of eleven entries edits the player's name and
 * the look of GameState.playerInfo.skeleton, and an off-screen preview camera renders the result
 * into a RawImage. The window is hidden at the end of Awake. Show_Instance creates the preview
 * camera that the change handlers, Rotate and Update all use, so Show must come before any of
 * them. Beginning builds a tutorial battle and loads the game scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_CharacterCreator : MonoBehaviour {


    public static Window_CharacterCreator instance;

    private CursorMenu cursorMenu;

    public Transform pfSkeleton_Camera;
    private Skeleton_Camera skeletonCamera;

    private float animTimer = .7f;
    private int animDir;
    /// <summary>
    /// Idle facing directions in cycle order: down, right, up, left.
    /// </summary>
    private List<Vector3> animDirList = new List<Vector3>() {
        new Vector3(0, -1),
        new Vector3(1, 0),
        new Vector3(0, 1),
        new Vector3(-1, 0),
    };


    void Awake() {
        instance = this;

        // Zero offsets stretch the window to fill its parent's rect.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GetComponent<RectTransform>().offsetMax = Vector2.zero;

        cursorMenu = new CursorMenu();

        // Each entry takes its index and four further numbers that are other entry indices or -1.
        // It also takes a closure that hides its Background child, one that shows it, and the
        // handler to run.
        cursorMenu.AddCursorAction(0, -1, 1, -1, 7, SetBackgroundVisibility("Name", false), SetBackgroundVisibility("Name", true), Change_Name);

        cursorMenu.AddCursorAction(1, 0, 2, 8, -1, SetBackgroundVisibility("Helmet", false), SetBackgroundVisibility("Helmet", true), Change_Helmet);
        cursorMenu.AddCursorAction(2, 1, 3, 8, -1, SetBackgroundVisibility("Body", false), SetBackgroundVisibility("Body", true), Change_Body);
        cursorMenu.AddCursorAction(3, 2, 4, 8, -1, SetBackgroundVisibility("Weapon", false), SetBackgroundVisibility("Weapon", true), Change_Weapon);
        cursorMenu.AddCursorAction(4, 3, 5, 8, -1, SetBackgroundVisibility("SkinColor", false), SetBackgroundVisibility("SkinColor", true), Change_SkinColor);
        cursorMenu.AddCursorAction(5, 4, 9, 8, -1, SetBackgroundVisibility("Gloves", false), SetBackgroundVisibility("Gloves", true), Change_Gloves);

        cursorMenu.AddCursorAction(6, 9, -1, 10, -1, SetBackgroundVisibility("BeginBtn", false), SetBackgroundVisibility("BeginBtn", true), Button_Begin);

        cursorMenu.AddCursorAction(7, -1, 1, 0, -1, SetBackgroundVisibility("RandomBtn", false), SetBackgroundVisibility("RandomBtn", true), RandomizeName);
        cursorMenu.AddCursorAction(8, 0, 6, -1, 1, SetBackgroundVisibility("Rotate", false), SetBackgroundVisibility("Rotate", true), Rotate);
        cursorMenu.AddCursorAction(9, 5, 6, 0, -1, SetBackgroundVisibility("RandomizeAll", false), SetBackgroundVisibility("RandomizeAll", true), Randomize);

        cursorMenu.AddCursorAction(10, 8, -1, -1, 6, SetBackgroundVisibility("BackBtn", false), SetBackgroundVisibility("BackBtn", true), Button_Back);

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Hide_Instance();
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        // The child lookup runs each time the closure is invoked, not when it is built.
        return delegate {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private void Button_Back() {
        Loader.Load("MainMenu");
    }

    /// <summary>
    /// Builds a tutorial node with its own army, then sets the player's army to fight that army in
    /// the game scene.
    /// </summary>
    public void Button_Begin() {
        OvermapNode node = new OvermapNode();
        node.type = OvermapNode.Type.Tutorial;
        node.SetupNodeMap(OvermapNode.NodeMap.Tutorial);

        Overmap_NodeArmyHolder overmapNodeArmyHolder = new Overmap_NodeArmyHolder(node, true, 1);
        node.overmapNodeArmyHolder = overmapNodeArmyHolder;
        // The node's maximum soldier count and its base copy both start from the enemy army's
        // current soldierAmount.
        node.armySoldierAmountMax = overmapNodeArmyHolder.GetArmy().soldierAmount;
        node.armySoldierAmountMaxBase = node.armySoldierAmountMax;

        GameHandler.overmapNode = node;
        GameHandler.mapArmiesFighting = new MapArmiesFighting(
            new ArmyCombined(new List<Army> { GameState.playerInfo.GetArmy() }),
            new ArmyCombined(new List<Army> { overmapNodeArmyHolder.GetArmy() })
            );

        Overmap.temporaryNode = GameHandler.overmapNode;
        Overmap.temporaryNode.DisablePlayerReinforcements();

        Loader.Load("GameScene");
    }


    private void RandomizeName() {
        GameState.playerInfo.playerName = Hero_Info.GetRandomHeroName();
        transform.Find("Name").Find("Text").GetComponent<Text>().text = GameState.playerInfo.playerName;
    }

    private void Randomize() {
        GameState.playerInfo.skeleton.Randomize();
        GameState.playerInfo.skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    private void Change_Name() {
        // Turning the cursor menu off stops its input from acting while the on-screen keyboard is
        // open. SetName, passed as the keyboard's callback, turns it back on.
        cursorMenu.active = false;
        Window_GamepadKeyboard.Show("Player Name", GameState.playerInfo.playerName, SetName, 30);
    }

    private void SetName(string newName) {
        cursorMenu.active = true;
        GameState.playerInfo.playerName = newName;
        transform.Find("Name").Find("Text").GetComponent<Text>().text = GameState.playerInfo.playerName;
    }

    private void Change_Helmet() {
        // The sprite sheet is rebuilt before the refresh so the preview gets a sheet that includes
        // the new part. Randomize and the other Change_ handlers use the same order.
        GameState.playerInfo.skeleton.NextHelmet();
        GameState.playerInfo.skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    private void Change_Body() {
        GameState.playerInfo.skeleton.NextBody();
        GameState.playerInfo.skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    private void Change_Weapon() {
        GameState.playerInfo.skeleton.NextWeapon();
        GameState.playerInfo.skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    private void Change_SkinColor() {
        GameState.playerInfo.skeleton.NextSkinColor();
        GameState.playerInfo.skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    private void Change_Gloves() {
        GameState.playerInfo.skeleton.NextGloves();
        GameState.playerInfo.skeleton.ReBuildSpriteSheet();
        RefreshSkeletonCamera();
    }

    private void RefreshSkeletonCamera() {
        skeletonCamera.ChangeSpriteSheet(GameState.playerInfo.GetSkeletonSpriteSheet());
    }

    void Update() {
        cursorMenu.Update();

        // The idle preview turns every .7 seconds.
        animTimer -= Time.deltaTime;
        if (animTimer <= 0) {
            // Adding the period instead of resetting keeps the leftover time, so a long frame does
            // not push later turns back.
            animTimer += .7f;
            // Wraps through the four directions: from 3 the next index is (3 + 1) % 4 = 0, facing
            // down again.
            animDir = (animDir + 1) % animDirList.Count;
            skeletonCamera.unitAnimation.PlayAnim(UnitAnimType.Idle, animDirList[animDir]);
        }
    }

    private void Rotate() {
        // Shares animDir with Update, so a manual turn continues the same cycle while the timer
        // keeps running.
        animDir = (animDir + 1) % animDirList.Count;
        skeletonCamera.unitAnimation.PlayAnim(UnitAnimType.Idle, animDirList[animDir]);
    }

    private void Show_Instance() {
        gameObject.SetActive(true);

        OvermapControls.isEnabled = false;

        // A fresh random name is set on every Show.
        RandomizeName();

        // Each Show creates a new preview far from the origin; its render texture is shown in the
        // window's SkeletonCamera image.
        skeletonCamera = Instantiate(pfSkeleton_Camera, new Vector3(-1000, -2000), Quaternion.identity).GetComponent<Skeleton_Camera>();
        skeletonCamera.Setup(GameState.playerInfo.GetSkeletonSpriteSheet(), 1024);
        skeletonCamera.camera.orthographicSize = 10f;
        skeletonCamera.unitAnimation.PlayAnim(UnitAnimType.Idle, new Vector3(0, -1));
        skeletonCamera.skeleton.transform.position = skeletonCamera.skeleton.transform.position;

        transform.Find("SkeletonCamera").GetComponent<RawImage>().texture = skeletonCamera.renderTexture;

        // Moves the cursor back to the first entry each time the window opens.
        cursorMenu.SelectFirstAction();
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {

        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    /// <summary>
    /// The static calls go through instance, which Awake sets.
    /// </summary>
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
