/*
 * Runs the options window: a Unity UI panel with Video, Audio and Controls tabs plus a resolution
 * picker page, driven by a keyboard or gamepad cursor. Awake caches the four child panels, finds
 * the entry in Screen.resolutions nearest the saved size and builds the resolution grid once; Show
 * then resets the pending-video state and opens the Video tab. ShowMenu rebuilds a CursorMenu for
 * the chosen tab whose callbacks call ModifyActiveOption, RebindKey or Click_Apply, and every
 * change is written into the static Options and redrawn by RefreshAll. Key rebinding is split
 * between Update, which stops menu input while rebindControl is set, and OnGUI, which captures the
 * next key press. Resolution and fullscreen changes are only marked pending and applied through
 * Apply, which asks for confirmation and reverts after ten seconds unless answered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/*
 * Window that shows game options
 * */
public class Window_Options : MonoBehaviour, IMainMenuWindow {

	/// <summary>
	/// Set in Awake; IsVisible reads it statically, so a window must have woken before IsVisible is
	/// called.
	/// </summary>
	public static Window_Options instance;  // There should only ever be one of this window

	/// <summary>
	/// Prefab cloned once per screen resolution; each clone needs children named Text and Image,
	/// which the grid code looks up by name.
	/// </summary>
	public Transform pfWindow_Options_Item;
    /// <summary>
    /// Dialog shown while waiting for a key press to rebind; HandleKeys hides it once a key is
    /// captured.
    /// </summary>
    public Window_RebindKey window_RebindKey;
    /// <summary>
    /// Cursor menu of the page being shown; ShowMenu replaces it on every tab change and Update
    /// drives it each frame.
    /// </summary>
    CursorMenu cursorMenu;
    /// <summary>
    /// Built once in Awake for the resolution grid and reused by ShowMenu, so its items and links
    /// survive tab changes.
    /// </summary>
    CursorMenu resolutionsCursorMenu;
    
    /// <summary>
    /// Child panels found by name in Awake; ShowMenu keeps exactly one of the four active.
    /// </summary>
    Transform Menu_Video;
    Transform Menu_Audio;
    Transform Menu_Controls;
    Transform Menu_Resolutions;

    /// <summary>
    /// Translucent backgrounds: white marks the highlighted row or active tab, black everything
    /// else.
    /// </summary>
    Color colorWhite;
    Color colorBlack;
    /// <summary>
    /// Copied from Screen.resolutions in Awake; currentResolution indexes it and drives the Video
    /// tab's resolution label.
    /// </summary>
    Resolution[] resolutions;
    int currentResolution;
    /// <summary>
    /// True while a resolution or fullscreen change waits to be applied; VideoOptionsChangedFunc
    /// keeps it in step with ApplyClickFunc.
    /// </summary>
    bool videoOptionsChanged;
    /// <summary>
    /// Supplied by the caller through SetBackFunc and invoked by BackButton after the window hides.
    /// </summary>
    MyUtils.DelVoid BackFunc;
    /// <summary>
    /// Target of the Apply item: BackButton when nothing is pending, Apply once a resolution or
    /// fullscreen change is made.
    /// </summary>
    MyUtils.DelVoid ApplyClickFunc;

    /// <summary>
    /// Option waiting for a new key; None means no rebind is in progress and menu input runs
    /// normally.
    /// </summary>
    OptionType rebindControl = OptionType.None;

    Menu activeMenu;
    /// <summary>
    /// Set by SelectOption whenever an option row is highlighted.
    /// </summary>
    OptionType activeOptionType;

    /// <summary>
    /// Set after a key is captured so the next Update pass skips all menu input.
    /// </summary>
    bool ignoreNextKey;

    /// <summary>
    /// Prepares the window once: centres it and its panels on their anchors, hides every panel,
    /// picks the resolution nearest the saved size and builds the resolution picker grid, then
    /// hides the window until Show is called.
    /// </summary>
    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        Menu_Video = transform.Find("Menu_Video");
        Menu_Audio = transform.Find("Menu_Audio");
        Menu_Controls = transform.Find("Menu_Controls");
        Menu_Resolutions = transform.Find("Menu_Resolutions");

        // Panels are stacked at the window's anchor and shown one at a time by ShowMenu.
        Menu_Video  .GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Menu_Audio  .GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Menu_Controls.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Menu_Resolutions.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        Menu_Video.gameObject.SetActive(false);
        Menu_Audio.gameObject.SetActive(false);
        Menu_Controls.gameObject.SetActive(false);
        Menu_Resolutions.gameObject.SetActive(false);

        // Alpha 0.2 keeps both tints see-through over the row graphics.
        colorWhite = new Color(1f, 1f, 1f, 0.2f);
        colorBlack = new Color(0f, 0f, 0f, 0.2f);

        resolutions = Screen.resolutions;
        // Starts at entry 0 so the scan below compares every later entry against it.
        currentResolution = 0;

        // Nearest-match scan: an entry replaces the best so far only when both its width and its
        // height are at least as close to the saved size, and <= lets later entries win ties. With
        // 800x600, 1280x720, 1920x1080 and a saved 1280x720, index 1 wins (distances 0 and 0 beat
        // 480 and 120) and index 2 is rejected (640 is not <= 0).
        float wid = Options.ResolutionWidth;
        float hei = Options.ResolutionHeight;
        for(int i = 1; i < resolutions.Length; i++) {
            if(Mathf.Abs(resolutions[i].width - wid) <= Mathf.Abs(resolutions[currentResolution].width - wid) &&
               Mathf.Abs(resolutions[i].height - hei) <= Mathf.Abs(resolutions[currentResolution].height - hei)) {
                currentResolution = i;
            }
        }

        //Resolutions
        Transform resolutionsContainer = Menu_Resolutions.Find("Container");
        // Clears any items left in the container before the grid is rebuilt.
        MyUtils.DestroyChildren(resolutionsContainer);
        // Cell width and height in pixels for the grid layout.
        const int pxX = 155;
        const int pxY = 35;

        int index = 0;
        int maxX = 4;
        int y = 0;
        // Four columns with as many rows as needed: 10 resolutions give a 4x3 array whose last two
        // cells stay null.
        CursorMenu.Single[,] resolutionButtons = new CursorMenu.Single[maxX, Mathf.CeilToInt((float)resolutions.Length / maxX)];

        resolutionsCursorMenu = new CursorMenu();

