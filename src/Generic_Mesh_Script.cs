using UnityEngine;

/// <summary>
/// Batched decal meshes, such as the corpses left by dead units ("Mesh_Bodies").
/// </summary>
public static class Generic_Mesh_Script {

    /// <summary>
    /// Adds one quad to the mesh named meshName. uvIndex picks the sprite (the body of each unit
    /// kind).
    /// </summary>
    public static void AddGeneric(string meshName, Vector3 position, float rotation, int uvIndex, float zOffset, Vector3 scale, bool flag = false) {
        throw new System.NotImplementedException();
    }
}
