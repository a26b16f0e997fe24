using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle HUD panel: the news line ("Enemies reinforced with N units!") shown for 5 s, the
/// soldiers each side has left to send and, at the end, the casualties.
/// </summary>
public class Window_Info : MonoBehaviour {

    private static Window_Info instance;

    private Text messageText;
    private Text reinforcementsText;
    private float messageTimer;

    private void Awake() {
        instance = this;
        messageText = transform.Find("Message").GetComponent<Text>();
        reinforcementsText = transform.Find("Reinforcements").GetComponent<Text>();
        messageText.text = "";
        reinforcementsText.text = "";
    }

    private void Update() {
        if (messageTimer > 0f) {
            messageTimer -= Time.unscaledDeltaTime;
            if (messageTimer <= 0f) {
                messageText.text = "";
            }
        }
    }

    public static void SetMessageText(string message) {
        instance.messageText.text = message;
        instance.messageTimer = 5f;
    }

    public static void RefreshReinforcementAmount() {
        instance.reinforcementsText.text = "Reinforcements: " + GameHandler.mapArmiesFighting.GetSoldierAmount(false) + "   Enemy: " + GameHandler.mapArmiesFighting.GetSoldierAmount(true);
    }

    public static void HideReinforcements() {
        instance.reinforcementsText.gameObject.SetActive(false);
    }

    public static void PrintCasualties() {
        Debug.Log("Casualties: friendly " + MapResults.friendlyDeaths + ", enemy " + MapResults.enemyDeaths + ", player " + MapResults.playerDeaths);
    }
}
