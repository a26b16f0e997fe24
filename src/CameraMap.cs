/*
 * Looks up a map colour at a world point, on demand. It moves a camera there, renders into a
 * 256x256 texture and reads back one pixel. A red or green channel of exactly 1 marks the point as
 * not stoppable for the matching test. The static methods use the last CameraMap to wake.
 */
using UnityEngine;

public class CameraMap : MonoBehaviour {

    private static CameraMap instance;

    private Vector3 position;
    private Camera camera;
    private RenderTexture renderTexture;
    private float pixelPerUnit;
    Texture2D renderResult;
    Rect renderRect;
    int centerPixelX;
    int centerPixelY;

    private void Awake() {
        instance = this;
        position = transform.position;
        camera = transform.GetComponent<Camera>();
        renderTexture = new RenderTexture(256, 256, 24);
        // At 5 pixels per unit, the 256-pixel texture covers 51.2 world units across.
        pixelPerUnit = 5f; // 5 Pixels per Unit

        camera.targetTexture = renderTexture;
        renderResult = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        renderRect = new Rect(0, 0, renderTexture.width, renderTexture.height);
        centerPixelX = 128; // Width=256 -> 128 Center
        centerPixelY = 128; // Height=256 -> 128 Center
    }

    public static bool CanStopHereR(Vector3 pos, Vector3 testPointOffset = new Vector3()) {
        return instance.CanStopHere_InstanceR(pos, testPointOffset);
    }

    private bool CanStopHere_InstanceR(Vector3 pos, Vector3 testPointOffset) {
        // Only an exact red of 1 blocks; any lower value counts as stoppable.
        if (GetPixel(pos, testPointOffset).r == 1f) {
            return false;
        }
        return true;
    }

    public static bool CanStopHereG(Vector3 pos, Vector3 testPointOffset = new Vector3()) {
        return instance.CanStopHere_InstanceG(pos, testPointOffset);
    }

    private bool CanStopHere_InstanceG(Vector3 pos, Vector3 testPointOffset) {
        if (GetPixel(pos, testPointOffset).g == 1f) {
            return false;
        }
        return true;
    }

    private Color GetPixel(Vector3 pos, Vector3 testPointOffset) {
        pos.z = -10;
        // Each query moves the camera, so it ends at the last queried position.
        transform.position = pos;

        // ReadPixels copies from the active RenderTexture, so it is set for the read and cleared
        // afterwards.
        RenderTexture.active = renderTexture;
        camera.Render();
        renderResult.ReadPixels(renderRect, 0, 0, true);
        RenderTexture.active = null;


        // Example: an offset of (2, -1) units samples pixel (138, 123).
        int xOffset = Mathf.RoundToInt(pixelPerUnit * testPointOffset.x);
        int yOffset = Mathf.RoundToInt(pixelPerUnit * testPointOffset.y);

        return renderResult.GetPixel(centerPixelX + xOffset, centerPixelY + yOffset);
    }
    
}
