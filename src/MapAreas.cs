/*
 * Samples map areas by rendering them. A camera draws into an 8x8 texture and is moved over a grid
 * of points 25 units apart inside the min/max bounds. A point counts when the texture's centre
 * pixel is white and a 2D raycast at that point hits nothing. Init paints every area mesh white
 * and hides the areas, then shows each named area on its own, samples it, and hides it again. The
 * point lists go to the capture points, the extra capture points, the headquarters and a static
 * dictionary of special areas. GetPixel and IsPositionInsideArea depend on only the area under
 * test being shown, so areas must stay hidden between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapAreas : MonoBehaviour {

    /// <summary>
    /// Set by Init. The static IsPositionInsideArea goes through it, so Init must run before any
    /// call to it.
    /// </summary>
    public static MapAreas instance;

    /// <summary>
    /// Given to every area mesh in Init, so a shown area renders with this material where the white
    /// test in GetPixel reads the pixel.
    /// </summary>
    public Material whiteMat;
    private Camera camera;
    private RenderTexture renderTexture;
    private Texture2D renderResult;
    private Rect renderRect;
    /// <summary>
    /// Used only to turn the testPointOffset of GetPixel into a pixel offset.
    /// </summary>
    private float pixelPerUnit;
    /// <summary>
    /// The centre pixel of the 8x8 render texture, read by default in GetPixel.
    /// </summary>
    private int centerPixelX;
    private int centerPixelY;

    /// <summary>
    /// World bounds of the sampling grid. Points start at (minX, minY) and step 25 units towards
    /// the max edges.
    /// </summary>
    public float minX;
    public float minY;
    public float maxX;
    public float maxY;

    /// <summary>
    /// One list per entry of CapturePoint.instanceList, in the same order. The list is empty when
    /// no child is named Area_ plus that point's Name.
    /// </summary>
    public List<List<Vector3>> allRoamPositionsLists;

    /// <summary>
    /// Keyed by child name under SpecialAreas and rebuilt on each Init. A later child with the same
    /// name overwrites an earlier one.
    /// </summary>
    public static Dictionary<string, List<Vector3>> specialAreasDic;

    public void Init() {
        instance = this;
        camera = transform.GetComponent<Camera>();
        // An 8x8 target with a 24-bit depth buffer. renderResult, renderRect and the centre pixel
        // (4,4) all follow from this size.
        renderTexture = new RenderTexture(8, 8, 24);
        pixelPerUnit = 0.15625f;
        camera.targetTexture = renderTexture;
        renderResult = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        renderRect = new Rect(0f, 0f, renderTexture.width, renderTexture.height);
        centerPixelX = 4;
        centerPixelY = 4;

        // Disable all surface areas, calculate whole map as white
        foreach (Transform child in transform.parent) {
            // Every sibling except this camera and Blockers is treated as an area group. A child
            // with a MeshRenderer is made white and stays active. A child without one has its own
            // children made white and is deactivated. The group itself is then deactivated.
            if (child != transform &&
                child.name != "Blockers") {
                foreach (Transform child2 in child) {
                    MeshRenderer mr = child2.GetComponent<MeshRenderer>();
                    if (mr != null) {
                        mr.material = whiteMat;
                    } else {
                        foreach (Transform child3 in child2) {
                            MeshRenderer mr3 = child3.GetComponent<MeshRenderer>();
                            if (mr3 != null) {
                                mr3.material = whiteMat;
                            }
                        }
                        child2.gameObject.SetActive(false);
                    }
                }
                child.gameObject.SetActive(false);
            }
        }

        // Blockers
        if (transform.parent.Find("Blockers") != null) {
            transform.parent.Find("Blockers").gameObject.SetActive(true);
        }

        // Grid origin at z 0. GetPixel moves the camera to z -10 for each sample.
        Vector3 bottomLeftPos = new Vector3(minX, minY);

        allRoamPositionsLists = new List<List<Vector3>>();
        // For each capture point, the first child named Area_ plus its Name is shown alone,
        // sampled over the grid, passed to SetRoamPositions and hidden again.
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            List<Vector3> allRoamPositions = new List<Vector3>();
            foreach (Transform child in transform.parent) {
                if (child.name == "Area_" + capturePoint.Name) {
                    List<Vector3> roamPositions = new List<Vector3>();
                    child.gameObject.SetActive(true);
                    float renderStep = 25f;
                    // Truncation drops the max edge. For example, minX 0 and maxX 1000 give 40
                    // columns at x = 0, 25, … 975. If max is not above min, the count is zero or
                    // less and no point is sampled.
                    int renderedPointsX = (int) ((maxX - minX) / renderStep);
                    int renderedPointsY = (int) ((maxY - minY) / renderStep);
                    for (int x = 0; x < renderedPointsX; x++) {
                        for (int y = 0; y < renderedPointsY; y++) {
                            Vector3 pos = bottomLeftPos + new Vector3(x * renderStep, y * renderStep);

                            if (GetPixel(pos) == Color.white) {
                                // The hit result converts to true when a collider is found, and
                                // any such hit drops the point.
                                bool anyObstruction = Physics2D.Raycast(pos, new Vector3(0, 0, -1), 2f);
                                if (!anyObstruction) {
                                    roamPositions.Add(pos);
                                    // Holds the same points as roamPositions, because only one
                                    // child can match before the break.
                                    allRoamPositions.Add(pos);
                                }
                            }
                        }
                    }
                    capturePoint.SetRoamPositions(roamPositions);
                    child.gameObject.SetActive(false);
                    break;
                }
            }
            // Added even when no child matched, so the indices stay aligned with
            // CapturePoint.instanceList.
            allRoamPositionsLists.Add(allRoamPositions);
        }

        // The same sampling for extra capture points, using children named ExtraCPArea_ plus the
        // Name. These points are not added to allRoamPositionsLists.
        foreach (ExtraCapturePoint extraCapturePoint in ExtraCapturePoint.instanceList) {
            foreach (Transform child in transform.parent) {
                if (child.name == "ExtraCPArea_" + extraCapturePoint.Name) {
                    List<Vector3> roamPositions = new List<Vector3>();
                    child.gameObject.SetActive(true);
                    float renderStep = 25f;
                    int renderedPointsX = (int) ((maxX - minX) / renderStep);
                    int renderedPointsY = (int) ((maxY - minY) / renderStep);
                    for (int x = 0; x < renderedPointsX; x++) {
                        for (int y = 0; y < renderedPointsY; y++) {
                            Vector3 pos = bottomLeftPos + new Vector3(x * renderStep, y * renderStep);

                            if (GetPixel(pos) == Color.white) {
                                bool anyObstruction = Physics2D.Raycast(pos, new Vector3(0, 0, -1), 2f);
                                if (!anyObstruction) {
                                    roamPositions.Add(pos);
                                }
                            }
                        }
                    }
                    extraCapturePoint.SetRoamPositions(roamPositions);
                    child.gameObject.SetActive(false);
                    break;
                }
            }
        }

        // Headquarters
        List<Vector3> hqAttackerPositions = GetTransformPositions(transform.parent.Find("HQ_Attacker"));
        List<Vector3> hqDefenderPositions = GetTransformPositions(transform.parent.Find("HQ_Defender"));
        // When IsAttacking is true, GetHeadquarters(false) gets the HQ_Attacker points and
        // GetHeadquarters(true) gets the HQ_Defender points. Otherwise the two lists are swapped.
        if (GameHandler.overmapNode.IsAttacking()) {
            Headquarters hqAttacker = Headquarters.GetHeadquarters(false);
            Headquarters hqDefender = Headquarters.GetHeadquarters(true);
            hqAttacker.SetIdlePositionList(hqAttackerPositions);
            hqDefender.SetIdlePositionList(hqDefenderPositions);
        } else {
            Headquarters hqAttacker = Headquarters.GetHeadquarters(false);
            Headquarters hqDefender = Headquarters.GetHeadquarters(true);
            hqAttacker.SetIdlePositionList(hqDefenderPositions);
            hqDefender.SetIdlePositionList(hqAttackerPositions);
        }

        // Special Areas
        specialAreasDic = new Dictionary<string, List<Vector3>>();
        // The group was deactivated by the first loop, so it is shown again here. Then each child
        // is hidden so GetTransformPositions sees one at a time.
        Transform specialAreasT = transform.parent.Find("SpecialAreas");
        if (specialAreasT != null) {
            specialAreasT.gameObject.SetActive(true);
            // Areas with their own mesh were left active by the first loop; each is sampled alone.
            foreach (Transform child in specialAreasT) {
                child.gameObject.SetActive(false);
            }
            foreach (Transform child in specialAreasT) {
                specialAreasDic[child.name] = GetTransformPositions(child);
            }
        }
    }

    /// <summary>
    /// Returns an empty list for a null transform. Otherwise it shows the transform, samples the
    /// grid as Init does, and leaves the transform inactive afterwards, whatever state it had
    /// before.
    /// </summary>
    private List<Vector3> GetTransformPositions(Transform trans) {
        List<Vector3> positions = new List<Vector3>();
        if (trans == null) {
            return positions;
        }
        trans.gameObject.SetActive(true);
        float renderStep = 25f;
        int renderedPointsX = (int) ((maxX - minX) / renderStep);
        int renderedPointsY = (int) ((maxY - minY) / renderStep);
        Vector3 bottomLeftPos = new Vector3(minX, minY);
        for (int x = 0; x < renderedPointsX; x++) {
            for (int y = 0; y < renderedPointsY; y++) {
                Vector3 pos = bottomLeftPos + new Vector3(x * renderStep, y * renderStep);
                if (GetPixel(pos) == Color.white) {
                    bool anyObstruction = Physics2D.Raycast(pos, new Vector3(0, 0, -1), 2f);
                    if (!anyObstruction) {
                        positions.Add(pos);
                    }
                }
            }
        }
        trans.gameObject.SetActive(false);
        return positions;
    }

    /// <summary>
    /// Each call moves this camera to pos, renders once and copies the whole texture into
    /// renderResult. That costs one render per grid point. The default offset reads pixel (4,4). An
    /// offset of (12.8, 0) gives RoundToInt(0.15625 × 12.8) = 2, so it reads pixel (6,4).
    /// </summary>
    private Color GetPixel(Vector3 pos, Vector3 testPointOffset = default(Vector3)) {
        pos.z = -10f;
        transform.position = pos;
        RenderTexture.active = renderTexture;
        camera.Render();
        // ReadPixels copies from RenderTexture.active, so the target is set just before the read
        // and cleared right after it.
        renderResult.ReadPixels(renderRect, 0, 0, true);
        RenderTexture.active = null;
        int textureOffsetX = Mathf.RoundToInt(pixelPerUnit * testPointOffset.x);
        int textureOffsetY = Mathf.RoundToInt(pixelPerUnit * testPointOffset.y);
        return renderResult.GetPixel(centerPixelX + textureOffsetX, centerPixelY + textureOffsetY);
    }

    /// <summary>
    /// Static entry point that goes through instance, so it depends on Init having run.
    /// </summary>
    public static bool IsPositionInsideArea(Vector3 position, string areaName) {
        return instance.IsPositionInsideArea_Instance(position, areaName);
    }

    /// <summary>
    /// areaName is looked up with Transform.Find on the map root, so an area nested under
    /// SpecialAreas needs its slash path. The area is shown only for the single pixel test and is
    /// left inactive afterwards.
    /// </summary>
    public bool IsPositionInsideArea_Instance(Vector3 position, string areaName) {
        Transform specialTrans = transform.parent.Find(areaName);
        if (specialTrans == null) {
            Debug.Log("No MapArea '" + areaName + "'");
            return false;
        }
        specialTrans.gameObject.SetActive(true);
        bool res = GetPixel(position) == Color.white;
        specialTrans.gameObject.SetActive(false);
        return res;
    }

}