        for(int i = 0; i < resolutions.Length; i++) {
            Transform resolutionItem = Instantiate(pfWindow_Options_Item);
            resolutionItem.SetParent(resolutionsContainer, false);
            // Cell position: with 10 resolutions item 9 sits in column 1, row 2, so at (155, -70);
            // rows grow downward.
            Vector2 newPosition = new Vector2(pxX * index, -pxY * y);
            resolutionItem.GetComponent<RectTransform>().anchoredPosition = newPosition;
            // res and resolutionItem are declared inside the loop, so each button's lambdas
            // capture their own resolution and item rather than the last one.
            Resolution res = resolutions[i];
            resolutionItem.Find("Text").GetComponent<Text>().text = res.width + "x" + res.height;
            // The first callback darkens this cell, the second lightens it, and the third applies
            // the resolution and returns to the Video tab.
            CursorMenu.Single act = resolutionsCursorMenu.AddCursorAction(() => {
                resolutionItem.Find("Image").GetComponent<Image>().color = colorBlack;
            }, () => {
                resolutionItem.Find("Image").GetComponent<Image>().color = colorWhite;
            }, () => {
                SetResolution(res);
                ShowMenu(Menu.Video);
            });
            // Remembers the action by grid cell so neighbours can be linked after all cells exist.
            resolutionButtons[index, y] = act;

            // Advances the column, wrapping to a new row after four.
            index++;
            if(index >= maxX) {
                index = 0;
                y++;
            }
        }
        // Links each filled cell to its right and lower neighbours in both directions; null cells
        // are skipped, so the last item gets no right link and nothing links into the empty cells.
        for(int gy = 0; gy < resolutionButtons.GetLength(1); gy++) {
            for(int gx = 0; gx < resolutionButtons.GetLength(0); gx++) {
                if(resolutionButtons[gx, gy] != null) {
                    CursorMenu.Single act = resolutionButtons[gx, gy];
                    if(gx + 1 < resolutionButtons.GetLength(0) && resolutionButtons[gx + 1, gy] != null) {
                        act.rightIndex = resolutionButtons[gx + 1, gy].index;
                        resolutionButtons[gx + 1, gy].leftIndex = act.index;
                    }
                    if(gy + 1 < resolutionButtons.GetLength(1) && resolutionButtons[gx, gy + 1] != null) {
                        act.downIndex = resolutionButtons[gx, gy + 1].index;
                        resolutionButtons[gx, gy + 1].upIndex = act.index;
                    }
                }
            }
        }
        //Add back button at the bottom
        CursorMenu.Single backBtn = resolutionsCursorMenu.AddCursorAction(SetBackgroundVisibility(Menu_Resolutions, "Back", false), SetBackgroundVisibility(Menu_Resolutions, "Back", true), () => {
            ShowMenu(Menu.Video);
        });
        // Every filled cell in the bottom row points down to Back, while Back points up only to
        // the first one found, the leftmost, because upIndex is set only while it is still -1.
        for(int i = 0; i < resolutionButtons.GetLength(0); i++) {
            if(resolutionButtons[i, resolutionButtons.GetLength(1) - 1] != null) {
                resolutionButtons[i, resolutionButtons.GetLength(1) - 1].downIndex = backBtn.index;
                if(backBtn.upIndex == -1) {
                    backBtn.upIndex = resolutionButtons[i, resolutionButtons.GetLength(1) - 1].index;
                }
            }
        }
        
