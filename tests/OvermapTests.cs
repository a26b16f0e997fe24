// A new game opens the campaign map and the character creator; the campaign world runs.
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OvermapTests {

    // Main menu: any key, Play, New Game.
    static void NewGame() {
        Play.Start("MainMenu");
        Keys(KeyCode.Return, KeyCode.Return, KeyCode.Return);
    }

    static void Keys(params KeyCode[] keys) {
        foreach (KeyCode key in keys) Play.Press(key);
    }

    static string Name() { return Play.Get<Text>("Canvas/Window_CharacterCreator/Name/Text").text; }

    [Fact]
    public void CreatorChangesTheKnightAndNamesHimThenGoesBack() {
        NewGame();
        Assert.Contains("scene: Overmap", Play.lines);
        Assert.NotNull(EngineLoop.Find("Canvas/Window_CharacterCreator"));
        GameState.Skeleton skeleton = GameState.playerInfo.skeleton;
        int helmet = skeleton.helmetIndex, body = skeleton.bodyIndex, weapon = skeleton.weaponIndex, skin = skeleton.skinColorIndex;
        bool gloves = skeleton.usingGloves;
        Texture2D sheet = skeleton.spriteSheet;
        // Helmet, Body, Weapon, SkinColor and Gloves, each once.
        for (int i = 0; i < 5; i++) Keys(KeyCode.DownArrow, KeyCode.Return);
        Assert.Equal(((helmet + 1) % 8, (body + 1) % 8, (weapon + 1) % 8, (skin + 1) % 9, !gloves),
                     (skeleton.helmetIndex, skeleton.bodyIndex, skeleton.weaponIndex, skeleton.skinColorIndex, skeleton.usingGloves));
        Assert.NotSame(sheet, skeleton.spriteSheet);
        Assert.Same(skeleton.spriteSheet, Play.Get<Skeleton_Camera>("pfSkeleton_Camera(Clone)").skeleton.GetComponent<MeshRenderer>().material.mainTexture);

        // Randomize all, then up to Name and right to Random name.
        sheet = skeleton.spriteSheet;
        Keys(KeyCode.DownArrow, KeyCode.Return);
        Assert.NotSame(sheet, skeleton.spriteSheet);
        string name = Name();
        for (int i = 0; i < 6; i++) Keys(KeyCode.UpArrow);
        Keys(KeyCode.RightArrow, KeyCode.Return);
        Assert.NotEqual(name, Name());
        Assert.StartsWith("Sir ", Name());

        // Name: clear it, type 31 letters (the last is refused), then down to OK.
        Keys(KeyCode.LeftArrow, KeyCode.Return);
        for (int i = 0; i < 30; i++) Keys(KeyCode.Backspace);
        for (int i = 0; i < 31; i++) Keys(KeyCode.B);
        Assert.Equal("B" + new string('b', 29), Play.Get<Text>("Canvas/Window_GamepadKeyboard/Text").text);
        for (int i = 0; i < 5; i++) Keys(KeyCode.DownArrow);
        Keys(KeyCode.Return);
        Assert.Null(EngineLoop.Find("Canvas/Window_GamepadKeyboard"));
        Assert.Equal("B" + new string('b', 29), Name());
        Assert.Equal(Name(), GameState.playerInfo.playerName);

        // Back: Helmet, Rotate, Begin, Back.
        Keys(KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.DownArrow, KeyCode.LeftArrow, KeyCode.Return);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void BeginBuildsTheTutorialNodeAndAsksForTheBattle() {
        NewGame();
        // Helmet to Gloves, RandomizeAll, Begin.
        for (int i = 0; i < 7; i++) Keys(KeyCode.DownArrow);
        Keys(KeyCode.Return);
        Assert.Equal(OvermapNode.Type.Tutorial, GameHandler.overmapNode.type);
        Assert.Same(GameHandler.overmapNode, Overmap.temporaryNode);
        Assert.Equal(1, GameHandler.overmapNode.GetArmy().soldierAmount);
        Assert.Contains(Play.lines, line => line == "scene: GameScene" || line == "scene GameScene is not available");
    }

    // A new game, its creator left open, and the campaign map loaded again as the tutorial's end
    // loads it.
    internal static void TutorialDone() {
        NewGame();
        GameState.TutorialComplete();
        Loader.Load("Overmap");
        Play.Until(() => false, 2f / 30f);
    }

    static string Message() {
        GameObject message = EngineLoop.Find("Canvas/Window_Message");
        return message == null ? null : Play.Get<Text>("Canvas/Window_Message/Text").text;
    }

    static Vector3 CameraPosition() { return Camera.main.transform.position; }

    [Fact]
    public void CampaignMapRunsWhileTheKnightMovesOrFIsHeld() {
        TutorialDone();
        Vector3 village = new Vector3(350f, 90f);
        foreach (string text in new[] { "We managed to get out", "Now we need to fight", "We will need resources" }) {
            Play.Until(() => false, 3f);
            Assert.StartsWith(text, Message());
            Assert.False(OvermapControls.isEnabled);
            Keys(KeyCode.Return);
        }
        Assert.True(Vector2.Distance(CameraPosition(), village) < 10f);
        Assert.Null(Message());

        // The HUD.
        Assert.Equal("50/50", Play.Get<Text>("Canvas/OvermapWindow_Info/ArmySize").text);
        Assert.Equal("LEVEL: 1", Play.Get<Text>("Canvas/OvermapWindow_Info/Level").text);
        Assert.Equal("0/20", Play.Get<Text>("Canvas/OvermapWindow_Info/Experience").text);
        Assert.Equal(GameState.playerInfo.playerName, Play.Get<Text>("Canvas/OvermapWindow_Info/PlayerName").text);

        // Standing still freezes the world.
        OvermapNode hideout = Overmap.overmapNodePlayerHideout, villageNode = Overmap.regionList[0].nodeList[0];
        System.Func<string> roamers = () => string.Join(" ", Overmap.roamerList.ConvertAll(r => r.position));
        string roamerPositions = roamers();
        Vector2 knight = Overmap.heroList[0].position;
        int gold = villageNode.goldAmount;
        Play.Until(() => false, 2f);
        Assert.Equal((0, gold, 0, roamerPositions, knight), (hideout.GetArmy().soldierAmount, villageNode.goldAmount, Overmap.convoyList.Count, roamers(), Overmap.heroList[0].position));

        // Holding F runs it three times as fast: a second held is 2.9 s of campaign time (the first
        // frame runs at the speed of the frame before), in which the hideout's first soldier comes
        // at 1 s and then one each 0.3 s.
        EngineLoop.SetKey(KeyCode.F, true);
        Play.Until(() => false, 1f);
        EngineLoop.SetKey(KeyCode.F, false);
        Play.Until(() => false, 1f / 30f);
        Assert.Equal(7, hideout.GetArmy().soldierAmount);
        Assert.True(villageNode.goldAmount != gold);
        Assert.NotEmpty(Overmap.convoyList);
        Assert.NotEqual(knight, Overmap.heroList[0].position);
        Assert.NotEqual(roamerPositions, roamers());
        Assert.True(GameState.GetGold() > 0);
        Assert.Equal("" + GameState.GetGold(), Play.Get<Text>("Canvas/OvermapWindow_Info/GoldAmountText").text);

        // The knight walks down from the start at 65% of the upgrade speed (30 a second), deep in
        // region 0 (enemy land on every side, its home strip too), and at full speed once near the
        // map's edge; the marker and the camera follow.
        Assert.Equal(new Vector2(385.5f, 55f), Overmap.overmapPlayer.position);
        EngineLoop.SetKey(KeyCode.DownArrow, true);
        Play.Until(() => false, 2f / 30f);
        Assert.Equal(55f - 2f * .65f, Overmap.overmapPlayer.position.y, 3);
        Play.Until(() => !Region.IsPositionDeepInEnemyTerritory(Overmap.overmapPlayer.position), 3f);
        float y = Overmap.overmapPlayer.position.y;
        Play.Until(() => false, 2f / 30f);
        Assert.Equal(y - 2f, Overmap.overmapPlayer.position.y, 3);
        EngineLoop.SetKey(KeyCode.DownArrow, false);
        Play.Until(() => false, 1f / 30f);
        // Walking ran the world too, at normal speed.
        Assert.True(hideout.GetArmy().soldierAmount > 7);
        Vector3 marker = Play.Get<OvermapHandler_Player>("OvermapHandler/pfOvermapHandler_Player(Clone)").transform.position;
        Assert.Equal((Vector3)Overmap.overmapPlayer.position, marker);
        Assert.Equal(marker.x, CameraPosition().x, 1);

        // The fog camera has cleared the fog where the knight walked, and only there.
        RenderTexture fog = Play.Get<FogOfWarRenderTextureSave>("FogOfWar").renderTexture;
        Assert.True(FogAt(fog, Overmap.overmapPlayer.position).r > .5f);
        Assert.True(FogAt(fog, new Vector2(600f, 600f)).r < .5f);
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception"));
    }

    // The fog texture's pixel over a world position (it spans 800 units from (-6, -136)).
    public static Color FogAt(RenderTexture fog, Vector2 position) {
        Texture2D read = new Texture2D(fog.width, fog.height);
        RenderTexture.active = fog;
        read.ReadPixels(new Rect(0, 0, fog.width, fog.height), 0, 0);
        RenderTexture.active = null;
        return read.GetPixel((int)((position.x + 6f) / 800f * fog.width), (int)((position.y + 136f) / 800f * fog.height));
    }

    [Fact]
    public void StartingOnTheMapGoesToTheMainMenuAndAWallStopsTheKnight() {
        MainMenuHandler.alreadyInit = false;
        Play.Start("Overmap");
        Assert.True(Play.Until(() => Application.loadedLevelName == "MainMenu", 1f));

        TutorialDone();
        for (int i = 0; i < 3; i++) {
            Play.Until(() => false, 3f);
            Keys(KeyCode.Return);
        }
        // The wall stands from x 358 to 362 left of the start.
        EngineLoop.SetKey(KeyCode.LeftArrow, true);
        Play.Until(() => false, 2f);
        EngineLoop.SetKey(KeyCode.LeftArrow, false);
        Assert.InRange(Overmap.overmapPlayer.position.x, 362f, 363f);
    }
}
