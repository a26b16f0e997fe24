/*
 * Builds a flat fan mesh in the local XY plane: rim points spread over a given angle and radius
 * around the +X axis, plus a centre vertex at the origin that every triangle shares. Awake builds
 * a 45-degree, 20-unit fan, and Setup can be called again to reshape the same mesh.
 */
using UnityEngine;

public class AngleMeshMaker : MonoBehaviour {

    private Vector3[] vertices;
    private Vector2[] vertices2d;
    private int[] triangles;
    private Mesh mesh;
    int RaysToShoot = 128;

    private void Awake() {
        Setup(45, 20f);
    }

    public void Setup(int setupAngle, float distance) {
        mesh = GetComponent<MeshFilter>().mesh;
        // One ray per two degrees; Mathf.RoundToInt sends halves to the even integer, so 45
        // degrees gives 22.5 and then 22 rays.
        RaysToShoot = Mathf.RoundToInt(setupAngle / 2f);
        vertices2d = new Vector2[RaysToShoot];

        int i;

        var angle = setupAngle * Mathf.PI * 2 / 360;
        var rayAngle = Mathf.PI / 2 - angle / 2;
        var stepSize = angle / RaysToShoot;
        i = 0;

        while (i < RaysToShoot) {
            var sinA = Mathf.Sin(rayAngle);
            var cosA = Mathf.Cos(rayAngle);

            rayAngle += stepSize;

            Vector3 dir = new Vector3(sinA, cosA);
            Vector3 p = dir * distance;
            vertices2d[i] = new Vector2(p.x, p.y);
            i++;
        }

        Vector2[] uvs = new Vector2[vertices2d.Length + 1];
        Vector3[] vertices3d = new Vector3[vertices2d.Length + 1];
        int j = 0;
        for (j = 0; j < vertices3d.Length - 1; j++) {
            vertices3d[j] = new Vector3(vertices2d[j].x, vertices2d[j].y);
        }

        triangles = new int[vertices3d.Length * 3];

        i = -1;
        j = 0;

        for (j = 0; j < triangles.Length - 3; j += 3) {
            i++;
            triangles[j] = vertices3d.Length - 1;
            if (i >= vertices3d.Length) {
                triangles[j + 1] = 0;
            } else {
                triangles[j + 1] = (i + 1);
            }
            triangles[j + 2] = i;
        }

        i++;
        vertices3d[vertices3d.Length - 1] = new Vector3(0f, 0f);
        // Only a near-full circle gets the closing triangle (centre, 0, last rim point); narrower
        // fans keep zeros in those three slots.
        if (setupAngle >= 359) {
            triangles[triangles.Length - 3] = vertices3d.Length - 1;
            triangles[triangles.Length - 2] = 0;
            triangles[triangles.Length - 1] = (i - 1);
        }

        int[] invertedTriangles = new int[triangles.Length];

        // Reversing the whole array turns each (a, b, c) into (c, b, a), flipping the winding and
        // so the side the faces show on.
        for (i = 0; i < triangles.Length; i++) {
            invertedTriangles[i] = triangles[triangles.Length - 1 - i];
        }

        // Clearing the indices first stops Unity rejecting a vertex array shorter than the indices
        // left by an earlier Setup.
        mesh.triangles = null;
        mesh.vertices = vertices3d;
        mesh.triangles = invertedTriangles;
        mesh.uv = uvs;

        mesh.RecalculateNormals();
    }
}
