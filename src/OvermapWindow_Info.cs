/*
 * Keeps the overmap HUD in step with the player's game state: gold, army size against its cap,
 * upgrade and combo points, level, experience and name. Awake caches the text fields by child
 * name. Start fills in the values set once per load and shows a live image of the player's
 * skeleton. Update rewrites the changing counters every frame. When points are waiting to be spent
 * at load, Start also pulses a highlight image a few times.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;
/*
 * HUD that shows the information ingame in the Overmap section
 * */
public class OvermapWindow_Info : MonoBehaviour {

    public static OvermapWindow_Info instance;

    private Text goldAmountText;
    private Text goldAmountTextSecondary;
    private Text armySizeText;
    private Text comboPointsText;
    private Text upgradePointsText;

    private Text levelText;
    private Text experienceText;
    private Transform levelBar;

    public Transform pfSkeleton_Camera;


    private void Awake() {
        instance = this;

        goldAmountText = transform.Find("GoldAmountText").GetComponent<Text>();
        // Shows "0" until the first Update writes the real gold amount.
        goldAmountText.text = "0";

        goldAmountTextSecondary = transform.Find("Gold").GetComponent<Text>();
        armySizeText = transform.Find("ArmySize").GetComponent<Text>();
        comboPointsText = transform.Find("ComboPoints").GetComponent<Text>();
        upgradePointsText = transform.Find("UpgradePoints").GetComponent<Text>();

        levelText = transform.Find("Level").GetComponent<Text>();
        experienceText = transform.Find("Experience").GetComponent<Text>();
        levelBar = transform.Find("LevelBar");
    }

    /// <summary>
    /// Refreshed once in Start and again on every input-change event.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("PlayerUpgradesIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.SelectButton);
        transform.Find("SpeedIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.RunOvermapSim);
    }
    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();


        // A separate skeleton camera is spawned at (-1000, -1000), away from the map, and its
        // render texture is shown in the SkeletonCamera RawImage.
        Skeleton_Camera skeleton_Camera = Instantiate(pfSkeleton_Camera, new Vector3(-1000, -1000), Quaternion.identity).GetComponent<Skeleton_Camera>();
        skeleton_Camera.Setup(GameState.playerInfo.GetSkeletonSpriteSheetOvermap(), 256);
        skeleton_Camera.camera.orthographicSize = 7.0f;
        skeleton_Camera.unitAnimation.PlayAnim(UnitAnimType.Idle, new Vector3(0, -1));
        // Shifts the skeleton by (-1, -5) within that camera's view.
        skeleton_Camera.skeleton.transform.position += new Vector3(-1, -5);

        
        transform.Find("SkeletonCamera").GetComponent<RawImage>().texture = skeleton_Camera.renderTexture;

        levelText.text = "LEVEL: " + GameState.playerInfo.GetLevelString();
        experienceText.text = GameState.playerInfo.experience + "/" + GameState.playerInfo.GetTotalExperienceToNextLevel();
        // The bar is scaled only on x, by the fraction from GetExperienceBarSize.
        levelBar.localScale = new Vector3(GameState.playerInfo.GetExperienceBarSize(), 1.0f);

        transform.Find("PlayerName").GetComponent<Text>().text = GameState.playerInfo.playerName;

        // The flash runs only if upgrade or combo points are waiting when the HUD starts.
        if(GameState.playerInfo.upgradePoints > 0 || GameState.comboInfo.comboPoints > 0) {
            // state and c are captured by the closure, so their values carry over from one frame
            // to the next.
            int state = 0;
            Color c = new Color(1, 1, 1, 0);
            Image upgradesFlashing = transform.Find("UpgradesFlashing").GetComponent<Image>();
            upgradesFlashing.color = c;
            // Even states raise alpha at 4 per second up to 0.8 (about 0.2 s), and odd states
            // lower it to 0. That makes four pulses over states 0 to 7, and state 8 returns true.
            FunctionUpdater.NewFunc(() => {
                switch(state) {
                    case 0: case 2: case 4: case 6:
                        c.a += 4 * Time.deltaTime;
                        upgradesFlashing.color = c;
                        if(c.a >= 0.8f) {
                            state++;
                        }
                        break;
                    case 1: case 3: case 5: case 7:
                        c.a -= 4 * Time.deltaTime;
                        upgradesFlashing.color = c;
                        if(c.a <= 0) {
                            state++;
                        }
                        break;
                    case 8:
                        return true;
                }
                return false;
            }, "");
        }

    }

    private void Update() {
        // Gold, army size and point counts are rewritten every frame from GameState.
        goldAmountText.text = "" + GameState.GetGold();
        goldAmountTextSecondary.text = "" + GameState.GetGold();
        // Shown as current soldiers over the upgrade cap, e.g. "12/20".
        armySizeText.text = GameState.playerInfo.GetArmy().soldierAmount + "/" + GameState.overmapUpgrades.GetMaxArmy();

        comboPointsText.text = "" + GameState.comboInfo.comboPoints;
        upgradePointsText.text = "" + GameState.playerInfo.upgradePoints;
        // Each badge and its count are shown only while that kind of point is above zero.
        transform.Find("UpgradesAmountIcon").gameObject.SetActive(GameState.playerInfo.upgradePoints > 0);
        transform.Find("ComboUpgradesAmountIcon").gameObject.SetActive(GameState.comboInfo.comboPoints > 0);
        transform.Find("UpgradesAmountText").gameObject.SetActive(GameState.playerInfo.upgradePoints > 0);
        transform.Find("ComboUpgradesAmountText").gameObject.SetActive(GameState.comboInfo.comboPoints > 0);
        transform.Find("UpgradesAmountText").GetComponent<Text>().text = "" + GameState.playerInfo.upgradePoints;
        transform.Find("ComboUpgradesAmountText").GetComponent<Text>().text = "" + GameState.comboInfo.comboPoints;
    }

    //Event
    private void Event_Callback(Event_Trigger trigger, System.Object obj) {
        switch(trigger) {
            case Event_Trigger.Time_Tick: break;
        }
    }

}
