/*
 * Runs a scripted tutorial level as a state machine kept in static fields. Init checks the current
 * overmap node, looks up the map areas, creates the unit lists and registers Event_Callback. The
 * First_Tick_Late event stages the opening scene with friendly units, timed dialogue and a first
 * enemy wave, and enters WaitingForFirstAttack once an enemy comes near the player. After that,
 * Update must run each frame: it polls input or player position for the current state and calls
 * NextState, which does the transition work and moves state one step down the enum. The
 * Combo_Complete event advances the combo step instead.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/*
 * GameState in which the game is in
 * */
public static class GameState_Tutorial {

    /// <summary>
    /// Declaration order matters: NextState always moves to the next value, and CanOpenComboWindow
    /// compares with &gt;=, so inserting a value before WaitingForComboWindow changes which states
    /// allow the combo window.
    /// </summary>
    public enum State {
        Init,

        WaitingForFirstAttack,
        DefeatFirstWave,
        MoveToCourtyard,
        SpawnComboTargets,
        WaitingForComboWindow,
        WaitingForCorrectCombo,
        HeadingToExit,
        HeadingToExit_Auto,
        FadeToBlack,
    }

    /// <summary>
    /// Set only by Init; while false, Update returns at once, so non-tutorial nodes skip all of
    /// this logic.
    /// </summary>
    public static bool active;
    /// <summary>
    /// Looked up by key from MapAreas.specialAreasDic in Init; of these areas, only courtyardArea
    /// is read again here, by GetSpawnInfo.
    /// </summary>
    public static List<Vector3> courtyardArea;
    public static List<Vector3> areaThroneRoom;
    public static List<Vector3> areaCourtyardPassage;
    public static List<Vector3> areaOutside;
    /// <summary>
    /// Units registered through UnitSpawned and pruned on UnitDied, kept apart from the scripted
    /// units in tempEnemyList and tempFriendlyList.
    /// </summary>
    public static List<Unit> enemyList;
    public static List<Unit> friendlyList;
    public static State state;
    /// <summary>
    /// Reused for each scripted wave: NextState clears and refills it, Update checks its deaths,
    /// and SpawnComboTargets measures distance to its first entry.
    /// </summary>
    private static List<Unit> tempEnemyList;
    private static List<Unit> tempFriendlyList;

    /// <summary>
    /// The first friendly minion; it carries the dialogue text unitFirstEffectText, which is
    /// parented to its transform so the text follows it.
    /// </summary>
    private static Unit unitFirst;
    private static Effect_Text unitFirstEffectText;

    /// <summary>
    /// Must run before Update. On a non-tutorial node it only clears active, and the lists keep
    /// whatever they held before; a missing area key makes the dictionary lookup throw.
    /// </summary>
    public static void Init() {
        if (GameHandler.overmapNode.type == OvermapNode.Type.Tutorial) {
            active = true;
            state = State.Init;
            courtyardArea = MapAreas.specialAreasDic["Courtyard"];
            areaThroneRoom = MapAreas.specialAreasDic["ThroneRoom"];
            areaCourtyardPassage = MapAreas.specialAreasDic["CourtyardPassage"];
            areaOutside = MapAreas.specialAreasDic["Outside"];
            friendlyList = new List<Unit>();
            enemyList = new List<Unit>();
            Window_CinematicBars.Show(0f, Window_CinematicBars.State.Show);
            Window_FadeToBlack.Show(0f, 0f, 1f);

            // The listener is only registered on tutorial nodes, so the scripted scene and the
            // death bookkeeping never run elsewhere.
            Event_Speaker.Add_Listener(Event_Callback, nameof(GameState_Tutorial));
        } else {
            active = false;
        }
    }

    static void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
            // Controls are disabled, and five friendly units spawn at y 450 to 470 and walk down
            // to y 310 to 320. They use Manual behaviour with target finding stopped, so they hold
            // position until the first enemy comes near.
            case Event_Trigger.First_Tick_Late:
                GameHandler.activeControls = false;
                Window_Minimap.Hide();
                Window_Info.HideReinforcements();
                Window_FadeToBlack.Show(1f, 1f, 0f);

