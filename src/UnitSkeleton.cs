using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Mesh-based skeleton animator on a unit's "Body" child. It plays UnitAnim clips and reports
/// their events to the UnitAnimation_Base on the unit: OnAnimTrigger at a clip's event frames and
/// OnAnimComplete at the end of a one-shot clip.
/// </summary>
public class UnitSkeleton : MonoBehaviour {

    /// <summary>
    /// Clip frames per second at frameRateMod 1.
    /// </summary>
    private const float FRAME_RATE = 10f;
    /// <summary>
    /// World units across and up a unit's quad.
    /// </summary>
    private const float SIZE = 10f;

    /// <summary>
    /// A clip: its length in frames and the events fired when a frame is reached.
    /// </summary>
    private class Clip {
        public int frameCount;
        public Dictionary<int, string> events = new Dictionary<int, string>();

        public Clip(int frameCount, params object[] frameEvents) {
            this.frameCount = frameCount;
            for (int i = 0; i < frameEvents.Length; i += 2) {
                events[(int)frameEvents[i]] = (string)frameEvents[i + 1];
            }
        }
    }

    private static Dictionary<UnitAnimType, Clip> clipDic;
    private static Clip defaultClip;

    private MeshFilter meshFilter;
    private Sprite_Tiles spriteTiles;
    private bool useUnscaledTime;

    private UnitAnim activeAnim;
    private Clip activeClip;
    private bool oneShot;
    private bool playing;
    private float frameRateMod;
    /// <summary>
    /// Position in the active clip, in frames.
    /// </summary>
    private float frameTime;
    /// <summary>
    /// Counts the clips started, so a callback that starts another clip ends the old one's events.
    /// </summary>
    private int playCount;

    /// <summary>
    /// The clips by animation type: the attack clips carry the events their units listen for.
    /// </summary>
    public static void Init_Static() {
        defaultClip = new Clip(8);
        clipDic = new Dictionary<UnitAnimType, Clip>();
        clipDic[UnitAnimType.Minion_Attack] = new Clip(8, 2, "ATTACK_IMMINENT", 4, "ATTACK_HIT");
        clipDic[UnitAnimType.Arrow_Attack] = new Clip(8, 4, "ATTACK_HIT");
        clipDic[UnitAnimType.Shielder_Attack] = new Clip(8, 4, "ATTACK_HIT");
        clipDic[UnitAnimType.Trapper_Trap] = new Clip(8, 4, "ATTACK_HIT");
        clipDic[UnitAnimType.Hero_Sword] = new Clip(8, 4, "SWORD_HIT");
        clipDic[UnitAnimType.Hero_Sword_Fast] = new Clip(4, 2, "SWORD_HIT");
        clipDic[UnitAnimType.Hero_Shield_Bash] = new Clip(8, 4, "SHIELD_BASH_HIT");
        clipDic[UnitAnimType.Hero_Intro] = new Clip(20);
    }

    /// <summary>
    /// Seconds from a clip's start to its first event (its hit), at frameRateMod 1.
    /// </summary>
    public static float GetFirstEventTime(UnitAnimType unitAnimType) {
        if (clipDic == null) Init_Static();
        Clip clip;
        if (!clipDic.TryGetValue(unitAnimType, out clip) || clip.events.Count == 0) return 0f;
        int first = clip.frameCount;
        foreach (int frame in clip.events.Keys) first = Mathf.Min(first, frame);
        return first / FRAME_RATE;
    }

    private static Clip GetClip(UnitAnim unitAnim) {
        if (clipDic == null) Init_Static();
        Clip clip;
        if (clipDic.TryGetValue(UnitAnimation_Base.ConvertUnitAnimToUnitAnimType(unitAnim), out clip)) {
            return clip;
        }
        return defaultClip;
    }

    private void Awake() {
        MyAwake();
    }

    public void MyAwake() {
        meshFilter = GetComponent<MeshFilter>();
    }

    public void Init(Sprite_Tiles spriteTiles) {
        Init(spriteTiles, 1f);
    }

