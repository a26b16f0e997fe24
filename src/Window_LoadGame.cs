/*
 * Builds one selectable row per save file, links the rows into a vertical cursor list and loads
 * the chosen file into the overmap scene. Awake empties the container, creates the rows 30 units
 * apart and registers each one with a CursorMenu. Each row's highlight callback also scrolls the
 * list. Update drives that menu and returns to the Play window when back is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_LoadGame : MonoBehaviour, IMainMenuWindow {
    public Transform pfWindow_LoadGame_Item;
    private CursorMenu cursorMenu;
    private Transform loadItemSelected;
    void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Transform itemListContainer = transform.Find("Mask").Find("Container");
        // Clearing the container first leaves only the rows created below.
        MyUtils.DestroyChildren(itemListContainer);
        cursorMenu = new CursorMenu();
        string[] fileList = Save_Load_Handler.GetLoadFileList();
        for(int i = 0; i < fileList.Length; i ++) {
            Transform loadItem = Instantiate(pfWindow_LoadGame_Item);
            loadItem.SetParent(itemListContainer, false);
            // Rows stack downward: index 0 sits at y 0 and index 3 at y -90.
            loadItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -30f * i);
            string fileName = fileList[i];
            loadItem.Find("Text").GetComponent<Text>().text = fileName;
            // Neighbour indices chain the rows together, and -1 marks a missing neighbour. The
            // first row therefore has no up link, the last has no down link, and the list does not
            // wrap.
            int upIndex = i - 1;
            if (upIndex < 0) {
                upIndex = -1;
            }
            int downIndex = i + 1;
            if(downIndex >= fileList.Length) {
                downIndex = -1;
            }
            Transform tmpLoadItem = loadItem;
            // The arguments are this row's index, its up and down neighbours and -1 for both
            // sides. Then come a delegate that hides the highlight, one that shows it, records the
            // row and scrolls, and one that loads this row's file.
            cursorMenu.AddCursorAction(i, upIndex, downIndex, -1, -1,
                SetBackgroundVisibility(loadItem, false),
                delegate () {
                    loadItemSelected = tmpLoadItem;
                    tmpLoadItem.Find("Background").gameObject.SetActive(true);
                    HandleScrolling(tmpLoadItem);
                },
                delegate () {
                    Load(fileName);
                }
            );
        }
        // Both calls run only after every row has been added, so they see the full list.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }
    void Update() {
        cursorMenu.Update();
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            //switch back to other window here
            MainMenuHandler.ActivateWindow_Static(MainMenuHandler.WindowType.Play);
        }
    }
    void HandleScrolling(Transform loadItem) {
        float upMaxHeight = -46f;
        float downMaxHeight = -85f;
        Transform itemListContainer = transform.Find("Mask").Find("Container");
        // Positions are in world space. A row above -46 shifts the container by the negative gap:
        // a row at -30 moves the list down 16, so the row ends at -46. A row below -85 shifts the
        // list up in the same way.
        if(loadItem.position.y > upMaxHeight) {
            float diffAmt = upMaxHeight - loadItem.position.y;
            Vector3 newPos = itemListContainer.position;
            newPos.y += diffAmt;
            itemListContainer.position = newPos;
        }
        if(loadItem.position.y < downMaxHeight) {
            float diffAmt = downMaxHeight - loadItem.position.y;
            Vector3 newPos = itemListContainer.position;
            newPos.y += diffAmt;
            itemListContainer.position = newPos;
        }
    }
    MyUtils.DelVoid SetBackgroundVisibility(Transform transform, bool visibility) {
        return delegate () {
            transform.Find("Background").gameObject.SetActive(visibility);
        };
    }
    void Load(string fileName) {
        // The flags are set and the overmap init is reset before the save data is read, and the
        // scene load comes last.
        GameState.autosave = false;
        OvermapSceneHandler.load = true;
        OvermapSceneHandler.newGame = false;
        Overmap.ResetInit();
        Save_Load_Handler.Load(fileName);
        Loader.Load("Overmap");
    }
    public void Show() {
        gameObject.SetActive(true);
    }
    public void Hide() {
        gameObject.SetActive(false);
    }
}
