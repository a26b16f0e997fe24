/*
 * Converts the fog render texture to a string of 0s and 1s and back. Save samples the red channel
 * of every fifth pixel, and Load spawns a fog-clearing object at the world position of each 1.
 * Both sides rely on the same grid of 205 samples per row.
 */
using UnityEngine;

public class FogOfWar_SaveLoad : MonoBehaviour {

	private static FogOfWar_SaveLoad instance;
	public Texture2D texture2D;

	private void Awake() {
		instance = this;
	}

	public static string Save() {
		return instance.Save_Instance();
	}
	private string Save_Instance() {
		RenderTexture currentTexture = RenderTexture.active;
		RenderTexture rt = (RenderTexture)transform.GetComponent<MeshRenderer>().material.mainTexture;
		RenderTexture.active = rt;
		Destroy(texture2D);
		texture2D = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);

		Rect rect = new Rect(0, 0, rt.width, rt.height);
		texture2D.ReadPixels(rect, 0, 0, false);
		texture2D.Apply();

		RenderTexture.active = currentTexture;

		string s = string.Empty;
		int n = 0;
		int div = 5;
		// Steps from 0 to 1020 by 5, giving 205 rows of 205 samples (42025 characters) written row
		// by row. A red value of 0.5 or more writes a 1.
		for (int y = 0; y < 1024; y += div) {
			for (int x = 0; x < 1024; x += div) {
				if (texture2D.GetPixel(x, y).r >= .5f) {
					s += "1";
				} else {
					s += "0";
				}
				n++;
			}
		}
		return s;
	}

	public static void Load(string save) {
		if (save == null || save == string.Empty) {
			return;
		}

		Vector3 start = new Vector3(-6f, -136f);
		// Each fog pixel covers 160/1024*5 = 0.78125 world units, so the 1024 pixels span the 800
		// units of the map starting at (-6, -136); a sample's column and row times 5 give its pixel.
		float size = 160f / 1024 * 5;
		float div = 5f;
		for (int i = 0; i < save.Length; i++) {
			char c = save[i];
			if (c == '1') {
				// Is 1, clear fog
				int w = (int)Mathf.Ceil(1024f / div);
				float y = (int)Mathf.Floor(i / w);
				float x = i - y * w;
				x *= div;
				y *= div;
				Vector3 pos = start + new Vector3(x * size, y * size);
				GameObject.Instantiate(SpriteHolder.instance.t_pfOvermapFogOfWarClearer, pos, Quaternion.identity);
			}
		}
	}
}
