using System;

/// <summary>
/// Scripted events of a battle map, started by what happens in it (a capture point taken).
/// </summary>
public static class Scenario_Event {

    public enum TriggerType {
        CapturePoint_Taken,
    }

    public static void Init() {
        throw new NotImplementedException();
    }

    public static void Trigger(Scenario_Event.TriggerType triggerType, object source, bool flag) {
        throw new NotImplementedException();
    }
}
