// Scene "UIHelpers" (an example that nothing loads: no scene of the game holds these helpers): a
// canvas with a draggable panel, a toggle button and a button that shows its Over child on hover.
using UnityEngine;
using UnityEngine.UI;

public static class UIHelpersScene {

    public static void Build() {
        Canvas canvas = Make.UI<Canvas>("Canvas");
        Button_Drag drag = Make.UI<Button_Drag>("Drag", canvas.transform);
        drag.dragger = drag.GetComponent<RectTransform>();
        drag.myCanvas = canvas;

        Button_Toggle toggle = Make.UI<Button_Toggle>("Toggle", canvas.transform);
        toggle.ToggledImage = toggle.gameObject.AddComponent<Image>();
        toggle.ToggledSprite = Make.Sprite();
        toggle.UntoggledSprite = Make.Sprite();

        Button_UI hover = Make.UI<Button_UI>("Hover", canvas.transform);
        Make.UI<Text>("Over", hover.transform).gameObject.SetActive(false);
        hover.gameObject.AddComponent<Button_UI_AddOver>();
    }
}