                tempFriendlyList = new List<Unit>();
                Unit unit = GameHandler.instance.SpawnUnit(Unit.Type.FMinion, new Vector3(0, 450), Unit.BehaviourType.Manual);
                tempFriendlyList.Add(unit);
                unit.SetStopFindTarget(true);
                unit.SetIgnoreTargetsBehindWalls(true);
                // 10000 health keeps the unit that carries the dialogue text alive through the
                // whole scene.
                unit.SetHealth(10000); // So it doesn't die lol
                unit.DestroySquadIcon();
                unitFirst = unit;
                unit.MoveTo(new Vector3(0, 320));
                unit = GameHandler.instance.SpawnUnit(Unit.Type.FShielder, new Vector3(10, 450), Unit.BehaviourType.Manual);
                tempFriendlyList.Add(unit);
                unit.SetStopFindTarget(true);
                unit.SetIgnoreTargetsBehindWalls(true);
                unit.DestroySquadIcon();
                unit.MoveTo(new Vector3(10, 315));
                unit = GameHandler.instance.SpawnUnit(Unit.Type.FShielder, new Vector3(-10, 450), Unit.BehaviourType.Manual);
                tempFriendlyList.Add(unit);
                unit.SetStopFindTarget(true);
                unit.SetIgnoreTargetsBehindWalls(true);
                unit.DestroySquadIcon();
                unit.MoveTo(new Vector3(-10, 315));
                unit = GameHandler.instance.SpawnUnit(Unit.Type.FMinion, new Vector3(-20, 470), Unit.BehaviourType.Manual);
                tempFriendlyList.Add(unit);
                unit.SetStopFindTarget(true);
                unit.SetIgnoreTargetsBehindWalls(true);
                unit.DestroySquadIcon();
                unit.MoveTo(new Vector3(-20, 310));
                unit = GameHandler.instance.SpawnUnit(Unit.Type.FMinion, new Vector3(20, 470), Unit.BehaviourType.Manual);
                tempFriendlyList.Add(unit);
                unit.SetStopFindTarget(true);
                unit.SetIgnoreTargetsBehindWalls(true);
                unit.DestroySquadIcon();
                unit.MoveTo(new Vector3(20, 310));

                // After 0.1 s each friendly unit is forced into its Idle animation.
                FunctionTimer.NewTimer(() => {
                    foreach (Unit friendlyUnit in tempFriendlyList) {
                        friendlyUnit.PlayAnimForced(myNameSpace.UnitAnimType.Idle);
                    }
                }, .1f);

                Player.instance.b_Invulnerable = true;
                // The text spawns at offset (4, -1) from unitFirst and is parented to it. Its
                // first line appears after 0.8 s, and the wave line after 6 s.
                unitFirstEffectText = Object.Instantiate(SpriteHolder.instance.t_pfEffect_Text, unitFirst.GetPosition() + new Vector3(4, -1), Quaternion.identity).gameObject.GetComponent<Effect_Text>();
                unitFirstEffectText.transform.parent = unitFirst.GetTransform();
                FunctionTimer.NewTimer(() => {
                    unitFirstEffectText.Setup("Sire! They're about to break through!");
                }, .8f);

                tempEnemyList = new List<Unit>();
                FunctionTimer.NewTimer(() => {
                    unitFirstEffectText.Setup("Here they come!");
                    // Spawn enemy first wave
                    for (int i = 0; i < 4; i++) {
                        unit = GameHandler.instance.SpawnUnit(Unit.Type.Minion, new Vector3(Random.Range(-25, 25), Random.Range(450, 470)), Unit.BehaviourType.Manual);
                        unit.SetIgnoreTargetsBehindWalls(true);
                        unit.MoveTo(new Vector3(0, 300f));
                        unit.SetHealth(10);
                        unit.DestroySquadIcon();
                        tempEnemyList.Add(unit);
                    }
                    // Runs every frame until it returns true. It picks the nearest first-wave
                    // enemy within 40 units of the player; for example, enemies at 30 and 35 give
                    // the one at 30, and one at 45 is ignored, so polling continues.
                    FunctionUpdater.NewFunc(() => {
                        Unit closestFirstWaveEnemy = null;
                        float closestEnemyMinDistance = 40f;
                        foreach (Unit firstWaveEnemy in tempEnemyList) {
                            if (Vector3.Distance(Player.instance.GetPosition(), firstWaveEnemy.GetPosition()) > closestEnemyMinDistance) continue;
                            if (closestFirstWaveEnemy == null) {
                                closestFirstWaveEnemy = firstWaveEnemy;
                                continue;
                            }
                            if (Vector3.Distance(Player.instance.GetPosition(), firstWaveEnemy.GetPosition()) < Vector3.Distance(Player.instance.GetPosition(), closestFirstWaveEnemy.GetPosition())) {
                                closestFirstWaveEnemy = firstWaveEnemy;
                            }
                        }
                        // Once an enemy is close, the friendlies resume targeting, time is slowed
                        // by a TimeScaleManager effect, controls return, and the camera zooms to
                        // 50 and follows that enemy 5 units below it. NextState undoes the
                        // slow-down, zoom and follow on the first attack.
                        if (closestFirstWaveEnemy != null) {
                            unitFirstEffectText.Setup("");
                            foreach (Unit friendlyUnit in tempFriendlyList) {
                                friendlyUnit.SetStopFindTarget(false);
                            }

                            TimeScaleManager.AddEffect(TimeScaleManager.Effect.Tutorial_WaitingForFirstAttack);
                            Window_Tutorial.Show(Window_Tutorial.State.MinionDamage);
                            Window_Tutorial.Show(Window_Tutorial.State.Controls);
                            GameHandler.activeControls = true;
                            GameHandler.SetCameraMoveSpeedModifier(2f);
                            GameHandler.SetZoom(50f);
                            GameHandler.GetCameraFollowPosition = () => closestFirstWaveEnemy.GetPosition() + new Vector3(0, -5);
                            state = State.WaitingForFirstAttack;
                            return true;
                        }

                        return false;
                    }, "");
                }, 6f);
                // The cinematic bars start hiding over 1 s at the same 6 s mark as the enemy wave.
                FunctionTimer.NewTimer(() => {
                    Window_CinematicBars.Show(1f, Window_CinematicBars.State.Hide);
                }, 6f);
                // Faces the player upward, toward the incoming enemies.
                Player.instance.SetLastMovementVector(new Vector3(0, 1));
                Player.instance.PlayAnim(new Vector3(0, 1), myNameSpace.UnitAnimType.Idle);
                break;

