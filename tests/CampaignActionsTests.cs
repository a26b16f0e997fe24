// Issue 8: on the campaign map: node info, upgrades, soldiers, recruiting, player upgrades, knights'
// orders, the pause menu and victory.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignActionsTests {

    static void Keys(params KeyCode[] keys) {
        foreach (KeyCode key in keys) Play.Press(key);
    }

    // The campaign map after the opening tutorial, its three messages read.
    static void OnTheMap() {
        OvermapTests.TutorialDone();
        for (int i = 0; i < 3; i++) Keys(KeyCode.Return);
        Assert.True(OvermapControls.isEnabled);
    }

    static bool Open(string window) { return EngineLoop.Find("Canvas/" + window) != null; }

    [Fact]
    public void PauseMenuResumesOpensOptionsAndQuitsToTheMainMenuWhenConfirmed() {
        OnTheMap();
        Keys(KeyCode.Escape);
        Assert.True(Open("Window_OvermapMenu"));
        Assert.False(OvermapControls.isEnabled);
        // Resume.
        Keys(KeyCode.Return);
        Assert.False(Open("Window_OvermapMenu"));
        Assert.True(OvermapControls.isEnabled);

        // Options, and its Back (the last entry of the video tab) comes back to the menu.
        Keys(KeyCode.Escape, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Assert.True(Open("Window_Options"));
        for (int i = 0; i < 6; i++) Keys(KeyCode.DownArrow);
        Keys(KeyCode.Return);
        Assert.False(Open("Window_Options"));
        Assert.True(Open("Window_OvermapMenu"));
        Keys(KeyCode.Escape);
        Assert.True(OvermapControls.isEnabled);

        // Quit (up wraps to it): No is the default and keeps playing; Yes goes to the main menu.
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return);
        Assert.Equal("Quit to Main Menu?", Play.Get<Text>("Canvas/Window_QuestionDialog/Text").text);
        Keys(KeyCode.Return);
        Assert.False(Open("Window_QuestionDialog"));
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal("Overmap", Application.loadedLevelName);
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return, KeyCode.LeftArrow, KeyCode.Return);
        Play.Until(() => false, 2f / 30f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }
}
