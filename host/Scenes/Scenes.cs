// The scenes the host can build, by name. Each scene is one file with a Build method that makes only
// what the game's code looks up; Register wraps each so the objects every scene starts with come first.
using System;
using UnityEngine;

public static class Scenes {

    public static void Register() {
        Add("Intro", IntroScene.Build);
        Add("ControllerRecommended", ControllerRecommendedScene.Build);
        Add("MainMenu", MainMenuScene.Build);
        Add("Website_GreenlightGif", Website_GreenlightGifScene.Build);
        Add("Website_HeroFollowers", Website_HeroFollowersScene.Build);
        Add("UIHelpers", UIHelpersScene.Build);
        Add("Overmap", OvermapScene.Build);
        Add("GameScene", GameScene.Build);
        // Loaded on the campaign map, when a node is set up.
        Maps.Register();
    }

    static void Add(string name, Action build) {
        EngineLoop.scenes[name] = () => {
            Common();
            build();
        };
    }

    // Objects at the top of every scene.
    static void Common() {
        Make.Add<Dont_Destroy_Creator>("Dont_Destroy_Creator");
        EngineLoop.resources["Sounds/"] = () => Make.Clip();
        EngineLoop.resources["Music/"] = () => Make.Clip();
    }
}