            case Event_Trigger.Time_Tick:

                break;
            // Removes the unit from both lists. List.Remove on a unit that is not there just
            // returns false, so the unit's side does not need checking.
            case Event_Trigger.UnitDied:
                Unit unit1 = (Unit)obj;
                enemyList.Remove(unit1);
                friendlyList.Remove(unit1);
                break;
            // A completed combo only counts while the tutorial waits for it; at any other time it
            // is ignored.
            case Event_Trigger.Combo_Complete:
                if (state == State.WaitingForCorrectCombo) {
                    NextState();
                }
                break;
        }
    }

    /// <summary>
    /// Each case only tests the current state's exit condition; NextState does the actual
    /// transition work.
    /// </summary>
    public static void Update() {
        if (!active) return;
        switch (state) {
            case State.WaitingForFirstAttack:
                // Only the Attack_X action ends this step; CanUseAttack rejects every other attack
                // button meanwhile.
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) {
                    NextState();
                }
                break;
            case State.DefeatFirstWave:
                // Every unit in tempEnemyList must be dead. An empty list counts as defeated.
                bool defeated = true;
                foreach(Unit unit in tempEnemyList) {
                    if (!unit.IsDead()) {
                        defeated = false;
                        break;
                    }
                }
                if (defeated) {
                    NextState();
                }
                break;
            case State.MoveToCourtyard:
                // Advances once the player is within 65 units of the courtyard point (0, 745).
                if (Vector3.Distance(Player.instance.GetPosition(), new Vector3(0, 745)) < 65f) {
                    NextState();
                }
                break;
            case State.SpawnComboTargets:
                // Index 0 is the minion spawned at (0, 810) in the MoveToCourtyard transition, so
                // the list must be non-empty; the step ends within 30 units of it.
                if (Vector3.Distance(Player.instance.GetPosition(), tempEnemyList[0].GetPosition()) < 30f) {
                    NextState();
                }
                break;
            case State.WaitingForComboWindow:
                // The slow-down added on entering this state is removed before advancing.
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
                    TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Tutorial_WaitingForComboWindow);
                    NextState();
                }
                break;
            // Nothing is polled here; Event_Callback advances this state on Combo_Complete.
            case State.WaitingForCorrectCombo:

                break;
            case State.HeadingToExit:
                // At y 900 the player loses control and is walked forward automatically; at y 960
                // the fade starts.
                if (Player.instance.GetPosition().y >= 900) {
                    NextState();
                }
                break;
            case State.HeadingToExit_Auto:
                if (Player.instance.GetPosition().y >= 960) {
                    NextState();
                }
                break;
        }
    }

    /// <summary>
    /// During WaitingForFirstAttack only the X button may attack; in every other state all buttons
    /// are allowed.
    /// </summary>
    public static bool CanUseAttack(Player.GamepadButton button) {
        if (state == State.WaitingForFirstAttack) {
            return button == Player.GamepadButton.X;
        } else {
            return true;
        }
    }

    /// <summary>
    /// Each case does the exit work for the current state and sets the next one; in FadeToBlack the
    /// call does nothing.
    /// </summary>
    static void NextState() {
        switch (state) {

            case State.WaitingForFirstAttack:
                Window_Tutorial.Hide(Window_Tutorial.State.MinionDamage);
                GameHandler.SetCameraMoveSpeedModifier(1f);
                GameHandler.SetZoomReset();
                GameHandler.GetCameraFollowPosition = null;
                TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Tutorial_WaitingForFirstAttack);
                state = State.DefeatFirstWave;
                GameHandler.activeControls = true;
                break;
            case State.DefeatFirstWave:
                // The text prints with a 0.03 argument. The list is cleared, then ten enemies are
                // placed near x 0 from y 500 to 700, along the way to the courtyard.
                unitFirstEffectText.Setup("The castle is lost, we have to leave!", .03f);
                tempEnemyList.Clear();
                SpawnUnit(Unit.Type.Minion, new Vector3(0, 500), tempEnemyList);
                SpawnUnit(Unit.Type.Shielder, new Vector3(20, 520), tempEnemyList);
                SpawnUnit(Unit.Type.Shielder, new Vector3(-10, 540), tempEnemyList);
                SpawnUnit(Unit.Type.Shielder, new Vector3(10, 550), tempEnemyList);
                SpawnUnit(Unit.Type.Minion, new Vector3(0, 580), tempEnemyList);
                SpawnUnit(Unit.Type.Minion, new Vector3(0, 620), tempEnemyList);
                SpawnUnit(Unit.Type.Shielder, new Vector3(20, 640), tempEnemyList);
                SpawnUnit(Unit.Type.Shielder, new Vector3(-10, 660), tempEnemyList);
                SpawnUnit(Unit.Type.Shielder, new Vector3(10, 680), tempEnemyList);
                SpawnUnit(Unit.Type.Minion, new Vector3(0, 700), tempEnemyList);
                state = State.MoveToCourtyard;
                break;
            case State.MoveToCourtyard:
                // The player's position is captured once, so the seven new enemies at y 810 to 840
                // all walk to where the player stood. Controls stay off until the combo window is
                // opened.
                GameHandler.activeControls = false;
                Vector3 playerPos = Player.instance.GetPosition();
                tempEnemyList.Clear();
                SpawnUnit(Unit.Type.Minion, new Vector3(0, 810), tempEnemyList).MoveTo(playerPos);
                SpawnUnit(Unit.Type.Shielder, new Vector3(10, 820), tempEnemyList).MoveTo(playerPos);
                SpawnUnit(Unit.Type.Minion, new Vector3(-20, 810), tempEnemyList).MoveTo(playerPos);
                SpawnUnit(Unit.Type.Shielder, new Vector3(-10, 820), tempEnemyList).MoveTo(playerPos);
                SpawnUnit(Unit.Type.Minion, new Vector3(-20, 830), tempEnemyList).MoveTo(playerPos);
                SpawnUnit(Unit.Type.Minion, new Vector3(10, 840), tempEnemyList).MoveTo(playerPos);
                SpawnUnit(Unit.Type.Minion, new Vector3(-20, 810), tempEnemyList).MoveTo(playerPos);

                FunctionTimer.NewTimer(() => {
                    foreach(Unit unit in tempEnemyList) {
                        // Units that already died are skipped when forcing Idle after 0.1 s.
                        if(!unit.IsDead())
                            unit.PlayAnimForced(myNameSpace.UnitAnimType.Idle);
                    }
                }, .1f);

                Player.instance.PlayAnim(new Vector3(0, 1), myNameSpace.UnitAnimType.Idle);
                // The friendlies stop finding targets again while the combo lesson runs.
                foreach(Unit unit in tempFriendlyList) {
                    unit.SetStopFindTarget(true);
                }
                Window_Tutorial.Show(Window_Tutorial.State.ComboBarFull);
                state = State.SpawnComboTargets;
                break;
            case State.SpawnComboTargets:
                unitFirstEffectText.Setup("");
                Window_Tutorial.Show(Window_Tutorial.State.ComboBarFull_2);
                // Slows time until the ComboWindow button is pressed in Update.
                TimeScaleManager.AddEffect(TimeScaleManager.Effect.Tutorial_WaitingForComboWindow);
                state = State.WaitingForComboWindow;
                break;
            case State.WaitingForComboWindow:
                Window_Tutorial.Hide(Window_Tutorial.State.ComboBarFull);
                Window_Tutorial.Hide(Window_Tutorial.State.ComboBarFull_2);
                Window_Tutorial.Show(Window_Tutorial.State.ExecuteCombo);
                // Controls return so the player can enter the combo.
                GameHandler.activeControls = true;

                state = State.WaitingForCorrectCombo;

                break;
            case State.WaitingForCorrectCombo:
                Window_Tutorial.Hide(Window_Tutorial.State.ExecuteCombo);
                foreach (Unit unit in tempFriendlyList) {
                    unit.SetStopFindTarget(false);
                }
                unitFirstEffectText.Setup("Let's get out of here!");
                // The timer starts at 0, so the first frame already orders every living friendly
                // to (0, 1090), then again every 1 s. The updater returns false and never ends.
                float timer = 0f;
                FunctionUpdater.NewFunc(() => {
                    timer -= Time.deltaTime;
                    if(timer <= 0f) {
                        timer = 1f;
                        foreach(Unit unit in tempFriendlyList) {
                            if (!unit.IsDead())
                                unit.MoveTo(new Vector3(0, 1090f));
                        }
                    }
                    return false;
                }, "");
                // The arrow points at (0, 1090); its second delegate becomes true once state
                // reaches HeadingToExit_Auto.
                Window_ObjectiveArrow.SpawnArrow(() => new Vector3(0, 1090f), () => state == State.HeadingToExit_Auto);
                state = State.HeadingToExit;
                break;
            case State.HeadingToExit:
                Window_Tutorial.Hide(Window_Tutorial.State.Controls);
                GameHandler.activeControls = false;
                // With controls off, each frame moves the player up by movement speed times
                // deltaTime and plays the walk animation; this updater never returns true.
                FunctionUpdater.NewFunc(() => {
                    Player.instance.GetTransform().position = Player.instance.GetPosition() + new Vector3(0, GameState.playerInfo.GetMovementSpeed()) * Time.deltaTime;
                    Player.instance.PlayAnim(new Vector3(0, 1), myNameSpace.UnitAnimType.Walk);
                    return false;
                }, "");
                // The camera is pinned at the position captured here, so the player walks away
                // from it.
                Vector3 camPos = Player.instance.GetPosition();
                GameHandler.GetCameraFollowPosition = () => camPos;
                state = State.HeadingToExit_Auto;
                break;
            case State.HeadingToExit_Auto:

                // After 3.5 s, 0.5 s beyond the 3 s fade, the tutorial is marked complete and the
                // Overmap scene loads.
                Window_FadeToBlack.Show(3f, 0f, 1f);
                FunctionTimer.NewTimer(() => {
                    GameState.TutorialComplete();
                    Loader.Load("Overmap");
                }, 3.5f);
                state = State.FadeToBlack;
                break;
            case State.FadeToBlack:
                break;
        }
    }

    public static bool CanOpenComboWindow() {
        // Relies on enum order: true for WaitingForComboWindow and every later state.
        return state >= State.WaitingForComboWindow;
    }

    /// <summary>
    /// Spawns a Manual unit that ignores targets behind walls and has no squad icon, then adds it
    /// to the given list. It returns the unit so callers can chain MoveTo.
    /// </summary>
    static Unit SpawnUnit(Unit.Type unitType, Vector3 pos, List<Unit> unitList) {
        Unit unit = GameHandler.instance.SpawnUnit(unitType, pos, Unit.BehaviourType.Manual);
        unit.SetIgnoreTargetsBehindWalls(true);
        unit.DestroySquadIcon();
        unitList.Add(unit);
        return unit;
    }

    /// <summary>
    /// isEnemy is not used: both sides spawn at a random point of courtyardArea and move within
    /// that same area. An empty area makes the indexing throw.
    /// </summary>
    public static void GetSpawnInfo(bool isEnemy, out Vector3 spawnPosition, out List<Vector3> moveToArea) {
        List<Vector3> area = courtyardArea;
        spawnPosition = area[UnityEngine.Random.Range(0, area.Count)];
        moveToArea = courtyardArea;
    }

    /// <summary>
    /// Sorts the unit into enemyList or friendlyList, hides health buttons on enemies, and sets
    /// health to 20 for both sides.
    /// </summary>
    public static void UnitSpawned(Unit unit) {
        if(unit.IsEnemy()) {
            enemyList.Add(unit);
            unit.SetHealthButtonsVisible(false);
        } else
            friendlyList.Add(unit);
        unit.SetHealth(20);
    }
}
