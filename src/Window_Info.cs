using System;
using UnityEngine;

/// <summary>
/// Battle HUD panel: the news line ("Enemies reinforced with N units!"), the reinforcement
/// counter and, at the end, the casualties.
/// </summary>
public class Window_Info : MonoBehaviour {

    private static Window_Info instance;

    private void Awake() {
        instance = this;
    }

    public static void SetMessageText(string message) {
        throw new NotImplementedException();
    }

    public static void RefreshReinforcementAmount() {
        throw new NotImplementedException();
    }

    public static void HideReinforcements() {
        throw new NotImplementedException();
    }

    public static void PrintCasualties() {
        throw new NotImplementedException();
    }
}
