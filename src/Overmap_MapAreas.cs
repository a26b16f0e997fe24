/*
 * Finds walkable points on the overmap by rendering with a tiny camera: each sample moves the
 * camera over a world point, renders an 8x8 texture and reads its centre pixel. Init paints all
 * area meshes white and hides them, then shows each named area group in turn, sampling a 10-unit
 * grid between the min and max bounds. A point is kept when its pixel is pure white and a short 2D
 * raycast finds no collider. IsPositionInsideArea later runs the same single-pixel test against
 * one area under Special.
 */
using System.Collections.Generic;
using UnityEngine;

public class Overmap_MapAreas : MonoBehaviour {

    public static Overmap_MapAreas instance;

    private Camera camera;
    public Material whiteMat;

    private RenderTexture renderTexture;
    private float pixelPerUnit;
    private Texture2D renderResult;
    private Rect renderRect;

    private int centerPixelX;
    private int centerPixelY;

    public float minX;
    public float minY;
    public float maxX;
    public float maxY;

    public static Dictionary<string, List<Vector3>> areasDic;

    private void Awake() {
        instance = this;
        MyAwake();
    }

    private void MyAwake() {
        camera = GetComponent<Camera>();

        // An 8x8 target means each sample renders very little; the centre pixel (4,4) is the one
        // read.
        renderTexture = new RenderTexture(8, 8, 24);
        // Converts a world offset into pixels: an offset of 32 units becomes 5 pixels.
        pixelPerUnit = 0.15625f;

        camera.targetTexture = renderTexture;
        renderResult = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        renderRect = new Rect(0, 0, renderTexture.width, renderTexture.height);

        centerPixelX = 0 + 4;
        centerPixelY = 0 + 4;
    }

    /// <summary>
    /// Calls MyAwake again, which creates a new render texture and result texture before sampling
    /// starts.
    /// </summary>
    public void Init() {
        MyAwake();

        // Black out all edge colliders
        foreach (Transform parent in transform.parent) {
            // Children of every group except this camera and Blockers get the white material, then
            // each group is hidden until it is sampled; the Special areas are shown one at a time.
            if (parent != transform && parent.name != "Blockers") {
                foreach (Transform trans in parent) {
                    // Base
                    MeshRenderer meshRenderer = trans.GetComponent<MeshRenderer>();
                    if (meshRenderer != null) {
                        meshRenderer.material = whiteMat;
                    } else {
                        foreach (Transform child in trans) {
                            MeshRenderer childRenderer = child.GetComponent<MeshRenderer>();
                            if (childRenderer != null) {
                                childRenderer.material = whiteMat;
                            }
                        }
                        // Grouped areas under Special start hidden so that only the one being
                        // queried shows later; grouped areas elsewhere stay active, and their
                        // parent group is hidden instead.
                        trans.gameObject.SetActive(parent.name != "Special");
                    }
                }
                parent.gameObject.SetActive(false);
            }
        }

        areasDic = new Dictionary<string, List<Vector3>>();

        foreach (Transform trans in transform.parent) {
            // Excluded by name here, whereas the painting loop excludes this camera by identity,
            // so the camera object's name must be "Camera" for it to be left out.
            if (trans.name != "Camera" && trans.name != "Blockers" && trans.name != "Special") {
                areasDic[trans.name] = GetTransformPositions(trans);
            }
        }
    }

    List<Vector3> GetTransformPositions(Transform trans) {
        List<Vector3> posList = new List<Vector3>();

        if (trans == null) {
            return posList;
        }

        trans.gameObject.SetActive(true);

        // How many pixels per one position point
        float dividePoint = 10f;
        // The int cast drops any partial cell: with minX 0 and maxX 105, sizeX is 10, so x samples
        // run from 0 to 90 and never reach 100.
        int sizeX = (int)((maxX - minX) / dividePoint);
        int sizeY = (int)((maxY - minY) / dividePoint);

        Vector3 startPos = new Vector3(minX, minY);

        for (int x = 0; x < sizeX; x++) {
            for (int y = 0; y < sizeY; y++) {
                Vector3 pos = startPos + new Vector3(x * dividePoint, y * dividePoint);
                Color color = GetPixel(pos);

                // Exact equality means only fully white pixels count, so partly covered edge
                // pixels are rejected.
                if (color.r == 1f && color.g == 1f && color.b == 1f) {
                    // For real do it
                    RaycastHit2D raycastHit2D = Physics2D.Raycast(pos, new Vector3(0, 0, -1), 2f);
                    if (raycastHit2D.collider == null) {
                        // All is good!
                        posList.Add(pos);
                    }
                }
            }
        }

        trans.gameObject.SetActive(false);

        return posList;
    }

    /// <summary>
    /// Each call renders the camera synchronously, so one grid point costs a full render plus a
    /// pixel readback. With the default zero offset the centre pixel is returned.
    /// </summary>
    Color GetPixel(Vector3 pos, Vector3 testPointOffset = default(Vector3)) {
        pos.z = -10f;
        transform.position = pos;

        RenderTexture.active = renderTexture;
        camera.Render();
        renderResult.ReadPixels(renderRect, 0, 0);
        RenderTexture.active = null;

        int testX = Mathf.RoundToInt(pixelPerUnit * testPointOffset.x);
        int testY = Mathf.RoundToInt(pixelPerUnit * testPointOffset.y);

        return renderResult.GetPixel(centerPixelX + testX, centerPixelY + testY);
    }



    public static bool IsPositionInsideArea(Vector3 position, string areaName) {
        return instance.IsPositionInsideArea_Instance(position, areaName);
    }

    /// <summary>
    /// Returns false and logs when the named area does not exist. Otherwise Special and the area
    /// are shown only for this one sample and hidden again afterwards.
    /// </summary>
    public bool IsPositionInsideArea_Instance(Vector3 position, string areaName) {
        Transform area = transform.parent.Find("Special").Find(areaName);
        if (area == null) {
            Debug.Log("No MapArea '" + areaName + "'");
            return false;
        }

        transform.parent.Find("Special").gameObject.SetActive(true);
        area.gameObject.SetActive(true);
        bool result;
        Color color = GetPixel(position);
        result = color.r == 1f && color.g == 1f && color.b == 1f;
        area.gameObject.SetActive(false);
        transform.parent.Find("Special").gameObject.SetActive(false);

        return result;
    }
}
