// The studio intro and the controller card.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class IntroTests {

    /// <summary>
    /// True when Application.loadedLevelName equals the given scene name, so the tests can tell
    /// when the intro has handed over to the next scene.
    /// </summary>
    static bool Loaded(string scene) { return Application.loadedLevelName == scene; }

    [Fact]
    public void WatchIntroTypesTheSnippetThenLoadsTheCard() {
        Play.Start("Intro");
        // A condition that never holds makes Play.Until just run 8 seconds of play before the
        // typed text is read.
        Play.Until(() => false, 8f);
        string typed = Play.Get<TextMesh>("CalneVelIntro/Text").text;
        Assert.Contains("print(", typed);
        Assert.Contains("\n}", typed);
        float logoAlpha = 0f;
        // The lambda returns true only once Intro is no longer loaded; until then it stores the
        // logo's alpha every step, so logoAlpha ends as the last value seen while the intro was
        // still showing, expected to be fully opaque.
        Assert.True(Play.Until(() => {
            if (!Loaded("Intro")) return true;
            logoAlpha = Play.Get<Renderer>("CalneVelIntro/Logo").material.color.a;
            return false;
        }, 20f));
        Assert.Equal(1f, logoAlpha);
        Assert.InRange(Time.realtimeSinceStartup, 10f, 20f);
        Assert.Contains("scene: ControllerRecommended", Play.lines);
    }

    [Fact]
    public void EscapeSpeedsTheIntroUp() {
        Play.Start("Intro");
        Play.Until(() => false, 0.5f);
        Play.Press(KeyCode.Escape);
        // The press alone sets the time scale to 5.
        Assert.Equal(5f, Time.timeScale);
        Assert.True(Play.Until(() => Loaded("ControllerRecommended"), 8f));
        Assert.True(Time.realtimeSinceStartup < 8f);
    }

    [Fact]
    public void CardFadesInAndOutThenAsksForTheMainMenu() {
        Play.Start("ControllerRecommended");
        Image black = Play.Get<Image>("Canvas/Black");
        // One thirtieth of a second in, the black overlay is expected to be only slightly faded
        // (alpha 0.85 to 0.95).
        Play.Until(() => false, 1f / 30f);
        Assert.InRange(black.color.a, 0.85f, 0.95f);
        Play.Until(() => false, 1f);
        Assert.Equal(0f, black.color.a);
        // After the clear stretch the overlay darkens again, and the main menu must follow within
        // 0.3 s.
        Play.Until(() => false, 0.9f);
        Assert.True(black.color.a > 0.9f);
        Assert.True(Play.Until(() => Loaded("MainMenu"), 0.3f));
    }
}
