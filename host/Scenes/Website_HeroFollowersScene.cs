// Scene "Website_HeroFollowers" (a promo still that nothing loads by name): the hero part sheets, the
// camera that renders into a texture and saves it once as RenderTextureSpriteSheet.png in the
// working folder, framing them all, the hero, and a row each of minions and archers behind him and
// shielders facing him.
using UnityEngine;

public static class Website_HeroFollowersScene {

    public static void Build() {
        Make.HeroArt();
        Camera cam = Make.Add<Camera>("Main Camera");
        cam.transform.position = new Vector3(-20f, 5f, -10f);
        cam.orthographicSize = 70f;
        cam.targetTexture = new RenderTexture(512, 512, 24);
        cam.gameObject.AddComponent<RenderTextureToPNG>();

        Transform t = Make.Add<Website_HeroFollowers>("Website_HeroFollowers").transform;
        Make.Skeleton("HeroSkeleton", t);
        Row("Minions", t, -40f);
        Row("Arrows", t, -80f);
        Row("Shielders", t, 40f);
    }

    // Three units in a column at x.
    static void Row(string name, Transform parent, float x) {
        Transform row = Make.Obj(name, parent).transform;
        for (int i = 0; i < 3; i++) {
            Make.Skeleton(name + i, row).transform.localPosition = new Vector3(x, 30f - 30f * i);
        }
    }
}
