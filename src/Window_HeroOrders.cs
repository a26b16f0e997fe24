using System;
using UnityEngine;

/// <summary>
/// Overmap tab listing the player's knights (the Knights list), next to Window_PlayerUpgrades;
/// a knight is ordered to a region chosen with the world cursor.
/// </summary>
public class Window_HeroOrders : MonoBehaviour {

    private static Window_HeroOrders instance;

    private void Awake() {
        instance = this;
    }

    public static void Show() {
        throw new NotImplementedException();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
