/// <summary>
/// Scripted events of a battle map, started by what happens in it (a capture point taken). No map
/// of the game scripts one, so a battle starts with none and a trigger starts nothing.
/// </summary>
public static class Scenario_Event {

    public enum TriggerType {
        CapturePoint_Taken,
    }

    public static void Init() {
    }

    public static void Trigger(Scenario_Event.TriggerType triggerType, object source, bool flag) {
    }
}
