/*
 * Saves and restores the game version as a string: Save joins GameHandler.version with a
 * separator, and Load splits a saved string and keeps its first field in versionLoaded.
 */
using UnityEngine;

public static class VersionInfo {

    public static string versionLoaded;

    public static string Save() {
        string[] saveFields = new string[] { GameHandler.version };

        // Build string with separator
        return string.Join("#VERSIONINFO#", saveFields);
    }

    public static void Load(string save) {
        string[] saveArray = MyUtils.SplitString(save, "#VERSIONINFO#");

        versionLoaded = saveArray[0];
    }
}
