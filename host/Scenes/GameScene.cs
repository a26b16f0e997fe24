// Scene "GameScene" (a battle): the art registry with the speech-text prefab, the main camera with
// its effects camera, the UI camera and canvas with the battle windows, the path grid, then
// GameHandler with its children, prefabs and the player's knight, and the stopped-spot probe.
// The fade, the cinematic bars and the canvas wake before GameHandler, which uses them while it
// builds the battle; Window_Reinforcements wakes after it, since GameHandler clears the listeners.
// The battle maps are in Maps.cs.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene {

    // Layer of the units' stopped markers (seen by the CameraMap probe, red for enemies and green
    // for friendlies).
    const int LayerStopped = 11;

    public static void Build() {
        SpriteHolder spriteHolder = Make.Add<SpriteHolder>("SpriteHolder");
        // The mask over knights' portraits in the reinforcements list.
        spriteHolder.overmapTexture_BodyMask = Make.Texture(256, 256);
        // The campaign map's regions: a castle taken in battle tints their overlay anew.
        OvermapScene.RegionTextures(spriteHolder);
        Make.Art(spriteHolder);
        Make.KeySprites(spriteHolder);
        spriteHolder.materials = new Material[] {
            Minimap("MinimapOrange", 1f, .5f, 0f), Minimap("MinimapBlue", 0f, .4f, 1f), Minimap("MinimapGrey", .5f, .5f, .5f), Minimap("MinimapYellow", 1f, 1f, 0f)
        };
        GameObject effectText = Make.Prefab("pfEffect_Text");
        effectText.AddComponent<TextMesh>();
        effectText.AddComponent<Effect_Text>();
        spriteHolder.t_pfEffect_Text = effectText.transform;

        Camera mainCamera = Make.Add<Camera>("Main Camera");
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        Camera effectsCamera = Make.Add<Camera>("EffectsCamera", mainCamera.transform);
        Make.Add<SpriteRenderer>("EffectsCamera_Background", effectsCamera.transform);

        Transform ui = Make.Obj("UI").transform;
        Camera uiCamera = Make.Add<Camera>("UICamera", ui);
        Transform canvas = Make.UI<Canvas>("UICanvas", ui).transform;
        canvas.gameObject.AddComponent<UICanvas>();
        Make.UI<Window_FadeToBlack>("Window_FadeToBlack", canvas);
        Make.UI<Window_CinematicBars>("Window_CinematicBars", canvas);
        Transform tutorial = Make.UI<Window_Tutorial>("Window_Tutorial", canvas).transform;
        foreach (string state in Enum.GetNames(typeof(Window_Tutorial.State))) {
            // Each panel shows its name; the panels' art is missing.
            if (state != "None") Make.UI<Text>(state, tutorial).text = state;
        }
        Window_ObjectiveArrow objectiveArrow = Make.UI<Window_ObjectiveArrow>("Window_ObjectiveArrow", canvas);
        objectiveArrow.uiCamera = uiCamera;
        objectiveArrow.pfWindow_ObjectiveArrow_Single = UIPrefab("pfWindow_ObjectiveArrow_Single");
        objectiveArrow.pfWindow_ObjectiveArrow_Single.gameObject.AddComponent<Window_ObjectiveArrow_Single>();
        Make.UI<Window_Combo>("Window_Combo", canvas).pfWindow_Combo_Item = UIPrefab("pfWindow_Combo_Item");
        Make.UI<Window_Info>("Window_Info", canvas);
        Make.UI<Window_Minimap>("Window_Minimap", canvas);

        AstarPath astarPath = Make.Add<AstarPath>("AstarPath");
        Make.Add<PathfindingSetMultithreading>("PathfindingSetMultithreading").astarPath = astarPath;

        GameHandler gameHandler = Make.Add<GameHandler>("GameHandler");
        Transform handler = gameHandler.transform;
        EngineLoop.Complete(Make.Obj("WallContainer", handler));
        Transform mapAreasContainer = EngineLoop.Complete(Make.Obj("MapAreas", handler)).transform;
        Camera mapAreasCamera = Make.Add<Camera>("Camera", mapAreasContainer);
        mapAreasCamera.orthographicSize = 1f;
        mapAreasCamera.cullingMask = 1 << Maps.LayerAreas;
        gameHandler.mapAreas = mapAreasCamera.gameObject.AddComponent<MapAreas>();
        gameHandler.mapAreas.whiteMat = Make.Material();
        EngineLoop.Complete(Make.Obj("Specials", handler));
        Camera cameraMapRender = Make.Add<Camera>("CameraMapRender", handler);
        gameHandler.HeroCircle = Make.Obj("HeroCircle").transform;
        gameHandler.astarPath = astarPath;
        gameHandler.m_pfEnemy_Minion = Soldier<Enemy_Minion, UnitAnimation_Minion>("pfEnemy_Minion", Unit.Type.Minion);
        gameHandler.m_pfEnemy_Arrow = Soldier<Enemy_Arrow, UnitAnimation_Arrow>("pfEnemy_Arrow", Unit.Type.Arrow);
        gameHandler.m_pfEnemy_Shielder = Soldier<Enemy_Shielder, UnitAnimation_Shielder>("pfEnemy_Shielder", Unit.Type.Shielder);
        gameHandler.m_pfEnemy_Stunner = Soldier<Enemy_Stunner, UnitAnimation_Stunner>("pfEnemy_Stunner", Unit.Type.Stunner);
        gameHandler.m_pfEnemy_Trapper = Soldier<Enemy_Trapper, UnitAnimation_Trapper>("pfEnemy_Trapper", Unit.Type.Trapper);
        gameHandler.m_pfEnemy_Cart = Soldier<Enemy_Cart, UnitAnimation_Cart>("pfEnemy_Cart", Unit.Type.Cart);
        gameHandler.m_pfFriendly_Minion = Soldier<Friendly_Minion, UnitAnimation_FMinion>("pfFriendly_Minion", Unit.Type.FMinion);
        gameHandler.m_pfFriendly_Arrow = Soldier<Friendly_Arrow, UnitAnimation_FArrow>("pfFriendly_Arrow", Unit.Type.FArrow);
        gameHandler.m_pfFriendly_Shielder = Soldier<Friendly_Shielder, UnitAnimation_FShielder>("pfFriendly_Shielder", Unit.Type.FShielder);
        gameHandler.m_pfFriendly_Stunner = Soldier<Friendly_Stunner, UnitAnimation_FStunner>("pfFriendly_Stunner", Unit.Type.FStunner);
        gameHandler.m_pfFriendly_Trapper = Soldier<Friendly_Trapper, UnitAnimation_FTrapper>("pfFriendly_Trapper", Unit.Type.FTrapper);
        gameHandler.m_pfObject_Arrow = Prefab<Object_Arrow>("pfObject_Arrow");
        // The arrow's trigger: a shield it flies into is told.
        gameHandler.m_pfObject_Arrow.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        gameHandler.m_pfObject_Trap = Prefab<Object_Trap>("pfObject_Trap");
        gameHandler.m_pfObject_TurretProjectile = Prefab<Object_TurretProjectile>("pfObject_TurretProjectile");
        gameHandler.m_pfObject_MiniTurretProjectile = Prefab<Object_MiniTurretProjectile>("pfObject_MiniTurretProjectile");
        gameHandler.m_pfObject_Guided_Drone = Prefab<Object_Guided_Drone>("pfObject_Guided_Drone");
        gameHandler.m_pfBuilding_OutpostTent = Prefab<Building_OutpostTent>("pfBuilding_OutpostTent");
        gameHandler.m_pfBuilding_Turret = Prefab<Building_Turret>("pfBuilding_Turret");
        gameHandler.m_pfBuilding_Convoy = Prefab<Building_Convoy>("pfBuilding_Convoy");
        gameHandler.m_pfBuilding_Gate_L = Gate("pfBuilding_Gate_L", 40f);
        gameHandler.m_pfBuilding_Gate_R = Gate("pfBuilding_Gate_R", 40f);
        gameHandler.m_pfBuilding_Gate_Double = Gate("pfBuilding_Gate_Double", 80f);
        gameHandler.m_pfBuilding_House_1 = House("pfBuilding_House_1");
        gameHandler.m_pfBuilding_House_2 = House("pfBuilding_House_2");
        gameHandler.m_pfBuilding_House_3 = House("pfBuilding_House_3");
        gameHandler.m_pfHero = Knight();

        Player player = Make.Add<Player>("Player");
        Make.Obj("Body", player.transform);
        gameHandler.PlayerInstance = player;

        Camera cameraMap = Make.Add<Camera>("CameraMap");
        cameraMap.orthographicSize = 25.6f;
        cameraMap.cullingMask = 1 << LayerStopped;
        cameraMap.gameObject.AddComponent<CameraMap>();

        Window_Reinforcements reinforcements = Make.UI<Window_Reinforcements>("Window_Reinforcements", canvas);
        reinforcements.pfWindow_Reinforcements_HeroFriendly = UIPrefab("pfWindow_Reinforcements_HeroFriendly");
        reinforcements.pfWindow_Reinforcements_HeroEnemy = UIPrefab("pfWindow_Reinforcements_HeroEnemy");
        reinforcements.pfWindow_Reinforcements_RoamerFriendly = UIPrefab("pfWindow_Reinforcements_RoamerFriendly");
        reinforcements.pfWindow_Reinforcements_RoamerEnemy = UIPrefab("pfWindow_Reinforcements_RoamerEnemy");

        // The battle map: an 800-wide map picture seen through the map render camera.
        Window_Map map = Make.UI<Window_Map>("Window_Map", canvas);
        map.cameraUI = uiCamera;
        map.cameraMap = cameraMapRender;
        map.cameraMapGameObject = cameraMapRender.gameObject;
        Make.UI<RectTransform>("MapBackground", Make.UI<RectTransform>("Map", map.transform)).sizeDelta = new Vector2(800f, 800f);

        Make.UI<Window_MapResults>("Window_MapResults", canvas).pfWindow_MapResults_Hero = UIPrefab("pfWindow_MapResults_Hero");

        // The pause menu with its options and the question it asks before quitting.
        Make.UI<Window_QuestionDialog>("Window_QuestionDialog", canvas);
        Window_Options options = Make.UI<Window_Options>("Window_Options", canvas);
        options.pfWindow_Options_Item = UIPrefab("pfWindow_Options_Item");
        options.window_RebindKey = Make.UI<Window_RebindKey>("Window_RebindKey", canvas);
        Make.UI<Window_GameMenu>("Window_GameMenu", canvas).window_Options = options;
    }

    static Material Minimap(string name, float r, float g, float b) {
        Material material = Make.Material();
        material.name = name;
        material.color = new Color(r, g, b);
        return material;
    }

    // A castle gate: the building and the obstacle that closes its part of the wall, 20 deep.
    static Transform Gate(string name, float width) {
        Transform gate = Prefab<Building_Gate>(name);
        gate.gameObject.layer = Maps.LayerObstacles;
        gate.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(width, 20f);
        return gate;
    }

    // A house: an obstacle 30 wide, walked around.
    static Transform House(string name) {
        GameObject house = EngineLoop.Complete(Make.Prefab(name));
        house.layer = Maps.LayerObstacles;
        house.AddComponent<BoxCollider2D>().size = new Vector2(30f, 30f);
        return house.transform;
    }

    // A knight: the hero, its animation bridge, the path walker and a 10-unit body.
    static Transform Knight() {
        GameObject g = Make.Prefab("pfHero");
        g.AddComponent<Hero>();
        g.AddComponent<UnitAnimation_Hero>();
        g.AddComponent<UnitWalker>();
        g.AddComponent<Seeker>();
        Make.Obj("Body", g.transform);
        return g.transform;
    }

    static Transform UIPrefab(string name) {
        GameObject g = Make.Prefab(name);
        g.AddComponent<RectTransform>();
        return g.transform;
    }

    static Transform Prefab<T>(string name) where T : Component {
        GameObject g = Make.Prefab(name);
        g.AddComponent<T>();
        return g.transform;
    }

    // A soldier: the unit, its animation bridge, the path walker, a 10-unit body and the stopped
    // marker, 8 units wide, in its side's colour.
    static Transform Soldier<TUnit, TAnimation>(string name, Unit.Type type) where TUnit : Unit where TAnimation : UnitAnimation_Base {
        GameObject g = Make.Prefab(name);
        g.AddComponent<TUnit>().type = type;
        g.AddComponent<TAnimation>();
        g.AddComponent<UnitWalker>();
        g.AddComponent<Seeker>();
        Make.Obj("Body", g.transform);
        SpriteRenderer stopped = Make.Add<SpriteRenderer>("VisualUnit_Stopped", g.transform);
        stopped.gameObject.layer = LayerStopped;
        stopped.sprite = Make.Sprite(4, 4, .5f);
        stopped.color = typeof(Enemy).IsAssignableFrom(typeof(TUnit)) ? new Color(1f, 0f, 0f) : new Color(0f, 1f, 0f);
        return g.transform;
    }
}
