/*
 * Shows the end-of-map results window. Show fills its labels from the static MapResults record and
 * from GameState, animates the experience bar, and rebuilds the per-hero rows for each side. Awake
 * caches every child element by name, but only when the overmap has already been initialised; it
 * also sets the static instance that Show and IsVisible go through. The hero rows, the info block,
 * the back button and the background are placed by running offsets, so the window grows downward
 * with the number of heroes. While the window is visible, holding the Counter button fills the
 * back button, and the "Overmap" scene loads once the fill reaches one.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/*
 * Map Results window
 * */
public class Window_MapResults : MonoBehaviour {

    public static Window_MapResults instance;

    /// <summary>
    /// Prefab cloned once per hero into the friendly or enemy hero container; it must have Name,
    /// KillsText and DeathsText children.
    /// </summary>
    public Transform pfWindow_MapResults_Hero;

    private Text titleText;
    private Text friendlyKillsText;
    private Text friendlyDeathsText;
    private Text enemyKillsText;
    private Text enemyDeathsText;

    private Text playerKillsText;
    private Text playerDeathsText;

    private Text friendlyArmySoldierAmountText;
    private Text enemyArmySoldierAmountText;

    private Text goldScavengedText;


    private Transform info;
    private Transform friendlyContainer;
    private Transform enemyContainer;

    private Transform friendlyHeroContainer;
    private Transform enemyHeroContainer;

    private Transform backButtonOver;
    /// <summary>
    /// Fill progress of the back button, used directly as its vertical scale; it climbs from zero
    /// while Counter is held and resets to zero on release or when the window is shown.
    /// </summary>
    private float backButtonSize;


    private void Awake() {
        // Skips all setup when the overmap has not been initialised, leaving instance unset and
        // the window hidden.
        if (!Overmap.AlreadyRanInit()) {
            gameObject.SetActive(false);
            return;
        }

        instance = this;

        // Every Find below depends on the exact child names in the window's hierarchy; renaming a
        // child makes the matching lookup return null.
        transform.localPosition = Vector3.zero;
        titleText = transform.Find("TitleText").GetComponent<Text>();
        friendlyContainer = transform.Find("FriendlyContainer");
        enemyContainer = transform.Find("EnemyContainer");
        friendlyKillsText = friendlyContainer.Find("Friendly").Find("KillsText").GetComponent<Text>();
        friendlyDeathsText = friendlyContainer.Find("Friendly").Find("DeathsText").GetComponent<Text>();
        enemyKillsText = enemyContainer.Find("Enemy").Find("KillsText").GetComponent<Text>();
        enemyDeathsText = enemyContainer.Find("Enemy").Find("DeathsText").GetComponent<Text>();

        playerKillsText = friendlyContainer.Find("Player").Find("KillsText").GetComponent<Text>();
        playerDeathsText = friendlyContainer.Find("Player").Find("DeathsText").GetComponent<Text>();

        friendlyArmySoldierAmountText = transform.Find("FriendlyArmy").Find("SoldierAmountText").GetComponent<Text>();
        enemyArmySoldierAmountText = transform.Find("EnemyArmy").Find("SoldierAmountText").GetComponent<Text>();

        info = transform.Find("Info");
        goldScavengedText = info.Find("GoldScavenged").Find("Text").GetComponent<Text>();
        backButtonOver = transform.Find("Button_B").Find("Button_B_Over");

        friendlyHeroContainer = friendlyContainer.Find("HeroContainer");
        enemyHeroContainer = enemyContainer.Find("HeroContainer");


        // The player name is written once here, not on each Show.
        friendlyContainer.Find("Player").Find("Text").GetComponent<Text>().text = GameState.playerInfo.playerName;


        // Starts hidden until Show is called.
        Hide_Instance();
    }


