// Scene "GameScene" (a battle): the art registry with the speech-text prefab, the main camera with
// its effects camera, the UI camera and canvas with the battle windows, the path grid, then
// GameHandler with its children, prefabs and the player's knight, and the stopped-spot probe.
// The fade, the cinematic bars and the canvas wake before GameHandler, which uses them while it
// builds the battle; Window_Reinforcements wakes after it, since GameHandler clears the listeners.
// Also the battle map prefab of the opening tutorial, "Maps/pfMap_Tutorial", loaded when the
// tutorial node is set up.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene {

    // Layers of the map areas (seen by MapAreas' camera) and of the units' stopped markers (seen by
    // the CameraMap probe, red for enemies and green for friendlies).
    const int LayerAreas = 10;
    const int LayerStopped = 11;
    const int LayerObstacles = 8;

    public static void Build() {
        SpriteHolder spriteHolder = Make.Art(Make.Add<SpriteHolder>("SpriteHolder"));
        Make.KeySprites(spriteHolder);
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
        Make.Obj("WallContainer", handler);
        Transform mapAreasContainer = EngineLoop.Complete(Make.Obj("MapAreas", handler)).transform;
        Camera mapAreasCamera = Make.Add<Camera>("Camera", mapAreasContainer);
        mapAreasCamera.orthographicSize = 1f;
        mapAreasCamera.cullingMask = 1 << LayerAreas;
        gameHandler.mapAreas = mapAreasCamera.gameObject.AddComponent<MapAreas>();
        gameHandler.mapAreas.whiteMat = Make.Material();
        EngineLoop.Complete(Make.Obj("Specials", handler));
        Make.Add<Camera>("CameraMapRender", handler);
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
        gameHandler.m_pfObject_Trap = Prefab<Object_Trap>("pfObject_Trap");
        gameHandler.m_pfObject_TurretProjectile = Prefab<Object_TurretProjectile>("pfObject_TurretProjectile");
        gameHandler.m_pfObject_MiniTurretProjectile = Prefab<Object_MiniTurretProjectile>("pfObject_MiniTurretProjectile");
        gameHandler.m_pfObject_Guided_Drone = Prefab<Object_Guided_Drone>("pfObject_Guided_Drone");

        Player player = Make.Add<Player>("Player");
        Make.Obj("Body", player.transform).transform.localScale = new Vector3(10f, 10f, 1f);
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
        Make.Obj("Body", g.transform).transform.localScale = new Vector3(10f, 10f, 1f);
        SpriteRenderer stopped = Make.Add<SpriteRenderer>("VisualUnit_Stopped", g.transform);
        stopped.gameObject.layer = LayerStopped;
        stopped.sprite = UnityEngine.Sprite.Create(Make.Texture(), new Rect(0, 0, 4, 4), new Vector2(.5f, .5f), .5f);
        stopped.color = typeof(Enemy).IsAssignableFrom(typeof(TUnit)) ? new Color(1f, 0f, 0f) : new Color(0f, 1f, 0f);
        return g.transform;
    }

    // The opening tutorial's castle: a corridor between two walls runs north from the throne room
    // (the player starts at 0,300) past the courtyard battle, walled off to its west, to the way
    // out at 0,1090.
    public static UnityEngine.Object MapTutorial() {
        GameObject map = EngineLoop.Complete(Make.Prefab("pfMap_Tutorial"));
        Transform info = Make.Obj("Info", map.transform).transform;
        Point("HQ_Attacker", info, 0, 200);
        Point("HQ_Defender", info, 0, 1050);
        Point("AttackerStart", info, 0, 300);
        Point("DefenderStart", info, 0, 1050);
        Point("MapAreas_Min", info, -300, 100);
        Point("MapAreas_Max", info, 300, 1200);

        Transform walls = Make.Obj("WallContainer", map.transform).transform;
        Wall(walls, -70, 650, 20, 1100);
        Wall(walls, 70, 650, 20, 900);

        Transform areas = Make.Obj("MapAreas", map.transform).transform;
        Area("HQ_Attacker", areas, -50, 150, 50, 290);
        Area("HQ_Defender", areas, -50, 950, 50, 1150);
        Transform special = Make.Obj("SpecialAreas", areas).transform;
        Area("Courtyard", special, -280, 550, -100, 900);
        Area("ThroneRoom", special, -50, 150, 50, 290);
        Area("CourtyardPassage", special, -50, 300, 50, 700);
        Area("Outside", special, -50, 950, 50, 1150);
        return map;
    }

    static void Point(string name, Transform parent, float x, float y) {
        Make.Obj(name, parent).transform.localPosition = new Vector3(x, y);
    }

    static void Wall(Transform parent, float x, float y, float width, float height) {
        // Complete: a wall is no building (projectiles ask).
        BoxCollider2D wall = EngineLoop.Complete(Make.Obj("Wall", parent)).AddComponent<BoxCollider2D>();
        wall.gameObject.layer = LayerObstacles;
        wall.transform.localPosition = new Vector3(x, y);
        wall.size = new Vector2(width, height);
    }

    // An area: a group holding one rectangle mesh on the areas' layer.
    static void Area(string name, Transform parent, float minX, float minY, float maxX, float maxY) {
        Transform group = EngineLoop.Complete(Make.Obj(name, parent)).transform;
        GameObject mesh = Make.Obj("Area", group);
        mesh.layer = LayerAreas;
        mesh.AddComponent<MeshRenderer>();
        mesh.AddComponent<MeshFilter>().mesh.vertices = new Vector3[] {
            new Vector3(minX, minY), new Vector3(minX, maxY), new Vector3(maxX, maxY), new Vector3(maxX, minY)
        };
    }
}
