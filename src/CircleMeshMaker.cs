/*
 * Builds a flat disc once at Start: 128 rim points at radius 0.75 in the XZ plane, lifted to
 * height meshYoffset, with a centre vertex that every triangle fans out from. Unlike the
 * angle-based fan, the ring is closed unconditionally and no normals are recalculated.
 */
using UnityEngine;

public class CircleMeshMaker : MonoBehaviour {

    private float distance = 0.75f;

    int RaysToShoot = 128;
    float meshYoffset = 3f;
    private Vector3[] vertices;
    private Vector2[] vertices2d;
    private int[] triangles;
    private Mesh mesh;

    private void Start() {
        mesh = GetComponent<MeshFilter>().mesh;
        vertices2d = new Vector2[RaysToShoot];
        int i;

        //initial angle in rads
        float angle = 0f;
        //difference between each rays rotation in rads
        float stepSize = 2 * Mathf.PI / RaysToShoot;

        for (i = 0; i < RaysToShoot; i++) {
            float sinA = Mathf.Sin(angle);
            float cosA = Mathf.Cos(angle);

            angle += stepSize;

            // setup vertices
            Vector3 dir = new Vector3(sinA, 0, cosA);
            // InverseTransformPoint turns the world offset back into local space, undoing the
            // object's rotation and scale; with no rotation and unit scale, p is just dir * 0.75.
            // p.y is dropped and meshYoffset sets the height instead.
            Vector3 p = transform.InverseTransformPoint(transform.position + dir * distance);
            vertices2d[i] = new Vector2(p.x, p.z);
        }

        Vector2[] uvs = new Vector2[vertices2d.Length + 1];
        Vector3[] vertices3d = new Vector3[vertices2d.Length + 1];
        int j = 0;
        for (j = 0; j < vertices3d.Length - 1; j++) {
            vertices3d[j] = new Vector3(vertices2d[j].x, meshYoffset, vertices2d[j].y);
        }

        // 129 vertices give 387 indices: 128 triangles from the loop plus the closing one written
        // below.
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
        vertices3d[vertices3d.Length - 1] = new Vector3(0, meshYoffset, 0);
        triangles[triangles.Length - 3] = vertices3d.Length - 1;
        triangles[triangles.Length - 2] = 0;
        triangles[triangles.Length - 1] = (i - 1);

        int[] invertedTriangles = new int[triangles.Length];

        // Reversed order flips each triangle's winding, so the disc shows on the opposite side.
        for (i = 0; i < triangles.Length; i++) {
            invertedTriangles[i] = triangles[triangles.Length - 1 - i];
        }

        mesh.vertices = vertices3d;
        mesh.triangles = invertedTriangles;
        mesh.uv = uvs;
    }

}
