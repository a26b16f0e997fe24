// Saving the campaign by hand and on the return from a battle, Continue, Load Game, and
// the explored fog kept.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SaveLoadTests : System.IDisposable {

    // The saves made here go, so that the other tests' main menu has no Continue.
    public void Dispose() {
        Directory.Delete(Saves(), true);
    }

    static void Keys(params KeyCode[] keys) {
        foreach (KeyCode key in keys) Play.Press(key);
    }

    static string Saves() { return Path.Combine(Application.dataPath, "Saves"); }

    static string[] SaveFiles() {
        return Directory.GetFiles(Saves()).Select(Path.GetFileName).OrderBy(f => f.Length).ToArray();
    }

    // A program start at the main menu with no saves left from another test (the first start
    // sets the data folder).
    static void StartWithoutSaves() {
        Play.Start("MainMenu");
        Directory.Delete(Saves(), true);
        Directory.CreateDirectory(Saves());
        Play.Start("MainMenu");
    }

    // A new game whose tutorial has ended (autosave on, as the tutorial battle leaves it), its three
    // messages closed.
    static void OnTheMap() {
        StartWithoutSaves();
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        GameState.TutorialComplete();
        GameState.autosave = true;
        Loader.Load("Overmap");
        for (int i = 0; i < 3; i++) {
            Play.Until(() => EngineLoop.Find("Canvas/Window_Message") != null, 3f);
            Keys(KeyCode.Return);
        }
        Assert.True(OvermapControls.isEnabled);
    }

    static void Walk(KeyCode key, float seconds) {
        EngineLoop.SetKey(key, true);
        Play.Until(() => false, seconds);
        EngineLoop.SetKey(key, false);
        Play.Until(() => false, 1f / 30f);
    }

    // Escape, Save: the campaign's state as it was saved.
    static string SaveByHand() {
        Keys(KeyCode.Escape, KeyCode.DownArrow, KeyCode.Return);
        string saved = Campaign();
        Play.Until(() => false, 1f);
        Assert.Equal("Saved...", Play.Get<Text>("Canvas/Window_Message/Text").text);
        Keys(KeyCode.Return);
        Assert.True(OvermapControls.isEnabled);
        return saved;
    }

    // Everything a save holds after its version, written anew from the campaign now running.
    static string Campaign() {
        return GameState.Save() + ":-:" + Overmap.Save() + ":-:" + FogOfWar_SaveLoad.Save();
    }

    static bool FogCleared(Vector2 position) {
        return OvermapTests.FogAt(Play.Get<FogOfWarRenderTextureSave>("FogOfWar").renderTexture, position).r > .5f;
    }

    [Fact]
    public void SavedByHandTwiceThenContinuedInANewRunWithTheFogExplored() {
        OnTheMap();
        // A name beyond ASCII comes back from the save as it was.
        GameState.playerInfo.playerName = "Sir Zoë";
        string name = GameState.playerInfo.playerName.Replace(" ", "_");
        Vector2 start = Overmap.overmapPlayer.position;
        SaveByHand();
        Assert.Equal(new[] { name + ".svg" }, SaveFiles());
        Walk(KeyCode.UpArrow, 4f);
        Walk(KeyCode.F, 2f);
        string saved = SaveByHand();
        Assert.Equal(new[] { name + ".svg", name + "_2.svg" }, SaveFiles());
        Vector2 knight = Overmap.overmapPlayer.position;
        Assert.True(Vector2.Distance(start, knight) > 60f);

        // A new run: any key, Play, Continue.
        Play.Start("MainMenu");
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        Play.Until(() => false, 2f / 30f);
        Assert.Contains("log: Loading: " + name + "_2.svg", Play.lines);
        Assert.Equal("Overmap", Application.loadedLevelName);
        Assert.Equal(saved, Campaign());
        Assert.Equal("Sir Zoë", GameState.playerInfo.playerName);
        Assert.Equal(knight, Overmap.overmapPlayer.position);
        Assert.Equal("" + GameState.GetGold(), Play.Get<Text>("Canvas/OvermapWindow_Info/GoldAmountText").text);
        // The fog where the knight started, far from him now, came back from the save.
        Assert.True(FogCleared(start));
        Assert.False(FogCleared(new Vector2(600f, 600f)));
        Assert.True(OvermapControls.isEnabled);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }

    [Fact]
    public void LoadGameListsTheSavesNewestFirstAndLoadsTheChosenOne() {
        OnTheMap();
        string first = SaveByHand();
        Walk(KeyCode.F, 2f);
        string second = SaveByHand();
        Assert.NotEqual(first, second);

        // Escape, Quit to the main menu, Yes; any key, Play, down twice to Load Game.
        Keys(KeyCode.Escape, KeyCode.UpArrow, KeyCode.Return, KeyCode.LeftArrow, KeyCode.Return);
        Play.Until(() => Application.loadedLevelName == "MainMenu", 1f);
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.DownArrow, KeyCode.DownArrow, KeyCode.Return);
        Transform rows = EngineLoop.Find("Canvas/Window_LoadGame/Mask/Container").transform;
        string name = GameState.playerInfo.playerName.Replace(" ", "_");
        Assert.Equal(new[] { name + "_2.svg", name + ".svg" }, Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i).Find("Text").GetComponent<Text>().text));
        Keys(KeyCode.DownArrow, KeyCode.Return);
        Play.Until(() => false, 2f / 30f);
        Assert.Equal("Overmap", Application.loadedLevelName);
        Assert.Equal(first, Campaign());
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }

    [Fact]
    public void EachReturnFromABattleAutosavesWithTheFogKeptButTheTutorialsEndDoesNot() {
        OnTheMap();
        Assert.Empty(SaveFiles());
        string name = GameState.playerInfo.playerName.Replace(" ", "_");
        Vector2 start = Overmap.overmapPlayer.position;
        Walk(KeyCode.UpArrow, 3f);
        for (int i = 0; i < 2; i++) {
            // As a battle leaves it: the battle window kept the fog, GameHandler.Awake turned
            // autosave on, and the battle's end loads the map.
            FogOfWarRenderTextureSave.Save();
            GameState.autosave = true;
            Loader.Load("Overmap");
            Play.Until(() => false, 2f / 30f);
        }
        Assert.Equal(new[] { name + ".svg", name + "_2.svg" }, SaveFiles());
        Assert.True(FogCleared(start));
        Save_Load_Handler.Load(name + "_2.svg");
        Assert.Equal(VersionInfo.Save() + ":-:" + Campaign(), SaveLoad.saveString);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }

    [Fact]
    public void WithoutASaveContinueIsGreyedAndTheLoadListIsEmpty() {
        StartWithoutSaves();
        Keys(KeyCode.Return, KeyCode.Return);
        Assert.Equal(new Color(.6f, .6f, .6f), Play.Get<Text>("Canvas/Window_Play/Continue/Text").color);
        // Up from New Game wraps to Load Game: Continue takes no cursor.
        Keys(KeyCode.UpArrow, KeyCode.Return);
        Assert.NotNull(EngineLoop.Find("Canvas/Window_LoadGame"));
        Assert.Equal(0, EngineLoop.Find("Canvas/Window_LoadGame/Mask/Container").transform.childCount);
        Keys(KeyCode.Return, KeyCode.Backspace);
        Assert.NotNull(EngineLoop.Find("Canvas/Window_Play"));
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }

    [Fact]
    public void AFileThatIsNotASaveFailsToLoadAndTheMenuStays() {
        StartWithoutSaves();
        File.WriteAllText(Path.Combine(Saves(), "notes.svg"), "not a save");
        File.WriteAllText(Path.Combine(Saves(), "notes.txt"), "not a save");
        Play.Start("MainMenu");
        // Continue is offered for it, and reading it fails: the menu stays.
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
        Assert.Contains(Play.lines, line => line.StartsWith("exception in Window_Play.Update: "));
        Play.Until(() => false, 2f / 30f);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        // Load Game lists only the .svg file.
        Keys(KeyCode.UpArrow, KeyCode.Return);
        Transform rows = EngineLoop.Find("Canvas/Window_LoadGame/Mask/Container").transform;
        Assert.Equal(1, rows.childCount);
        Assert.Equal("notes.svg", rows.GetChild(0).Find("Text").GetComponent<Text>().text);
    }
}
