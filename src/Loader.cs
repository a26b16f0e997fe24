using UnityEngine;

/// <summary>
/// Loads scenes by name. Callers may ask every frame until the scene changes; the engine loads it
/// once, at the end of the frame. The handlers of InputHandler.onChangeInput go with the scene
/// left.
/// </summary>
public static class Loader {

    public static void Load(string sceneName) {
        InputHandler.ClearChangeInputFuncs();
        Application.LoadLevel(sceneName);
    }
}
