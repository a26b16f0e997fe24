/*
 * Per-frame overmap input. It picks the simulation speed from movement and the run button, and
 * moves the overmap player unless a 2D raycast finds an obstacle within this frame's step. It also
 * forwards the face and menu buttons, all gated by isEnabled, which the menu branches here and
 * OvermapHandler's interactions clear when they open a window.
 */
using UnityEngine;

public static class OvermapControls
{
    /// <summary>
    /// While false, Update still resets overmapSimState to Paused, so it reads Paused whenever
    /// controls are off.
    /// </summary>
    public static bool isEnabled;
    public static OvermapSceneHandler.OvermapSimState overmapSimState;

    public static void Update()
    {
        // Reset on every call. Below it is raised to Fast while the run button is held, or to
        // Normal while there is movement; the button wins even when standing still.
        overmapSimState = OvermapSceneHandler.OvermapSimState.Paused;

        if (isEnabled)
        {
            Vector2 moveDir = InputHandler.GetMovementVectorNormalized();
            if (InputHandler.GetButton(InputHandler.ButtonAction.RunOvermapSim))
            {
                overmapSimState = OvermapSceneHandler.OvermapSimState.Fast;
            }
            else if (moveDir != Vector2.zero)
            {
                overmapSimState = OvermapSceneHandler.OvermapSimState.Normal;
            }

            if (moveDir != Vector2.zero)
            {
                if (Region.IsPositionDeepInEnemyTerritory(Overmap.overmapPlayer.position))
                {
                    // Deep in enemy territory the speed is scaled to 65%. The ray is as long as
                    // the step about to be taken: speed 10, deltaTime 0.02 and sim speed 1 give
                    // 0.2 units normally and 0.13 here. Any hit within it cancels the whole step
                    // rather than shortening it.
                    if (TestRaycast(Overmap.overmapPlayer.position, moveDir, GameState.overmapUpgrades.GetSpeed() * 0.65f * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static()).collider == null)
                    {
                        Overmap.overmapPlayer.position += moveDir * (GameState.overmapUpgrades.GetSpeed() * 0.65f) * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static();
                    }
                }
                else
                {
                    if (TestRaycast(Overmap.overmapPlayer.position, moveDir, GameState.overmapUpgrades.GetSpeed() * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static()).collider == null)
                    {
                        Overmap.overmapPlayer.position += moveDir * GameState.overmapUpgrades.GetSpeed() * Time.deltaTime * OvermapSceneHandler.GetOvermapSimSpeed_Static();
                    }
                }
            }

            // All three go to OvermapHandler.PlayerButtonPress, whose switch only acts on A.
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_A))
            {
                OvermapHandler.PlayerButtonPress(Player.GamepadButton.A);
            }
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_X))
            {
                OvermapHandler.PlayerButtonPress(Player.GamepadButton.X);
            }
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Overmap_Y))
            {
                OvermapHandler.PlayerButtonPress(Player.GamepadButton.Y);
            }

            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.SelectButton))
            {
                isEnabled = false;
                Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map, default(Vector3));
                Window_PlayerUpgrades.Show();
            }
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton))
            {
                isEnabled = false;
                Window_OvermapMenu.Show();
            }
        }
    }

    /// <summary>
    /// Casts in the XY plane, since the Vector3 arguments lose z, and only against layers in
    /// GameHandler.layerMaskExceptObjects.
    /// </summary>
    private static RaycastHit2D TestRaycast(Vector3 from, Vector3 dir, float distance)
    {
        return Physics2D.Raycast(from, dir, distance, GameHandler.layerMaskExceptObjects);
    }
}
