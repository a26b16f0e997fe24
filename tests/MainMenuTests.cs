// From the intro to the title screen of the main menu.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests {

    [Fact]
    public void SkippedIntroReachesTheTitleWithTheVersion() {
        Play.Start("Intro");
        Play.Until(() => false, 0.5f);
        Play.Press(KeyCode.Escape);
        // Escape at half a second must still reach the main menu within 10 s.
        Assert.True(Play.Until(() => Application.loadedLevelName == "MainMenu", 10f));
        Play.Until(() => false, 2f);
        // The version label is the text "ALPHA v" followed by GameHandler.version.
        Assert.Equal("ALPHA v" + GameHandler.version, Play.Get<Text>("Canvas/Version").text);
        Assert.NotNull(EngineLoop.Find("Canvas/Window_PressAnyButton"));
        // Fails on any logged line that starts with "error:" or contains "exception".
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("error:") || line.Contains("exception"));
    }

    [Fact]
    public void RebindingAKeyTakesTheNextKeyNotTheReturnThatOpenedThePrompt() {
        Play.Start("MainMenu");
        // The last Return opens the rebind prompt, and the test expects the prompt to wait for W
        // rather than take that Return.
        foreach (KeyCode key in new[] { KeyCode.Return, KeyCode.DownArrow, KeyCode.Return, KeyCode.PageDown, KeyCode.PageDown, KeyCode.Return }) {
            Play.Press(key);
        }
        Assert.NotNull(EngineLoop.Find("Canvas/Window_RebindKey"));
        Play.Press(KeyCode.W);
        Assert.Equal(KeyCode.W, Options.K_Move_Up);
        Assert.Null(EngineLoop.Find("Canvas/Window_RebindKey"));
        // Options.K_Move_Up is static, so it is set back to UpArrow here, after the asserts.
        Options.K_Move_Up = KeyCode.UpArrow;
    }
}
