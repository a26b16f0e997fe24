// Issue 3: from the intro to the title screen of the main menu (J5, J6).
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests {

    [Fact]
    public void SkippedIntroReachesTheTitleWithTheVersion() {
        Play.Start("Intro");
        Play.Until(() => false, 0.5f);
        Play.Press(KeyCode.Escape);
        Assert.True(Play.Until(() => Application.loadedLevelName == "MainMenu", 10f));
        Play.Until(() => false, 2f);
        Assert.Equal("ALPHA v" + GameHandler.version, Play.Get<Text>("Canvas/Version").text);
        Assert.NotNull(EngineLoop.Find("Canvas/Window_PressAnyButton"));
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("error:") || line.Contains("exception"));
    }
}
