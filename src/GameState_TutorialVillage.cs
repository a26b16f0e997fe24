/*
 * Runs a short village-node tutorial as a static state machine that steps through Window_Tutorial
 * panels. Init only clears active; Begin activates it at WaitForMessage, adds a slow-time effect,
 * disables controls, shows the first panel and registers Event_Callback. Update polls one button
 * per state and calls NextState, which swaps the panel and moves to the next state. The
 * MapSendSquad step advances on the SquadSetMoveTo event instead, and the CloseMap step removes
 * the time effect and ends at TakeOver.
 */
using UnityEngine;
using myNameSpace;

/*
 * GameState in which the game is in
 * */
public static class GameState_TutorialVillage {

    /// <summary>
    /// NextState walks these values in declaration order, from WaitForMessage to TakeOver.
    /// </summary>
    public enum State {
        Init,

        WaitForMessage,
        OpenMap,
        Map,
        MapSendSquad,
        CloseMap,
        TakeOver
    }

    public static bool active;
    public static State state;

    /// <summary>
    /// Only clears active; the tutorial stays off until Begin is called.
    /// </summary>
    public static void Init() {
        active = false;
    }

    public static void Begin() {
        active = true;
        state = State.WaitForMessage;
        TimeScaleManager.AddEffect(TimeScaleManager.Effect.TutorialVillage_WaitingForSetupWaypoint);
        GameHandler.activeControls = false;

        Window_Tutorial.Show(Window_Tutorial.State.VillageNode);

        Event_Speaker.Add_Listener(Event_Callback, nameof(GameState_TutorialVillage));
    }

    static void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            case Event_Trigger.First_Tick_Late:

                break;

            case Event_Trigger.Time_Tick:

                break;
            case Event_Trigger.UnitDied:

                break;
            case Event_Trigger.Combo_Complete:

                break;
            // A squad move order only counts while the tutorial waits for it in MapSendSquad.
            case Event_Trigger.SquadSetMoveTo:
                if(state == State.MapSendSquad) {
                    NextState();
                }
                break;
        }
    }

    public static void Update() {
        if (!active) return;
        switch (state) {
            case State.WaitForMessage:
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
                    NextState();
                }
                break;
            case State.OpenMap:
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
                    NextState();
                }
                break;
            case State.Map:
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
                    NextState();
                }
                break;
            case State.MapSendSquad:
                
                break;
            case State.CloseMap:
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton)) {
                    NextState();
                }
                break;
        }
    }

    static void NextState() {
        switch (state) {

            case State.WaitForMessage:
                Window_Tutorial.Hide(Window_Tutorial.State.VillageNode);
                Window_Tutorial.Show(Window_Tutorial.State.VillageNode_OpenMap);
                state = State.OpenMap;
                break;
            case State.OpenMap:
                Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_OpenMap);
                Window_Tutorial.Show(Window_Tutorial.State.VillageNode_Map);
                // Controls first return here, when the map step begins.
                GameHandler.activeControls = true;
                state = State.Map;
                break;
            case State.Map:
                Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_Map);
                Window_Tutorial.Show(Window_Tutorial.State.VillageNode_MapSendSquad);
                state = State.MapSendSquad;
                break;
            case State.MapSendSquad:
                Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_MapSendSquad);
                Window_Tutorial.Show(Window_Tutorial.State.VillageNode_CloseMap);
                state = State.CloseMap;
                break;
            case State.CloseMap:
                Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_CloseMap);
                Window_Tutorial.Show(Window_Tutorial.State.VillageNode_TakeOver);
                // The TakeOver panel hides itself after 5 s, and the slow-time effect from Begin
                // is removed.
                FunctionTimer.NewTimer(() => { Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_TakeOver); }, 5f);
                TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.TutorialVillage_WaitingForSetupWaypoint);
                state = State.TakeOver;
                break;
            case State.TakeOver:

                break;
        }
    }
}