    /// <summary>
    /// Builds the body mesh over the sprite sheet's tiles and, unless a clip is already playing,
    /// starts the idle facing down at frameRateMod (0 holds it still).
    /// </summary>
    public void Init(Sprite_Tiles spriteTiles, float frameRateMod) {
        this.spriteTiles = spriteTiles;
        if (meshFilter == null) MyAwake();
        meshFilter.mesh = BuildMesh();
        if (activeClip == null) {
            PlayAnim(UnitAnim.IdleDown, false, frameRateMod);
        }
    }

    /// <summary>
    /// A SIZE square quad standing on its origin, mapped on the tiles' rectangle of the 1024 sheet;
    /// the empty tiles map the whole sheet.
    /// </summary>
    private Mesh BuildMesh() {
        float u0 = 0f, v0 = 0f, u1 = 1f, v1 = 1f;
        if (spriteTiles.width > 0 && spriteTiles.height > 0) {
            u0 = spriteTiles.x / 1024f;
            v0 = spriteTiles.y / 1024f;
            u1 = (spriteTiles.x + spriteTiles.width) / 1024f;
            v1 = (spriteTiles.y + spriteTiles.height) / 1024f;
        }
        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { new Vector3(-SIZE / 2, 0), new Vector3(-SIZE / 2, SIZE), new Vector3(SIZE / 2, SIZE), new Vector3(SIZE / 2, 0) };
        mesh.uv = new Vector2[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
        mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
        return mesh;
    }

    /// <summary>
    /// oneShot is true for attacks and actions, which end with OnAnimComplete; false for loops
    /// such as idle and walk.
    /// </summary>
    public void PlayAnim(UnitAnim unitAnim, bool oneShot, float frameRateMod) {
        this.oneShot = oneShot;
        frameTime = 0f;
        playCount++;
        playing = true;
        SetClip(unitAnim, frameRateMod);
    }

    /// <summary>
    /// Swaps to another direction's clip while keeping the current frame.
    /// </summary>
    public void PlayAnimContinueFrames(UnitAnim unitAnim, float frameRateMod) {
        // A finished one-shot stays finished.
        playing |= activeClip == null;
        SetClip(unitAnim, frameRateMod);
    }

    private void SetClip(UnitAnim unitAnim, float frameRateMod) {
        activeAnim = unitAnim;
        activeClip = GetClip(unitAnim);
        this.frameRateMod = frameRateMod;
    }

    /// <summary>
    /// Lets the animation run on unscaled time, so it keeps playing in slow motion or pause.
    /// </summary>
    public void SetUseUnscaledTime(bool useUnscaledTime) {
        this.useUnscaledTime = useUnscaledTime;
    }

    /// <summary>
    /// Advances the clip, firing the events of each frame reached; a loop wraps round, a one-shot
    /// stops on its last frame and reports its end.
    /// </summary>
    private void Update() {
        if (!playing) return;
        float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        int playId = playCount;
        int frameBefore = FrameAt(frameTime);
        frameTime += deltaTime * FRAME_RATE * frameRateMod;
        int frameNow = FrameAt(frameTime);
        for (int frame = frameBefore + 1; frame <= frameNow; frame++) {
            int clipFrame = frame % activeClip.frameCount;
            if (oneShot && frame >= activeClip.frameCount) {
                playing = false;
                frameTime = activeClip.frameCount;
                UnitAnimation_Base receiver = GetReceiver();
                if (receiver != null) receiver.OnAnimComplete(activeAnim);
                return;
            }
            string trigger;
            if (activeClip.events.TryGetValue(clipFrame, out trigger)) {
                UnitAnimation_Base receiver = GetReceiver();
                if (receiver != null) receiver.OnAnimTrigger(trigger);
                if (playId != playCount) return;
            }
        }
        if (!oneShot) frameTime %= activeClip.frameCount;
    }

    /// <summary>
    /// The frame at a clip position; a position a rounding error short of a frame counts as it.
    /// </summary>
    private static int FrameAt(float frameTime) {
        return Mathf.FloorToInt(frameTime + .001f);
    }

    /// <summary>
    /// The unit's animation component, on the parent of the Body; none on a lone skeleton.
    /// </summary>
    private UnitAnimation_Base GetReceiver() {
        return transform.parent == null ? null : transform.parent.GetComponent<UnitAnimation_Base>();
    }
}
