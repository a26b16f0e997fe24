/*
 * Copies a render texture into a static Texture2D on Save and blits it back on Load. Because the
 * copy is static, it outlives this component and is restored by Start on the next instance until
 * Init discards it.
 */
using UnityEngine;

public class FogOfWarRenderTextureSave : MonoBehaviour {

	private static FogOfWarRenderTextureSave instance;

	public RenderTexture renderTexture;
	private static Texture2D texture2D;

	private void Awake() {
		instance = this;
	}

	private void Start() {
		if (texture2D != null) {
			Load();
		}
	}

	public static void Init() {
		texture2D = null;
	}

	public static void Save() {
		instance.Save_Instance();
	}
	private void Save_Instance() {
		// The previously active render texture is put back after the read, so other rendering is
		// not left pointed at this one.
		RenderTexture currentTexture = RenderTexture.active;
		RenderTexture.active = renderTexture;
		Destroy(texture2D);
		texture2D = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);

		Rect rect = new Rect(0, 0, renderTexture.width, renderTexture.height);
		texture2D.ReadPixels(rect, 0, 0, false);
		texture2D.Apply();

		RenderTexture.active = currentTexture;
	}

	public static void Load() {
		instance.Load_Instance();
	}
	private void Load_Instance() {
		Graphics.Blit(texture2D, renderTexture);
	}
}
