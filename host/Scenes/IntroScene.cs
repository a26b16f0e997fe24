// Scene "Intro" (the first scene): the camera and the studio intro with its fades, logo and typed text.
using UnityEngine;

public static class IntroScene {

    public static void Build() {
        Camera cam = Make.Add<Camera>("Main Camera");
        cam.orthographic = true;
        cam.orthographicSize = 10f;
        cam.transform.position = new Vector3(0f, 10f, 0f);
        cam.transform.localEulerAngles = new Vector3(90f, 0f, 0f);

        CalneVelIntro intro = Make.Add<CalneVelIntro>("CalneVelIntro");
        Transform t = intro.transform;
        intro.CalneVel = Make.Prefab("CalneVel").transform;
        Make.Art(intro);
        Fade("Fade", t);
        Fade("Fade2", t);
        Fade("Logo", t);
        Make.Add<TextMesh>("Text", t);
    }

    // Waits switched off; when the intro resets it, it goes from clear to opaque in 1 s.
    static void Fade(string name, Transform parent) {
        GameObject g = Make.Obj(name, parent);
        g.AddComponent<MeshRenderer>().material = Make.Material();
        Simple_Fade fade = g.AddComponent<Simple_Fade>();
        fade.active = false;
        fade.start = 0f;
        fade.end = 1f;
        fade.alphaSpeed = 1f;
    }
}
