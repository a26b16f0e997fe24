using UnityEngine;
using System.IO;

public class CameraSaveFrames : MonoBehaviour {

    public float timerMax;

    private Camera camera;
    private RenderTexture target;
    private int frame = 0;

    private void Awake() {
        camera = transform.GetComponent<Camera>();
        target = new RenderTexture(250, 250, 24);
        camera.targetTexture = target;
    }

    private void Update() {
        // timerMax counts down in place, so the camera records frames only for that many seconds,
        // then deactivates.
        timerMax -= Time.deltaTime;
        if (timerMax <= 0f) {
            gameObject.SetActive(false);
        }
    }

    private void OnPostRender() {
        // A texture is made each frame and destroyed once its PNG is written.
        Texture2D renderResult = new Texture2D(target.width, target.height, TextureFormat.RGB24, false);
        Rect rect = new Rect(0, 0, target.width, target.height);
        renderResult.ReadPixels(rect, 0, 0, true);

        // Encode the image into a .png file
        byte[] bytes = renderResult.EncodeToPNG();
        
        // save it using file system
        File.WriteAllBytes("CameraSaveFrames/CameraSaveFrames_" + frame + ".png", bytes);
        Destroy(renderResult);
        frame++;
    }

}
