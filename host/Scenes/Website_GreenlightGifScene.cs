// Scene "Website_GreenlightGif" (a promo loop that nothing loads by name): the hero part sheets, the
// camera that records the first loop to CameraSaveFrames/CameraSaveFrames_<n>.png (the folder must
// exist in the working folder) framing the stage from x -160 to 160 around the line the loop plays
// on, and the loop's hero on that line, effects, timer, minion and shielder.
using UnityEngine;

public static class Website_GreenlightGifScene {

    public static void Build() {
        Make.HeroArt();
        Camera cam = Make.Add<Camera>("Main Camera");
        cam.transform.position = new Vector3(0f, -90f, -10f);
        cam.orthographicSize = 160f;
        cam.gameObject.AddComponent<CameraSaveFrames>().timerMax = 0.9f;

        Transform t = Make.Add<Website_GreenlightGif>("Website_GreenlightGif").transform;
        Make.Skeleton("HeroSkeleton", t).transform.position = new Vector3(0f, -96.8f);
        Make.Add<TextMesh>("Timer", t);
        Animation("Dash", t, 20f);
        Animation("SwordSlash", t, 1f);
        Animation("Logo_Overlay", Make.Obj("Square", t).transform, .04f);
        Make.Skeleton("Minion", Make.Obj("Minions", t).transform);
        Make.Skeleton("Sprite", Make.Obj("Shielders", t).transform);
    }

    // An effect of three blank frames, size units square before its scale.
    static void Animation(string name, Transform parent, float size) {
        GameObject g = Make.Obj(name, parent);
        g.AddComponent<SpriteRenderer>();
        Sprite frame = Make.Sprite(4, 4, 4f / size);
        g.AddComponent<SpriteAnimator>().frameArray = new Sprite[] { frame, frame, frame };
    }
}
