// Scene "ControllerRecommended": the card, with the black image its handler fades.
using UnityEngine;
using UnityEngine.UI;

public static class ControllerRecommendedScene {

    public static void Build() {
        Canvas canvas = Make.UI<Canvas>("Canvas");
        ControllerRecommendedHandler handler = Make.Add<ControllerRecommendedHandler>("ControllerRecommendedHandler");
        handler.blackImage = Make.UI<Image>("Black", canvas.transform);
    }
}
