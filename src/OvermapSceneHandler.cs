/*
 * Starts the overmap scene and drives its per-frame simulation. Awake sends the game back to the
 * main menu if it was never initialised. Otherwise it builds a fresh overmap or loads a save
 * according to the static flags, hooks events and finishes the overmap load. Start opens character
 * creation for a new game, starts music and shows victory when no enemy region remains. Update
 * advances the overmap by frame time scaled by the chosen speed.
 */
#pragma warning disable CS0168 // variable declared but not used
#pragma warning disable CS0219 // variable assigned but not used
#pragma warning disable CS0414 // private field assigned but not used warning

using UnityEngine;

public class OvermapSceneHandler : MonoBehaviour {

    /// <summary>
    /// Static flags that choose the start path. load is cleared in Awake and newGame in Start, so
    /// Awake still sees newGame when it decides whether to set up the fog.
    /// </summary>
    public static bool load;
    public static bool newGame;

    public enum OvermapSimState {
        Paused,
        Normal,
        Fast,
    }


    static OvermapSceneHandler instance = null;

    private void Awake() {
        // Fix for when entering play mode from within the scene
        if (!MainMenuHandler.alreadyInit) {
            // Not initiated yet, probably not supposed to be at the scene
            Loader.Load("MainMenu");
            return;
        }

        instance = this;

        FunctionUpdater.Init_Static();
        TimeScaleManager.ResetEffects();

        if (newGame || load) {
            FogOfWarRenderTextureSave.Init();
        }

        if (!load) {
            Overmap.Init();
        } else {
            // LoadFirst runs before Load, and load is then cleared so a later scene load does not
            // load the save again.
            SaveLoad.LoadFirst();
            SaveLoad.Load();
            load = false;
        }
        Event_Speaker.Reset_Listeners();
        Event_Speaker.Add_Listener(Event_Callback, "OvermapSceneHandler");
        

        Overmap.LoadedOvermap();
        OvermapControls.isEnabled = true;

        transform.Find("CameraFogOfWar").gameObject.SetActive(true);

    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
    }
    private void Start () {
        if (newGame) {
            newGame = false;

            OvermapControls.isEnabled = false;
            // Create Character
            Window_CharacterCreator.Show();
        }

        GameState.OvermapScene_Loaded();

        // Play music
        Music_Player.Play(Music_Player.Music.Dominion);


        // Check Victory
        bool isVictory = true;
        // Victory means no region reports as enemy, so an empty region list also counts as
        // victory.
        foreach (Region region in Overmap.regionList) {
            if (region.IsEnemy()) {
                isVictory = false;
                break;
            }
        }
        if (isVictory) {
            Window_Victory.Show();
        }
    }
	
	void Update () {
        Overmap.Update(Time.deltaTime * GetOvermapSimSpeed());
        OvermapControls.Update();
	}

    public static float GetOvermapSimSpeed_Static() {
        return instance.GetOvermapSimSpeed();
    }

    /// <summary>
    /// Paused passes zero time and Fast passes three times the frame time, so battle ticks run
    /// three times as often in real time.
    /// </summary>
    private float GetOvermapSimSpeed() {
        switch (OvermapControls.overmapSimState) {
            case OvermapSimState.Paused: return 0f;
            default:
            case OvermapSimState.Normal: return 1f;
            case OvermapSimState.Fast: return 3f;
        }
    }
}
