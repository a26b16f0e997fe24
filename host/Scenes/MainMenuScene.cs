// Scene "MainMenu": the art registry (a blank key-cap sprite per KeyCode name), the menu windows on a
// canvas (all active at load and built before MainMenuHandler, so their Awake runs first; Options,
// QuestionDialog and RebindKey hide themselves, the handler hides the rest), the version labels, the
// logo, the two armies and the cross-promo widget with the textures it loads.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class MainMenuScene {

    public static void Build() {
        EngineLoop.resources["CalneVelWidget/"] = () => Make.Texture();

        Make.KeySprites(Make.Art(Make.Add<SpriteHolder>("SpriteHolder")));

        Transform canvas = Make.UI<Canvas>("Canvas").transform;
        Make.UI<Window_QuestionDialog>("Window_QuestionDialog", canvas);
        Window_Options options = Make.UI<Window_Options>("Window_Options", canvas);
        options.pfWindow_Options_Item = Item("pfWindow_Options_Item");
        options.window_RebindKey = Make.UI<Window_RebindKey>("Window_RebindKey", canvas);
        Window_PressAnyButton pressAnyButton = Make.UI<Window_PressAnyButton>("Window_PressAnyButton", canvas);
        pressAnyButton.widget = Make.UI<RectTransform>("Widget", pressAnyButton.transform);
        Window_MainMenu mainMenu = Make.UI<Window_MainMenu>("Window_MainMenu", canvas);
        Window_LoadGame loadGame = Make.UI<Window_LoadGame>("Window_LoadGame", canvas);
        loadGame.pfWindow_LoadGame_Item = Item("pfWindow_LoadGame_Item");
        Window_ReviewMessage reviewMessage = Make.UI<Window_ReviewMessage>("Window_ReviewMessage", canvas);
        Window_Play play = Make.UI<Window_Play>("Window_Play", canvas);
        Window_Credits credits = Make.UI<Window_Credits>("Window_Credits", canvas);
        Make.UI<Window_Controls>("Window_Controls", canvas);
        Make.UI<Window_Version>("Window_Version", canvas);
        Make.UI<CalneVelWidget>("CalneVelWidget", canvas);
        Text versionText = Make.UI<Text>("Version", canvas);

        reviewMessage.worldLogo = Make.Add<LogoAnimUpDown>("Logo").gameObject;
        Make.Add<MainMenu_ArmiesAnim>("ArmyRed").red = true;
        Make.Add<MainMenu_ArmiesAnim>("ArmyBlue");

        MainMenuHandler handler = Make.Add<MainMenuHandler>("MainMenuHandler");
        handler.window_PressAnyButton = pressAnyButton;
        handler.window_MainMenu = mainMenu;
        handler.window_LoadGame = loadGame;
        handler.window_Options = options;
        handler.window_ReviewMessage = reviewMessage;
        handler.window_Play = play;
        handler.window_Credits = credits;
        handler.versionText = versionText;
    }

    // A list-row prefab (its Text and Background or Image children come as placeholders).
    static Transform Item(string name) {
        GameObject g = Make.Prefab(name);
        g.AddComponent<RectTransform>();
        return g.transform;
    }
}
