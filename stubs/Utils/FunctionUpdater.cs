// Stands in for FunctionUpdater of the outside utility library: functions called once per frame
// until they return true. A hidden object with a small behaviour calls them; it belongs to the
// scene, so running functions go with the scene.
using System;
using System.Collections.Generic;
using UnityEngine;

public class FunctionUpdater {

    // The hidden object's behaviour: calls this scene's functions once per frame.
    private class Ticker : MonoBehaviour {
        public List<Func<bool>> updateFuncList = new List<Func<bool>>();

        private void Update() {
            foreach (Func<bool> updateFunc in updateFuncList.ToArray()) {
                // Init_Static during this frame may have dropped it
                if (updateFuncList.Contains(updateFunc) && updateFunc()) {
                    updateFuncList.Remove(updateFunc);
                }
            }
        }
    }

    private static Ticker ticker;

    public static void Init_Static() {
        if (ticker != null) {
            ticker.updateFuncList.Clear();
        }
    }

    // No caller looks a function up by its name, so the name is not kept
    public static void NewFunc(Func<bool> updateFunc, string functionName = null) {
        if (ticker == null) {
            // None yet, or the last one went with its scene
            ticker = new GameObject("FunctionUpdater_Ticker").AddComponent<Ticker>();
        }
        ticker.updateFuncList.Add(updateFunc);
    }
}
