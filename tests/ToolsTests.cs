// The capture tools, the promo scenes, the mesh makers and the UI helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolsTests {

    // Runs the game in a new temporary working folder (where the capture tools write); returns it.
    static string InNewFolder(Action run) {
        // Creates a fresh, uniquely named temporary folder, so each run starts with no files from
        // earlier runs and the file counts checked afterwards cover only this run.
        string dir = Directory.CreateTempSubdirectory("tools-").FullName;
        string previous = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(dir);
        // The finally block puts the old working folder back even when run throws, so later tests
        // don't write into this temporary folder; the path is returned only after that.
        try { run(); } finally { Directory.SetCurrentDirectory(previous); }
        return dir;
    }

    // Checks a PNG's signature and size; returns its decompressed scanlines (one IDAT chunk).
    static byte[] Png(string file, int width, int height) {
        // Follows the PNG layout: 8 signature bytes, then IHDR (length at 8, type at 12, width at
        // 16, height at 20, 13 data bytes and a CRC), so the next chunk's length sits at 33, its
        // type at 37 and its data at 41.
        byte[] png = File.ReadAllBytes(file);
        Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png[0..8]);
        Assert.Equal("IHDR", System.Text.Encoding.ASCII.GetString(png, 12, 4));
        Assert.Equal(width, BigEndian(png, 16));
        Assert.Equal(height, BigEndian(png, 20));
        Assert.Equal("IDAT", System.Text.Encoding.ASCII.GetString(png, 37, 4));
        MemoryStream raw = new MemoryStream();
        // Only the first IDAT chunk is inflated, and ZLibStream removes the zlib header. The
        // result is raw scanlines, each a filter byte followed by pixel bytes.
        using (ZLibStream z = new ZLibStream(new MemoryStream(png, 41, BigEndian(png, 33)), CompressionMode.Decompress)) z.CopyTo(raw);
        return raw.ToArray();
    }

    /// <summary>
    /// Reads four bytes as a big-endian unsigned value: bytes 0,0,0,250 give 250.
    /// </summary>
    static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

    // A scene of its own for a tool that no scene built so far holds.
    static void StartWith(Action build) {
        // The builder is stored under the "Tools" name before Play.Start loads that name,
        // replacing any builder an earlier test put there.
        EngineLoop.scenes["Tools"] = build;
        Play.Start("Tools");
    }

    [Fact]
    public void GifCameraRecordsItsFirstLoopToNumberedPngsThenSwitchesOff() {
        string dir = InNewFolder(() => {
            Directory.CreateDirectory("CameraSaveFrames");
            Play.Start("Website_GreenlightGif");
            Play.Until(() => false, 1.5f);
        });
        // 1.5 seconds at 30 frames each gives 45 frames, but only the first loop is saved, so a
        // small range of file counts is accepted.
        Assert.InRange(Directory.GetFiles(Path.Combine(dir, "CameraSaveFrames")).Length, 26, 28);
        byte[] rows = Png(Path.Combine(dir, "CameraSaveFrames", "CameraSaveFrames_25.png"), 250, 250);
        // Three bytes per pixel plus one filter byte per row: 250 × 751 = 187,750 bytes.
        Assert.Equal(250 * (1 + 250 * 3), rows.Length);
        // The first pixel is the camera's clear colour, read back from what it rendered.
        Assert.Equal(new byte[] { 49, 77, 121 }, rows[1..4]);
        // Once the recording is done, the camera is gone from the scene.
        Assert.Null(EngineLoop.Find("Main Camera"));
        // The loop is in view: the figures (white) in every frame, moving from one to the next.
        HashSet<string> frames = new HashSet<string>();
        for (int i = 0; i < 26; i++) {
            byte[] frame = Png(Path.Combine(dir, "CameraSaveFrames", "CameraSaveFrames_" + i + ".png"), 250, 250);
            Assert.Contains((byte)255, frame);
            frames.Add(Convert.ToBase64String(frame));
        }
        // Frames 0 to 25 are compared as Base64 strings, so up to six of them may repeat and the
        // test still passes.
        Assert.InRange(frames.Count, 20, 26);
    }

    [Fact]
    public void FollowersCameraSavesItsRenderTextureOnce() {
        string dir = InNewFolder(() => {
            Play.Start("Website_HeroFollowers");
            Play.Until(() => false, 0.5f);
        });
        byte[] rows = Png(Path.Combine(dir, "RenderTextureSpriteSheet.png"), 512, 512);
        // Four bytes per pixel here, so each row is 1 + 2048 bytes, and 512 rows give 1,049,088
        // bytes.
        Assert.Equal(512 * (1 + 512 * 4), rows.Length);
        // About 15 frames run in 0.5 seconds, and exactly one log line shows that the file is
        // written only once.
        Assert.Single(Play.lines, line => line == "log: Saved RenderTextureSpriteSheet.png");
        // The hero and his nine followers each show (white) at their places, the clear colour between.
        List<Transform> units = new List<Transform> { Play.Get<Transform>("Website_HeroFollowers/HeroSkeleton") };
        foreach (string row in new[] { "Minions", "Arrows", "Shielders" }) {
            foreach (Transform unit in Play.Get<Transform>("Website_HeroFollowers/" + row)) units.Add(unit);
        }
        Func<Vector3, byte> red = position => {
            Vector3 pixel = Camera.main.WorldToScreenPoint(position);
            // Screen y counts up from the bottom while PNG rows run top-down, so row 511 − y is
            // used. The + 1 skips the row's filter byte, and x × 4 lands on the pixel's first
            // (red) byte.
            return rows[(511 - (int)pixel.y) * (1 + 512 * 4) + 1 + (int)pixel.x * 4];
        };
        // Each unit is sampled 5 units above its position.
        Assert.All(units, unit => Assert.Equal(255, red(unit.position + new Vector3(0f, 5f))));
        // A point away from every unit shows the same red byte as the clear colour checked in the
        // recording test.
        Assert.Equal(49, red(new Vector3(-20f, 20f)));
    }

    [Fact]
    public void GreenlightLoopHitsRightThenLeftEveryNineTenthsOfASecond() {
        InNewFolder(() => {
            Play.Start("Website_GreenlightGif");
            Transform hero = Play.Get<Transform>("Website_GreenlightGif/HeroSkeleton");
            Transform minion = Play.Get<Transform>("Website_GreenlightGif/Minions/Minion");
            // 0.2 seconds is six frames for the hero to reach x = 45.
            Assert.True(Play.Until(() => hero.position.x == 45f, 0.2f));
            // The dash shows and hides itself at the end of its three frames.
            Assert.NotNull(EngineLoop.Find("Website_GreenlightGif/Dash"));
            Assert.True(Play.Until(() => EngineLoop.Find("Website_GreenlightGif/Dash") == null, 0.35f));
            Assert.InRange(Time.time, 0.38f, 0.45f);
            Assert.True(Play.Until(() => hero.position.x == -45f, 0.2f));
            Assert.InRange(Time.time, 0.5f, 0.55f);
            // Precision 0 compares the minion's x rounded to whole units.
            Assert.Equal(-100f, minion.position.x, 0);
            Assert.True(Play.Until(() => hero.position.x == 45f, 0.55f));
            Assert.InRange(Time.time, 1f, 1.05f);
            // The timer shows Time.time in milliseconds, rounded: at 1.0333 seconds it reads
            // "1033".
            Assert.Equal("" + Mathf.Round(Time.time * 1000), Play.Get<TextMesh>("Website_GreenlightGif/Timer").text);
        });
        // This run creates no CameraSaveFrames folder, unlike the recording test, so exception
        // lines that name it are let through.
        Assert.DoesNotContain(Play.lines, line => line.StartsWith("exception") && !line.Contains("CameraSaveFrames"));
    }

    [Fact]
    public void FollowersStandInRowsWithTheShieldersMirrored() {
        InNewFolder(() => Play.Start("Website_HeroFollowers"));
        Assert.Equal(1024, Play.Get<Renderer>("Website_HeroFollowers/HeroSkeleton").material.mainTexture.width);
        foreach (string row in new[] { "Minions", "Arrows", "Shielders" }) {
            foreach (Transform unit in Play.Get<Transform>("Website_HeroFollowers/" + row)) {
                // A negative x scale flips the shielders sideways; every other row keeps 0.99 on
                // both axes.
                Assert.Equal(new Vector3(row == "Shielders" ? -0.99f : 0.99f, 0.99f, 1f), unit.localScale);
                // Four vertices per unit: each follower is drawn on a single quad.
                Assert.Equal(4, unit.GetComponent<MeshFilter>().mesh.vertices.Length);
            }
        }
        Assert.Empty(Play.lines.FindAll(line => line.StartsWith("exception")));
    }

    [Fact]
    public void MeshMakersBuildAConeAndADisc() {
        StartWith(() => {
            Make.Add<MeshFilter>("Cone").gameObject.AddComponent<AngleMeshMaker>();
            GameObject disc = Make.Add<MeshFilter>("Disc").gameObject;
            disc.transform.localScale = new Vector3(2f, 2f, 2f);
            disc.AddComponent<CircleMeshMaker>();
        });
        // One frame lets both makers run before their meshes are read.
        Play.Until(() => false, 1f / 30f);
        // Awake's 45 degree cone: RoundToInt(22.5) = 22 arc points at distance 20 around +x, then the centre.
        Mesh cone = Play.Get<MeshFilter>("Cone").mesh;
        Assert.Equal(23, cone.vertices.Length);
        // 69 indices, three per triangle.
        Assert.Equal(69, cone.triangles.Length);
        Assert.Equal(20f, cone.vertices[0].magnitude, 3);
        // Vertex 0 lies above the x axis and vertex 21 below it, so the arc sweeps across +x.
        Assert.True(cone.vertices[0].x > 18f && cone.vertices[0].y > 0f && cone.vertices[21].y < 0f);
        // A full circle gets its closing triangle.
        Play.Get<AngleMeshMaker>("Cone").Setup(360, 10f);
        // A 360 degree setup gives 180 arc points plus the centre at index 180.
        Assert.Equal(181, cone.vertices.Length);
        // The first triangle joins the last arc point (179), the first one (0) and the centre
        // (180), closing the ring.
        Assert.Equal(new[] { 179, 0, 180 }, cone.triangles[0..3]);

        // The disc: 128 rim points of world radius 0.75 (0.375 at scale 2) at height 3, closed.
        Mesh disc = Play.Get<MeshFilter>("Disc").mesh;
        Assert.Equal(129, disc.vertices.Length);
        // 387 indices make 129 triangles: one per rim segment, including the closing one.
        Assert.Equal(387, disc.triangles.Length);
        Assert.Equal(new[] { 127, 0, 128 }, disc.triangles[0..3]);
        Assert.All(disc.vertices, v => Assert.Equal(3f, v.y));
        // A world radius of 0.75 under a scale of 2 is 0.375 in the mesh's own units.
        Assert.Equal(0.375f, new Vector2(disc.vertices[40].x, disc.vertices[40].z).magnitude, 4);
    }

    [Fact]
    public void UIHelpersDragToggleAndShowOverOnHover() {
        Play.Start("UIHelpers");
        Play.Until(() => false, 0.1f);
        // The console command moves the element's local position by the given amount.
        Commands.Run("drag Canvas/Drag 30 -20");
        Assert.Equal(new Vector2(30f, -20f), (Vector2)Play.Get<RectTransform>("Canvas/Drag").localPosition);

        Button_Toggle toggle = Play.Get<Button_Toggle>("Canvas/Toggle");
        int clicks = 0;
        bool mayUntoggle = false;
        toggle.ClickFunc = () => clicks++;
        // The guard reads mayUntoggle at each click, so changing the local later changes the
        // toggle's answer.
        toggle.CanUntoggle = () => mayUntoggle;
        Commands.Run("click Canvas/Toggle");
        Assert.True(toggle.GetState());
        Assert.Same(toggle.ToggledSprite, toggle.ToggledImage.sprite);
        // A false guard changes nothing and does not call the function.
        Commands.Run("click Canvas/Toggle");
        Assert.True(toggle.GetState());
        // The second click was refused, so the count stays at 1.
        Assert.Equal(1, clicks);
        mayUntoggle = true;
        Commands.Run("click Canvas/Toggle");
        Assert.False(toggle.GetState());
        Assert.Same(toggle.UntoggledSprite, toggle.ToggledImage.sprite);
        Assert.Equal(2, clicks);

        // The hover child appears among the screen lines only while the pointer is over its
        // parent.
        Assert.DoesNotContain("Canvas/Hover/Over: ", Commands.ScreenLines());
        Commands.Run("hover Canvas/Hover");
        Assert.Contains("Canvas/Hover/Over: ", Commands.ScreenLines());
        Commands.Run("unhover Canvas/Hover");
        Assert.DoesNotContain("Canvas/Hover/Over: ", Commands.ScreenLines());
    }

    [Fact]
    public void SimpleFadeRunsToItsEndAndRestartsOnlyOnNewValues() {
        Play.Start("Intro");
        Simple_Fade fade = Play.Get<Simple_Fade>("CalneVelIntro/Fade2");
        Material material = Play.Get<Renderer>("CalneVelIntro/Fade2").material;
        fade.fade(1f, 0f, -2f);
        Assert.Equal(1f, material.color.a);
        Play.Until(() => false, 0.6f);
        Assert.Equal(0f, material.color.a);
        Assert.False(fade.active);
        // A second call with the same values leaves the finished fade where it was: alpha stays 0.
        fade.fade(1f, 0f, -2f);
        Assert.Equal(0f, material.color.a);
        // From the current alpha, whatever start says.
        fade.fade(0.5f, 1f);
        Play.Until(() => false, 0.25f);
        // A quarter second into the fade from 0 toward 0.5, alpha is about halfway there, and
        // afterwards it holds at 0.5.
        Assert.InRange(material.color.a, 0.2f, 0.3f);
        Play.Until(() => false, 0.5f);
        Assert.Equal(0.5f, material.color.a);
    }

    [Fact]
    public void ClockTicksOnScaledTimeAndFormatsMinutesAndSeconds() {
        int ticks = 0, seconds = 0;
        StartWith(() => {
            Event_Speaker.Reset_Listeners();
            Event_Speaker.Add_Listener((trigger, obj) => {
                if (trigger == myNameSpace.Event_Trigger.Time_Tick) ticks++;
                if (trigger == myNameSpace.Event_Trigger.Time_1FPS_Unscaled) seconds++;
            }, "test");
            Clock.Init();
        });
        // Scaled time runs twice as fast, while the unscaled once-a-second event still fires 3
        // times in 3.01 real seconds.
        Time.timeScale = 2f;
        Play.Until(() => false, 3.01f);
        Assert.InRange(ticks, 29, 30);
        Assert.Equal(3, seconds);
        // 1234 ticks format as four minutes seven seconds, and the map's maximum tick count reads
        // as ten minutes.
        Assert.Equal("04:07", Clock.TicksToString(1234));
        Assert.Equal("10:00", Clock.TicksToString(Clock.instance.GetMapMaxTicks()));
    }

    [Fact]
    public void UICanvasCentresAWindowByItsBackground() {
        StartWith(() => {
            Transform ui = Make.Obj("UI").transform;
            Make.Add<Camera>("UICamera", ui);
            Make.UI<Canvas>("Canvas", ui).gameObject.AddComponent<UICanvas>();
            Make.UI<RectTransform>("BG", Make.UI<RectTransform>("Window", ui)).sizeDelta = new Vector2(200f, 100f);
        });
        RectTransform window = Play.Get<RectTransform>("UI/Window");
        UICanvas.Center(window);
        // With a 200 × 100 BG, centring sets the window to minus half the width and plus half the
        // height: (−100, 50).
        Assert.Equal(new Vector2(-100f, 50f), window.anchoredPosition);
        UICanvas.CenterOffset(window, new Vector2(10f, 10f));
        // The offset is added to the centred place: (−100 + 10, 50 + 10) = (−90, 60).
        Assert.Equal(new Vector2(-90f, 60f), window.anchoredPosition);
        // A window made at run time without a BG child: placed at (0,0), with a log line.
        RectTransform bare = new GameObject("Bare").AddComponent<RectTransform>();
        bare.anchoredPosition = new Vector2(5f, 5f);
        // Bare has no BG child, so it goes to (0, 0) whatever its earlier position, and the
        // missing BG is written to the log.
        UICanvas.Center(bare);
        Assert.Equal(Vector2.zero, bare.anchoredPosition);
        Assert.Contains("log: No BG on Bare (UnityEngine.RectTransform)", Play.lines);
    }
}
