/*
 * Drives game timing from one LateUpdate by adding frame time into four accumulators and
 * broadcasting an event each time an interval passes. The intervals are a 0.2-second game tick and
 * a 30-per-second tick on scaled time, plus 10-per-second and 1-per-second ticks on unscaled time.
 * Init must run once to reset the counters and create the host object. The tick count also drives
 * the every-2nd, 5th and 10th tick events and the mm:ss text.
 */
using UnityEngine;
using CodeMonkey;
using CodeMonkey.Utils;

public class Clock : MonoBehaviour {

    public static Clock instance = null;

    private const float _30fps = 1f/30f;
    private const float _10fps = 1f/10f;
    private static int tick;
    public static float currentTime;
    private static float currentTime30fps;
    private static float currentTime10fpsUnscaled;
    private static float currentTime1fpsUnscaled;

    public static void Init_Static() {
        currentTime = 0f;
        tick = 0;
        currentTime30fps = 0f;
        currentTime10fpsUnscaled = 0f;
        currentTime1fpsUnscaled = 0f;
    }

    public static void Init() {
        Init_Static();
        instance = (new GameObject { name = "Clock" }).AddComponent<Clock>();
    }

    private void LateUpdate() {
        currentTime += Time.deltaTime;
        int maxFrameCount = 0;
        // One tick per 0.2 seconds of scaled time; e.g. a 0.5 delta gives two ticks and leaves 0.1
        // for the next frame.
        while (currentTime > 0.2f) {
            currentTime -= 0.2f;
            AddTick();
            maxFrameCount++;
            // The break comes after eleven passes; leftover time stays in the accumulator, so a
            // long stall is caught up over the following frames.
            if (maxFrameCount > 10) {
                // No more than 10 frames per frame
                break;
            }
        }

        maxFrameCount = 0;
        currentTime30fps += Time.deltaTime;
        while (currentTime30fps > _30fps) {
            currentTime30fps -= _30fps;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_30FPS);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_30FPS_Late);
            maxFrameCount++;
            if (maxFrameCount > 10) {
                // No more than 10 frames per frame
                break;
            }
        }

        maxFrameCount = 0;
        // Unscaled time keeps these events firing even when Time.timeScale is zero.
        currentTime10fpsUnscaled += Time.unscaledDeltaTime;
        while (currentTime10fpsUnscaled > _10fps) {
            currentTime10fpsUnscaled -= _10fps;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_10FPS_Unscaled);
            maxFrameCount++;
            if (maxFrameCount > 10) {
                // No more than 10 frames per frame
                break;
            }
        }

        maxFrameCount = 0;
        currentTime1fpsUnscaled += Time.unscaledDeltaTime;
        while (currentTime1fpsUnscaled > 1f) {
            currentTime1fpsUnscaled -= 1f;
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_1FPS_Unscaled);
            maxFrameCount++;
            if (maxFrameCount > 10) {
                // No more than 10 frames per frame
                break;
            }
        }
    }

    private void AddTick() {
        // Once the map is over the tick count stops, though the accumulator still drains.
        if (GameHandler.IsMapOver()) {
            return;
        }

        tick++;
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick);
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_Late);
        // Each tick sends the base pair first, then adds the slower pairs on every 2nd, 5th and
        // 10th tick, so tick 10 sends all four pairs.
        if (tick % 2 == 0) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_2);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_2_Late);
        }
        if (tick % 5 == 0) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_5);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_5_Late);
        }
        if (tick % 10 == 0) {
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10_Late);
        }
    }

    public int GetTick() {
        return tick;
    }

    public int GetMapMaxTicks() {
        // At 0.2 seconds per tick, 3000 ticks is 600 seconds.
        return 3000;
    }

    public static string TicksToString(int tickAmount) {
        // E.g. 457 ticks is 91.4 seconds, rounded to 91, giving 1 minute 31 seconds and "01:31".
        int totalSeconds = Mathf.RoundToInt(tickAmount * 0.2f);
        int minutes = (int) Mathf.Floor(totalSeconds / 60f);
        int seconds = totalSeconds - minutes * 60;
        string stringMinutes, stringSeconds;

        if (minutes >= 10) {
            stringMinutes = string.Empty + minutes;
        } else {
            stringMinutes = "0" + minutes;
        }
        if (seconds >= 10) {
            stringSeconds = string.Empty + seconds;
        } else {
            stringSeconds = "0" + seconds;
        }
        return stringMinutes + ":" + stringSeconds;
    }
}
