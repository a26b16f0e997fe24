/*
 * Runs a single upgrades window that hides itself on Awake; the static Show, Hide and ToggleShow
 * calls forward to that one instance. While the window is active, Update reads the left joystick
 * and moves a cursor across a graph of CursorAction stops linked left, right, up and down. Each
 * stop it lands on moves the cursor there and shows that stop's cost. A latch stops a held stick
 * from stepping again until it is released. SetupCapturePoints rebuilds one list row per
 * CapturePoint, and Event_Callback refreshes the window on the first tick and on resource changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Upgrades : MonoBehaviour {

    private enum Dir{
        Left,
        Right,
        Up,
        Down
    }

    /// <summary>
    /// One cursor stop: its neighbour in each direction (null where there is none), where the
    /// cursor sits, what pressing it runs, and how its cost is read.
    /// </summary>
    private class CursorAction{
        public CursorAction left;
        public CursorAction right;
        public CursorAction up;
        public CursorAction down;
        public Vector3 position;
        public MyUtils.DelVoid buttonFunc;
        public MyUtils.DelInt getCostFunc;

        public CursorAction(Vector3 position, MyUtils.DelVoid buttonFunc, MyUtils.DelInt getCostFunc){
            this.position = position;
            this.buttonFunc = buttonFunc;
            this.getCostFunc = getCostFunc;
        }

        /// <summary>
        /// Wraps a fixed cost in a delegate so that callers always read the cost through
        /// getCostFunc; for example, a staticCost of 50 makes every call return 50.
        /// </summary>
        public CursorAction(Vector3 position, MyUtils.DelVoid buttonFunc, int staticCost){
            this.position = position;
            this.buttonFunc = buttonFunc;
            this.getCostFunc = delegate(){ return staticCost; };
        }
    }

    /// <summary>
    /// Assigned in Awake, so the static wrappers need Awake to have run first, and the instance
    /// that awakened last is the one used.
    /// </summary>
    public static Window_Upgrades instance;
    public Transform pfWindow_Upgrades_CapturePoint;

    /// <summary>
    /// The currently selected stop; it stays null until SelectCursorAction first assigns it.
    /// </summary>
    private CursorAction cursorAction;
    private Transform cursor;
    /// <summary>
    /// Latch that MoveCursor sets and Update clears only once both stick axes read exactly zero.
    /// </summary>
    private bool ignoreNextMovement;
    private CursorAction lastSquadCursorAction;



    /// <summary>
    /// The Cost lookup in UpdateCost relies on the Cursor child found here. Hide_Instance
    /// deactivates the GameObject, so Update does not run until Show is called.
    /// </summary>
    private void Awake() {
        instance = this;
        transform.localPosition = Vector3.zero;
        cursor = transform.Find("Cursor");

        Hide_Instance();
    }

    /// <summary>
    /// First_Tick refreshes the visuals and then the resources, ResourcesChanged refreshes only the
    /// resources, and every other trigger is ignored.
    /// </summary>
    private void Event_Callback (myNameSpace.Event_Trigger trigger, System.Object obj) {
        switch (trigger){
        	case myNameSpace.Event_Trigger.First_Tick:
                RefreshVisuals();
                UpdateResources();
            break;
            case myNameSpace.Event_Trigger.ResourcesChanged:
        		UpdateResources();
        	break;
        }
    }

    /// <summary>
    /// Destroys the old rows, then places one row per instanceList entry under CapturePoints, 70
    /// units apart going down: index 0 sits at y 0 and index 2 at y -140, named CapturePoint_0,
    /// CapturePoint_2.
    /// </summary>
    private void SetupCapturePoints(){
        int index = 0;
        Transform capturePointsContainer = transform.Find("CapturePoints");
        MyUtils.DestroyChildren(capturePointsContainer);
        foreach (CapturePoint capturePoint in CapturePoint.instanceList){
            Transform capturePointTransform = Instantiate(pfWindow_Upgrades_CapturePoint);
            capturePointTransform.name = "CapturePoint_" + index;
            capturePointTransform.SetParent(capturePointsContainer, false);
            capturePointTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -70 * index);

            capturePointTransform.Find("Name").GetComponent<Text>().text = "Capture Point " + capturePoint.Name;

            index++;
        }
    }

    private void UpdateResources () {
    }

    /// <summary>
    /// A stick value beyond ±0.5 counts as a push. The four checks are independent, so a diagonal
    /// push such as x -0.8, y 0.7 steps left and then up in the same frame; after that the latch
    /// blocks further steps until the stick returns to zero.
    /// </summary>
    private void Update(){
        Vector3 inputVector = Vector3.zero;
        inputVector.x = Input.GetAxis("LeftJoystickHorizontal");
        inputVector.y = Input.GetAxis("LeftJoystickVertical");
        if (ignoreNextMovement){
            if (inputVector == Vector3.zero) ignoreNextMovement = false;
        }else{
            if (inputVector.x < -0.5f) MoveCursor(Dir.Left);
            if (inputVector.x > 0.5f) MoveCursor(Dir.Right);
            if (inputVector.y < -0.5f) MoveCursor(Dir.Down);
            if (inputVector.y > 0.5f) MoveCursor(Dir.Up);
        }

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_A)){
        }

        // Hiding deactivates the GameObject, which also stops this Update from running.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Hide_Instance();
        }
    }

    private void Show_Instance () {
        gameObject.SetActive(true);
        RefreshVisuals();
    }

    private void RefreshVisuals () {
    }

    /// <summary>
    /// Writes the cost as text into the Cost child under the cursor.
    /// </summary>
    private void UpdateCost(int cost){
        cursor.Find("Cost").GetComponent<Text>().text = "" + cost;
    }

    /// <summary>
    /// The cost delegate is evaluated when the stop is selected, so a dynamic cost shows its value
    /// at the moment the cursor arrives.
    /// </summary>
    private void SelectCursorAction(CursorAction cursorAction){
        this.cursorAction = cursorAction;
        this.cursor.localPosition = cursorAction.position;
        UpdateCost(cursorAction.getCostFunc());
    }

    private void MoveCursor (Dir dir) {
        // Set even when there is no neighbour, so a blocked direction still waits for the stick to
        // be released. Until a stop is selected there is no neighbour in any direction.
        ignoreNextMovement = true;
        if (cursorAction == null) return;
        // When a direction has no neighbour, the current selection stays unchanged.
        switch(dir){
            case Dir.Left: if (cursorAction.left != null) SelectCursorAction(cursorAction.left); break;
            case Dir.Right: if (cursorAction.right != null) SelectCursorAction(cursorAction.right); break;
            case Dir.Up: if (cursorAction.up != null) SelectCursorAction(cursorAction.up); break;
            case Dir.Down: if (cursorAction.down != null) SelectCursorAction(cursorAction.down); break;
        }
    }

    private void TryUpgradeCapturePointUnitMaxAmount(CapturePoint capturePoint){
        RefreshVisuals();
    }

    private void TryAddDefenderMaxAmount(CapturePoint capturePoint){
        RefreshVisuals();
    }

    private void TryAddRoamerMaxAmount(CapturePoint capturePoint){
        RefreshVisuals();
    }

    public static void Hide () {
        instance.Hide_Instance();
    }

    private void Hide_Instance () {
        gameObject.SetActive(false);
    }

    public static void Show () {
        instance.Show_Instance();
    }

    public static void ToggleShow () {
        instance.ToggleShow_Instance();
    }

    public static bool IsVisible_Static () {
        return instance.IsVisible();
    }

    /// <summary>
    /// Uses the GameObject's own active flag, which ignores whether its parents are active.
    /// </summary>
    private bool IsVisible () {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Chooses hide or show from the current activeSelf state.
    /// </summary>
    private void ToggleShow_Instance () {
        if (IsVisible()){
            Hide_Instance();
        }else{
            Show_Instance();
        }
    }

}
