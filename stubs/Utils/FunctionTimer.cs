// Stands in for FunctionTimer of the outside utility library: named one-shot timers that call a
// function after some seconds of scaled (default) or unscaled time. A hidden object with a small
// behaviour ticks them each frame; it belongs to the scene, so pending timers go with the scene.
using System.Collections.Generic;
using UnityEngine;

public class FunctionTimer {

    public delegate void Callback();

    // The hidden object's behaviour: ticks this scene's timers once per frame.
    private class Ticker : MonoBehaviour {
        public List<FunctionTimer> timerList = new List<FunctionTimer>();

        private void Update() {
            foreach (FunctionTimer functionTimer in timerList.ToArray()) {
                // A callback earlier in this frame may have stopped it
                if (timerList.Contains(functionTimer)) {
                    functionTimer.Tick(this);
                }
            }
        }
    }

    private static Ticker ticker;

    private Callback callback;
    private float timer;
    private string functionName;
    private bool useUnscaledDeltaTime;

    public static void Init_Static() {
        if (ticker != null) {
            ticker.timerList.Clear();
        }
    }

    public static void NewTimer(Callback callback, float timer, bool useUnscaledDeltaTime) {
        NewTimer(callback, timer, null, useUnscaledDeltaTime);
    }

    public static void NewTimer(Callback callback, float timer, string functionName = null, bool useUnscaledDeltaTime = false) {
        if (ticker == null) {
            // None yet, or the last one went with its scene
            ticker = new GameObject("FunctionTimer_Ticker").AddComponent<Ticker>();
        }
        FunctionTimer functionTimer = new FunctionTimer();
        functionTimer.callback = callback;
        functionTimer.timer = timer;
        functionTimer.functionName = functionName;
        functionTimer.useUnscaledDeltaTime = useUnscaledDeltaTime;
        ticker.timerList.Add(functionTimer);
    }

    // Stops every pending timer of that name without calling it
    public static void StopTimer(string functionName) {
        if (ticker != null) {
            ticker.timerList.RemoveAll(functionTimer => functionTimer.functionName == functionName);
        }
    }

    private void Tick(Ticker owner) {
        timer -= useUnscaledDeltaTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (timer <= 0f) {
            owner.timerList.Remove(this);
            callback();
        }
    }
}
