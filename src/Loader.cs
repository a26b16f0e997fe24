using UnityEngine;

/// <summary>
/// Loads scenes by name. Callers may ask every frame until the scene changes; the engine loads it
/// once, at the end of the frame. The windows of the scene left never unsubscribe from
/// InputHandler.onChangeInput, so their handlers are dropped here.
/// </summary>
public static class Loader {

    public static void Load(string sceneName) {
        InputHandler.ClearChangeInputFuncs();
        Application.LoadLevel(sceneName);
    }
}
