using UnityEngine;

/// <summary>
/// Loads scenes by name. Callers may ask every frame until the scene changes; the engine loads it
/// once, at the end of the frame.
/// </summary>
public static class Loader {

    public static void Load(string sceneName) {
        Application.LoadLevel(sceneName);
    }
}
