// Scene "Website_GreenlightGif" (a promo loop that nothing loads by name): the hero part sheets, the
// camera that records the first loop to CameraSaveFrames/CameraSaveFrames_<n>.png (the folder must
// exist in the working folder), and the loop's hero, effects, timer, minion and shielder.
using UnityEngine;

public static class Website_GreenlightGifScene {

    public static void Build() {
        Make.HeroArt();
        Camera cam = Make.Add<Camera>("Main Camera");
        cam.gameObject.AddComponent<CameraSaveFrames>().timerMax = 0.9f;

        Transform t = Make.Add<Website_GreenlightGif>("Website_GreenlightGif").transform;
        Make.Skeleton("HeroSkeleton", t);
        Make.Add<TextMesh>("Timer", t);
        Animation("Dash", t);
        Animation("SwordSlash", t);
        Animation("Logo_Overlay", Make.Obj("Square", t).transform);
        Make.Skeleton("Minion", Make.Obj("Minions", t).transform);
        Make.Skeleton("Sprite", Make.Obj("Shielders", t).transform);
    }

    // An effect of three blank frames.
    static void Animation(string name, Transform parent) {
        GameObject g = Make.Obj(name, parent);
        g.AddComponent<SpriteRenderer>();
        g.AddComponent<SpriteAnimator>().frameArray = new Sprite[] { Make.Sprite(), Make.Sprite(), Make.Sprite() };
    }
}
