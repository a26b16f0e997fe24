using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Batched decal meshes, such as the corpses left by dead units ("Mesh_Bodies"): one object per
/// mesh name, with one quad added per decal.
/// </summary>
public static class Generic_Mesh_Script {

    /// <summary>
    /// Sprites across the decal texture; uvIndex picks one.
    /// </summary>
    private const int UV_COUNT = 4;

    private static Dictionary<string, MeshFilter> meshFilterDic = new Dictionary<string, MeshFilter>();

    /// <summary>
    /// Adds one quad to the mesh named meshName. uvIndex picks the sprite (the body of each unit
    /// kind); the quad is scale wide and high, turned by rotation degrees, zOffset in front.
    /// </summary>
    public static void AddGeneric(string meshName, Vector3 position, float rotation, int uvIndex, float zOffset, Vector3 scale, bool flag = false) {
        MeshFilter meshFilter;
        // The mesh object belongs to the battle scene; a new battle starts a new one.
        if (!meshFilterDic.TryGetValue(meshName, out meshFilter) || meshFilter == null) {
            GameObject meshObject = new GameObject(meshName);
            meshObject.AddComponent<MeshRenderer>();
            meshFilter = meshObject.AddComponent<MeshFilter>();
            meshFilterDic[meshName] = meshFilter;
        }
        Mesh mesh = meshFilter.mesh;
        List<Vector3> vertices = new List<Vector3>(mesh.vertices);
        List<Vector2> uv = new List<Vector2>(mesh.uv);
        List<int> triangles = new List<int>(mesh.triangles);

        int first = vertices.Count;
        Vector3 center = new Vector3(position.x, position.y, position.z - zOffset);
        foreach (Vector3 corner in new Vector3[] { new Vector3(-.5f, -.5f), new Vector3(-.5f, .5f), new Vector3(.5f, .5f), new Vector3(.5f, -.5f) }) {
            vertices.Add(center + MyUtils.ApplyRotationToVector(Vector3.Scale(corner, scale), rotation));
        }
        float u0 = (float)uvIndex / UV_COUNT;
        float u1 = (float)(uvIndex + 1) / UV_COUNT;
        uv.AddRange(new Vector2[] { new Vector2(u0, 0), new Vector2(u0, 1), new Vector2(u1, 1), new Vector2(u1, 0) });
        triangles.AddRange(new int[] { first, first + 1, first + 2, first, first + 2, first + 3 });

        mesh.vertices = vertices.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
    }
}
