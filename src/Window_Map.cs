/*
 * Full-screen overmap map where, once the cursor is enabled, the player points at a spot and sends
 * a squad there with that squad's gamepad button. Awake hides the window, and Show, Hide and
 * ToggleShow swap it with the minimap and switch the map camera on or off. Cursor positions are in
 * UI units centred on the map and are converted to world space through the map camera's position
 * and orthographic size; squad icons go the other way. Input changes refresh the button sprites,
 * including each icon's through a delegate chain rebuilt with the icons. Time ticks update the
 * reinforcement countdowns while the map is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_Map : MonoBehaviour {

    /// <summary>
    /// This is the single instance that every static accessor uses, and Awake sets it only after
    /// overmap init.
    /// </summary>
    public static Window_Map instance;
    public Camera cameraUI;
    public Camera cameraMap;
    public GameObject cameraMapGameObject;

    private Vector3 cursorPosition;
    private Transform cursorEnableTrans;
    private Transform cursorTrans;
    private Text cursorText;
    private Transform squadIconContainer;
    /// <summary>
    /// Half the width of the map background. A UI position divided by it falls between -1 and 1
    /// across the map.
    /// </summary>
    private float mapSpriteSize;
    private bool cursorEnabled;
    private Text enemyReinforcementsText;
    private Text friendlyReinforcementsText;
    /// <summary>
    /// Chain of per-icon sprite refreshers, rebuilt by LocateSquadIcons and run by OnChangeInput.
    /// </summary>
    private MyUtils.DelVoid singleOnChangeInput;

    void Awake() {
        // instance is only set once Overmap init has run. Otherwise every static accessor below
        // would dereference a null or stale instance, and the window is hidden so its Update does
        // not run.
        if(!Overmap.AlreadyRanInit()) {
            gameObject.SetActive(false);
            return;
        }
        instance = this;
        mapSpriteSize  = transform.Find("Map").Find("MapBackground").GetComponent<RectTransform>().sizeDelta.x / 2;
        cursorTrans = transform.Find("Map").Find("Cursor");
        squadIconContainer = transform.Find("Map").Find("SquadIconContainer");
        cursorTrans.localPosition = cursorPosition;
        cursorText = cursorTrans.Find("Text").GetComponent<Text>();
        cursorText.text = string.Empty;
        cursorEnableTrans = transform.Find("Map").Find("CursorEnable");
        
        enemyReinforcementsText = transform.Find("EnemyReinforcementsText").GetComponent<Text>();
        friendlyReinforcementsText = transform.Find("FriendlyReinforcementsText").GetComponent<Text>();
        enemyReinforcementsText.text = string.Empty;
        friendlyReinforcementsText.text = string.Empty;

        // Each squad control shows only when enough player squads exist: one squad shows X only,
        // and four show X, Y, A and B.
        transform.Find("Map").Find("Controls").Find("Squad_X").gameObject.SetActive(GameState.playerSquadList.Count >= 1);
        transform.Find("Map").Find("Controls").Find("Squad_Y").gameObject.SetActive(GameState.playerSquadList.Count >= 2);
        transform.Find("Map").Find("Controls").Find("Squad_A").gameObject.SetActive(GameState.playerSquadList.Count >= 3);
        transform.Find("Map").Find("Controls").Find("Squad_B").gameObject.SetActive(GameState.playerSquadList.Count >= 4);
        // The controls parent stays hidden until the cursor is enabled.
        transform.Find("Map").Find("Controls").gameObject.SetActive(false);
        Hide_Instance();

        // Event_Callback ignores events that arrive while the window is hidden.
        Event_Speaker.Add_Listener(Event_Callback, "Window_Map");
    }
    
    /// <summary>
    /// Refreshes the icons through the chain first, then resets the fixed prompt and control
    /// sprites to the current input's buttons.
    /// </summary>
    void OnChangeInput() {
        if(singleOnChangeInput != null) {
            singleOnChangeInput();
        }

        transform.Find("PressToRequestReinforcements").Find("PressToRequestReinforcementsIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Prev);
        transform.Find("Map").Find("CursorEnable").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.ComboWindow);
        transform.Find("Map").Find("CloseMap").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);

        transform.Find("Map").Find("Controls").Find("Squad_X").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_X);
        transform.Find("Map").Find("Controls").Find("Squad_Y").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Attack_Y);
        transform.Find("Map").Find("Controls").Find("Squad_A").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
        transform.Find("Map").Find("Controls").Find("Squad_B").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter);
    }
    /// <summary>
    /// Start runs only once the object is first active. Awake leaves the window inactive, so this
    /// subscription begins on the first Show, and Show_Instance calls OnChangeInput directly in any
    /// case.
    /// </summary>
    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }
    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }
    void Event_Callback(Event_Trigger trigger, object obj) {
        if(!IsVisible()) { return; }
        switch(trigger) {
            case Event_Trigger.Time_Tick:
                RefreshReinforcementsTimer();
                break;            
        }
    }
    void Update() {
        if(IsCursorEnabled()) {
            Vector3 cursorMoveDir = Vector3.zero;
            cursorMoveDir = InputHandler.GetMovementVectorNormalized();
            // Unscaled delta time keeps the cursor moving at 250 units per second even while the
            // map's time-scale effect is applied.
            cursorPosition += cursorMoveDir * Time.unscaledDeltaTime * 250;

            // The cursor is clamped to ±395 on both axes.
            if(cursorPosition.x < -395) { cursorPosition.x = -395f; }
            if(cursorPosition.x >  395) { cursorPosition.x =  395f; }
            if(cursorPosition.y < -395) { cursorPosition.y = -395f; }
            if(cursorPosition.y >  395) { cursorPosition.y =  395f; }
            cursorTrans.localPosition = cursorPosition;

            // Each squad button sends the squad bound to it to the cursor position. If no squad is
            // bound to that button, nothing happens.
            if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.X);
                if(squad != null) {
                    SquadMoveTo(squad);
                }
            }
            if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.Y);
                if(squad != null) {
                    SquadMoveTo(squad);
                }
            }
            if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.A);
                if(squad != null) {
                    SquadMoveTo(squad);
                }
            }
            if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) {
                Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.B);
                if(squad != null) {
                    SquadMoveTo(squad);
                }
            }

            // Select closes the map through Hide_Instance, which also brings the minimap back.
            if(InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
                TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Window_Map);
                Hide_Instance();
            }
        } else {
            // The cursor can only be turned on when the current node allows player squads.
            if(GameHandler.overmapNode.CanUsePlayerSquads() && InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
                CursorEnable(true);
            }
        }

        // The request prompt shows only while no player reinforcement request is in progress.
        transform.Find("PressToRequestReinforcements").gameObject.SetActive(!GameHandler.overmapNode.IsRequestingPlayerReinforcements());
    }

    void RefreshReinforcementsTimer() {
        Overmap_Roamer overmap_Roamer;

        // The incoming roamer comes back through the out parameter and supplies the countdown.
        if(GameHandler.overmapNode.HasRequestedReinforcements(out overmap_Roamer, teamIsEnemy: true)) {
            int secondsToArrive = overmap_Roamer.GetSecondsToArriveAtReinforceNode();
            // Under 10 seconds the text blinks once per tick: even seconds are white and odd
            // seconds red, so 9 shows red and 8 white.
            if(secondsToArrive < 10) {
                enemyReinforcementsText.color = (secondsToArrive % 2 == 0) ? new Color(1,1,1) : new Color(1,0,0);
            } else {
                enemyReinforcementsText.color = new Color(1,1,1);
            }
            enemyReinforcementsText.text = "ENEMY REINFORCMENTS ARRIVING IN " + secondsToArrive + " SECONDS";
        } else {
            enemyReinforcementsText.text = string.Empty;
        }

        if(GameHandler.overmapNode.HasRequestedReinforcements(out overmap_Roamer, teamIsEnemy: false)) {
            int secondsToArrive = overmap_Roamer.GetSecondsToArriveAtReinforceNode();
            if(secondsToArrive < 10) {
                friendlyReinforcementsText.color = (secondsToArrive % 2 == 0) ? new Color(1,1,1) : new Color(1,0,0);
            } else {
                friendlyReinforcementsText.color = new Color(1,1,1);
            }
            friendlyReinforcementsText.text = "FRIENDLY REINFORCEMENTS ARRIVING IN " + secondsToArrive + " SECONDS";
        } else if(GameHandler.overmapNode.IsRequestingPlayerReinforcements()) {
            friendlyReinforcementsText.text = string.Empty;
        }
    }

    /// <summary>
    /// This accessor is static and reads instance, so Awake must already have run after overmap
    /// init.
    /// </summary>
    public static bool IsCursorEnabled() {
        return instance.cursorEnabled;
    }
    private void CursorEnable(bool enable) {
        cursorEnabled = enable;
        cursorTrans.gameObject.SetActive(cursorEnabled);
        cursorEnableTrans.gameObject.SetActive(!cursorEnabled);
        transform.Find("Map").Find("Controls").gameObject.SetActive(cursorEnabled);
        // Only enabling adds the time-scale effect; Hide_Instance removes it.
        if(enable) {
            TimeScaleManager.AddEffect(TimeScaleManager.Effect.Window_Map);
        }
        // On a node without player squads, the enable prompt and the controls stay hidden whatever
        // value was passed.
        if(!GameHandler.overmapNode.CanUsePlayerSquads()) {
            cursorEnableTrans.gameObject.SetActive(false);
            transform.Find("Map").Find("Controls").gameObject.SetActive(false);
        }
    }
    private void SquadMoveTo(Squad squad) {
        // The behaviour is switched before the target is set. The icons are then rebuilt so this
        // squad's icon moves to the new target, and SquadSetMoveTo is broadcast last.
        squad.SetBehaviourType(Unit.BehaviourType.Squad);
        squad.SetMoveTo(ConvertPosFromUIToWorld(cursorPosition));
        LocateSquadIcons();
        Event_Speaker.Broadcast(Event_Trigger.SquadSetMoveTo);
    }
    /// <summary>
    /// The bounds run from the square's anchored position to that position plus its size, and the
    /// comparisons are strict, so a cursor exactly on an edge counts as outside.
    /// </summary>
    private bool IsCursorInsideFollowPlayerSquare() {
        RectTransform rect = transform.Find("Map").Find("FollowPlayerSquare").GetComponent<RectTransform>();
        return cursorPosition.x > rect.anchoredPosition.x 
                && cursorPosition.y > rect.anchoredPosition.y 
                && cursorPosition.x < rect.anchoredPosition.x + rect.sizeDelta.x 
                && cursorPosition.y < rect.anchoredPosition.y + rect.sizeDelta.y;
    }
    private Vector3 ConvertPosFromUIToWorld(Vector3 pos) {
        // Example: with mapSpriteSize 400 and orthographic size 50, a cursor at x 200 becomes 0.5,
        // which lands 25 world units right of the map camera. The z value is forced to 0.
        pos /= mapSpriteSize;
        Vector3 output = cameraMapGameObject.transform.position + pos * cameraMap.orthographicSize;
        output.z = 0f;
        return output;
    }
    private Vector3 ConvertPosFromWorldToUI(Vector3 pos) {
        // The reverse of ConvertPosFromUIToWorld: it takes the local offset from the map camera,
        // divides it by the orthographic size and scales it by mapSpriteSize, dropping z.
        Vector3 inverse = cameraMapGameObject.transform.InverseTransformPoint(pos);
        
        Vector3 pos0To1 = new Vector3(inverse.x / cameraMap.orthographicSize, 
                            inverse.y / cameraMap.orthographicSize);
        return new Vector3(pos0To1.x * mapSpriteSize, pos0To1.y * mapSpriteSize);
    }
    /// <summary>
    /// OnChangeInput runs first so the button sprites match the current input. The minimap is then
    /// swapped out, the cursor starts disabled and the icons are rebuilt.
    /// </summary>
    private void Show_Instance() {
        OnChangeInput();
        Window_Minimap.Hide();
        gameObject.SetActive(true);
        cameraMapGameObject.SetActive(true);
        CursorEnable(false);
        LocateSquadIcons();
    }
    private void LocateSquadIcons() {
        // The refresher chain is reset together with the icons, so it refers only to images
        // created in this pass.
        singleOnChangeInput = null;
        MyUtils.DestroyChildren(squadIconContainer);

        foreach(Squad squad in GameHandler.GetSquadList()) {
            // Only non-enemy squads get icons.
            if(squad.IsEnemy()) { continue;}

            GameObject go = new GameObject();
            go.name = "Squad_" + squad.GetGamepadButton();
            go.AddComponent<RectTransform>();
            go.transform.SetParent(squadIconContainer, false);
            // Icons sit at the squad's move-to target, not at its current position.
            Vector3 squadWorldPos = squad.GetMoveTo();

            go.GetComponent<RectTransform>().anchoredPosition = ConvertPosFromWorldToUI(squadWorldPos);
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(30, 30);

            Image image = go.AddComponent<Image>();
            InputHandler.ButtonAction buttonAction;
            switch(squad.GetGamepadButton()) {
                // Any unlisted button falls back to the X sprite.
                default:
                case Player.GamepadButton.X: buttonAction = InputHandler.ButtonAction.Attack_X; break;
                case Player.GamepadButton.Y: buttonAction = InputHandler.ButtonAction.Attack_Y; break;
                case Player.GamepadButton.A: buttonAction = InputHandler.ButtonAction.Dash; break;
                case Player.GamepadButton.B: buttonAction = InputHandler.ButtonAction.Counter; break;
            }
            
            singleOnChangeInput += delegate() {
                // Unity's overloaded null check also catches an image that has been destroyed.
                if(image != null) {
                    image.sprite = InputHandler.GetSprite(buttonAction);
                }
            };
            image.sprite = InputHandler.GetSprite(buttonAction);
        }
    }
    public static void Hide() {
        instance.Hide_Instance();
    }
    /// <summary>
    /// The minimap is shown again whenever the map is hidden, including the first hide in Awake, and
    /// the cursor's time-scale effect goes however the map is closed.
    /// </summary>
    private void Hide_Instance() {
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Window_Map);
        Window_Minimap.Show();
        gameObject.SetActive(false);
        cameraMapGameObject.SetActive(false);
    }
    public static void Show() {
        instance.Show_Instance();
    }
    public static void ToggleShow() {
        instance.ToggleShow_Instance();
    }
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    /// <summary>
    /// activeSelf is this object's own flag, which Show_Instance and Hide_Instance set.
    /// </summary>
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
    private void ToggleShow_Instance() {
        if(IsVisible()) {
            Hide_Instance();
        } else {
            Show_Instance();
        }
    }
}
