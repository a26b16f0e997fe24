using System.Collections.Generic;

/// <summary>
/// Keyboard/gamepad cursor over a menu's entries. Each entry has an index, the index of its
/// neighbour in each direction (-1 for none) and three delegates: deselect (hide highlight), select
/// (show highlight) and click. The owner calls Update every frame.
/// </summary>
public class CursorMenu {

    public class Single {
        public int index;
        public int upIndex = -1;
        public int downIndex = -1;
        public int leftIndex = -1;
        public int rightIndex = -1;
        public MyUtils.DelVoid deselectFunc;
        public MyUtils.DelVoid selectFunc;
        public MyUtils.DelVoid clickFunc;
    }

    /// <summary>
    /// While false, Update ignores all input.
    /// </summary>
    public bool active = true;

    private List<Single> actionList = new List<Single>();
    private Dictionary<int, Single> actionDic = new Dictionary<int, Single>();
    private int selectedIndex = -1;

    public Single AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc) {
        Single single = new Single();
        single.index = index;
        single.upIndex = upIndex;
        single.downIndex = downIndex;
        single.leftIndex = leftIndex;
        single.rightIndex = rightIndex;
        single.deselectFunc = deselectFunc;
        single.selectFunc = selectFunc;
        single.clickFunc = clickFunc;
        actionList.Add(single);
        return single;
    }

    /// <summary>
    /// Adds an entry with the next free index and no neighbours; the caller links the returned
    /// entry itself.
    /// </summary>
    public Single AddCursorAction(MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc) {
        return AddCursorAction(actionList.Count, -1, -1, -1, -1, deselectFunc, selectFunc, clickFunc);
    }

    /// <summary>
    /// Indexes the entries by their index so the neighbour links can be followed; call after all
    /// entries are added.
    /// </summary>
    public void SetupDirections() {
        actionDic = new Dictionary<int, Single>();
        foreach (Single single in actionList) {
            actionDic[single.index] = single;
        }
    }

    public void SelectFirstAction() {
        if (actionList.Count == 0) {
            return;
        }
        SelectActionIndex(actionList[0].index);
    }

    /// <summary>
    /// Hides every entry's highlight, then selects the given one.
    /// </summary>
    public void SelectActionIndex(int index) {
        foreach (Single single in actionList) {
            single.deselectFunc();
        }
        selectedIndex = index;
        actionDic[index].selectFunc();
    }

    /// <summary>
    /// Selects again the entry that was selected last (e.g. when a window is shown again).
    /// </summary>
    public void SelectPreviouslySelectedIndex() {
        if (selectedIndex == -1) {
            SelectFirstAction();
        } else {
            SelectActionIndex(selectedIndex);
        }
    }

    /// <summary>
    /// Hides the highlight of the selected entry.
    /// </summary>
    public void TriggerDeselectFunc() {
        if (selectedIndex != -1) {
            actionDic[selectedIndex].deselectFunc();
        }
    }

    private void MoveTo(int index) {
        if (index == -1) {
            return;
        }
        actionDic[selectedIndex].deselectFunc();
        selectedIndex = index;
        actionDic[selectedIndex].selectFunc();
    }

    public void Update() {
        if (!active || selectedIndex == -1) {
            return;
        }
        Single selected = actionDic[selectedIndex];
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Up)) {
            MoveTo(selected.upIndex);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Down)) {
            MoveTo(selected.downIndex);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) {
            MoveTo(selected.leftIndex);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) {
            MoveTo(selected.rightIndex);
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            actionDic[selectedIndex].clickFunc();
        }
    }
}
