using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Reasons for slowing or stopping game time. Each active effect asks for a time scale and
/// Time.timeScale is the smallest of them (1 with none). An effect added twice must be removed
/// twice.
/// </summary>
public static class TimeScaleManager {

    public enum Effect {
        Window_GameMenu,
        Window_Map,
        Combo_Slowdown,
        Player_Dead,
        Tutorial_WaitingForFirstAttack,
        Tutorial_WaitingForComboWindow,
        TutorialVillage_WaitingForSetupWaypoint,
    }

    private static List<Effect> effectList = new List<Effect>();

    private static float GetTimeScale(Effect effect) {
        switch (effect) {
            default:
            case Effect.Window_GameMenu:                            return 0f;
            case Effect.TutorialVillage_WaitingForSetupWaypoint:    return 0f;
            case Effect.Window_Map:                                 return .1f;
            case Effect.Combo_Slowdown:                             return .1f;
            case Effect.Tutorial_WaitingForFirstAttack:             return .1f;
            case Effect.Tutorial_WaitingForComboWindow:             return .1f;
            case Effect.Player_Dead:                                return .3f;
        }
    }

    public static void AddEffect(Effect effect) {
        effectList.Add(effect);
        ApplyTimeScale();
    }

    public static void RemoveEffect(Effect effect) {
        effectList.Remove(effect);
        ApplyTimeScale();
    }

    /// <summary>
    /// Drops every effect and restores normal time (scene start).
    /// </summary>
    public static void ResetEffects() {
        effectList.Clear();
        ApplyTimeScale();
    }

    private static void ApplyTimeScale() {
        float timeScale = 1f;
        foreach (Effect effect in effectList) {
            timeScale = Mathf.Min(timeScale, GetTimeScale(effect));
        }
        Time.timeScale = timeScale;
    }
}
