// A resolution change left unanswered goes back to the size kept before it.
using UnityEngine;
using Xunit;

public class OptionsTests {

    /// <summary>
    /// Presses each key in the given order, one Play.Press per key.
    /// </summary>
    static void Keys(params KeyCode[] keys) {
        foreach (KeyCode key in keys) Play.Press(key);
    }

    [Fact]
    public void UnansweredChangeAfterAKeptChangeRevertsToTheKeptSize() {
        KeyCode down = KeyCode.DownArrow;
        Play.Start("MainMenu");
        Keys(KeyCode.Return, down, KeyCode.Return, KeyCode.Return, KeyCode.Return, down, down, down, down, down, down, KeyCode.Return);
        // LeftArrow picks another size and Return keeps it, which brings back the main menu with
        // its press-any-button window.
        Keys(KeyCode.LeftArrow, KeyCode.Return);
        Assert.True(Play.Until(() => Application.loadedLevelName == "MainMenu" && EngineLoop.Find("Canvas/Window_PressAnyButton") != null, 2f));
        // This time RightArrow applies a 1280-wide size, and its confirmation is left unanswered.
        Keys(KeyCode.Return, down, KeyCode.Return, KeyCode.Return, KeyCode.RightArrow, KeyCode.Return, down, down, down, down, down, down, KeyCode.Return);
        Assert.Equal(1280, Screen.width);
        // After 10.5 s unanswered, the screen is expected back at the kept 1024x768, full screen,
        // with the label to match.
        Play.Until(() => false, 10.5f);
        Assert.Equal(new[] { 1024, 768 }, new[] { Screen.width, Screen.height });
        Assert.True(Screen.fullScreen);
        Assert.Equal("1024x768", Play.Get<UnityEngine.UI.Text>("Canvas/Window_Options/Menu_Video/Resolution/Text").text);
        // Puts the screen at 1280x720 full screen and saves PlayerPrefs.
        Screen.SetResolution(1280, 720, true);
        PlayerPrefs.Save();
    }
}
