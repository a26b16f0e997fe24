using UnityEngine;
using System;

/// <summary>
/// The object that lives through every scene load. Every scene holds one (first in the scene);
/// the first to wake stays and the later copies remove themselves. It starts the options, input
/// and save layers once, and each frame, before the scene's behaviours read input, switches
/// prompts and menu movement to the keyboard when a key is pressed and runs updateFunc, the
/// per-frame hook of the static classes (InputHandler).
/// </summary>
public class Dont_Destroy_Creator : MonoBehaviour {

    private static Dont_Destroy_Creator instance;

    public static Action updateFunc;

    private void Awake() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        Options.init();
        InputHandler.Init();
        Save_Load_Handler.Init();
    }

    private void Update() {
        // A copy that is removing itself does nothing in its last frame.
        if (instance != this) {
            return;
        }
        if (Input.anyKeyDown && InputHandler.activeInputDevice != InputHandler.InputDevice.Keyboard) {
            InputHandler.SelectKeyboardActiveInputDevice();
        }
        if (updateFunc != null) {
            updateFunc();
        }
    }
}
