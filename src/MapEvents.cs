using UnityEngine;
using myNameSpace;

public class MapEvents {

    public static MapEvents instance;

    /// <summary>
    /// Registers under the "MapEvents" key on creation; the callback handles no trigger types yet.
    /// </summary>
    public MapEvents() {
        instance = this;
        Event_Speaker.Add_Listener(Event_Callback, "MapEvents");
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
        default: break;
        }
    }

}