    void OnChangeInput () {
        // Swaps the back button's glyph to match the current input device; called on every Show
        // and whenever InputHandler raises onChangeInput.
        transform.Find("Button_B").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Counter);
    }


    private void Start() {
        // Paired with the unsubscribe in OnDestroy so the static event does not keep calling into
        // a destroyed window.
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {

        if (InputHandler.GetButton(InputHandler.ButtonAction.Counter)) {
            // Grows at two per second, so the button must be held for about half a second: at 60
            // frames per second each frame adds about 0.033, and the fill reaches 1 after roughly
            // 30 frames.
            backButtonSize += Time.deltaTime * 2f;
            if (backButtonSize >= 1f) {
                Loader.Load("Overmap");
            }
        } else {
            backButtonSize = 0f;
        }
        backButtonOver.localScale = new Vector3(1f, backButtonSize);
    }

    private void Show_Instance() {
        OnChangeInput();
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound.Open_Map);

        // Removes the player-death and combo slowdown time-scale effects before the timers below
        // start counting with Time.deltaTime.
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);

        Player.StopSoundFootsteps();

        // Title Text
        if (MapResults.friendlyWin) {
            // Victory
            titleText.text = "VICTORY";
            titleText.color = MyUtils.GetColor255(0, 149, 255, 255);

        } else {
            // Defeat
            titleText.text = "DEFEAT";
            titleText.color = MyUtils.GetColor255(156, 0, 0, 255);
        }

        // Stats
        friendlyKillsText.text = "" + MapResults.friendlyKills;
        friendlyDeathsText.text = "" + MapResults.friendlyDeaths;

        enemyKillsText.text = "" + MapResults.enemyKills;
        enemyDeathsText.text = "" + MapResults.enemyDeaths;

        playerKillsText.text = "" + MapResults.playerKills;
        playerDeathsText.text = "" + MapResults.playerDeaths;


        // Army Changes
        friendlyArmySoldierAmountText.text = "" + MapResults.friendlyArmyStart + " -> " + MapResults.friendlyArmyEnd;
        // Army change is shown as start and end soldier counts; for example, 40 and 32 give "40 ->
        // 32".
        enemyArmySoldierAmountText.text = "" + MapResults.enemyArmyStart + " -> " + MapResults.enemyArmyEnd;


        // Gold scavenged
        goldScavengedText.text = "+" + MapResults.goldScavengedAmount;

        // Experience
        info.Find("PlayerExperience").Find("Text").GetComponent<Text>().text = "+" + MapResults.experienceGained;

        // The level label is overwritten further down with the start level plus one, because the
        // animation begins from the pre-battle level.
        info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + GameState.playerInfo.level;
        info.Find("UpgradePoints").Find("Text").GetComponent<Text>().text = "" + GameState.playerInfo.upgradePoints;
        info.Find("ComboPoints").Find("Text").GetComponent<Text>().text = "" + GameState.comboInfo.comboPoints;
        MapResults.ExperienceAnim experienceAnim = MapResults.experienceAnim;
        // Levels gained: a start level of 2 and a last level of 3 give "+1"; each Add label is
        // left empty when its gain is zero.
        int levelsGained = experienceAnim.lastLevel - experienceAnim.startLevel;
        info.Find("PlayerLevel").Find("Add").GetComponent<Text>().text = levelsGained == 0 ? "" : "+" + levelsGained;
        info.Find("UpgradePoints").Find("Add").GetComponent<Text>().text = experienceAnim.upgradePoints == 0 ? "" : "+" + experienceAnim.upgradePoints;
        info.Find("ComboPoints").Find("Add").GetComponent<Text>().text = experienceAnim.comboPoints == 0 ? "" : "+" + experienceAnim.comboPoints;

        // Bar width is the fraction of the start level already filled; 30 experience out of a
        // maximum of 100 gives a horizontal scale of 0.3 and the text "30/100".
        Vector3 experienceBarSize = new Vector3((experienceAnim.startLevelExp * 1f) / GameState.playerInfo.GetExperienceMax(experienceAnim.startLevel), 1f);
        info.Find("ExperienceBar").Find("ExperienceBar").Find("Bar").localScale = experienceBarSize;
        info.Find("ExperienceBar").Find("Experience").GetComponent<Text>().text = experienceAnim.startLevelExp + "/" + GameState.playerInfo.GetExperienceMax(experienceAnim.startLevel);

        // Levels are stored from zero, so displayed levels are the stored level plus one.
        info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + (experienceAnim.startLevel + 1);
        info.Find("ExtraMessage").GetComponent<Text>().text = experienceAnim.extraMessage;

        // Animation state lives in these locals and is captured by the closure below, so each Show
        // starts its own counter.
        float experience = experienceAnim.startLevelExp;
        int experienceMax = GameState.playerInfo.GetExperienceMax(experienceAnim.startLevel);
        int level = experienceAnim.startLevel;
        // Half-second delay before the first tick.
        float timer = .5f;
        // Called by FunctionUpdater on each update. It adds one experience point every 0.04
        // seconds (25 per second) and plays a tick. On reaching the level maximum it plays a ding,
        // wraps to zero, advances the level label and fetches the next maximum. For example, start
        // at 90/100 on stored level 2 with the player now at stored level 3 and 5 experience: ten
        // ticks reach 100, then the level rolls to 3 at 0, then five more ticks reach 5.
        FunctionUpdater.NewFunc(() => {
            timer -= Time.deltaTime;
            if (timer <= 0f) {
                // Adding instead of assigning keeps the 0.04-second cadence when a frame
                // overshoots; still at most one point is added per frame.
                timer += .04f;
                experience++;
                Sound_Manager.PlaySound(Sound.ExperienceTick);
                if (experience >= experienceMax) {
                    Sound_Manager.PlaySound(Sound.Ding);
                    experience = 0;
                    level++;
                    info.Find("PlayerLevel").Find("Text").GetComponent<Text>().text = "" + (level + 1);
                    experienceMax = GameState.playerInfo.GetExperienceMax(level);
                }
                // experience is a float, so this division is fractional even though experienceMax
                // is an int.
                experienceBarSize.x = experience / experienceMax;
                info.Find("ExperienceBar").Find("ExperienceBar").Find("Bar").localScale = experienceBarSize;
                info.Find("ExperienceBar").Find("Experience").GetComponent<Text>().text = experience + "/" + experienceMax;
            }

            // Returns true once the animated experience and level equal the player's current
            // values in GameState, and false while ticks remain.
            if (experience == GameState.playerInfo.experience && level == GameState.playerInfo.level) {
                return true;
            } else {
                return false;
            }
        });
        // Resets the back button fill so a hold from before the window appeared does not carry
        // over.
        backButtonSize = 0f;
        backButtonOver.localScale = new Vector3(1f, backButtonSize);


        // Refresh hero stats
        MyUtils.DestroyChildren(friendlyHeroContainer);
        // Friendly heroes go into friendlyHeroContainer as rows 23 units apart, with row k at y =
        // -23k; heroCount ends as the number of friendly rows.
        int heroCount = 0;
        foreach (MapResults.HeroStats heroStats in MapResults.heroStatsList) {
            if (!heroStats.overmapHero.IsEnemy()) {
                Transform heroStatsTransform = Instantiate(pfWindow_MapResults_Hero);
                heroStatsTransform.SetParent(friendlyHeroContainer, false);
                Vector2 heroStatsAnchoredPosition = new Vector2(0, -23f * heroCount);
                heroStatsTransform.GetComponent<RectTransform>().anchoredPosition = heroStatsAnchoredPosition;
                heroStatsTransform.Find("Name").GetComponent<Text>().text = heroStats.overmapHero.heroInfo.Name;
                heroStatsTransform.Find("KillsText").GetComponent<Text>().text = "" + heroStats.kills;
                heroStatsTransform.Find("DeathsText").GetComponent<Text>().text = "" + heroStats.deaths;
                heroCount++;
            }
        }

        // The enemy block starts at y = 110 and moves down 23 units per friendly row; for example,
        // two friendly heroes put it at y = 64.
        enemyContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 110f - (23 * heroCount));
        MyUtils.DestroyChildren(enemyHeroContainer);
        // Reused to count enemy rows for the layout below.
        heroCount = 0;
        foreach (MapResults.HeroStats heroStats in MapResults.heroStatsList) {
            if (heroStats.overmapHero.IsEnemy()) {
                Transform heroStatsTransform = Instantiate(pfWindow_MapResults_Hero);
                heroStatsTransform.SetParent(enemyHeroContainer, false);
                Vector2 heroStatsAnchoredPosition = new Vector2(0, -23f * heroCount);
                heroStatsTransform.GetComponent<RectTransform>().anchoredPosition = heroStatsAnchoredPosition;
                heroStatsTransform.Find("Name").GetComponent<Text>().text = heroStats.overmapHero.heroInfo.Name;
                heroStatsTransform.Find("KillsText").GetComponent<Text>().text = "" + heroStats.kills;
                heroStatsTransform.Find("DeathsText").GetComponent<Text>().text = "" + heroStats.deaths;
                heroCount++;
            }
        }


        // Fix positioning
        Vector2 anchoredPosition = enemyContainer.GetComponent<RectTransform>().anchoredPosition;
        // The info block sits 100 units below the enemy block, plus 23 per enemy row; continuing
        // the example with one enemy hero, 64 - 100 - 23 = -59.
        anchoredPosition.y += -100f - 23 * heroCount; // Put 100 lower
        info.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;

        anchoredPosition.x = 217;
        // The back button sits 209 units below the info block at x = 217; in the example, y =
        // -268.
        anchoredPosition.y += (-358f + 149f);
        transform.Find("Button_B").GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
        // Background height covers the button's depth plus 375 units: 345 + 268 + 30 = 643 in the
        // example.
        transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(502f, 345f + Mathf.Abs(anchoredPosition.y) + 30f);
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Relies on instance, which Awake sets only after the overmap has run its init.
    /// </summary>
    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible() {
        return instance.gameObject.activeSelf;
    }

}
