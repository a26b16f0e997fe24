using UnityEngine;

/// <summary>
/// Blood particles spawned when a unit or knight is hit. ResetStatic runs at battle start and
/// Update_Static every battle frame (GameHandler).
/// </summary>
public static class Blood_Handler {

    public static void ResetStatic() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// direction is victim minus attacker, so the blood flies away from the blow.
    /// </summary>
    public static void SpawnBlood(Vector3 position, Vector3 direction) {
        throw new System.NotImplementedException();
    }

    public static void Update_Static() {
        throw new System.NotImplementedException();
    }
}
