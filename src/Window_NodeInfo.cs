/*
 * Info panel for one selected OvermapNode. Show stores the node, writes its type, defense and
 * upgrade icon, and configures the upgrade button; while the panel is active, Update refreshes
 * army and gold every frame and turns button presses into actions on that node. The A button hires
 * mercenaries on neutral nodes or upgrades other nodes, charging gold from GameState. X and Y take
 * or give units, B closes the panel and re-enables overmap controls, and Menu_Next swaps to the
 * recruit-hero window for the same node.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/*
 * Node Info window
 * */
public class Window_NodeInfo : MonoBehaviour {

    private static Window_NodeInfo instance;

    /// <summary>
    /// Node shown by the panel; set by Show and read by Update, RefreshStats and GetOvermapNode.
    /// </summary>
    private OvermapNode overmapNode;

    private Text upgradeButtonText;
    private Text typeText;
    private Text armyText;
    private Text goldText;
    private Text defenseText;
    private Image upgradeImage;


    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        upgradeImage = transform.Find("UpgradeIcon").GetComponent<Image>();

        typeText = transform.Find("Type").GetComponent<Text>();
        armyText = transform.Find("Army").GetComponent<Text>();
        goldText = transform.Find("Gold").GetComponent<Text>();
        defenseText = transform.Find("Defense").GetComponent<Text>();

        upgradeButtonText = transform.Find("ButtonUpgrade").Find("Text").GetComponent<Text>();

        // Starts hidden, so Update does not run until Show has set a node.
        Hide_Instance();
    }



    void OnChangeInput () {
        transform.Find("ButtonUpgrade").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_A);
        transform.Find("ButtonBack").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_B);
        transform.Find("ButtonTakeUnits").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_X);
        transform.Find("ButtonGiveUnits").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Overmap_Y);
        // Refreshes all five button glyphs for the current input device.
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {
        RefreshStats();

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_A)) {
            if (overmapNode.type == OvermapNode.Type.Neutral) {
                // Must match the "(20)" in the button label set in Show_Instance.
                int cost = 20;
                // Both the gold check and the node's own check must pass; otherwise nothing is
                // charged and only a log line is written.
                if (GameState.CanAfford(cost) && overmapNode.CanHireMercenaries()) {
                    Sound_Manager.PlaySound(Sound.Menu_Click);
                    // Gold is deducted after the node accepts the change; then Show_Instance
                    // reruns to refresh the labels before the upgrade event is broadcast.
                    overmapNode.HireMercenaries(10);
                    GameState.RemoveGold(cost);
                    Show_Instance(overmapNode);
                    Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeUpgraded, overmapNode);
                } else {
                    Debug.Log("Cannot afford!");
                }
            } else if (overmapNode.CanUpgrade()) {
                // Can Upgrade
                int cost = overmapNode.GetUpgradeCost();
                // The cost was read before IncreaseUpgradeLevel, so the price charged is the one
                // shown on the button.
                if (GameState.CanAfford(cost)) {
                    // Can upgrade
                    Sound_Manager.PlaySound(Sound.Menu_Click);
                    overmapNode.IncreaseUpgradeLevel();
                    GameState.RemoveGold(cost);
                    Show_Instance(overmapNode);
                    Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeUpgraded, overmapNode);
                } else {
                    Debug.Log("Cannot afford!");
                }
            }
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_X)) {
            Sound_Manager.PlaySound(Sound.Menu_Click);
            overmapNode.TryTakeUnits_Player();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_Y)) {
            Sound_Manager.PlaySound(Sound.Menu_Click);
            overmapNode.TryGiveUnits_Player();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_B)) {
            // Hands control back to the overmap before hiding.
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            // The recruit window receives the same node; this panel hides and must be reopened
            // with Show.
            Window_RecruitHero.Show(overmapNode);
            Hide_Instance();
        }
    }

    private void RefreshStats() {
        // Army shows current over maximum soldiers, for example "12/30".
        armyText.text = "" + overmapNode.GetArmy().soldierAmount + "/" + overmapNode.armySoldierAmountMax;

        // Neutral nodes show the gold amount alone; other nodes show the amount over the maximum.
        if (overmapNode.type == OvermapNode.Type.Neutral) {
            goldText.text = "" + overmapNode.goldAmount;
        } else {
            goldText.text = "" + overmapNode.goldAmount + "/" + overmapNode.goldAmountMax;
        }
    }

    private void Show_Instance(OvermapNode overmapNode) {
        OnChangeInput();
        gameObject.SetActive(true);

        this.overmapNode = overmapNode;

        typeText.text = "" + overmapNode.type;
        // Difficulty is shown one higher, so difficulty 0 reads as defense 1.
        defenseText.text = "" + (overmapNode.difficulty + 1);
        upgradeImage.sprite = SpriteHolder.GetOvermapNodeUpgradeLevelSprite(overmapNode.upgradeLevel);

        // On neutral nodes the upgrade button hires mercenaries.
        if (overmapNode.type == OvermapNode.Type.Neutral) {
            transform.Find("ButtonUpgrade").gameObject.SetActive(true);
            upgradeButtonText.text = "(20) HIRE MERCENARIES";
        } else {
            // For other nodes the button appears only when an upgrade is available, labelled with
            // its cost, for example "(50) UPGRADE".
            if (overmapNode.CanUpgrade()) {
                transform.Find("ButtonUpgrade").gameObject.SetActive(true);
                upgradeButtonText.text = "(" + overmapNode.GetUpgradeCost() + ") UPGRADE";
            } else {
                transform.Find("ButtonUpgrade").gameObject.SetActive(false);
            }
        }
        RefreshStats();
    }

    public static OvermapNode GetOvermapNode() {
        return instance.overmapNode;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(OvermapNode overmapNode) {
        instance.Show_Instance(overmapNode);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
