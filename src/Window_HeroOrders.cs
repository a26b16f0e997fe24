using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Overmap tab listing the player's knights (the Knights list), next to Window_PlayerUpgrades;
/// a knight is ordered to a region chosen with the world cursor. Choosing a knight hides the list
/// and hands the arrows to a cursor in the world that the camera follows; the region under it shows
/// its overlay, and choosing it sends the knight to roam there, to defend it or to attack it.
/// </summary>
public class Window_HeroOrders : MonoBehaviour {

    private static Window_HeroOrders instance;

    /// <summary>
    /// World units a second the world cursor moves.
    /// </summary>
    private const float CURSOR_SPEED = 100f;

    public Transform pfWindow_HeroOrders_HeroItem;

    private CursorMenu cursorMenu;
    private List<Overmap_Hero> heroList;

    private Overmap_Hero orderingHero;
    private Vector3 cursorPosition;
    private Region cursorRegion;

    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Hide_Instance();
    }

    private void OnChangeInput() {
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void Update() {
        if (orderingHero != null) {
            UpdateWorldCursor();
            return;
        }
        cursorMenu.Update();

        // Select or Back closes the tab and hands control back to the overmap.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
        // Menu_Next switches back to the upgrades tab.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            Window_PlayerUpgrades.Show();
            Hide_Instance();
        }
    }

    private void UpdateWorldCursor() {
        cursorPosition += (Vector3)InputHandler.GetMovementVectorNormalized() * CURSOR_SPEED * Time.unscaledDeltaTime;
        Region region = Region.GetRegionWithPosition(cursorPosition);
        if (region != cursorRegion) {
            cursorRegion = region;
            if (region == null) {
                OvermapHandler.instance.HideRegionOverlay();
            } else {
                OvermapHandler.instance.ShowRegionOverlay(region);
            }
        }

        // Outside every region there is nothing to choose.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && cursorRegion != null) {
            Sound_Manager.PlaySound(Sound.Menu_Click);
            orderingHero.SetRoamRegion(cursorRegion);
            orderingHero.SetupNewRoamPositionImmediate();
            StopWorldCursor();
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
        // Back returns to the list.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            StopWorldCursor();
        }
    }

    /// <summary>
    /// The cursor starts on the knight.
    /// </summary>
    private void OrderHero(Overmap_Hero overmapHero) {
        Sound_Manager.PlaySound(Sound.Menu_Click);
        orderingHero = overmapHero;
        cursorPosition = overmapHero.GetPosition();
        cursorRegion = null;
        OvermapHandler.GetCameraFollowPosition = () => cursorPosition;
        SetWorldCursorVisible(true);
        Event_Speaker.Broadcast(Event_Trigger.Window_HeroOrders_OrderingHero, overmapHero);
    }

    private void StopWorldCursor() {
        orderingHero = null;
        OvermapHandler.instance.HideRegionOverlay();
        OvermapHandler.GetCameraFollowPosition = null;
        SetWorldCursorVisible(false);
    }

    /// <summary>
    /// While the world cursor is used, the list hides and the Cursor (the screen's centre, where
    /// the camera brings the cursor) shows.
    /// </summary>
    private void SetWorldCursorVisible(bool visible) {
        transform.Find("HeroContainer").gameObject.SetActive(!visible);
        transform.Find("Label_NoKnights").gameObject.SetActive(!visible && heroList.Count == 0);
        transform.Find("Cursor").gameObject.SetActive(visible);
    }

    private MyUtils.DelVoid SetBackgroundVisibility(Transform heroItem, bool visibility) {
        return delegate () {
            heroItem.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Lists the player's knights, a row each, top to bottom.
    /// </summary>
    private void Show_Instance() {
        OnChangeInput();
        gameObject.SetActive(true);

        heroList = Overmap.heroList.FindAll(overmapHero => !overmapHero.IsPlayer() && !overmapHero.IsEnemy());
        SetWorldCursorVisible(false);

        Transform heroListContainer = transform.Find("HeroContainer");
        MyUtils.DestroyChildren(heroListContainer);
        cursorMenu = new CursorMenu();
        for (int i = 0; i < heroList.Count; i++) {
            Overmap_Hero overmapHero = heroList[i];
            Transform heroItem = Instantiate(pfWindow_HeroOrders_HeroItem);
            heroItem.SetParent(heroListContainer, false);
            heroItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -145 * i);
            heroItem.Find("Name").GetComponent<Text>().text = overmapHero.heroInfo.Name;
            heroItem.Find("Level").GetComponent<Text>().text = "" + (overmapHero.heroInfo.level + 1);
            heroItem.Find("ArmySize").GetComponent<Text>().text = "" + overmapHero.GetArmy().soldierAmount;

            int downIndex = i + 1 < heroList.Count ? i + 1 : -1;
            cursorMenu.AddCursorAction(i, i - 1, downIndex, -1, -1, SetBackgroundVisibility(heroItem, false), SetBackgroundVisibility(heroItem, true), delegate () {
                OrderHero(overmapHero);
            });
        }
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    public static void Show() {
        instance.Show_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