        // The window starts hidden; Show opens it.
        Hide();
    }

    /// <summary>
    /// Handler for InputHandler.onChangeInput. Unity's == null is true for a destroyed component,
    /// so a destroyed window unsubscribes itself; otherwise the two tab-switch icons are set to the
    /// sprites InputHandler returns for Menu_Next and Menu_Prev.
    /// </summary>
    void OnChangeInput() {
        if(this == null) {
            InputHandler.onChangeInput -= OnChangeInput;
        } else {
            transform.Find("Icon_RB").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
            transform.Find("Icon_LB").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Prev);
        }
    }
    /// <summary>
    /// Subscribes once; Show also calls OnChangeInput directly so the icons are right when the
    /// window opens.
    /// </summary>
    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    /// <summary>
    /// Event.current is only filled inside OnGUI, which Unity may call several times per frame, so
    /// key capture for rebinding runs here rather than in Update.
    /// </summary>
    private void OnGUI() {
        HandleKeys();
    }

    void HandleWeirdKeys() {
    }
    /// <summary>
    /// Captures the next key-down while a rebind is pending. The isKey, KeyCode.None and KeyDown
    /// checks filter out layout and repaint events, so one real press completes the rebind. The key
    /// is stored through SetKey, the dialog closed, the labels redrawn, and ignoreNextKey makes
    /// Update skip its next pass.
    /// </summary>
    void HandleKeys() {
        if(rebindControl != OptionType.None) {
            Event e = Event.current;
            if(e != null && e.isKey && e.keyCode != KeyCode.None && e.type == EventType.KeyDown) {
                Debug.Log("Detected key code: " + e.keyCode);
                switch(rebindControl) {
                case OptionType.K_Move_Up:
                case OptionType.K_Move_Down:
                case OptionType.K_Move_Left:
                case OptionType.K_Move_Right:
                    // Only the four primary move bindings pass the new key and the key currently
                    // bound to that option to Options.CheckKeyUsed before the assignment.
                    Options.CheckKeyUsed(e.keyCode, GetKey(rebindControl));
                    break;
                }
                SetKey(rebindControl, e.keyCode);
                window_RebindKey.Hide();
                rebindControl = OptionType.None;
                RefreshAll();
                ignoreNextKey = true;
            }
        }
    }
    /// <summary>
    /// Runs cursor input and tab switching only while no rebind is pending, after skipping one pass
    /// when a key was just captured.
    /// </summary>
    private void Update() {
        if(ignoreNextKey) {
            ignoreNextKey = false;
        } else {
            HandleWeirdKeys();
            if(rebindControl == OptionType.None) {
                if(cursorMenu != null) {
                    cursorMenu.Update();
                }
                // Menu_Next cycles Video, Audio, Controls and back to Video; the Resolutions page
                // counts as Video, so leaving it moves to Audio.
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
                    switch(activeMenu) {
                    case Menu.Video:
                    case Menu.Resolutions:
                        ShowMenu(Menu.Audio);
                        break;
                    case Menu.Audio:
                        ShowMenu(Menu.Controls);
                        break;
                    case Menu.Controls:
                        ShowMenu(Menu.Video);
                        break;
                    }
                }
                // Menu_Prev walks the same cycle backwards, so Video or Resolutions goes to
                // Controls.
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
                    switch(activeMenu) {
                    case Menu.Video: case Menu.Resolutions: ShowMenu(Menu.Controls); break;
                    case Menu.Audio: ShowMenu(Menu.Video); break;
                    case Menu.Controls: ShowMenu(Menu.Audio); break;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Returns a callback instead of painting now, so each cursor item keeps its own row; true
    /// paints the row's Image white, false black. parent must hold a child named transformName that
    /// has an Image child.
    /// </summary>
    MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility) {
        return () => {
            parent.Find(transformName).Find("Image").GetComponent<Image>().color = visibility ? colorWhite : colorBlack;
        };
    }
    /// <summary>
    /// Highlight callback for option rows: records which option is active and lightens the row.
    /// </summary>
    MyUtils.DelVoid SelectOption(OptionType optionType, Transform parent, string transformName) {
        return () => {
            activeOptionType = optionType;
            parent.Find(transformName).Find("Image").GetComponent<Image>().color = colorWhite;
        };
    }
    /// <summary>
    /// Opens the rebind dialog only when the active input is not a gamepad; on a gamepad choosing a
    /// control row does nothing. While rebindControl is set, Update ignores menu input and
    /// HandleKeys waits for the key.
    /// </summary>
    void RebindKey(OptionType optionType) {
        if(!InputHandler.IsActiveInput_Gamepad()) {
            //Open the Rebind dialog
            rebindControl = optionType;
            window_RebindKey.Show();
        }
    }
    /// <summary>
    /// Leaves rebind mode by clearing rebindControl.
    /// </summary>
    void RebindKeyCallback(KeyCode keyCode) {
        rebindControl = OptionType.None;
    }

    /// <summary>
    /// Used by the resolution grid: stores the picked size in Options, re-aims currentResolution
    /// and marks video options pending. The scan keeps the old currentResolution as its starting
    /// best, so the picked entry wins once reached (both distances 0) and only a later entry of the
    /// same size can replace it.
    /// </summary>
    void SetResolution(Resolution res) {
        Options.ResolutionWidth = res.width;
        Options.ResolutionHeight = res.height;
        for(int i = 0; i < resolutions.Length; i++) {
            if(Mathf.Abs(resolutions[i].width - Options.ResolutionWidth) <= Mathf.Abs(resolutions[currentResolution].width - Options.ResolutionWidth) &&
                Mathf.Abs(resolutions[i].height - Options.ResolutionHeight) <= Mathf.Abs(resolutions[currentResolution].height - Options.ResolutionHeight)) {
                currentResolution = i;
            }
        }
        VideoOptionsChangedFunc(true);
    }
    
    /// <summary>
    /// Steps the given option by dir, writes the result into Options, then RefreshAll redraws every
    /// label. Resolution and fullscreen only change Options and mark the change pending;
    /// anti-aliasing is pushed to QualitySettings at once, and vsync, run-in-background, master and
    /// music volume go through their Options setters or Music_Player.
    /// </summary>
    void ModifyActiveOption(OptionType optionType, int dir) {
        switch(optionType) {
        case OptionType.Resolution:
            currentResolution += dir;
            // Wraps at both ends: one past the last entry returns to 0, and below 0 goes to the
            // last entry.
            if(currentResolution >= resolutions.Length) { currentResolution = 0; } if(currentResolution < 0) { currentResolution = resolutions.Length - 1; }

            Options.ResolutionWidth = resolutions[currentResolution].width;
            Options.ResolutionHeight = resolutions[currentResolution].height;

            VideoOptionsChangedFunc(true);
            break;
        case OptionType.AntiAliasing:
            // Cycles 0, 2, 4 and 8. From 8 with dir 1, IndexOf gives 3 and (3+1)%4 is 0, so AA
            // becomes 0. From 0 with dir -1, C# % keeps the sign and gives -1, which maps to the
            // last entry, 8. A value not in the list gives IndexOf -1, so dir 1 lands on 0.
            int[] AATypes = new int[] { 0, 2, 4, 8 };
            int AATypeIndex = (Array.IndexOf(AATypes, Options.AA) + dir) % AATypes.Length;
            if(AATypeIndex < 0) { AATypeIndex = AATypes.Length - 1; }
            Options.AA = AATypes[AATypeIndex];
            QualitySettings.antiAliasing = Options.AA;
            break;
        case OptionType.Fullscreen:
            // Flips only the stored flag; the screen changes when Apply calls
            // Screen.SetResolution.
            Options.Fullscreen = !Options.Fullscreen;

            VideoOptionsChangedFunc(true);
            break;
        case OptionType.VSync:
            Options.SetVSync(!Options.GetVSync());
            break;
        case OptionType.RunInBackground:
			Options.SetRunInBackground(!Options.RunInBackground);
			break;
		case OptionType.PathfindingUseMultithreading:
			Options.PathfindingUseMultithreading = !Options.PathfindingUseMultithreading;
			break;
        case OptionType.AudioMaster:
            // Volumes run 0 to 10 and wrap: 10 plus 1 becomes 0 and 0 minus 1 becomes 10. Master
            // is passed on through Options.SetAudio.
            Options.MasterVol += dir;
            if(Options.MasterVol > 10) { Options.MasterVol = 0; }
            if(Options.MasterVol < 0) { Options.MasterVol = 10; }
            Options.SetAudio(Options.AudioType.Master, Options.MasterVol);
            break;
        case OptionType.AudioMusic:
            Options.MusicVol += dir;
            if(Options.MusicVol > 10) { Options.MusicVol = 0; }
            if(Options.MusicVol < 0) { Options.MusicVol = 10; }
            // Music uses Music_Player.RefreshVolume instead of Options.SetAudio.
            Music_Player.RefreshVolume();
            break;
        case OptionType.AudioSound:
            // Sound volume is only stored; no setter is called here.
            Options.SoundVol += dir;
            if(Options.SoundVol > 10) { Options.SoundVol = 0; }
            if(Options.SoundVol < 0) { Options.SoundVol = 10; }
            break;
        }
        RefreshAll();
    }

    /// <summary>
    /// Redraws the three tab panels; the resolution page is not refreshed because its labels are
    /// fixed when Awake builds it.
    /// </summary>
    void RefreshAll() {
        RefreshMenu(Menu.Video);
        RefreshMenu(Menu.Audio);
        RefreshMenu(Menu.Controls);
    }
    /// <summary>
    /// Writes current values from Options into each row's Text child; panels must contain rows with
    /// exactly the child names used here.
    /// </summary>
    void RefreshMenu(Menu menu) {
        switch(menu) {
        case Menu.Video:
            // The resolution label reads the resolutions entry at currentResolution, not Options,
            // so every path that changes the resolution must keep currentResolution in step.
            Menu_Video.Find("Resolution").Find("Text").GetComponent<Text>().text = resolutions[currentResolution].width + "x" + resolutions[currentResolution].height;
            Menu_Video.Find("AntiAliasing").Find("Text").GetComponent<Text>().text = Options.AA + "x";
            Menu_Video.Find("Fullscreen").Find("Text").GetComponent<Text>().text = Options.Fullscreen ? "YES" : "NO";
            Menu_Video.Find("VSync").Find("Text").GetComponent<Text>().text = Options.GetVSync() ? "YES" : "NO";
            Menu_Video.Find("RunInBackground").Find("Text").GetComponent<Text>().text = Options.RunInBackground ? "YES" : "NO";
            Menu_Video.Find("PathfindingUseMultithreading").Find("Text").GetComponent<Text>().text = Options.PathfindingUseMultithreading ? "YES" : "NO";
            break;
        case Menu.Audio:
            Menu_Audio.Find("Master").Find("Text").GetComponent<Text>().text = "" + Options.GetAudioInt(Options.AudioType.Master);
            Menu_Audio.Find("Music").Find("Text").GetComponent<Text>().text = "" + Options.GetAudioInt(Options.AudioType.Music);
            Menu_Audio.Find("Sound").Find("Text").GetComponent<Text>().text = "" + Options.GetAudioInt(Options.AudioType.Sound);
            break;
        case Menu.Controls:
            // Key names come from MyUtils.GetKeyCodeString; the second block below sets each row's
            // Key icon.
            Menu_Controls.Find("MoveUp")      .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Move_Up);
            Menu_Controls.Find("MoveDown")    .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Move_Down);
            Menu_Controls.Find("MoveLeft")    .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Move_Left);
            Menu_Controls.Find("MoveRight")   .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Move_Right);
            Menu_Controls.Find("Attack_X")    .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Attack_X);
            Menu_Controls.Find("Attack_Y")    .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Attack_Y);
            Menu_Controls.Find("Dash")        .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Dash);
            Menu_Controls.Find("Counter")     .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Counter);
            Menu_Controls.Find("ComboWindow") .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_ComboWindow);
            Menu_Controls.Find("StartButton") .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_StartButton);
            Menu_Controls.Find("SelectButton").Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_SelectButton);

            Menu_Controls.Find("MoveSecondaryUp")   .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_MoveSecondary_Up);
            Menu_Controls.Find("MoveSecondaryDown") .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_MoveSecondary_Down);
            Menu_Controls.Find("MoveSecondaryLeft") .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_MoveSecondary_Left);
            Menu_Controls.Find("MoveSecondaryRight").Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_MoveSecondary_Right);

            Menu_Controls.Find("Overmap_X")      .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Overmap_X);
            Menu_Controls.Find("Overmap_Y")      .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Overmap_Y);
            Menu_Controls.Find("Overmap_A")      .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Overmap_A);
            Menu_Controls.Find("Overmap_B")      .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Overmap_B);
            Menu_Controls.Find("RunOvermapSim")  .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_RunOvermapSim);

            Menu_Controls.Find("MenuPrev")  .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Menu_Prev);
            Menu_Controls.Find("MenuNext")  .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Menu_Next);
            Menu_Controls.Find("Menu_Select").Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Menu_Select);
            Menu_Controls.Find("Menu_Back")  .Find("Text").GetComponent<Text>().text = MyUtils.GetKeyCodeString(Options.K_Menu_Back);



            // Some rows use the blue, yellow, green or red sprite variants from SpriteHolder; the
            // rest use the plain sprite.
            Menu_Controls.Find("MoveUp")      .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Move_Up);
            Menu_Controls.Find("MoveDown")    .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Move_Down);
            Menu_Controls.Find("MoveLeft")    .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Move_Left);
            Menu_Controls.Find("MoveRight")   .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Move_Right);
            Menu_Controls.Find("Attack_X")    .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteBlue(Options.K_Attack_X);
            Menu_Controls.Find("Attack_Y")    .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteYellow(Options.K_Attack_Y);
            Menu_Controls.Find("Dash")        .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteGreen(Options.K_Dash);
            Menu_Controls.Find("Counter")     .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteRed(Options.K_Counter);
            Menu_Controls.Find("ComboWindow") .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_ComboWindow);
            Menu_Controls.Find("StartButton") .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_StartButton);
            Menu_Controls.Find("SelectButton").Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_SelectButton);

            Menu_Controls.Find("MoveSecondaryUp")   .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_MoveSecondary_Up);
            Menu_Controls.Find("MoveSecondaryDown") .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_MoveSecondary_Down);
            Menu_Controls.Find("MoveSecondaryLeft") .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_MoveSecondary_Left);
            Menu_Controls.Find("MoveSecondaryRight").Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_MoveSecondary_Right);

            Menu_Controls.Find("Overmap_X")      .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteBlue(Options.K_Overmap_X);
            Menu_Controls.Find("Overmap_Y")      .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteYellow(Options.K_Overmap_Y);
            Menu_Controls.Find("Overmap_A")      .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteGreen(Options.K_Overmap_A);
            Menu_Controls.Find("Overmap_B")      .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteRed(Options.K_Overmap_B);
            Menu_Controls.Find("RunOvermapSim")  .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_RunOvermapSim);

            Menu_Controls.Find("MenuPrev")  .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Menu_Prev);
            Menu_Controls.Find("MenuNext")  .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Menu_Next);
            Menu_Controls.Find("Menu_Select").Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteGreen(Options.K_Menu_Select);
            Menu_Controls.Find("Menu_Back")  .Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSpriteRed(Options.K_Menu_Back);
            break;
        }
    }
    /// <summary>
    /// Switches to a page: fires the old cursor menu's deselect callback, builds a fresh
    /// CursorMenu, shows only the matching panel and lights its tab button. Items are added as
    /// their index followed by four neighbour indices, -1 meaning none; the pairs show the order
    /// up, down, left, right, since item 0 passes 11 last and item 11 passes 0 fourth.
    /// </summary>
    void ShowMenu(Menu menu) {
        activeMenu = menu;
        if(cursorMenu != null) {
            cursorMenu.TriggerDeselectFunc();
        }
        cursorMenu = new CursorMenu();
        // Apply is shown on every tab but hidden again for the Resolutions page.
        transform.Find("Btn_Apply").gameObject.SetActive(true);
        switch(activeMenu) {
        case Menu.Video:
            Menu_Video.gameObject.SetActive(true);
            Menu_Audio.gameObject.SetActive(false);
            Menu_Controls.gameObject.SetActive(false);
            Menu_Resolutions.gameObject.SetActive(false);
            transform.Find("Btn_Video").Find("Image").GetComponent<Image>().color = colorWhite;
            transform.Find("Btn_Audio").Find("Image").GetComponent<Image>().color = colorBlack;
            transform.Find("Btn_Controls").Find("Image").GetComponent<Image>().color = colorBlack;
            // Resolution and fullscreen rows are selectable only in the MainMenu scene; elsewhere
            // the BlockerMainMenu overlay is shown and the remaining rows are renumbered from 0,
            // ending with Apply at index 4 instead of 6.
            if(Application.loadedLevelName == "MainMenu") {
                Menu_Video.Find("BlockerMainMenu").gameObject.SetActive(false);
                // Choosing Resolution opens the picker page rather than stepping through sizes.
                cursorMenu.AddCursorAction(0, -1, 1, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "Resolution", false),
                        SelectOption(OptionType.Resolution, Menu_Video, "Resolution"),
                    () => {
                        ShowMenu(Menu.Resolutions);
                    });
                cursorMenu.AddCursorAction(1, 0, 2, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "Fullscreen", false),
                        SelectOption(OptionType.Fullscreen, Menu_Video, "Fullscreen"),
                    () => {
                        ModifyActiveOption(OptionType.Fullscreen, 1);
                    });
                cursorMenu.AddCursorAction(2, 1, 3, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "VSync", false),
                        SelectOption(OptionType.VSync, Menu_Video, "VSync"),
                    () => {
                        ModifyActiveOption(OptionType.VSync, 1);
                    });
                cursorMenu.AddCursorAction(3, 2, 4, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "AntiAliasing", false),
                        SelectOption(OptionType.AntiAliasing, Menu_Video, "AntiAliasing"),
                    () => {
                        ModifyActiveOption(OptionType.AntiAliasing, 1);
                    });

                cursorMenu.AddCursorAction(4, 3, 5, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "RunInBackground", false),
                        SelectOption(OptionType.RunInBackground, Menu_Video, "RunInBackground"),
                    () => {
                        ModifyActiveOption(OptionType.RunInBackground, 1);
                    });
                cursorMenu.AddCursorAction(5, 4, 6, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "PathfindingUseMultithreading", false),
                        SelectOption(OptionType.PathfindingUseMultithreading, Menu_Video, "PathfindingUseMultithreading"),
                    () => {
                        ModifyActiveOption(OptionType.PathfindingUseMultithreading, 1);
                    });

                // Apply ends the list; its highlight paints the Btn_Apply background white.
                cursorMenu.AddCursorAction(6, 5, -1, -1, -1,
                        SetBackgroundVisibility(transform, "Btn_Apply", false),
                        SetBackgroundVisibility(transform, "Btn_Apply", true),
                    () => {
                        Click_Apply();
                    });
            } else {
                Menu_Video.Find("BlockerMainMenu").gameObject.SetActive(true);
                cursorMenu.AddCursorAction(0, -1, 1, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "VSync", false),
                        SelectOption(OptionType.VSync, Menu_Video, "VSync"),
                    () => {
                        ModifyActiveOption(OptionType.VSync, 1);
                    });
                cursorMenu.AddCursorAction(1, 0, 2, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "AntiAliasing", false),
                        SelectOption(OptionType.AntiAliasing, Menu_Video, "AntiAliasing"),
                    () => {
                        ModifyActiveOption(OptionType.AntiAliasing, 1);
                    });
                cursorMenu.AddCursorAction(2, 1, 3, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "RunInBackground", false),
                        SelectOption(OptionType.RunInBackground, Menu_Video, "RunInBackground"),
                    () => {
                        ModifyActiveOption(OptionType.RunInBackground, 1);
                    });
                cursorMenu.AddCursorAction(3, 2, 4, -1, -1,
                        SetBackgroundVisibility(Menu_Video, "PathfindingUseMultithreading", false),
                        SelectOption(OptionType.PathfindingUseMultithreading, Menu_Video, "PathfindingUseMultithreading"),
                    () => {
                        ModifyActiveOption(OptionType.PathfindingUseMultithreading, 1);
                    });

                cursorMenu.AddCursorAction(4, 3, -1, -1, -1,
                        SetBackgroundVisibility(transform, "Btn_Apply", false),
                        SetBackgroundVisibility(transform, "Btn_Apply", true),
                    () => {
                        Click_Apply();
                    });
            }
            break;
        case Menu.Audio:
            Menu_Video.gameObject.SetActive(false);
            Menu_Audio.gameObject.SetActive(true);
            Menu_Controls.gameObject.SetActive(false);
            Menu_Resolutions.gameObject.SetActive(false);
            transform.Find("Btn_Video").Find("Image").GetComponent<Image>().color = colorBlack;
            transform.Find("Btn_Audio").Find("Image").GetComponent<Image>().color = colorWhite;
            transform.Find("Btn_Controls").Find("Image").GetComponent<Image>().color = colorBlack;
            cursorMenu.AddCursorAction(0, -1, 1, -1, -1,
                        SetBackgroundVisibility(Menu_Audio, "Master", false),
                        SelectOption(OptionType.AudioMaster, Menu_Audio, "Master"),
                    () => {
                        ModifyActiveOption(OptionType.AudioMaster, 1);
                    });
            cursorMenu.AddCursorAction(1, 0, 2, -1, -1,
                        SetBackgroundVisibility(Menu_Audio, "Music", false),
                        SelectOption(OptionType.AudioMusic, Menu_Audio, "Music"),
                    () => {
                        ModifyActiveOption(OptionType.AudioMusic, 1);
                    });
            cursorMenu.AddCursorAction(2, 1, 3, -1, -1,
                        SetBackgroundVisibility(Menu_Audio, "Sound", false),
                        SelectOption(OptionType.AudioSound, Menu_Audio, "Sound"),
                    () => {
                        ModifyActiveOption(OptionType.AudioSound, 1);
                    });
            cursorMenu.AddCursorAction(3, 2, -1, -1, -1,
                    SetBackgroundVisibility(transform, "Btn_Apply", false),
                    SetBackgroundVisibility(transform, "Btn_Apply", true),
                () => {
                    Click_Apply();
                });
            break;
        case Menu.Controls:
            Menu_Video.gameObject.SetActive(false);
            Menu_Audio.gameObject.SetActive(false);
            Menu_Controls.gameObject.SetActive(true);
            Menu_Resolutions.gameObject.SetActive(false);
            transform.Find("Btn_Video").Find("Image").GetComponent<Image>().color = colorBlack;
            transform.Find("Btn_Audio").Find("Image").GetComponent<Image>().color = colorBlack;
            transform.Find("Btn_Controls").Find("Image").GetComponent<Image>().color = colorWhite;
            // The Controls tab has two columns: 0 to 10 on the left and 11 to 20 on the right,
            // each left item's right link pointing at the item beside it (0 to 11, through 9 to
            // 20), while 10 links right to 22.
            cursorMenu.AddCursorAction(0, -1, 1, -1, 11,
                        SetBackgroundVisibility(Menu_Controls, "MoveUp", false),
                        SelectOption(OptionType.K_Move_Up, Menu_Controls, "MoveUp"),
                    () => {
                        RebindKey(OptionType.K_Move_Up);
                    });
            cursorMenu.AddCursorAction(1, 0, 2, -1, 12,
                        SetBackgroundVisibility(Menu_Controls, "MoveDown", false),
                        SelectOption(OptionType.K_Move_Down, Menu_Controls, "MoveDown"),
                    () => {
                        RebindKey(OptionType.K_Move_Down);
                    });
            cursorMenu.AddCursorAction(2, 1, 3, -1, 13,
                        SetBackgroundVisibility(Menu_Controls, "MoveLeft", false),
                        SelectOption(OptionType.K_Move_Left, Menu_Controls, "MoveLeft"),
                    () => {
                        RebindKey(OptionType.K_Move_Left);
                    });
            cursorMenu.AddCursorAction(3, 2, 4, -1, 14,
                        SetBackgroundVisibility(Menu_Controls, "MoveRight", false),
                        SelectOption(OptionType.K_Move_Right, Menu_Controls, "MoveRight"),
                    () => {
                        RebindKey(OptionType.K_Move_Right);
                    });
            cursorMenu.AddCursorAction(4, 3, 5, -1, 15,
                        SetBackgroundVisibility(Menu_Controls, "Attack_X", false),
                        SelectOption(OptionType.K_Attack_X, Menu_Controls, "Attack_X"),
                    () => {
                        RebindKey(OptionType.K_Attack_X);
                    });
            cursorMenu.AddCursorAction(5, 4, 6, -1, 16,
                        SetBackgroundVisibility(Menu_Controls, "Attack_Y", false),
                        SelectOption(OptionType.K_Attack_Y, Menu_Controls, "Attack_Y"),
                    () => {
                        RebindKey(OptionType.K_Attack_Y);
                    });
            cursorMenu.AddCursorAction(6, 5, 7, -1, 17,
                        SetBackgroundVisibility(Menu_Controls, "Dash", false),
                        SelectOption(OptionType.K_Dash, Menu_Controls, "Dash"),
                    () => {
                        RebindKey(OptionType.K_Dash);
                    });
            cursorMenu.AddCursorAction(7, 6, 8, -1, 18,
                        SetBackgroundVisibility(Menu_Controls, "Counter", false),
                        SelectOption(OptionType.K_Counter, Menu_Controls, "Counter"),
                    () => {
                        RebindKey(OptionType.K_Counter);
                    });
            cursorMenu.AddCursorAction(8, 7, 9, -1, 19,
                        SetBackgroundVisibility(Menu_Controls, "ComboWindow", false),
                        SelectOption(OptionType.K_ComboWindow, Menu_Controls, "ComboWindow"),
                    () => {
                        RebindKey(OptionType.K_ComboWindow);
                    });
            cursorMenu.AddCursorAction(9, 8, 10, -1, 20,
                        SetBackgroundVisibility(Menu_Controls, "StartButton", false),
                        SelectOption(OptionType.K_StartButton, Menu_Controls, "StartButton"),
                    () => {
                        RebindKey(OptionType.K_StartButton);
                    });
            // SelectButton goes down to RunOvermapSim (21) and right to Menu_Select (22), the rows
            // below the two columns.
            cursorMenu.AddCursorAction(10, 9, 21, -1, 22,
                        SetBackgroundVisibility(Menu_Controls, "SelectButton", false),
                        SelectOption(OptionType.K_SelectButton, Menu_Controls, "SelectButton"),
                    () => {
                        RebindKey(OptionType.K_SelectButton);
                    });

            cursorMenu.AddCursorAction(11, -1, 12, 0, -1,
                        SetBackgroundVisibility(Menu_Controls, "MoveSecondaryUp", false),
                        SelectOption(OptionType.K_MoveSecondary_Up, Menu_Controls, "MoveSecondaryUp"),
                    () => {
                        RebindKey(OptionType.K_MoveSecondary_Up);
                    });
            cursorMenu.AddCursorAction(12, 11, 13, 1, -1,
                        SetBackgroundVisibility(Menu_Controls, "MoveSecondaryDown", false),
                        SelectOption(OptionType.K_MoveSecondary_Down, Menu_Controls, "MoveSecondaryDown"),
                    () => {
                        RebindKey(OptionType.K_MoveSecondary_Down);
                    });
            cursorMenu.AddCursorAction(13, 12, 14, 2, -1,
                        SetBackgroundVisibility(Menu_Controls, "MoveSecondaryLeft", false),
                        SelectOption(OptionType.K_MoveSecondary_Left, Menu_Controls, "MoveSecondaryLeft"),
                    () => {
                        RebindKey(OptionType.K_MoveSecondary_Left);
                    });
            cursorMenu.AddCursorAction(14, 13, 15, 3, -1,
                        SetBackgroundVisibility(Menu_Controls, "MoveSecondaryRight", false),
                        SelectOption(OptionType.K_MoveSecondary_Right, Menu_Controls, "MoveSecondaryRight"),
                    () => {
                        RebindKey(OptionType.K_MoveSecondary_Right);
                    });
            cursorMenu.AddCursorAction(15, 14, 16, 4, -1,
                        SetBackgroundVisibility(Menu_Controls, "Overmap_X", false),
                        SelectOption(OptionType.K_Overmap_X, Menu_Controls, "Overmap_X"),
                    () => {
                        RebindKey(OptionType.K_Overmap_X);
                    });
            cursorMenu.AddCursorAction(16, 15, 17, 5, -1,
                        SetBackgroundVisibility(Menu_Controls, "Overmap_Y", false),
                        SelectOption(OptionType.K_Overmap_Y, Menu_Controls, "Overmap_Y"),
                    () => {
                        RebindKey(OptionType.K_Overmap_Y);
                    });
            cursorMenu.AddCursorAction(17, 16, 18, 6, -1,
                        SetBackgroundVisibility(Menu_Controls, "Overmap_A", false),
                        SelectOption(OptionType.K_Overmap_A, Menu_Controls, "Overmap_A"),
                    () => {
                        RebindKey(OptionType.K_Overmap_A);
                    });
            cursorMenu.AddCursorAction(18, 17, 19, 7, -1,
                        SetBackgroundVisibility(Menu_Controls, "Overmap_B", false),
                        SelectOption(OptionType.K_Overmap_B, Menu_Controls, "Overmap_B"),
                    () => {
                        RebindKey(OptionType.K_Overmap_B);
                    });
            cursorMenu.AddCursorAction(19, 18, 20, 8, -1,
                        SetBackgroundVisibility(Menu_Controls, "MenuNext", false),
                        SelectOption(OptionType.K_Menu_Next, Menu_Controls, "MenuNext"),
                    () => {
                        RebindKey(OptionType.K_Menu_Next);
                    });
            cursorMenu.AddCursorAction(20, 19, 22, 9, -1,
                        SetBackgroundVisibility(Menu_Controls, "MenuPrev", false),
                        SelectOption(OptionType.K_Menu_Prev, Menu_Controls, "MenuPrev"),
                    () => {
                        RebindKey(OptionType.K_Menu_Prev);
                    });
            // RunOvermapSim (21) goes down to Apply (24) and right to Menu_Back (23); Menu_Select
            // (22) goes down to Menu_Back, which goes down to Apply.
            cursorMenu.AddCursorAction(21, 20, 24, -1, 23,
                        SetBackgroundVisibility(Menu_Controls, "RunOvermapSim", false),
                        SelectOption(OptionType.K_RunOvermapSim, Menu_Controls, "RunOvermapSim"),
                    () => {
                        RebindKey(OptionType.K_RunOvermapSim);
                    });
            cursorMenu.AddCursorAction(22, 20, 23, 10, -1,
                        SetBackgroundVisibility(Menu_Controls, "Menu_Select", false),
                        SelectOption(OptionType.K_Menu_Select, Menu_Controls, "Menu_Select"),
                    () => {
                        RebindKey(OptionType.K_Menu_Select);
                    });
            cursorMenu.AddCursorAction(23, 22, 24, 21, -1,
                        SetBackgroundVisibility(Menu_Controls, "Menu_Back", false),
                        SelectOption(OptionType.K_Menu_Back, Menu_Controls, "Menu_Back"),
                    () => {
                        RebindKey(OptionType.K_Menu_Back);
                    });
            cursorMenu.AddCursorAction(24, 23, -1, -1, -1,
                        SetBackgroundVisibility(transform, "Btn_Apply", false),
                        SetBackgroundVisibility(transform, "Btn_Apply", true),
                    () => {
                        Click_Apply();
                    });
            break;
        case Menu.Resolutions:
            Menu_Video.gameObject.SetActive(false);
            Menu_Audio.gameObject.SetActive(false);
            Menu_Controls.gameObject.SetActive(false);
            Menu_Resolutions.gameObject.SetActive(true);
            transform.Find("Btn_Video").Find("Image").GetComponent<Image>().color = colorWhite;
            transform.Find("Btn_Audio").Find("Image").GetComponent<Image>().color = colorBlack;
            transform.Find("Btn_Controls").Find("Image").GetComponent<Image>().color = colorBlack;
            // Replaces the fresh menu with the prebuilt grid from Awake, so the CursorMenu made
            // above is dropped for this page.
            cursorMenu = resolutionsCursorMenu;
            transform.Find("Btn_Apply").gameObject.SetActive(false);
            break;
        }
        // Runs after all items are added, so the links and the first highlight cover the full
        // list; RefreshAll then redraws the values.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        RefreshAll();
    }
    /// <summary>
    /// Handler for the Apply item: raises InputHandler's input-change trigger, then calls whichever
    /// of BackButton or Apply ApplyClickFunc holds.
    /// </summary>
    void Click_Apply() {
        InputHandler.TriggerOnChangeInput();
        ApplyClickFunc();
    }
    /// <summary>
    /// Keeps videoOptionsChanged and ApplyClickFunc in step: true switches Apply into confirm mode
    /// on the first change only, and later calls change nothing; false clears the pending state and
    /// makes the item act as Back.
    /// </summary>
    void VideoOptionsChangedFunc(bool changed) {
        if(changed) {    //VideoOptions were changed. BackFunc should reset the resolution to normal
            if(!videoOptionsChanged) {    //Only update if we have to
                videoOptionsChanged = true;
                ApplyClickFunc = Apply;
            }
        } else {         //VideoOptions were reset to default or applied, so we dont need to reset to normal if the user chooses "Back"
            videoOptionsChanged = false;
            ApplyClickFunc = BackButton;
        }
    }
    /// <summary>
    /// Leaves the window: if video changes were pending, copies the live screen mode back into
    /// Options and re-applies it, then saves, hides and hands control to BackFunc. SetBackFunc must
    /// have been called first, as BackFunc is invoked without a check.
    /// </summary>
    void BackButton() {
        if(videoOptionsChanged) {
            bool lastFullscreen = Screen.fullScreen;
            int lastResolutionWidth = Screen.width;
            int lastResolutionHeight = Screen.height;
            Options.Fullscreen = lastFullscreen;
            Options.ResolutionWidth = lastResolutionWidth;
            Options.ResolutionHeight = lastResolutionHeight;
            Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
        }
        Options.Save(true);
        Hide();
        BackFunc();
    }
    /// <summary>
    /// Applies pending video changes with a revert. The live Screen size and fullscreen flag are
    /// read before Screen.SetResolution so the revert holds the old mode. A timer named
    /// ResolutionReset runs the revert after 10 seconds unless the dialog is answered first: Yes
    /// stops the timer and, in the MainMenu scene, saves and reloads that scene; No stops it and
    /// reverts at once. The window hides while the dialog is up.
    /// </summary>
    void Apply() {
        if(videoOptionsChanged) {
            bool lastFullscreen = Screen.fullScreen;
            int lastResolutionWidth = Screen.width;
            int lastResolutionHeight = Screen.height;
            // The revert shows the window again, closes the dialog, restores the old mode in
            // Options and on screen, then re-aims currentResolution and redraws.
            MyUtils.DelVoid resolutionReset = () => {
                gameObject.SetActive(true);
                Window_QuestionDialog.Hide();
                Options.Fullscreen = lastFullscreen;
                Options.ResolutionWidth = lastResolutionWidth;
                Options.ResolutionHeight = lastResolutionHeight;
                Screen.SetResolution(lastResolutionWidth, lastResolutionHeight, lastFullscreen);
                // Re-syncs currentResolution to the restored size so the label matches the screen
                // again, scanning from entry 0 as Awake does.
                currentResolution = 0;
                float wid = Options.ResolutionWidth;
                float hei = Options.ResolutionHeight;
                for(int i = 1; i < resolutions.Length; i++) {
                    if(Mathf.Abs(resolutions[i].width - wid) <= Mathf.Abs(resolutions[currentResolution].width - wid) &&
                       Mathf.Abs(resolutions[i].height - hei) <= Mathf.Abs(resolutions[currentResolution].height - hei)) {
                        currentResolution = i;
                    }
                }
                RefreshAll();
            };
            // The timer starts before the mode changes and the dialog opens; both answers stop it
            // by this same name.
            FunctionTimer.NewTimer(new FunctionTimer.Callback(resolutionReset), 10f, "ResolutionReset");
            Screen.SetResolution(Options.ResolutionWidth, Options.ResolutionHeight, Options.Fullscreen);
            Window_QuestionDialog.Show("Keep resolution settings?", Window_QuestionDialog.Buttons.YesNo,
            () => {
                FunctionTimer.StopTimer("ResolutionReset");
                // Outside the MainMenu scene Yes only stops the timer, and the window stays
                // hidden.
                if(Application.loadedLevelName=="MainMenu") {
                    Options.Save(true);
                    Loader.Load("MainMenu");
                }
            }, () => {
                FunctionTimer.StopTimer("ResolutionReset");
                resolutionReset();
            }, 1);
            // Clears the pending state right away, whatever the answer, so the Apply item acts as
            // Back again.
            VideoOptionsChangedFunc(false);
            gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Sets the callback BackButton runs after hiding the window.
    /// </summary>
    public void SetBackFunc(MyUtils.DelVoid BackFunc) {
        this.BackFunc = BackFunc;
    }

    /// <summary>
    /// Maps a key option to its binding in Options; any non-key option, such as None or Resolution,
    /// falls to the default and returns the Attack X binding.
    /// </summary>
    KeyCode GetKey(OptionType optionType) {
        switch(optionType) {
        case OptionType.K_Attack_X: return Options.K_Attack_X;
        case OptionType.K_Attack_Y: return Options.K_Attack_Y;
        case OptionType.K_Counter: return Options.K_Counter;
        case OptionType.K_Dash: return Options.K_Dash;
        case OptionType.K_ComboWindow: return Options.K_ComboWindow;
        case OptionType.K_Menu_Select: return Options.K_Menu_Select;
        case OptionType.K_Menu_Back: return Options.K_Menu_Back;
        case OptionType.K_Menu_Next: return Options.K_Menu_Next;
        case OptionType.K_Menu_Prev: return Options.K_Menu_Prev;
        case OptionType.K_StartButton: return Options.K_StartButton;
        case OptionType.K_SelectButton: return Options.K_SelectButton;
        case OptionType.K_RunOvermapSim: return Options.K_RunOvermapSim;
        case OptionType.K_Overmap_A: return Options.K_Overmap_A;
        case OptionType.K_Overmap_B: return Options.K_Overmap_B;
        case OptionType.K_Overmap_X: return Options.K_Overmap_X;
        case OptionType.K_Overmap_Y: return Options.K_Overmap_Y;
        case OptionType.K_Move_Up: return Options.K_Move_Up;
        case OptionType.K_Move_Down: return Options.K_Move_Down;
        case OptionType.K_Move_Left: return Options.K_Move_Left;
        case OptionType.K_Move_Right: return Options.K_Move_Right;
        case OptionType.K_MoveSecondary_Up: return Options.K_MoveSecondary_Up;
        case OptionType.K_MoveSecondary_Down: return Options.K_MoveSecondary_Down;
        case OptionType.K_MoveSecondary_Left: return Options.K_MoveSecondary_Left;
        case OptionType.K_MoveSecondary_Right: return Options.K_MoveSecondary_Right;
        default:
            return Options.K_Attack_X;
        }
    }
    /// <summary>
    /// Counterpart of GetKey; non-key options match no case and change nothing.
    /// </summary>
    void SetKey(OptionType optionType, KeyCode newKey) {
        switch(optionType) {
        case OptionType.K_Attack_X: Options.K_Attack_X = newKey; break;
        case OptionType.K_Attack_Y: Options.K_Attack_Y = newKey; break;
        case OptionType.K_Counter: Options.K_Counter = newKey; break;
        case OptionType.K_Dash: Options.K_Dash = newKey; break;
        case OptionType.K_ComboWindow: Options.K_ComboWindow = newKey; break;
        case OptionType.K_Menu_Select: Options.K_Menu_Select = newKey; break;
        case OptionType.K_Menu_Back: Options.K_Menu_Back = newKey; break;
        case OptionType.K_Menu_Next: Options.K_Menu_Next = newKey; break;
        case OptionType.K_Menu_Prev: Options.K_Menu_Prev = newKey; break;
        case OptionType.K_StartButton: Options.K_StartButton = newKey; break;
        case OptionType.K_SelectButton: Options.K_SelectButton = newKey; break;
        case OptionType.K_RunOvermapSim: Options.K_RunOvermapSim = newKey; break;
        case OptionType.K_Overmap_A: Options.K_Overmap_A = newKey; break;
        case OptionType.K_Overmap_B: Options.K_Overmap_B = newKey; break;
        case OptionType.K_Overmap_X: Options.K_Overmap_X = newKey; break;
        case OptionType.K_Overmap_Y: Options.K_Overmap_Y = newKey; break;
        case OptionType.K_Move_Up: Options.K_Move_Up = newKey; break;
        case OptionType.K_Move_Down: Options.K_Move_Down = newKey; break;
        case OptionType.K_Move_Left: Options.K_Move_Left = newKey; break;
        case OptionType.K_Move_Right: Options.K_Move_Right = newKey; break;
        case OptionType.K_MoveSecondary_Up: Options.K_MoveSecondary_Up = newKey; break;
        case OptionType.K_MoveSecondary_Down: Options.K_MoveSecondary_Down = newKey; break;
        case OptionType.K_MoveSecondary_Left: Options.K_MoveSecondary_Left = newKey; break;
        case OptionType.K_MoveSecondary_Right: Options.K_MoveSecondary_Right = newKey; break;
        }
    }
    /// <summary>
    /// Reads the static instance, so it needs Awake to have run on a window.
    /// </summary>
    public static bool IsVisible() {
        return instance.gameObject.activeSelf;
    }
    /// <summary>
    /// Opening always lands on the Video tab, after the tab icons are refreshed and the object
    /// activated.
    /// </summary>
    public void Show() {
        OnChangeInput();
        transform.gameObject.SetActive(true);
        VideoOptionsChangedFunc(false); // Assigns normal Back button function, no pending change
        ShowMenu(Menu.Video);
    }
    /// <summary>
    /// Only deactivates the object; pending state and key bindings are left as they are.
    /// </summary>
    public void Hide() {
        transform.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resolutions is a sub-page of the Video tab: it lights the Video button, and tab cycling
    /// treats it as Video.
    /// </summary>
    enum Menu { Video, Audio, Controls, Resolutions };
    /// <summary>
    /// None marks that no rebind is pending; K_ values name key bindings handled by GetKey and
    /// SetKey, and the rest are video and audio rows.
    /// </summary>
    enum OptionType { None, Resolution, AntiAliasing,
        Fullscreen, VSync, RunInBackground, PathfindingUseMultithreading,
        AudioMaster, AudioMusic, AudioSound,
        K_Attack_X, K_Attack_Y, K_Counter, K_Dash, K_ComboWindow, K_Menu_Select, K_Menu_Back, K_Menu_Next, K_Menu_Prev, K_StartButton, K_SelectButton, K_RunOvermapSim, K_Overmap_A, K_Overmap_B, K_Overmap_X, K_Overmap_Y,
        K_Move_Up, K_Move_Down, K_Move_Left, K_Move_Right,
        K_MoveSecondary_Up, K_MoveSecondary_Down, K_MoveSecondary_Left, K_MoveSecondary_Right };

    static MyUtils.DelVoid tb;
}
